using System.Windows.Controls;

namespace DaldeDor.UI.Views.SimulationData
{
    /// <summary>
    /// SimulationDataView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SimulationDataView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; editing and file commands live in SimulationDataViewModel.
        /// </summary>
        public SimulationDataView()
        {
            InitializeComponent();
        }
    }
}

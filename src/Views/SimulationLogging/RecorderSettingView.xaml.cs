using System.Windows.Controls;

namespace DaldeDor.UI.Views.SimulationLogging
{
    /// <summary>
    /// RecorderSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RecorderSettingView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the view has no code-behind logic, so its behavior comes from
        /// bindings.
        /// </summary>
        public RecorderSettingView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace DaldeDor.UI.Views.Simulator
{
    /// <summary>
    /// Interaction logic for SimulatorView.xaml
    /// </summary>
    public partial class SimulatorView : UserControl
    {
        /// <summary>
        /// The markup declares no content, so this view renders empty.
        /// </summary>
        public SimulatorView()
        {
            InitializeComponent();
        }
    }
}

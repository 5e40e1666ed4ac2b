using System.Windows.Controls;
using System.Windows.Threading;

namespace DaldeDor.UI.Views.Monitoring
{
    /// <summary>
    /// MonitoringView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MonitoringView : UserControl
    {
        public MonitoringView()
        {
            // InitializeComponent must run first so the controls declared in XAML exist.
            InitializeComponent();            
        }
    }
}

using System.Windows.Controls;

namespace DaldeDor.UI.Units
{
    /// <summary>
    /// LogViewer.xaml에 대한 상호 작용 논리
    /// </summary>    
    public partial class LogViewer : ItemsControl
    {
        public LogViewer()
        {
            // Loads the markup declared in LogViewer.xaml for this ItemsControl.
            InitializeComponent();
        }
    }
}

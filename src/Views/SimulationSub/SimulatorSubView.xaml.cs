/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent, which loads
 * the layout defined in the control's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Xaml;
using DevExpress.Xpf.Core;

namespace DaldeDor.UI.Views.SimulationSub
{
    /// <summary>
    /// Interaction logic for SimulatorSubView.xaml
    /// </summary>

    public partial class SimulatorSubView : UserControl
    {
        public SimulatorSubView()
        {
            InitializeComponent();
        }
    }
}

// Stand-in for the host's MVVMToolKit: the service container, the dialog contracts that the host
// implements, the popup options and view model base, and the converter markup extension base.
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MVVMToolKit.Ioc
{
    public static class ContainerProvider
    {
        /// <summary>The services that the host registered.</summary>
        public static IServiceProvider? Services { get; set; }

        /// <summary>The registered service of type T, else null.</summary>
        public static T? Resolve<T>() where T : class => Services?.GetService(typeof(T)) as T;
    }
}

namespace MVVMToolKit.Interfaces
{
    public interface IDialogService
    {
        /// <summary>Shows the view of viewModel in a popup, or updates the popup that shows it.</summary>
        void Update(object viewModel, Models.PopupOption option);
    }

    public interface IDialog
    {
        object DataContext { get; }
    }

    public interface IDialogContext
    {
        object ViewModel { get; }
    }
}

namespace MVVMToolKit.Models
{
    public class PopupOption
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string Title { get; set; } = "";
        public bool Topmost { get; set; }
        public bool IsModal { get; set; }
    }
}

namespace MVVMToolKit.ViewModels
{
    public class PopupDialogViewModelBase : ObservableObject
    {
    }
}

namespace MVVMToolKit.Hosting.Extensions
{
    /// <summary>A converter that XAML can use as a markup extension; it provides itself.</summary>
    public abstract class MarkupConverterExtension<T> : MarkupExtension, IValueConverter
        where T : MarkupConverterExtension<T>
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

// Stand-in for the DevExpress WPF control suite: the property grid, the text editor and the editor
// attribute that this library names, as plain controls that let its views load, and an attached
// property that hands a control's event to a command.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Mvvm.DataAnnotations
{
    /// <summary>Names the resource key of the template that edits a property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PropertyGridEditorAttribute : Attribute
    {
        public string TemplateKey { get; set; } = "";
    }
}

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : TextBox
    {
    }
}

namespace DevExpress.Xpf.PropertyGrid
{
    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGridControl));

        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(PropertyGridControl));

        public object? SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }

        /// <summary>Raised when a row is built (IsInitializing) and when the user expands or collapses it.</summary>
#pragma warning disable CS0067 // this stand-in builds no rows, so it raises the event nowhere
        public event EventHandler<CustomExpandEventArgs>? CustomExpand;
#pragma warning restore CS0067
    }

    public class GridRow
    {
        /// <summary>The row's property path from the selected object, such as "Header.SendSW".</summary>
        public string FullPath { get; set; } = "";

        /// <summary>The row's value; an editor template's DataContext is its row.</summary>
        public object? Value { get; set; }
    }

    public class CustomExpandEventArgs : EventArgs
    {
        public bool IsInitializing { get; set; }
        public bool IsExpanded { get; set; }
        public GridRow Row { get; set; } = new();
    }
}

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Set EventName, then Command, on a control: each time the named event is raised, Command
    /// runs with the event's arguments.
    /// </summary>
    public static class EventToCommand
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.RegisterAttached("EventName", typeof(string), typeof(EventToCommand));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(EventToCommand),
                new PropertyMetadata(null, OnCommandChanged));

        public static string GetEventName(DependencyObject target) => (string)target.GetValue(EventNameProperty);
        public static void SetEventName(DependencyObject target, string value) => target.SetValue(EventNameProperty, value);
        public static ICommand? GetCommand(DependencyObject target) => (ICommand?)target.GetValue(CommandProperty);
        public static void SetCommand(DependencyObject target, ICommand? value) => target.SetValue(CommandProperty, value);

        private static void OnCommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // The handler reads the current command, so it is added once, with the first command.
            if (e.OldValue != null || target.GetType().GetEvent(GetEventName(target)) is not EventInfo info)
                return;
            var handler = typeof(EventToCommand).GetMethod(nameof(Execute), BindingFlags.NonPublic | BindingFlags.Static)!;
            info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType!, handler));
        }

        private static void Execute(object sender, EventArgs args)
        {
            if (GetCommand((DependencyObject)sender) is { } command && command.CanExecute(args))
                command.Execute(args);
        }
    }
}

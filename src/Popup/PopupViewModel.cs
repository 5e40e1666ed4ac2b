/*
 * Popup dialog view model that adds no members to its base class.
 */
using MVVMToolKit.ViewModels;

namespace DaldeDor.UI.Popup
{
    public class PopupViewModel : PopupDialogViewModelBase
    {

    }
}

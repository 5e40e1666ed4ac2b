/*
 * View model for one recording unit. Setting IsRecording writes through to the unit via the
 * generated OnIsRecordingChanged hook. An Ended status from the unit clears the flag on the
 * dispatcher without writing back. Dispose ends that status subscription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MVVMToolKit.Ioc;
using MVVMToolKit.Interfaces;
using DaldeDor.Interfaces;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DaldeDor.UI.Utilities;
using MVVMToolKit.Models;

namespace DaldeDor.UI.Models.Recording
{
    public partial class RecorderContext : ObservableObject, IDisposable
    {
        private readonly IDialogService? _dialogService = ContainerProvider.Resolve<IDialogService>();
        [ObservableProperty]
        private IRecordingUnit _recordingUnit;
        [ObservableProperty]
        private bool _isRecording;
        [ObservableProperty]
        private string _name;

        private CompositeDisposable disposable = new();

        public RecorderContext(IRecordingUnit recordingUnit)
        {
            RecordingUnit = recordingUnit;
            Name = recordingUnit.Name;
            // The backing field is set directly so that construction does not write the value back
            // into the unit.
            _isRecording = recordingUnit.IsRecording;
            disposable.Add(
                recordingUnit.Status.Where(v => v.State == RecordingState.Ended)
                .ObserveOn(DispatcherScheduler.Current)
                .Subscribe(v =>
                {
                    // Assigning the field skips OnIsRecordingChanged, so the ended unit is not
                    // told to stop again; the explicit notification updates the view.
                    _isRecording = false;
                    OnPropertyChanged(nameof(IsRecording));
                })
                );
            OnPropertyChanged(nameof(IsRecording));
        }

        public void Dispose() => disposable.Dispose();

        [RelayCommand]
        void OpenRecordingSetting()
        {
            // Passes a settings context and a non-modal 640×480 popup option to the dialog
            // service; if no service was resolved, nothing happens.
            _dialogService?.Update(new RecorderSettingContext(RecordingUnit), new PopupOption
            {
                Width = 640,
                Height = 480,
                Title = $"[{RecordingUnit.Name}] Recorder Setting",
                Topmost = false,
                IsModal = false
            });
        }

        partial void OnIsRecordingChanged(bool value)
        {
            RecordingUnit.IsRecording = value;
        }
    }
}

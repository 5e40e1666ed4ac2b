using DaldeDor.Interfaces;
using DaldeDor.UI.Popup;

namespace DaldeDor.UI.Models.Recording
{
    /// <summary>
    /// View model of the recorder settings popup; RecorderSettingView shows the unit's properties.
    /// </summary>
    public class RecorderSettingContext : PopupViewModel
    {
        public IRecordingUnit RecordingUnit { get; }

        public RecorderSettingContext(IRecordingUnit recordingUnit)
        {
            RecordingUnit = recordingUnit;
        }
    }
}

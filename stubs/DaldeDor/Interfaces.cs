// Stand-in for the simulator's DaldeDor.Interfaces package: the unit, monitoring and rule contracts
// that the host program implements and hands to this library. Interfaces only.
namespace DaldeDor.Interfaces;

public enum RecordingState
{
    Ended
}

public interface IRecordingStatus
{
    RecordingState State { get; }
}

public interface IRecordingUnit
{
    string Name { get; }
    bool IsRecording { get; set; }
    IObservable<IRecordingStatus> Status { get; }
}

public interface IMonitoringStats
{
    Type Type { get; }
}

public interface IMonitoringMessage
{
    DateTimeOffset TimeOffset { get; }
    string Channel { get; }
    string Pub { get; }
    string Sub { get; }
    Type Type { get; }
}

public interface IMonitoringEvent
{
    DateTimeOffset TimeOffset { get; }
    string Event { get; }
}

public interface IMonitoringUnit
{
    IObservable<IMonitoringMessage> Messages { get; }
    IObservable<IMonitoringEvent> Events { get; }
    /// <summary>Snapshots of every stats entry the unit keeps.</summary>
    IObservable<IMonitoringStats[]> Stats { get; }
    void ClearStats();
}

public interface IMonitoringSample
{
    string Channel { get; }
    object Sample { get; }
}

public interface IValidationResult
{
    bool IsValid { get; }
    string Error { get; }
}

public interface IMonitoringRule
{
    IValidationResult Validate(IMonitoringSample sample);
}

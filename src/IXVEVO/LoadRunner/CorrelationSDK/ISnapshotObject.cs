/*
 * A step with recorded and replayed snapshot file names.
 */
namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface ISnapshotObject : IStepLocator
    {
        string RecordSnapshotFileName { get; }
        string ReplaySnapshotFileName { get; }
    }
}

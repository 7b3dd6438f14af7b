/*
 * A step that carries its recorded and replayed snapshot file names but no correlatable
 * properties. Both names stay null until set.
 */
using IXVEVO.LoadRunner.CorrelationSDK;

namespace IXVEVO.LoadRunner.CorrelationBackEnd
{
    public class SnapshotObjectImpl : StepLocatorImpl, ISnapshotObject
    {
        protected string m_RecordSnapshotFileName;
        protected string m_ReplaySnapshotFileName;

        public string RecordSnapshotFileName
        {
            get { return m_RecordSnapshotFileName; }
            set { m_RecordSnapshotFileName = value; }
        }

        public string ReplaySnapshotFileName
        {
            get { return m_ReplaySnapshotFileName; }
            set { m_ReplaySnapshotFileName = value; }
        }
    }
}

/*
 * Holds three back-end interface references that callers assign and read through matching
 * properties. It creates none of them itself, so each stays null until a caller sets it.
 */
using IXVEVO.LoadRunner.Interop.VugenBackEnd;
using IXVEVO.LoadRunner.Interop.VugenDocIfs;

namespace IXVEVO.LoadRunner.ScriptContext
{
    public class VugenBackEndClient
    {
        /// <summary>
        /// These fields are protected, so subclasses can read or replace them directly without
        /// going through the properties.
        /// </summary>
        protected IActionsManager m_ActionMngr;
        protected IScriptAnalyzer m_ScriptAnalizer;
        protected ISnapshotArchive3 m_SnapArchive;

        /// <summary>
        /// The null assignments match the field defaults, so a new instance holds no references.
        /// </summary>
        public VugenBackEndClient()
        {
            m_ActionMngr = null;
            m_ScriptAnalizer = null;
            m_SnapArchive = null;
        }

        public IActionsManager ActionsManagerPtr
        {
            get { return m_ActionMngr; }
            set { m_ActionMngr = value; }
        }

        public IScriptAnalyzer ScriptAnalizerPtr
        {
            get { return m_ScriptAnalizer; }
            set { m_ScriptAnalizer = value; }
        }

        public ISnapshotArchive3 SnapshotArchivePtr
        {
            get { return m_SnapArchive; }
            set { m_SnapArchive = value; }
        }

    }
}

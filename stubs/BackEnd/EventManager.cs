// Stand-in for the script editor's event manager: reports each correlation studio event as a line.
using System;
using IXVEVO.LoadRunner.CorrelationSDK;

namespace ScriptEditorStandIn
{
    public class EventManager : Fire_ICorrelationStudioEvents
    {
        protected Action<string> m_Report;

        public EventManager(Action<string> report)
        {
            m_Report = report;
        }

        public void Fire_OnApplyCorrelationStarted()
        {
            m_Report("OnApplyCorrelationStarted");
        }

        public void Fire_OnApplyCorrelationEnded(eCorrelationStudioState state)
        {
            m_Report("OnApplyCorrelationEnded " + state);
        }
    }
}

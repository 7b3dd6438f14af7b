// Stand-in for the script editor's method call object: the Data of a method call step.
using IXVEVO.LoadRunner.CorrelationBackEnd;
using IXVEVO.LoadRunner.Interop.MethodCallsSDK;

namespace ScriptEditorStandIn
{
    public class MethodCall : StepLocatorImpl, IMethodCallPersist
    {
        protected string m_Line;

        public MethodCall(string line)
        {
            m_Line = line;
        }

        public string Save(string indent)
        {
            return indent + m_Line;
        }
    }
}

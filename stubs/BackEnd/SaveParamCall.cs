// Stand-in for the script editor's method call object of a web_reg_save_param step, which names the
// parameter that it saves.
using IXVEVO.LoadRunner.CorrelationSDK;

namespace ScriptEditorStandIn
{
    public class SaveParamCall : MethodCall, ICorrelationObjectBase
    {
        protected string m_ParameterName;

        public SaveParamCall(string line, string parameterName) : base(line)
        {
            m_ParameterName = parameterName;
        }

        public string ParameterName
        {
            get { return m_ParameterName; }
        }
    }
}

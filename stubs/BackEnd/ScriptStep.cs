// Stand-in for the script editor's step object: one line of an action, parsed into a step.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;

namespace ScriptEditorStandIn
{
    public class ScriptStep : IStepInfo
    {
        public const int ENTRYFLAG_INTERNAL_HIDDEN = 0x00100000;
        protected int m_StepID;
        protected string m_Text;
        protected int m_Flags;
        protected string m_Name;
        protected string m_StepName;
        protected string m_SnapshotType;
        protected string m_SnapshotFile;
        protected object m_Data;
        protected List<string> m_Arguments;

        public ScriptStep(int stepId, string text)
        {
            m_StepID = stepId;
            SetText(text);
        }

        /// <summary>
        /// The step's line as the action holds it, with its leading tabs.
        /// </summary>
        public string Text
        {
            get { return m_Text; }
        }

        /// <summary>
        /// A method call's arguments as written, quotes included.
        /// </summary>
        public List<string> Arguments
        {
            get { return new List<string>(m_Arguments); }
        }

        public int Flags { get { return m_Flags; } }
        public string Name { get { return m_Name; } }
        public string StepName { get { return m_StepName; } }
        public string SnapshotType { get { return m_SnapshotType; } }
        public string SnapshotFile { get { return m_SnapshotFile; } }
        public object Data { get { return m_Data; } }
        public int StepID { get { return m_StepID; } }

        public string get_SnapshotFileProperty(eSnapshotFileProp prop)
        {
            return (prop == eSnapshotFileProp.eSnapShot_HtmlFile) ? m_SnapshotFile : "";
        }

        /// <summary>
        /// A quoted argument's text; any other argument as it is.
        /// </summary>
        public static string Unquote(string argument)
        {
            if ((argument.Length >= 2) && argument.StartsWith("\"") && argument.EndsWith("\""))
                return argument.Substring(1, argument.Length - 2);
            return argument;
        }

        /// <summary>
        /// Writes the method call anew with these arguments, keeping its indent.
        /// </summary>
        public void SetArguments(List<string> arguments)
        {
            string indent = m_Text.Substring(0, m_Text.Length - m_Text.TrimStart('\t').Length);
            SetText(indent + m_StepName + "(" + string.Join(", ", arguments) + ");");
        }

        /// <summary>
        /// Parses one line: a comment, a method call, an empty step or a hidden internal step.
        /// </summary>
        protected void SetText(string text)
        {
            m_Text = text.TrimEnd('\r', '\n');
            string line = m_Text.TrimStart('\t');
            m_Flags = 0;
            m_Name = "";
            m_StepName = "";
            m_SnapshotType = "";
            m_SnapshotFile = "";
            m_Data = null;
            m_Arguments = new List<string>();
            if (line.StartsWith("//"))
            {
                m_Name = line;
                return;
            }
            Match call = Regex.Match(line, @"^(\w+)\((.*)\);$");
            if (!call.Success)
            {
                if (line.Length > 0) m_Flags = ENTRYFLAG_INTERNAL_HIDDEN;
                return;
            }
            m_StepName = call.Groups[1].Value;
            SplitArguments(call.Groups[2].Value);
            m_Name = m_StepName;
            // Backwards, so that the first quoted argument is the one that names the step.
            for (int i = m_Arguments.Count - 1; i >= 0; i--)
            {
                string value = Unquote(m_Arguments[i]);
                if (value != m_Arguments[i]) m_Name = value;
                if (value.StartsWith("Snapshot="))
                {
                    m_SnapshotType = "html";
                    m_SnapshotFile = value.Substring("Snapshot=".Length);
                }
            }
            if (Regex.IsMatch(m_StepName, "^web_reg_save_param(_ex|_xpath|_regexp)?$"))
            {
                string parameterName = Unquote(m_Arguments[0]);
                if (parameterName.StartsWith("ParamName=")) parameterName = parameterName.Substring("ParamName=".Length);
                m_Data = new SaveParamCall(line, parameterName);
            }
            else
                m_Data = new MethodCall(line);
        }

        /// <summary>
        /// Splits at the commas that stand outside quotes.
        /// </summary>
        protected void SplitArguments(string text)
        {
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\') i++;
                else if (text[i] == '"') quoted = !quoted;
                else if ((text[i] == ',') && !quoted)
                {
                    m_Arguments.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            m_Arguments.Add(text.Substring(start).Trim());
        }
    }
}

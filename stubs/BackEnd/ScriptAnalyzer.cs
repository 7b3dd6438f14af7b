// Stand-in for the script editor's script analyzer: parses steps, gives out their StepIDs, and reads
// and writes the correlatable properties of a request step.
using System;
using System.Collections.Generic;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;

namespace ScriptEditorStandIn
{
    public class ScriptAnalyzer : IScriptAnalyzer2, IScriptAnalyzer4CorrelationStudio
    {
        protected int m_LastStepID;

        public void ParseStep(string stepText, ref IStepInfo step)
        {
            step = new ScriptStep(++m_LastStepID, stepText);
        }

        public void CreateEmptyStep(ref IStepInfo step)
        {
            ParseStep("", ref step);
        }

        /// <summary>
        /// For a method call with a URL argument, a row of name, value and policy for each
        /// Name=Value argument but the snapshot; null for every other step.
        /// </summary>
        public object GetCorrelatablePropsCollection(IStepInfo step)
        {
            List<string> properties = ((ScriptStep)step).Arguments.ConvertAll(ScriptStep.Unquote).FindAll(
                argument => argument.Contains("=") && !argument.StartsWith("Snapshot="));
            if (!properties.Exists(argument => argument.StartsWith("URL="))) return null;
            string[,] rows = new string[properties.Count, 3];
            for (int i = 0; i < properties.Count; i++)
            {
                int split = properties[i].IndexOf('=');
                rows[i, 0] = properties[i].Substring(0, split);
                rows[i, 1] = properties[i].Substring(split + 1);
                if (rows[i, 0] == "URL") rows[i, 2] = "eCPT_URL";
                else if (rows[i, 1].StartsWith("<")) rows[i, 2] = "eCPT_XML";
                else rows[i, 2] = "eCPT_String";
            }
            return rows;
        }

        /// <summary>
        /// Writes each row's value into the argument of that name; a row with a null name ends the
        /// rows.
        /// </summary>
        public void UpdateCorrelatablePropsCollection(IStepInfo step, Array props)
        {
            ScriptStep scriptStep = (ScriptStep)step;
            List<string> arguments = scriptStep.Arguments;
            for (int row = 0; (row < props.GetLength(0)) && (props.GetValue(row, 0) != null); row++)
            {
                string name = (string)props.GetValue(row, 0);
                int index = arguments.FindIndex(argument => ScriptStep.Unquote(argument).StartsWith(name + "="));
                if (index >= 0) arguments[index] = "\"" + name + "=" + props.GetValue(row, 1) + "\"";
            }
            scriptStep.SetArguments(arguments);
        }
    }
}

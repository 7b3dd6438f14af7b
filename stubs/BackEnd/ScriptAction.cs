// Stand-in for the script editor's action object: one file of the script folder, a step a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;

namespace ScriptEditorStandIn
{
    public class ScriptAction : IAction, IActionData
    {
        protected string m_Name;
        protected eActionFileType m_Type;
        protected List<ScriptStep> m_Steps = new List<ScriptStep>();
        protected int m_Modified;

        public ScriptAction(string fileName, IScriptAnalyzer analyzer)
        {
            m_Name = Path.GetFileNameWithoutExtension(fileName);
            m_Type = fileName.EndsWith(".rpc") ? eActionFileType.eActionRpc : eActionFileType.eActionC;
            foreach (string line in File.ReadAllLines(fileName))
            {
                IStepInfo step = null;
                analyzer.ParseStep(line, ref step);
                m_Steps.Add((ScriptStep)step);
            }
        }

        public string Name { get { return m_Name; } }
        public eActionFileType Type { get { return m_Type; } }
        public IEnumerable Steps { get { return m_Steps; } }

        public int Modified
        {
            get { return m_Modified; }
            set { m_Modified = value; }
        }

        public void DeleteStepByID(int stepId)
        {
            m_Steps.RemoveAt(IndexOfStep(stepId));
        }

        /// <summary>
        /// Inserts step before (position 0) or after (position 1) the step with stepId.
        /// </summary>
        public void InsertStep(int stepId, IStepInfo step, int position)
        {
            m_Steps.Insert(IndexOfStep(stepId) + position, (ScriptStep)step);
        }

        protected int IndexOfStep(int stepId)
        {
            int index = m_Steps.FindIndex(step => step.StepID == stepId);
            if (index < 0) throw new ArgumentException("No step " + stepId + " in action " + m_Name);
            return index;
        }
    }
}

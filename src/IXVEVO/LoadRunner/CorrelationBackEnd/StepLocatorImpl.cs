using IXVEVO.LoadRunner.CorrelationSDK;

namespace IXVEVO.LoadRunner.CorrelationBackEnd
{
    /// <summary>
    /// A step that the script context tracks, with its place in the chain of tracked steps.
    /// </summary>
    public class StepLocatorImpl : IStepLocator
    {
        protected byte m_StepType;
        protected IStepLocator m_PrevStep;
        protected IStepLocator m_NextStep;
        protected string m_ActionName;
        protected string m_StepName;
        protected object m_StepInfo;

        public byte StepType
        {
            get { return m_StepType; }
            set { m_StepType = value; }
        }

        public IStepLocator PrevStep
        {
            get { return m_PrevStep; }
            set { m_PrevStep = value; }
        }

        public IStepLocator NextStep
        {
            get { return m_NextStep; }
            set { m_NextStep = value; }
        }

        public string ActionName
        {
            get { return m_ActionName; }
            set { m_ActionName = value; }
        }

        public string StepName
        {
            get { return m_StepName; }
            set { m_StepName = value; }
        }

        /// <summary>
        /// The host's IStepInfo of the step; null for a step that a caller made and the script
        /// lacks yet.
        /// </summary>
        public object StepInfo
        {
            get { return m_StepInfo; }
            set { m_StepInfo = value; }
        }
    }
}

namespace IXVEVO.LoadRunner.CorrelationSDK
{
    /// <summary>
    /// A step of the script, linked to the tracked steps before and after it.
    /// </summary>
    public interface IStepLocator
    {
        /// <summary>
        /// A bit mask of snapshot (1), comment (2), extraction (4) and correlatable (16).
        /// </summary>
        byte StepType { get; }
        IStepLocator PrevStep { get; set; }
        IStepLocator NextStep { get; set; }
        string ActionName { get; }
        string StepName { get; }
    }
}

namespace IXVEVO.LoadRunner.CorrelationSDK
{
    /// <summary>
    /// The host's event manager, handed in through InitializeSC.
    /// </summary>
    public interface Fire_ICorrelationStudioEvents
    {
        void Fire_OnApplyCorrelationStarted();
        void Fire_OnApplyCorrelationEnded(eCorrelationStudioState state);
    }
}

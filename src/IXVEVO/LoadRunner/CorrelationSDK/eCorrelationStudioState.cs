/*
 * The outcome reported when applying correlation ends: success or script error.
 */
namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public enum eCorrelationStudioState
    {
        eCorrelationStudio_Succeeds,
        eCorrelationStudio_ScriptStateError
    }
}

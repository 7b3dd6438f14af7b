/*
 * Which steps a query or an insert covers relative to the current step.
 */
namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public enum eQueryScope
    {
        QUERY_NONE,
        QUERY_ALL,
        QUERY_BEFORE,
        QUERY_AFTER
    }
}

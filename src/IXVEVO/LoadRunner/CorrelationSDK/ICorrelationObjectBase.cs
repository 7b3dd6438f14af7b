/*
 * An object that names the correlation parameter it stands for.
 */
namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface ICorrelationObjectBase
    {
        string ParameterName { get; }
    }
}

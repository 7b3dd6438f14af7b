// Stand-in for the script editor's MethodCallsSDK interop assembly: a method call step that saves its
// own text.
namespace IXVEVO.LoadRunner.Interop.MethodCallsSDK
{
    public interface IMethodCallPersist
    {
        string Save(string indent);
    }
}

// Stand-in for the script editor's VugenDocIfs interop assembly: its snapshot archive interface.
namespace IXVEVO.LoadRunner.Interop.VugenDocIfs
{
    public interface ISnapshotArchive3
    {
        string GetReplaySnapshotName(string htmlFile, string resourceFile, string conversionParam,
            string actionName);
    }
}

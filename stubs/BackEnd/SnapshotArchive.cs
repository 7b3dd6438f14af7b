// Stand-in for the script editor's snapshot archive: finds a step's replay snapshot in the script
// folder.
using System.IO;
using IXVEVO.LoadRunner.Interop.VugenDocIfs;

namespace ScriptEditorStandIn
{
    public class SnapshotArchive : ISnapshotArchive3
    {
        protected string m_ScriptFolder;

        public SnapshotArchive(string scriptFolder)
        {
            m_ScriptFolder = scriptFolder;
        }

        /// <summary>
        /// replay/&lt;action&gt;/&lt;html file&gt; where that file exists in the script folder, else "".
        /// </summary>
        public string GetReplaySnapshotName(string htmlFile, string resourceFile, string conversionParam,
            string actionName)
        {
            string name = "replay/" + actionName + "/" + htmlFile;
            return File.Exists(Path.Combine(m_ScriptFolder, name)) ? name : "";
        }
    }
}

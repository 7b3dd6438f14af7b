// Stand-in for the script editor that hosts ScriptContextObj: its start on a script folder.
using System;
using IXVEVO.LoadRunner.ScriptContext;

namespace ScriptEditorStandIn
{
    public class ScriptEditor : VugenBackEndClient
    {
        protected ScriptContextObj m_Context;

        public ScriptContextObj Context
        {
            get { return m_Context; }
        }

        /// <summary>
        /// Registers the COM classes, loads the script folder, creates ScriptContextObj by its ProgId
        /// and hands it the back end and an event manager that reports each event.
        /// </summary>
        public static ScriptEditor Start(string scriptFolder, Action<string> report)
        {
            ComRegistry.Register(typeof(ScriptContextObj).Assembly);
            ComRegistry.Register(typeof(ScriptEditor).Assembly);
            ScriptEditor editor = new ScriptEditor();
            ScriptAnalyzer analyzer = new ScriptAnalyzer();
            editor.ScriptAnalizerPtr = analyzer;
            editor.ActionsManagerPtr = new ActionsManager(scriptFolder, analyzer);
            editor.SnapshotArchivePtr = new SnapshotArchive(scriptFolder);
            Type type = Type.GetTypeFromProgID("IXVEVO.LoadRunner.ScriptContext.ScriptContextObject");
            editor.m_Context = (ScriptContextObj)Activator.CreateInstance(type);
            object actionsManager = editor.ActionsManagerPtr;
            object eventManager = new EventManager(report);
            object scriptAnalyzer = editor.ScriptAnalizerPtr;
            object snapshotArchive = editor.SnapshotArchivePtr;
            editor.m_Context.InitializeSC(ref actionsManager, ref eventManager, ref scriptAnalyzer,
                ref snapshotArchive, scriptFolder);
            editor.m_Context.RefreshData();
            return editor;
        }
    }
}

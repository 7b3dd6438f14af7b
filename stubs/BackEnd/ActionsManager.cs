// Stand-in for the script editor's actions manager: the actions of a script folder, its *.c files as
// C actions and its *.rpc files as RPC actions, in name order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;

namespace ScriptEditorStandIn
{
    public class ActionsManager : IActionsManager
    {
        protected List<ScriptAction> m_Actions = new List<ScriptAction>();

        public ActionsManager(string scriptFolder, IScriptAnalyzer analyzer)
        {
            List<string> files = new List<string>(Directory.GetFiles(scriptFolder, "*.c"));
            files.AddRange(Directory.GetFiles(scriptFolder, "*.rpc"));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files) m_Actions.Add(new ScriptAction(file, analyzer));
        }

        public ICollection Actions
        {
            get { return m_Actions; }
        }
    }
}

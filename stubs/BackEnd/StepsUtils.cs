// Stand-in for the script editor's step utilities COM class, which ScriptContextObj creates by its
// ProgId.
using System.Runtime.InteropServices;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;

namespace ScriptEditorStandIn
{
    [ProgId("IXVEVO.LoadRunner.StepsUtilsCom")]
    public class StepsUtils : IStepsUtils
    {
        public IAction GetActionByName(IActionsManager actionsManager, string actionName)
        {
            foreach (IAction action in actionsManager.Actions)
            {
                if (action.Name == actionName) return action;
            }
            return null;
        }

        public void AddStepToPosition(IAction action, int stepId, IStepInfo step, int position, int flags)
        {
            ((ScriptAction)action).InsertStep(stepId, step, position);
        }
    }
}

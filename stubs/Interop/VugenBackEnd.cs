// Stand-in for the script editor's VugenBackEnd interop assembly: the COM interfaces of its back end
// (actions, steps, the script analyzer and the step utilities), with only the members that are called.
using System;
using System.Collections;

namespace IXVEVO.LoadRunner.Interop.VugenBackEnd
{
    public enum eActionFileType
    {
        eActionC,
        eActionRpc
    }

    public enum eSnapshotFileProp
    {
        eSnapShot_HtmlFile,
        eSnapShot_ResourceFile,
        eSnapShot_ConversionParam
    }

    public interface IActionsManager
    {
        /// <summary>
        /// The script's actions, each an <see cref="IAction"/>.
        /// </summary>
        ICollection Actions { get; }
    }

    public interface IAction
    {
        string Name { get; }
        eActionFileType Type { get; }
        /// <summary>
        /// The action's steps, each an <see cref="IStepInfo"/>, in script order.
        /// </summary>
        IEnumerable Steps { get; }
        int Modified { get; set; }
    }

    public interface IActionData
    {
        void DeleteStepByID(int stepId);
    }

    public interface IStepInfo
    {
        int Flags { get; }
        string Name { get; }
        string StepName { get; }
        string SnapshotType { get; }
        string SnapshotFile { get; }
        object Data { get; }
        int StepID { get; }
        /// <summary>
        /// The indexed property SnapshotFileProperty, as interop shows it.
        /// </summary>
        string get_SnapshotFileProperty(eSnapshotFileProp prop);
    }

    public interface IScriptAnalyzer
    {
        void ParseStep(string stepText, ref IStepInfo step);
    }

    public interface IScriptAnalyzer2 : IScriptAnalyzer
    {
        void CreateEmptyStep(ref IStepInfo step);
    }

    public interface IScriptAnalyzer4CorrelationStudio
    {
        /// <summary>
        /// A string[n, 3] of name, value and policy, or null when the step has no correlatable
        /// properties.
        /// </summary>
        object GetCorrelatablePropsCollection(IStepInfo step);
        /// <summary>
        /// Rows of name and new value; a row with a null name ends the array.
        /// </summary>
        void UpdateCorrelatablePropsCollection(IStepInfo step, Array props);
    }

    public interface IStepsUtils
    {
        IAction GetActionByName(IActionsManager actionsManager, string actionName);
        /// <summary>
        /// Inserts step before (position 0) or after (position 1) the step with stepId.
        /// </summary>
        void AddStepToPosition(IAction action, int stepId, IStepInfo step, int position, int flags);
    }
}

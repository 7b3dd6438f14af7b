/*
 * Changes the script through the context by reading parameter names, adding steps around a current
 * step, and deleting or updating steps. Each change takes a flag that says whether to invalidate
 * the correlation UI.
 */
using System.Collections.Generic;

namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface IScriptUpdate
    {
        void QueryCorrelationParameterNames(out List<string> parameterNames);
        void AddSteps(IStepLocator currStep, eQueryScope eScope, List<IStepLocator> newSteps,
            bool bInvalidateCorrelationUI);
        void DeleteSteps(List<IStepLocator> stepsToRemove, bool bInvalidateCorrelationUI);
        void UpdateSteps(List<IStepLocator> stepsToUpdate, bool bInvalidateCorrelationUI);
    }
}

/*
 * Gives the host's back-end handles and answers queries for the tracked steps of each kind. Each
 * query takes a current step and a scope; Program passes null with QUERY_ALL to ask for every
 * step, and each list comes back through an out argument.
 */
using System.Collections.Generic;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;
using IXVEVO.LoadRunner.Interop.VugenDocIfs;

namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface IScriptDataQuery
    {
        IActionsManager ActionsManagerPtr { get; set; }
        IScriptAnalyzer ScriptAnalizerPtr { get; set; }
        ISnapshotArchive3 SnapshotArchivePtr { get; set; }
        void QueryCorrelatableSteps(IStepLocator pCurrentStep, eQueryScope lScope,
            out List<ICorrelatableObject> pCollectionUnk);
        void QueryExtractionSteps(IStepLocator pCurrentStep, eQueryScope lScope,
            out List<IStepLocator> pCollectionUnk);
        void QuerySnapshotSteps(IStepLocator pCurrentStep, eQueryScope lScope,
            out List<ISnapshotObject> pCollectionUnk);
    }
}

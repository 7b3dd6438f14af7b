/*
 * Builds an in-memory model of a recorded script's steps for correlation work and edits the script
 * through it. After InitializeSC hands over the actions manager, script analyzer, snapshot archive
 * and event sink, RefreshData walks every non-RPC action. It wraps each relevant step in a
 * locator, links the locators into one PrevStep/NextStep chain across actions and collects them in
 * m_CorrObjects, along with save-param parameter names in m_ParameterNames. The query methods
 * filter that model by step-type bits. AddSteps, DeleteSteps and UpdateSteps change the script and
 * keep the model in step only while m_bDataUpdated is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using IXVEVO.LoadRunner.CorrelationSDK;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;
using IXVEVO.LoadRunner.Interop.VugenDocIfs;
using IXVEVO.LoadRunner.CorrelationBackEnd;
using IXVEVO.LoadRunner.Interop.MethodCallsSDK;

namespace IXVEVO.LoadRunner.ScriptContext
{
    /// <summary>
    /// This class is the scriptContext implementation
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9CEF8397-4C17-4181-9CE8-D4389C89A9E6")]
    [ProgId("IXVEVO.LoadRunner.ScriptContext.ScriptContextObject")]
    public class ScriptContextObj : IScriptDataQuery, IScriptUpdate, ISCInitializer
    {
        /// <summary>
        /// Steps whose Flags carry this bit are skipped by Init and never enter the model.
        /// </summary>
        const int ENTRYFLAG_INTERNAL_HIDDEN = 0x00100000;//was taken from ScriptDef.idl 
        /// <summary>
        /// Step-type bits are combined in StepType; a correlatable html snapshot step gets 1 + 16 =
        /// 17, so it matches both the snapshot query (17 &amp; 1 == 1) and the correlatable query
        /// (17 &amp; 16 == 16).
        /// </summary>
        const byte STEP_TYPE_SNAPSHOT = 1;
        const byte STEP_TYPE_COMMENT = 2;
        const byte STEP_TYPE_EXTRACTION = 4;
        const byte STEP_TYPE_CORRELATABLE = 16;
        #region member declaration
        /// <summary>
        /// Locators found by Init in script order, plus steps appended by AddStep; the same objects
        /// are linked through PrevStep/NextStep, and the BEFORE/AFTER queries follow those links
        /// instead of this list.
        /// </summary>
        protected List<IStepLocator> m_CorrObjects = new List<IStepLocator>();
        /// <summary>
        /// Parameter names taken from save-param steps; Init and AddStep add one per step without
        /// checking for duplicates, while UpdateStep adds only names not yet present.
        /// </summary>
        protected List<string> m_ParameterNames = new List<string>();
        public IActionsManager m_ActionMngr;
        public IScriptAnalyzer m_ScriptAnalizer;
        protected ISnapshotArchive3 m_SnapArchive;
        protected Fire_ICorrelationStudioEvents m_EventManager = null;
        private IStepsUtils m_StepUtils;
        /// <summary>
        /// Set by RefreshData and cleared by InvalidateData; while false, AddStep and DeleteStep
        /// change only the script and leave m_CorrObjects, the chain and m_ParameterNames
        /// untouched.
        /// </summary>
        bool m_bDataUpdated = false;
        #endregion member declaration

        public ScriptContextObj()
        {
            m_ActionMngr = null;
            m_ScriptAnalizer = null;
            m_SnapArchive = null;
            // The helper is created through its COM ProgID; if that ProgID is not registered,
            // GetTypeFromProgID yields null and CreateInstance throws, so construction fails.
            Type type = Type.GetTypeFromProgID("IXVEVO.LoadRunner.StepsUtilsCom");
            m_StepUtils = (IStepsUtils)Activator.CreateInstance(type);
        }
        #region IScriptDataQuery implementation

        #region properties
        /// <summary>
        /// Return the initialized <see cref="IActionsManager"/> object that is used to 
        /// traverse and modify the script steps.
        /// It is passed as a basic type.
        /// </summary>
        public IActionsManager ActionsManagerPtr
        {
            set 
            {
                m_ActionMngr = value;
            }
            get
            {
                return m_ActionMngr;
            }
        }
        /// <summary>
        ///  Return the initialized ScriptAnalyzer object that is used to 
        ///  refresh the from the steps data in the console and the sample
        /// </summary>
        public IScriptAnalyzer ScriptAnalizerPtr
        {
            set 
            {
                m_ScriptAnalizer = value;
            }
            get
            {
                return m_ScriptAnalizer;
            }
        }
        /// <summary>
        /// Return the initialized SnapshotArchive object that can provide access to the snapshots.
        /// It is passed as a basic type 
        /// </summary>
        public ISnapshotArchive3 SnapshotArchivePtr
        {
            set
            {
                m_SnapArchive = value;
            }
            get
            {
                return m_SnapArchive;
            }
        }
        #endregion properties
        #region public methods
        /// <summary>
        /// Collects steps whose StepType has the correlatable bit (16) and casts each to
        /// ICorrelatableObject. QUERY_ALL scans m_CorrObjects in list order; QUERY_BEFORE and
        /// QUERY_AFTER follow the chain outward from pCurrentStep, so BEFORE yields the nearest
        /// preceding step first. A scope value with no case here leaves pCollectionUnk null.
        /// </summary>
        public void QueryCorrelatableSteps(IStepLocator pCurrentStep, eQueryScope lScope,
                            out List<ICorrelatableObject> pCollectionUnk)
        {
            pCollectionUnk = null;
            List<ICorrelatableObject> retSteps = new List<ICorrelatableObject>();

            switch (lScope)
            {
                case eQueryScope.QUERY_NONE:
                    throw new Exception("Undefined scope");
                case eQueryScope.QUERY_ALL:
                    foreach (IStepLocator curStep in m_CorrObjects)
                    {
                        if ((curStep.StepType & STEP_TYPE_CORRELATABLE)
                            == STEP_TYPE_CORRELATABLE)
                            retSteps.Add((ICorrelatableObject)curStep);
                    }
                    pCollectionUnk = retSteps;
                    break;
                case eQueryScope.QUERY_BEFORE:
                    // Directional scopes need a starting step; a null one throws.
                    if (pCurrentStep == null)
                    {
                        throw new Exception("Current step net defined when scope not ALL");
                    }
                    IStepLocator prevStep;
                    // The walk starts at the neighbour, so pCurrentStep itself is never returned,
                    // and it crosses action boundaries because Init links the chain across
                    // actions.
                    prevStep = pCurrentStep.PrevStep;
                    while (prevStep != null)
                    {
                        if ((prevStep.StepType & STEP_TYPE_CORRELATABLE)
                            == STEP_TYPE_CORRELATABLE) 
                            retSteps.Add((ICorrelatableObject)prevStep);
                        prevStep = prevStep.PrevStep;
                    }
                    pCollectionUnk = retSteps;
                    break;
                case eQueryScope.QUERY_AFTER:
                    if (pCurrentStep == null)
                    {
                        throw new Exception("Current step net defined when scope not ALL");
                    }
                    IStepLocator nextStep;
                    nextStep = pCurrentStep.NextStep;
                    while (nextStep != null)
                    {
                        if ((nextStep.StepType & STEP_TYPE_CORRELATABLE)
                            == STEP_TYPE_CORRELATABLE) retSteps.Add((ICorrelatableObject)nextStep);
                        nextStep = nextStep.NextStep;
                    }
                    pCollectionUnk = retSteps;
                    break;
                   
            }
        }
        /// <summary>
        /// Same traversal as QueryCorrelatableSteps, but it keeps steps carrying the comment bit
        /// (2) or the extraction bit (4). Init gives exactly these types to a correlation comment
        /// and its matching save-param step, so the pair comes back together.
        /// </summary>
        public void QueryExtractionSteps(IStepLocator pCurrentStep, eQueryScope lScope,
                            out List<IStepLocator> pCollectionUnk)
        {
            pCollectionUnk = null;
            List<IStepLocator> retSteps = new List<IStepLocator>();

            switch (lScope)
            {
                case eQueryScope.QUERY_NONE:
                    throw new Exception("Undefined scope");
                case eQueryScope.QUERY_ALL:
                    foreach (IStepLocator curStep in m_CorrObjects)
                    {
                        if (((curStep.StepType & STEP_TYPE_COMMENT) == STEP_TYPE_COMMENT)
                             || ((curStep.StepType & STEP_TYPE_EXTRACTION) == STEP_TYPE_EXTRACTION))
                            retSteps.Add(curStep);
                    }
                    pCollectionUnk = retSteps;
                    break;
                case eQueryScope.QUERY_BEFORE:
                    if (pCurrentStep == null)
                    {
                        throw new Exception("Current step net defined when scope not ALL");
                    }
                    IStepLocator prevStep;
                    prevStep = pCurrentStep.PrevStep;
                    while (prevStep != null)
                    {
                        if (((prevStep.StepType & STEP_TYPE_COMMENT) == STEP_TYPE_COMMENT)
                            || ((prevStep.StepType & STEP_TYPE_EXTRACTION) == STEP_TYPE_EXTRACTION))
                            retSteps.Add(prevStep);
                        prevStep = prevStep.PrevStep;
                    }
                    pCollectionUnk = retSteps;
                    break;
                case eQueryScope.QUERY_AFTER:
                    if (pCurrentStep == null)
                    {
                        throw new Exception("Current step net defined when scope not ALL");
                    }
                    IStepLocator nextStep;
                    nextStep = pCurrentStep.NextStep;
                    while (nextStep != null)
                    {
                        if (((nextStep.StepType & STEP_TYPE_COMMENT) == STEP_TYPE_COMMENT)
                            || ((nextStep.StepType & STEP_TYPE_EXTRACTION) == STEP_TYPE_EXTRACTION))
                            retSteps.Add(nextStep);
                        nextStep = nextStep.NextStep;
                    }
                    pCollectionUnk = retSteps;
                    break;

            }
        }
        
        /// <summary>
        /// Same traversal again for the snapshot bit (1), which both plain and correlatable html
        /// snapshot steps carry.
        /// </summary>
        public void QuerySnapshotSteps(IStepLocator pCurrentStep, eQueryScope lScope,
                            out List<ISnapshotObject> pCollectionUnk)
        {
            pCollectionUnk = null;
            List<ISnapshotObject> retSteps = new List<ISnapshotObject>();

            switch (lScope)
            {
                case eQueryScope.QUERY_NONE:
                    throw new Exception("Undefined scope");
                case eQueryScope.QUERY_ALL:
                    foreach (IStepLocator curStep in m_CorrObjects)
                    {
                        if ((curStep.StepType & STEP_TYPE_SNAPSHOT) == STEP_TYPE_SNAPSHOT) 
                            retSteps.Add((ISnapshotObject)curStep);
                    }
                    break;
                case eQueryScope.QUERY_BEFORE:
                    if (pCurrentStep == null)
                    {
                        throw new Exception("Current step net defined when scope not ALL");
                    }
                    IStepLocator prevStep;
                    prevStep = pCurrentStep.PrevStep;
                    while (prevStep != null)
                    {
                        if ((prevStep.StepType & STEP_TYPE_SNAPSHOT) == STEP_TYPE_SNAPSHOT) 
                            retSteps.Add((ISnapshotObject)prevStep);
                        prevStep = prevStep.PrevStep;
                    }
                    break;
                case eQueryScope.QUERY_AFTER:
                    if (pCurrentStep == null)
                    {
                        throw new Exception("Current step net defined when scope not ALL");
                    }
                    IStepLocator nextStep;
                    nextStep = pCurrentStep.NextStep;
                    while (nextStep != null)
                    {
                        if ((nextStep.StepType & STEP_TYPE_SNAPSHOT) == STEP_TYPE_SNAPSHOT) 
                            retSteps.Add((ISnapshotObject)nextStep);
                        nextStep = nextStep.NextStep;
                    }
                    break;

            }
            // Unlike the other two queries, an empty result is reported as null rather than an
            // empty list, so callers must check for null.
            if (retSteps.Count > 0) pCollectionUnk = retSteps;
        }
        #endregion public methods
        #region IScriptUpdate implementation

        public void QueryCorrelationParameterNames(out List<string> parameterNames)
        {
            // Hands out a copy, so the caller can change the list without touching
            // m_ParameterNames.
            parameterNames =  new List<string>(m_ParameterNames);
        }

        /// <summary>
        /// Inserts newSteps next to currStep in their given order, inside started/ended events
        /// unless the caller asks for UI invalidation or no event sink was supplied.
        /// </summary>
        public void AddSteps(IStepLocator currStep, eQueryScope eScope, List<IStepLocator> newSteps, bool bInvalidateCorrelationUI)
        {
            try
            {
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationStarted();

                foreach (IStepLocator iStepLocator in newSteps)
                {
                    // For QUERY_BEFORE each step goes directly before the same currStep, so A then
                    // B before C gives A, B, C. For other scopes currStep moves to the step just
                    // inserted, so A then B after C gives C, A, B. Both keep the list's order.
                    if (eScope == eQueryScope.QUERY_BEFORE)
                    {
                        AddStep(currStep, eScope, iStepLocator);
                    }
                    else
                    {
                        AddStep(currStep, eScope, iStepLocator);
                        currStep = iStepLocator;
                    }
                }
                
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationEnded(eCorrelationStudioState.eCorrelationStudio_Succeeds);
            }
            catch (Exception)
            {
                // With events active, a failure is reported as a script-state error and swallowed;
                // otherwise it is rethrown. Steps inserted before the failure stay in the script
                // either way.
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationEnded(eCorrelationStudioState.eCorrelationStudio_ScriptStateError);
                else
                    throw;
            }

        }

        /// <summary>
        /// Removes each step from its action in list order, with the same event bracketing and
        /// error handling as AddSteps.
        /// </summary>
        public void DeleteSteps(List<IStepLocator> stepsToRemove, bool bInvalidateCorrelationUI)
        {
            try
            {
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationStarted();

                foreach (IStepLocator iStepLocator in stepsToRemove)
                {
                    DeleteStep(iStepLocator);
                }

                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationEnded(eCorrelationStudioState.eCorrelationStudio_Succeeds);
            }
            catch (Exception)
            {
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationEnded(eCorrelationStudioState.eCorrelationStudio_ScriptStateError);
                else
                    throw;
            }
        }

        /// <summary>
        /// Writes each step's changed values back to the script, with the same event bracketing and
        /// error handling as AddSteps.
        /// </summary>
        public void UpdateSteps(List<IStepLocator> stepsToUpdate, bool bInvalidateCorrelationUI)
        {
            try
            {
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationStarted();

                foreach (IStepLocator iStepLocator in stepsToUpdate)
                {
                    UpdateStep(iStepLocator);
                }

                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationEnded(eCorrelationStudioState.eCorrelationStudio_Succeeds);
            }
            catch (Exception)
            {
                if ((m_EventManager != null) && !bInvalidateCorrelationUI)
                    m_EventManager.Fire_OnApplyCorrelationEnded(eCorrelationStudioState.eCorrelationStudio_ScriptStateError);
                else
                    throw;
            }
        }

        #endregion IScriptUpdate implementation

        #endregion IScriptDataQuery implementation

        /// <summary>
        /// Traverses the scripts until the <see cref="m_CorrObjects">correlation objects</see> 
        /// are collected from all steps snapshots, etc..
        /// </summary>
        public bool Init()
        {
            // Rebuilds the model from scratch, so calling it again drops locators made earlier,
            // including ones added by AddStep.
            m_CorrObjects.Clear();
            m_ParameterNames.Clear();
            bool retVal = false;
            // Without both the actions manager and the analyzer, the lists stay empty.
            if ((m_ActionMngr == null) || (m_ScriptAnalizer == null)) return retVal;
            IScriptAnalyzer4CorrelationStudio spScript4Corr = (IScriptAnalyzer4CorrelationStudio)m_ScriptAnalizer;
            if (spScript4Corr == null) return retVal;
            StepLocatorImpl curLocator = null;
            // prevLocator is not reset between actions, so the chain runs on from the last locator
            // of one action into the first of the next.
            StepLocatorImpl prevLocator = null;
            foreach (IAction spAction in m_ActionMngr.Actions)
            {
                // Actions of RPC file type contribute no steps.
                if (spAction.Type == eActionFileType.eActionRpc)
                {
                    continue;
                }
                // Holds a correlation comment step so that the save-param step right after it can
                // be paired with it; it starts empty for each action.
                CorrelationCommentObject curCorrComment = null;
                foreach (IStepInfo curStep in spAction.Steps)
                {
                    // Hidden steps skip the curCorrComment reset at the loop end, so a hidden step
                    // between a comment and its save-param step does not break their pairing.
                    if ((curStep.Flags & ENTRYFLAG_INTERNAL_HIDDEN) == ENTRYFLAG_INTERNAL_HIDDEN) continue;
                    bool isCorrelationComment = false;//for comment we create separate object. if the comment is removed we should remove the object as well 
                    // Html snapshot steps always become snapshot locators; the analyzer's property
                    // collection decides whether they also get the correlatable bit and a property
                    // list.
                    if (curStep.SnapshotType.CompareTo("html") == 0)
                    {
                        // A non-null result is a 2-D array of property rows, read by
                        // ConvertArrayToPropertyCollection.
                        object curProps = spScript4Corr.GetCorrelatablePropsCollection(curStep);
                        if (curProps != null)
                        {
                            Array arr = (Array)curProps;
                            CorrelatableSnapshotObject spCorrObj = new CorrelatableSnapshotObject();
                            spCorrObj.ActionName = spAction.Name;
                            spCorrObj.StepInfo = curStep;
                            spCorrObj.StepType = STEP_TYPE_SNAPSHOT + STEP_TYPE_CORRELATABLE;
                            spCorrObj.RecordSnapshotFileName = curStep.SnapshotFile;
                            spCorrObj.StepName = curStep.Name;
                            string htmlFile, resourceFile, conversionParam;
                            htmlFile = curStep.get_SnapshotFileProperty(eSnapshotFileProp.eSnapShot_HtmlFile);
                            resourceFile = curStep.get_SnapshotFileProperty(eSnapshotFileProp.eSnapShot_ResourceFile);
                            conversionParam = curStep.get_SnapshotFileProperty(eSnapshotFileProp.eSnapShot_ConversionParam);
                            // The replay snapshot name is resolved from the step's html file,
                            // resource file and conversion parameter within this action.
                            spCorrObj.ReplaySnapshotFileName = 
                                m_SnapArchive.GetReplaySnapshotName(htmlFile, resourceFile, conversionParam, spAction.Name);
                            ConvertArrayToPropertyCollection(arr, spCorrObj);
                            curLocator = spCorrObj;
                          
                        }
                        else
                        {
                            SnapshotObjectImpl spSnapObj = new SnapshotObjectImpl();
                            spSnapObj.ActionName = spAction.Name;
                            spSnapObj.StepInfo = curStep;
                            spSnapObj.StepType = STEP_TYPE_SNAPSHOT;
                            spSnapObj.RecordSnapshotFileName = curStep.SnapshotFile;
                            spSnapObj.StepName = curStep.Name;
                            string htmlFile, resourceFile, conversionParam;
                            htmlFile = curStep.get_SnapshotFileProperty(eSnapshotFileProp.eSnapShot_HtmlFile);
                            resourceFile = curStep.get_SnapshotFileProperty(eSnapshotFileProp.eSnapShot_ResourceFile);
                            conversionParam = curStep.get_SnapshotFileProperty(eSnapshotFileProp.eSnapShot_ConversionParam);
                            spSnapObj.ReplaySnapshotFileName = 
                               m_SnapArchive.GetReplaySnapshotName(htmlFile, resourceFile, conversionParam, spAction.Name);
                            curLocator = spSnapObj;
                        }
                    }
                    else
                    {
                        // Non-html steps that the analyzer reports as correlatable get type 16
                        // alone and no snapshot file names.
                        object curProps = spScript4Corr.GetCorrelatablePropsCollection(curStep);
                        if (curProps != null)
                        {
                            //step like Rte that can be correlatable (by extraction pps)
                            //we need to cast it to the correlatable object
                            Array arr = (Array)curProps;
                            CorrelatableObjectImpl spCorrObj = new CorrelatableObjectImpl();
                            spCorrObj.ActionName = spAction.Name;
                            spCorrObj.StepInfo = curStep;
                            spCorrObj.StepType = STEP_TYPE_CORRELATABLE;
                            spCorrObj.StepName = curStep.Name;
                            ConvertArrayToPropertyCollection(arr, spCorrObj);
                            curLocator = spCorrObj;
                        }
                        else if( (curStep.StepName.CompareTo("web_reg_save_param") == 0) 
                            || (curStep.StepName.CompareTo("web_reg_save_param_ex") == 0) 
                            || (curStep.StepName.CompareTo("web_reg_save_param_xpath") == 0) 
                            || (curStep.StepName.CompareTo("web_reg_save_param_regexp") == 0))
                        {
                            // Every save-param step with a non-empty parameter name adds that name
                            // to m_ParameterNames, whether or not it gets a locator below.
                            if (curStep.Data is ICorrelationObjectBase)
                            {
                                string paramName = ((ICorrelationObjectBase)curStep.Data).ParameterName;
                                if (!string.IsNullOrEmpty(paramName))
                                {
                                        m_ParameterNames.Add(paramName);
                                }
                            }
                            // A save-param step becomes an extraction locator only when the
                            // visible step just before it was a correlation comment naming the
                            // same parameter; otherwise it stays out of m_CorrObjects.
                            if (curCorrComment != null)
                            {
                                if (curStep.Data is ICorrelationObjectBase)
                                {
                                    // The step's Data object itself serves as the locator, so it
                                    // must be a StepLocatorImpl as well as an
                                    // ICorrelationObjectBase.
                                    StepLocatorImpl locatorImpl = (StepLocatorImpl)curStep.Data;
                                    string comm = curCorrComment.Comment;
                                    // The name runs from just after the parameter-name tag to the
                                    // next single quote, searched from one character past the
                                    // start. If the tag ends at index 30 and that quote is at 34,
                                    // the name is the four characters at 30 to 33.
                                    int parameterNameStart = comm.IndexOf(CorrelationDefs.CORRELATION_COMMENT_PARAMETER_NAME);
                                    if (parameterNameStart != -1)
                                    {
                                        parameterNameStart += CorrelationDefs.CORRELATION_COMMENT_PARAMETER_NAME.Length;
                                        int parameterNameEnd = comm.IndexOf('\'', parameterNameStart + 1);
                                        if (parameterNameEnd != -1)
                                        {
                                        
                                            string parameterName = comm.Substring(parameterNameStart, parameterNameEnd- parameterNameStart);
                                            if (((ICorrelationObjectBase)locatorImpl).ParameterName.CompareTo(parameterName) == 0)
                                            {
                                                // The comment is linked and added first, so it sits
                                                // directly before its extraction step; comments with
                                                // no matching save-param step never enter the model.
                                                if (curCorrComment != null)
                                                {
                                                    curCorrComment.PrevStep = prevLocator;
                                                    if (prevLocator != null) prevLocator.NextStep = curCorrComment;
                                                    m_CorrObjects.Add(curCorrComment);
                                                    prevLocator = curCorrComment;
                                                }
                                                locatorImpl.ActionName = spAction.Name;
                                                locatorImpl.StepType = STEP_TYPE_EXTRACTION;
                                                locatorImpl.StepName = curStep.Name;
                                                locatorImpl.StepInfo = curStep;
                                                curLocator = locatorImpl;
                                                
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //else its a regular step - check if its a commen step that can contain comment 
                            //Can take correlation comment
                            string stepName = curStep.Name;
                            // A correlation comment's step name starts with the marker plus one of
                            // three prefixes and contains both the original-value and
                            // parameter-name tags. It is only remembered here; the save-param
                            // branch adds it to the model when the pairing matches.
                            if ((stepName.StartsWith(CorrelationDefs.CORRELATION_MARKER + CorrelationDefs.CORRELATION_COMMENT_EXTRACT_DATA_PREFIX)
                                || stepName.StartsWith(CorrelationDefs.CORRELATION_MARKER + CorrelationDefs.CORRELATION_COMMENT_PREFIX)
                                    || stepName.StartsWith(CorrelationDefs.CORRELATION_MARKER + CorrelationDefs.CORRELATION_COMMENT_AUTOMATIC_RULES_PREFIX))
                                    && stepName.Contains(CorrelationDefs.CORRELATION_COMMENT_ORIGINAL_VALUE) && 
                                       stepName.Contains(CorrelationDefs.CORRELATION_COMMENT_PARAMETER_NAME)
                                        )
                            {
                                isCorrelationComment = true;
                                curCorrComment = new CorrelationCommentObject();
                                curCorrComment.ActionName = spAction.Name;
                                curCorrComment.StepName = curStep.Name;
                                curCorrComment.StepInfo = curStep;
                                curCorrComment.StepType = STEP_TYPE_COMMENT;
                                curCorrComment.Comment = curStep.Name;
                            }
                        }
                    }
                    // Appends this step's locator to the chain and list, then clears curLocator so
                    // the next step starts fresh.
                    if (curLocator != null)
                    {
                        curLocator.PrevStep = prevLocator;
                        if (prevLocator != null) prevLocator.NextStep = curLocator;
                        m_CorrObjects.Add(curLocator);
                        prevLocator = curLocator;
                        curLocator = null;
                    }
                    // Only a comment step keeps curCorrComment alive for the following step.
                    if (!isCorrelationComment) curCorrComment = null; 
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Each row holds name, value and policy type in columns 0 to 2; the first row with a null
        /// or empty name ends the read, so rows after it are ignored.
        /// </summary>
        private void ConvertArrayToPropertyCollection( Array arr, CorrelatableObjectImpl Obj)
        {
            int length = arr.GetLength(0);
            for (int i = 0; i < length; i++)
            {
                string propName = (string)arr.GetValue(i, 0);
                if ((propName == null) || (propName.Length <= 0)) return;
                string parameterValue = (string)arr.GetValue(i, 1);
                string policyType = (string)arr.GetValue(i, 2);
                // A policy type string other than the three listed leaves the enum at its default
                // value.
                eCorrelationPropertyType propType = default(eCorrelationPropertyType);
                if (policyType.CompareTo("eCPT_String")== 0)
                    propType = eCorrelationPropertyType.eCPT_String;
                else if(policyType.CompareTo("eCPT_URL") == 0)
                    propType = eCorrelationPropertyType.eCPT_URL;
                else if (policyType.CompareTo("eCPT_XML") == 0)
                    propType = eCorrelationPropertyType.eCPT_XML;
                Obj.AddPropertyToCollection(propName, parameterValue, propType);
            }
        }

        /// <summary>
        /// Registers the step's parameter name if it is new. For correlatable steps, it writes the
        /// updated property values back through the analyzer and marks the action modified;
        /// CorrelatableSnapshotObject is included, since Init passes it as a
        /// CorrelatableObjectImpl.
        /// </summary>
        private void UpdateStep(IStepLocator step)
        {
            if (step is ICorrelationObjectBase)
            {
                string paramName = ((ICorrelationObjectBase)step).ParameterName;
                if (!string.IsNullOrEmpty(paramName) && (!m_ParameterNames.Contains(paramName)))
                {
                        m_ParameterNames.Add(paramName);
                }
            }

            if (step is CorrelatableObjectImpl)
            {
                CorrelatableObjectImpl stepLocator = (CorrelatableObjectImpl)step;
                List<ICorrelatableProperty> updatedValues = new List<ICorrelatableProperty>();
                stepLocator.GetPropertiesCollection(ref updatedValues);
                // With no properties nothing is written and the action is not marked modified.
                if (updatedValues.Count <= 0) return;
                IScriptAnalyzer4CorrelationStudio spScript4Corr = (IScriptAnalyzer4CorrelationStudio)m_ScriptAnalizer;
                if (spScript4Corr == null) return;
                // Each row is a name and its updated value; properties with empty updated values
                // are skipped and filled rows packed at the front. With three properties and the
                // second empty, rows 0 and 1 hold the first and third, and row 2 stays null.
                Array arr =  Array.CreateInstance(typeof(string), updatedValues.Count,2);
                int nUpdated = 0;
                foreach (ICorrelatableProperty prop in updatedValues)
                {
                    //we may have empty strings in collection (which may lead to exceptions while actions saved, don't take such values
                    if (prop.UpdatedValue.Length <= 0) continue;
                    arr.SetValue(prop.Name, nUpdated, 0);
                    arr.SetValue(prop.UpdatedValue, nUpdated, 1);
                    nUpdated++;
                }
                IStepInfo stepInfo = (IStepInfo)stepLocator.StepInfo;
                spScript4Corr.UpdateCorrelatablePropsCollection(stepInfo, arr);
                // The action is found by the locator's action name; if none matches, the analyzer
                // update has still been made but no action is flagged.
                IAction spAction = m_StepUtils.GetActionByName(m_ActionMngr, step.ActionName);
                if (spAction != null) spAction.Modified = 1;
            }
        }

        /// <summary>
        /// Deletes the step from the script by its step ID and, when the model is live, removes it
        /// from the chain, the list and the parameter names.
        /// </summary>
        private void DeleteStep(IStepLocator step)
        {
            IStepInfo stepInfo = (IStepInfo)((StepLocatorImpl)step).StepInfo;
            IAction spAction = m_StepUtils.GetActionByName(m_ActionMngr, step.ActionName);
            // An unknown action name makes the call do nothing, leaving both script and model
            // unchanged.
            if (spAction == null) return;
            IActionData spActionData = (IActionData)spAction;
            spActionData.DeleteStepByID(stepInfo.StepID);
            spAction.Modified = 1;
            if (m_bDataUpdated)
            {
                // Neighbours are joined before the step's own links are cleared, so the chain
                // stays continuous.
                if (step.PrevStep != null) step.PrevStep.NextStep = step.NextStep;
                if (step.NextStep != null) step.NextStep.PrevStep = step.PrevStep;
                step.NextStep = null;
                step.PrevStep = null;
                m_CorrObjects.Remove(step);
                if (step is ICorrelationObjectBase)
                {
                    string paramName = ((ICorrelationObjectBase)step).ParameterName;
                    if (!string.IsNullOrEmpty(paramName))
                    {
                        // List.Remove drops only the first matching entry, so a name stored twice
                        // keeps one copy.
                        m_ParameterNames.Remove(paramName);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts step into the action holding currStep: before it for QUERY_BEFORE (position 0),
        /// after it for any other scope (position 1).
        /// </summary>
        private void AddStep(IStepLocator currStep, eQueryScope eScope, IStepLocator step)
        {
            IStepInfo currStepInfo = (IStepInfo)((StepLocatorImpl)currStep).StepInfo;
            IStepInfo stepInfo = (IStepInfo)((StepLocatorImpl)step).StepInfo;
            
            IAction spAction = m_StepUtils.GetActionByName(m_ActionMngr, currStep.ActionName);
            int position = (eScope == eQueryScope.QUERY_BEFORE) ? 0 : 1;
            
            
            if (spAction != null)
            {
                // A step without StepInfo is new, so its script text is built and parsed into a
                // StepInfo first.
                if (stepInfo == null)
                {
                    IStepInfo newStepInfo = null;
                    string stepStr = null;
                    if (step is CorrelationCommentObject)
                    {

                        // A comment is written as an indented, marker-prefixed line ending in
                        // CRLF, in the form Init recognises by step name; other steps serialise
                        // themselves through IMethodCallPersist.
                        stepStr = "\t\t" + CorrelationDefs.CORRELATION_MARKER
                            + ((CorrelationCommentObject)step).Comment + "\r\n";
                    }
                    else
                    {
                        IMethodCallPersist iStepPersist = (IMethodCallPersist)step;
                        stepStr = iStepPersist.Save("");
                    }
                    m_ScriptAnalizer.ParseStep(stepStr, ref newStepInfo);
                    if (newStepInfo != null)
                    {
                        ((StepLocatorImpl)step).StepInfo = newStepInfo;
                        // The parsed StepInfo is stored on the locator before insertion, so later
                        // deletes and updates can reach the step by its ID.
                        m_StepUtils.AddStepToPosition(spAction, currStepInfo.StepID, newStepInfo, position, 0);
                        // An empty step is then inserted right after the new one when the analyzer
                        // can create it.
                        IScriptAnalyzer2 sa2 = (IScriptAnalyzer2)m_ScriptAnalizer;
                        if (sa2 != null)
                        {
                            IStepInfo stepInfo2 = null;
                            try
                            {
                                sa2.CreateEmptyStep(ref stepInfo2);
                                if (stepInfo2 != null) m_StepUtils.AddStepToPosition(spAction, newStepInfo.StepID, stepInfo2, 1, 0);
                            }
                            catch (Exception)
                            {
                                //for the steps that don't supply run time data failure is expected.
                            }
                        }
                    }
                }
                else
                    m_StepUtils.AddStepToPosition(spAction, currStepInfo.StepID, stepInfo, position, 0);

                // When the model is live, step is spliced into the chain next to currStep and
                // appended to the end of m_CorrObjects. QUERY_ALL therefore lists it after the
                // steps found by Init, while the chain keeps script order.
                if (m_bDataUpdated)
                {
                    if (position == 1)
                    {
                        IStepLocator nextStep = currStep.NextStep;
                        currStep.NextStep = step;
                        step.PrevStep = currStep;
                        step.NextStep = nextStep;
                        if (nextStep != null) nextStep.PrevStep = step;
                        m_CorrObjects.Add(step);
                    }
                    else
                    {
                        IStepLocator prevStep = currStep.PrevStep;
                        currStep.PrevStep = step;
                        step.NextStep = currStep;
                        step.PrevStep = prevStep;
                        if (prevStep != null) prevStep.NextStep = step;
                        m_CorrObjects.Add(step);
                    }
                    // The name is added without a duplicate check.
                    if (step is ICorrelationObjectBase)
                    {
                        string paramName = ((ICorrelationObjectBase)step).ParameterName;
                        if (!string.IsNullOrEmpty(paramName))
                        {
                            m_ParameterNames.Add(paramName);
                        }
                    }
                }
               // The action is flagged as modified even when the new step's text could not be
               // parsed.
               spAction.Modified = 1;
            }
        }

        /// <summary>
        /// Receives the host objects as untyped references and casts them to the interfaces used
        /// here; it must run before RefreshData, which needs the actions manager and analyzer.
        /// </summary>
        public void InitializeSC(ref object pActionsManager, ref object pEventMngr, 
            ref object pScriptAnalyzer, ref object pSnapshotArchive, string bstrScriptPath)
        {
            ActionsManagerPtr = (IActionsManager)pActionsManager;
            SnapshotArchivePtr = (ISnapshotArchive3)pSnapshotArchive;
            ScriptAnalizerPtr = (IScriptAnalyzer)pScriptAnalyzer;
            m_EventManager = (Fire_ICorrelationStudioEvents)pEventMngr;    
        }

        public void RefreshData()
        {
            // Init runs before the flag is set, so AddStep and DeleteStep start tracking the model
            // only once it has been built.
            Init();
            m_bDataUpdated = true;
        }

        public void InvalidateData()
        {
            // Clearing the flag stops AddStep and DeleteStep from touching the emptied model until
            // RefreshData runs again.
            m_CorrObjects.Clear();
            m_ParameterNames.Clear();
            m_bDataUpdated = false;
        }
    }
}

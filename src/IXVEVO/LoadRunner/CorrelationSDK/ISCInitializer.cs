namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface ISCInitializer
    {
        void InitializeSC(ref object pActionsManager, ref object pEventMngr, ref object pScriptAnalyzer,
            ref object pSnapshotArchive, string bstrScriptPath);
        /// <summary>
        /// Collects the script's steps anew.
        /// </summary>
        void RefreshData();
        /// <summary>
        /// Drops the collected steps until the next RefreshData.
        /// </summary>
        void InvalidateData();
    }
}

namespace IXVEVO.LoadRunner.CorrelationSDK
{
    public interface ICorrelatableProperty
    {
        string Name { get; }
        string Value { get; }
        eCorrelationPropertyType Type { get; }
        /// <summary>
        /// Empty until a caller sets it; only a non-empty value is sent by UpdateSteps.
        /// </summary>
        string UpdatedValue { get; set; }
    }
}

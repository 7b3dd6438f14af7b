namespace IXVEVO.LoadRunner.CorrelationSDK
{
    /// <summary>
    /// The parts of a correlation comment step, such as
    /// <c>// Correlation comment: Original value='8f2a' Name='SessionId'</c>.
    /// </summary>
    public static class CorrelationDefs
    {
        public const string CORRELATION_MARKER = "// ";
        public const string CORRELATION_COMMENT_PREFIX = "Correlation comment: ";
        public const string CORRELATION_COMMENT_EXTRACT_DATA_PREFIX = "Extract data comment: ";
        public const string CORRELATION_COMMENT_AUTOMATIC_RULES_PREFIX = "Correlation rule comment: ";
        public const string CORRELATION_COMMENT_ORIGINAL_VALUE = "Original value='";
        public const string CORRELATION_COMMENT_PARAMETER_NAME = "Name='";
    }
}

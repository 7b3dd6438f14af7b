namespace Dorvevia.VersionInfo
{
    // ReSharper disable InconsistentNaming
    internal class BuildInfo   // ReSharper restore InconsistentNaming
    {
        public const string Number = "9409";

        /// <summary>
        /// A private constructor stops anyone from creating an instance, so the class only serves
        /// as a holder for the Number constant.
        /// </summary>
        private BuildInfo() {}
    }
}

using System.Reflection;
using Dorvevia.VersionInfo;

[assembly: AssemblyFileVersion("1.0.0." + BuildInfo.Number)]

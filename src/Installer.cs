using System.Reflection;
using System.Runtime.CompilerServices;
[assembly: AssemblyKeyName("")]

[assembly: AssemblyTitle("IntegritiCS")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Security")]
[assembly: AssemblyProduct("Integriti Client")]
[assembly: AssemblyCopyright("Copyright © Example Security")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("26.0.0.23098")]
[assembly: AssemblyInformationalVersion("26.0.0.23098")]
[assembly: AssemblyFileVersion("26.0.0.23098")]

using System.Reflection;

[assembly: AssemblyVersion("10.0.8378.3168")]
[assembly: AssemblyFileVersion("10.0.8378.3168")]

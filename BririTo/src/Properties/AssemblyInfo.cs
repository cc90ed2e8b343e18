using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("BririTo")]
// Rhino identifies a plug-in by this Guid and refuses to load an assembly without one.
[assembly: Guid("63168559-00ba-4cce-bf53-4aff93ccfd41")]

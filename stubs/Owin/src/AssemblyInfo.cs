// Stand-in for the Owin assembly: its identity, version 1.0.0.0 as Microsoft.Owin asks for.
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]

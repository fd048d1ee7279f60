using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Compiles C# source files into an assembly in memory, referencing the assemblies of the
    /// running application, and finds the types it holds.
    /// </summary>
    public class DynamicCompilerService
    {
        public Assembly CompiledAssembly { get; private set; }

        /// <summary>
        /// Compiles the files; a compile error is thrown with the compiler's messages.
        /// </summary>
        public void Compile(params string[] fileNames)
        {
            var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                {
                    parameters.ReferencedAssemblies.Add(assembly.Location);
                }
            }

            using (var provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromFile(parameters, fileNames);
                if (results.Errors.HasErrors)
                {
                    throw new InvalidOperationException(string.Join(Environment.NewLine,
                        results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString())));
                }
                CompiledAssembly = results.CompiledAssembly;
            }
        }

        public Type[] GetTypesImplementingInterface(Type interfaceType)
        {
            if (CompiledAssembly == null)
            {
                return new Type[0];
            }
            return CompiledAssembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && interfaceType.IsAssignableFrom(t)).ToArray();
        }
    }
}

// Stand-in for Enterprise Library's AssemblerAttribute (Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder):
// names the assembler that builds an object from the configuration element class it is put on.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AssemblerAttribute : Attribute
    {
        public AssemblerAttribute(Type assemblerType)
        {
            AssemblerType = assemblerType;
        }

        public Type AssemblerType { get; private set; }
    }
}

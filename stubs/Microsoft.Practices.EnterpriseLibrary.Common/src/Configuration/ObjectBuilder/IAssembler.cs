// Stand-in for Enterprise Library's IAssembler<TObject, TConfiguration> (Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder):
// builds an object from its configuration element. The project implements it for its providers.
using Microsoft.Practices.ObjectBuilder2;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder
{
    public interface IAssembler<TObject, TConfiguration>
    {
        TObject Assemble(IBuilderContext context, TConfiguration objectConfiguration, IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache);
    }
}

// Stand-in for ObjectBuilder2's IBuilderContext (Microsoft.Practices.ObjectBuilder2): the context of a
// build that Enterprise Library passes to an assembler. The project's assemblers only take it, so it
// declares no members.
namespace Microsoft.Practices.ObjectBuilder2
{
    public interface IBuilderContext
    {
    }
}

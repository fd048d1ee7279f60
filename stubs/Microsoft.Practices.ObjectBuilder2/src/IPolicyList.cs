// Stand-in for ObjectBuilder2's IPolicyList (Microsoft.Practices.ObjectBuilder2): the list a container
// policy creator adds build policies to. The project's only creator adds none, so it declares no members.
namespace Microsoft.Practices.ObjectBuilder2
{
    public interface IPolicyList
    {
    }
}

namespace NorbeVex.Library
{
    /// <summary>
    /// An observer registered with <see cref="Introspection"/>; it receives the events of each
    /// introspection interface it implements.
    /// </summary>
    public interface IIntrospection
    {
    }
}

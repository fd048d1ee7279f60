namespace NorbeVex.EventScheduler.ServiceProxies.Documention
{
    /// <summary>
    /// A leaf of a jsTree JSON tree: { data, attr, state }, the names jsTree reads.
    /// </summary>
    public class JsTreeNode<TData, TAttr, TState>
    {
        public JsTreeNode(TData data, TAttr attr, TState state)
        {
            this.data = data;
            this.attr = attr;
            this.state = state;
        }

        public TData data { get; private set; }

        public TAttr attr { get; private set; }

        public TState state { get; private set; }
    }

    /// <summary>
    /// A node of a jsTree JSON tree with its children: { data, attr, children, state }.
    /// </summary>
    public class JsTreeNode<TData, TAttr, TChildren, TState> : JsTreeNode<TData, TAttr, TState>
    {
        public JsTreeNode(TData data, TAttr attr, TChildren children, TState state)
            : base(data, attr, state)
        {
            this.children = children;
        }

        public TChildren children { get; private set; }
    }
}

#region NameSpace

#endregion NameSpace

namespace NorbeVex.Model
{
    /// <summary>
    /// Gets the fetch action args
    /// </summary>
    public class FetchEventArgs : ActionEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FetchEventArgs"/> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="crrentContextModel">The current context model.</param>
        /// <param name="entityAction">The entity action.</param>
        public FetchEventArgs(string entityIdentifier, BaseEntity crrentContextModel, EntityAction entityAction)
            : base(entityIdentifier, crrentContextModel, entityAction)
        {
        }
    }
}

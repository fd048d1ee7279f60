#region NameSpace

#endregion NameSpace

namespace NorbeVex.Model
{
    /// <summary>
    /// Gets the before entity change status args for create before event
    /// </summary>
    public class CreateEventArgs : ActionEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateEventArgs"/> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="crrentContextModel">The current context model.</param>
        /// <param name="entityAction">The entity action.</param>
        public CreateEventArgs(string entityIdentifier, BaseEntity crrentContextModel, EntityAction entityAction)
            : base(entityIdentifier, crrentContextModel, entityAction)
        {
        }
    }
}

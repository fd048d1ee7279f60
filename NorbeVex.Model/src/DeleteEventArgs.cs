#region NameSpace

#endregion NameSpace

namespace NorbeVex.Model
{
    /// <summary>
    /// Gets the before entity change status args for delete before Event
    /// </summary>
    public class DeleteEventArgs : ActionEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteEventArgs"/> class.
        /// </summary>
        /// <param name="entityIdentifier">Entity identifier.</param>
        /// <param name="crrentContextModel">The current context model.</param>
        /// <param name="entityAction">The entity action.</param>
        public DeleteEventArgs(string entityIdentifier, BaseEntity crrentContextModel, EntityAction entityAction)
            : base(entityIdentifier, crrentContextModel, entityAction)
        {
        }
    }
}

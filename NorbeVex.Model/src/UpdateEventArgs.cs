#region NameSpace

#endregion NameSpace

namespace NorbeVex.Model
{
    /// <summary>
    /// Gets the Edit Action Args
    /// </summary>
    public class UpdateEventArgs : ActionEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateEventArgs"/> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="crrentContextModel">The current context model.</param>
        /// <param name="entityAction">The entity action.</param>
        public UpdateEventArgs(string entityIdentifier, BaseEntity crrentContextModel, EntityAction entityAction)
            : base(entityIdentifier, crrentContextModel, entityAction)
        {
        }
    }
}

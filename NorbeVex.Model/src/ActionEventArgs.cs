#region NameSpace

using System;

#endregion NameSpace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base of the event args raised by the services around an action on an entity
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionEventArgs"/> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="crrentContextModel">The current context model.</param>
        /// <param name="entityAction">The entity action.</param>
        public ActionEventArgs(string entityIdentifier, BaseEntity crrentContextModel, EntityAction entityAction)
        {
            this.EntityIdentifier = entityIdentifier;
            this.CurrentContextModel = crrentContextModel;
            this.EntityAction = entityAction;
        }

        /// <summary>
        /// Gets the entity identifier.
        /// </summary>
        public string EntityIdentifier { get; private set; }

        /// <summary>
        /// Gets the current context model.
        /// </summary>
        public BaseEntity CurrentContextModel { get; private set; }

        /// <summary>
        /// Gets the entity action.
        /// </summary>
        public EntityAction EntityAction { get; private set; }
    }
}

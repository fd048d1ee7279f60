#region Namespace

using System;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Names the entity an entity class stands for. An empty name means the class name; the
    /// attribute is not inherited by derived classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class EntityIdentifierAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        public string Name { get; set; }
    }
}

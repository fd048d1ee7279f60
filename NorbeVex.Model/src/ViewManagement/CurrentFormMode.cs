#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// Modes a form is shown in.
    /// </summary>
    [DataContract]
    [Serializable]
    public enum CurrentFormMode
    {
        /// <summary>
        /// Add mode.
        /// </summary>
        [EnumMember]
        Add,

        /// <summary>
        /// Edit mode.
        /// </summary>
        [EnumMember]
        Edit,

        /// <summary>
        /// Insert mode.
        /// </summary>
        [EnumMember]
        Insert,

        /// <summary>
        /// Update mode.
        /// </summary>
        [EnumMember]
        Update,

        /// <summary>
        /// View mode.
        /// </summary>
        [EnumMember]
        View,

        /// <summary>
        /// Read only mode.
        /// </summary>
        [EnumMember]
        ReadOnly,

        /// <summary>
        /// Preview mode.
        /// </summary>
        [EnumMember]
        Preview
    }
}

#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// Types of the fields of a data view; names in another case share the value.
    /// </summary>
    [DataContract]
    [Serializable]
    public enum FieldType
    {
        /// <summary>
        /// Single line text.
        /// </summary>
        [EnumMember]
        Text,

        /// <summary>
        /// String.
        /// </summary>
        [EnumMember]
        String,

        /// <summary>
        /// Number.
        /// </summary>
        [EnumMember]
        Number,

        /// <summary>
        /// Date.
        /// </summary>
        [EnumMember]
        Date,

        /// <summary>
        /// Date.
        /// </summary>
        date = Date,

        /// <summary>
        /// Date and time.
        /// </summary>
        [EnumMember]
        DateTime,

        /// <summary>
        /// Boolean.
        /// </summary>
        [EnumMember]
        Boolean,

        /// <summary>
        /// Check box.
        /// </summary>
        [EnumMember]
        CheckBox,

        /// <summary>
        /// Radio button.
        /// </summary>
        [EnumMember]
        RadioButton,

        /// <summary>
        /// Radio button list.
        /// </summary>
        [EnumMember]
        RadioList,

        /// <summary>
        /// Drop down.
        /// </summary>
        [EnumMember]
        DropDown,

        /// <summary>
        /// Drop down list.
        /// </summary>
        [EnumMember]
        DropDownList,

        /// <summary>
        /// Editable drop down list.
        /// </summary>
        [EnumMember]
        EditableDropdownList,

        /// <summary>
        /// Pickup list.
        /// </summary>
        [EnumMember]
        PickupList,

        /// <summary>
        /// Pickup list.
        /// </summary>
        PickUpList = PickupList,

        /// <summary>
        /// Pickup list with more than one value.
        /// </summary>
        [EnumMember]
        PickupListMultiple,

        /// <summary>
        /// Multi select pickup list.
        /// </summary>
        [EnumMember]
        MultiSelectPickUpList,

        /// <summary>
        /// Multi select.
        /// </summary>
        [EnumMember]
        Multiselect,

        /// <summary>
        /// Cascade pickup list.
        /// </summary>
        [EnumMember]
        CascadePickupList,

        /// <summary>
        /// Cascade pickup list.
        /// </summary>
        CascadePickUpList = CascadePickupList,

        /// <summary>
        /// Text area.
        /// </summary>
        [EnumMember]
        TextArea,

        /// <summary>
        /// Text area.
        /// </summary>
        Textarea = TextArea,

        /// <summary>
        /// Multi line text.
        /// </summary>
        [EnumMember]
        MultiLineText,

        /// <summary>
        /// Multi line.
        /// </summary>
        [EnumMember]
        Multiline,

        /// <summary>
        /// Single line.
        /// </summary>
        [EnumMember]
        SingleLine,

        /// <summary>
        /// Label.
        /// </summary>
        [EnumMember]
        Label,

        /// <summary>
        /// Entity reference.
        /// </summary>
        [EnumMember]
        Entity,

        /// <summary>
        /// Function.
        /// </summary>
        [EnumMember]
        Function,

        /// <summary>
        /// Multiple choice.
        /// </summary>
        [EnumMember]
        multiple_choice,

        /// <summary>
        /// Single choice.
        /// </summary>
        [EnumMember]
        single_choice
    }
}

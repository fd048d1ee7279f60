using System;
using System.Collections.Generic;

namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// LockScope - Specifies when the attribute shoud be locked/editable
    /// 0 - NotSet = Locking not specified
    /// 1 - List = Once the value is assigned the attribute cannot be edit later.
    /// 2 - Details = Value assigned can be changed.
    /// 3 - DetailsAndList = Same as within Details.
    /// 4 - None - The attribute will be secured but assigened value cannot be kept.        
    /// </summary>
    public enum ColumnScope
    {
        List = 1,
        Details = 2,
        DetailsAndList = 3,
        None = 4,
        /// <summary>
        /// Declared last but valued 0, so default(ColumnScope) and any unassigned field read as
        /// NotSet.
        /// </summary>
        NotSet = 0
    }

    /// <summary>
    /// DisplayAs - Specifies how the attribute should be display in the UI
    /// 0 - DDL = As Drop Down List
    /// 1 - CheckBox - As List of Check Box
    /// 2 - Radio - As List of Radio
    /// 3 - AsItIs = As Text Area
    /// 4 - Date - As Date
    /// </summary>
    public enum DisplayAs
    {
        /// <summary>
        /// Value 0 makes DDL what an unassigned DisplayAs field holds.
        /// </summary>
        DDL = 0,
        CheckBox = 1,
        Radio = 2,
        AsItIs = 3,
        Date = 4,
        PickupList = 5,
        ChildRelation = 6,
        TextBox = 7,
        DatePicker = 8,
        Select = 9,
        MultiSelect = 10
    }

    /// <summary>
    /// GlobalVariableDataTypes
    /// </summary>
    public enum GlobalVariableDataTypes
    {
        /// <summary>
        /// Values are implicit, String = 0 through Decimal = 8; inserting a member shifts every
        /// later number.
        /// </summary>
        String,
        Numeric,
        Bool,
        PlaceHolder,
        Number,
        Dictionary,
        Date,
        Integer,
        Decimal
    }
}

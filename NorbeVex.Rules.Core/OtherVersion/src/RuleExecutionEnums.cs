namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// ActionMode runs the actions, while ValueDumpMode asks values for dump action strings
    /// instead.
    /// </summary>
    public enum ExecutionMode
    {
        ActionMode,
        ValueDumpMode
    }

    public enum ActionMode
    {
        UseActionGiven,

        AddValueToStringList,

        // adds a new row in Datalist
        AddNewRowInDataList,

        // assigns value to data list
        AssignValueToDataList,
        AssignMultiValueToDataList,
        AssignParameterToDataList,
        AssignValueAndRefCodeToDataList,
        AssignObjectItselfToDataList,

        //When a cell has a long grouping string but is required to update a DataList
        LetRuleValueAssignActionString,

        Halt,
    }
}

#region Namespaces


#endregion

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Defines the Filter Field Value Types.
    /// </summary>
    public enum FilterFieldValueType
    {
        /// <summary>
        /// Indicates a static value.
        /// </summary>
        Static = 0,
        /// <summary>
        /// Column
        /// </summary>
        Column=1,

        /// <summary>
        /// Global Variable
        /// </summary>
        GlobalVariable=2,

        /// <summary>
        /// Dynamic Variable. ID of the Related entity.
        /// </summary>
        DynamicVariable=3,
    }
}

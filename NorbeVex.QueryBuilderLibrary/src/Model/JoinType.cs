#region Namespaces


#endregion

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Defines the Join Types.
    /// </summary>
    public enum JoinType
    {
        /// <summary>
        /// Inner Join
        /// </summary>
        InnerJoin = 0,
        /// <summary>
        /// Outer Join
        /// </summary>
        OuterJoin = 1,
        /// <summary>
        /// Left Outer Join
        /// </summary>
        LeftJoin = 2,
        /// <summary>
        /// Right Outer Join
        /// </summary>
        RightJoin = 3
    }
}

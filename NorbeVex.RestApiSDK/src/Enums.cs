/*
 * Enumerations for user search fields, user sort columns, resource types, sort direction and
 * payment modes, each member with an explicit integer value.
 */
namespace NorbeVex.RestApiSDK
{   
    /// <summary>
	/// Search Field Of UserDetails -text Box
	/// </summary>
    public enum UserDetailsSearchField
    {
       
        user_name = 0,
        email = 1,
        both =2
    }



    /// <summary>
    /// sorting for User
    /// </summary>
    public enum UserDetailsSortString
    {
       
        first_name = 0,
        user_id = 1,
        last_name = 2,
        user_name = 3,
        email = 4,
        is_locked = 5
    }

    public enum ResourceTypeConstants
    {
        UI=0,
        BL=1
    }

    public enum SortExpression
    {

        /// <summary>
        /// Descending is 0, so an unset SortExpression defaults to descending.
        /// </summary>
        Decending = 0,

        Ascending = 1
    }

    public enum PaymentModeDTO
    { 
        /// <summary>
        /// An unset PaymentModeDTO defaults to card, since card is 0.
        /// </summary>
        card = 0,
        cash=1,
        manual=2,
        credit=3,

    }
}

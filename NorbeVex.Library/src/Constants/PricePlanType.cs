namespace NorbeVex.Library.Constants
{
    /// <summary>
    /// The account type the tenant form posts (AccountType) as its number.
    /// </summary>
    public enum PricePlanType
    {
        Free = 0,
        Subscription = 1
    }
}

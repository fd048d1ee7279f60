namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    /// <summary>
    /// Postal address of a user, as the directory profile parsers fill it.
    /// </summary>
    public interface IAddressProfile
    {
        string Street { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Zip { get; set; }
        string Country { get; set; }
    }
}

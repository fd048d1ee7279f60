namespace NorbeVex.AuthServer.Extensions.Services
{
    /// <summary>
    /// The authorization server's reply to a profile registration that did not return the new
    /// profile's id.
    /// </summary>
    public class RegistrationStatus
    {
        public bool IsSuccessful { get; set; }

        public string Message { get; set; }
    }
}

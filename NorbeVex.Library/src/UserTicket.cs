namespace NorbeVex.Library
{
    /// <summary>
    /// The ticket of a signed-in user, from which a connection string provider may pick the user's
    /// tenant connection.
    /// </summary>
    public class UserTicket
    {
    }
}

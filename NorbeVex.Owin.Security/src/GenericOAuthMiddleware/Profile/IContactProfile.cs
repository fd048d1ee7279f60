/*
 * Describes a user's contact details as settable strings; secondary mobiles are held as an array,
 * but secondary mails as one string.
 */
namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public interface IContactProfile
    {
        string Email { get; set; }

        string Nationality { get; set; }

        string MailNickName { get; set; }

        string Mobile { get; set; }

        string[] SecondaryMobiles { get; set; }

        string SecondaryMails { get; set; }
        string TelephoneNumber { get; set; }
    }
}

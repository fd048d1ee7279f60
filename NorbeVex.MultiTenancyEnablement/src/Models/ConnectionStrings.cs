/*
 * Carries the server, database and login details a caller sends; TableService connects with
 * DataSource, UserId and Password, then finds the database by InitialCatalog.
 */
using System.Runtime.Serialization;

namespace NorbeVex.MultiTenancyEnablement.Models
{
    [DataContract]
    public class ConnectionStrings
    {
        [DataMember]
        public string DataSource { get; set; }

        [DataMember]
        public string InitialCatalog { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]        
        public bool UseWindowsAuthentication { get; set; }
    }
}

namespace NorbeVex.Model
{
    /// <summary>
    /// Interface ICelloEFContext
    /// </summary>
    public interface ICelloEFContext
    {
        /// <summary>
        /// Gets or sets the privilege.
        /// </summary>
        /// <value>The privilege.</value>
        string Privilege { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        /// <value>The entity identifier.</value>
        string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [apply tenant scope].
        /// </summary>
        /// <value><c>true</c> if [apply tenant scope]; otherwise, <c>false</c>.</value>
        bool ApplyTenantScope { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether [auto tenant isolation].
        /// </summary>
        /// <value><c>true</c> if [auto tenant isolation]; otherwise, <c>false</c>.</value>
        bool AutoTenantIsolation { get; set; }

        /// <summary>
        /// Allows executing a API as privileged
        /// </summary>
        bool ElevatePrivilege { get; set; }
    }
}

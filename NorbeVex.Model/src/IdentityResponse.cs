using System.Collections.Generic;

namespace NorbeVex.Model
{
    /// <summary>
    /// The result of a tenant save step: whether it succeeded, its value (e.g. the new tenant's
    /// code) and the messages of a failure.
    /// </summary>
    public class IdentityResponse<T>
    {
        public bool Status { get; set; }

        public T ResultValue { get; set; }

        public List<string> Messages { get; set; }
    }
}

using System;

namespace NorbeVex.Library.Exceptions
{
    /// <summary>
    /// The details of an exception: its code, where it arose, its source and its severity.
    /// </summary>
    [Serializable]
    public class ExceptionDetails
    {
        public string ExceptionCode { get; set; }

        public string Origin { get; set; }

        public string ExceptionSource { get; set; }

        public ExceptionSeverity Severity { get; set; }
    }
}

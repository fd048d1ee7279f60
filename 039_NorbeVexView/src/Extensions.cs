namespace NorbeVex.View
{
    using System;
    using System.Linq;
    using System.Web.Mvc;

    /// <summary>
    /// Helpers the controllers share for what they answer.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The model state's error messages (or their exceptions' messages), one a line, for a JSON
        /// answer.
        /// </summary>
        public static string ErrorString(ModelStateDictionary modelState)
        {
            if (modelState == null)
            {
                return string.Empty;
            }

            return string.Join(Environment.NewLine, modelState.Values.SelectMany(v => v.Errors)
                .Select(e => !string.IsNullOrEmpty(e.ErrorMessage) ? e.ErrorMessage : e.Exception != null ? e.Exception.Message : string.Empty)
                .Where(m => !string.IsNullOrEmpty(m)));
        }
    }
}

namespace NorbeVex.Library.ValidationHandler
{
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// A posted form that cannot be taken: the field and the message the form shows for it.
    /// </summary>
    [Serializable]
    public class ModelValidationException : Exception
    {
        public ModelValidationException(string key, string message)
            : base(message)
        {
            this.Key = key;
        }

        public string Key { get; private set; }

        public void AddModelError(ModelStateDictionary modelState)
        {
            modelState.AddModelError(this.Key, this.Message);
        }
    }
}

namespace NorbeVex.Notification.Model
{
    using System.Text;

    /// <summary>
    /// A template's text in one locale.
    /// </summary>
    public class LocaleTemplate
    {
        public string TemplateId { get; set; }

        public string LocaleId { get; set; }

        public string LocaleName { get; set; }

        public StringBuilder ContentText { get; set; }

        public string CreatedBy { get; set; }
    }
}

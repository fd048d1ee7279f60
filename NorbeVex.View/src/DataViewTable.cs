/*
 * Writes straight to the view's output writer, with one flag deciding whether any text goes out.
 * Each Start…Section call sets that flag from the form mode and EndSection sets it back, so the
 * calls must pair: a missing End leaves everything after it suppressed. A row is opened by
 * StartTableCell, gets its label cell from AddFieldLabel and is closed by AddFieldContent.
 */
namespace NorbeVex.View
{
    using System.Web;
    using System.Web.Mvc;
    using NorbeVex.Model.ViewManagement;

    /// <summary>
    /// Writes a data view's form as a table into the view: one row per field, its label and its
    /// content. The insert, edit and view sections are written only in their own form mode
    /// (Add/Insert, Edit/Update, View/ReadOnly/Preview), so a page lays out all three and shows one.
    /// </summary>
    public class DataViewTable
    {
        private readonly HtmlHelper html;
        private readonly CurrentFormMode formMode;
        /// <summary>
        /// True outside any section, so rows written between sections always appear.
        /// </summary>
        private bool writing = true;

        public DataViewTable(HtmlHelper html, CurrentFormMode formMode)
        {
            this.html = html;
            this.formMode = formMode;
        }

        public void StartInsertSection() { this.StartSection("insert", this.formMode == CurrentFormMode.Add || this.formMode == CurrentFormMode.Insert); }

        public void EndInsertSection() { this.EndSection(); }

        public void StartEditSection() { this.StartSection("edit", this.formMode == CurrentFormMode.Edit || this.formMode == CurrentFormMode.Update); }

        public void EndEditSection() { this.EndSection(); }

        public void StartViewSection() { this.StartSection("view", this.formMode == CurrentFormMode.View || this.formMode == CurrentFormMode.ReadOnly || this.formMode == CurrentFormMode.Preview); }

        public void EndViewSection() { this.EndSection(); }

        public void StartTableCell(string fieldId)
        {
            this.Write("<tr id=\"row_" + HttpUtility.HtmlAttributeEncode(fieldId) + "\">");
        }

        public void AddFieldLabel(string cssClass, string fieldId, string displayName, bool mandatory)
        {
            // The class, field id and label text are encoded; the mandatory marker is added only
            // when the field is required.
            this.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(cssClass) + "\"><label for=\"" + HttpUtility.HtmlAttributeEncode(fieldId) + "\">"
                + HttpUtility.HtmlEncode(displayName) + "</label>" + (mandatory ? "<span class=\"mandatory\">*</span>" : string.Empty) + "</td>");
        }

        public void AddFieldContent(string fieldId, string content)
        {
            // Content goes out as given, without encoding, and this cell closes the row that
            // StartTableCell opened.
            this.Write("<td id=\"content_" + HttpUtility.HtmlAttributeEncode(fieldId) + "\">" + content + "</td></tr>");
        }

        private void StartSection(string name, bool shown)
        {
            // The flag is set before the opening tag is written, so a hidden section writes
            // nothing at all, not even an empty table.
            this.writing = shown;
            this.Write("<table class=\"dataViewTable " + name + "Section\">");
        }

        private void EndSection()
        {
            this.Write("</table>");
            // The closing tag goes out before the flag resets, so a hidden section's close is
            // suppressed as well.
            this.writing = true;
        }

        private void Write(string text)
        {
            if (this.writing)
            {
                this.html.ViewContext.Writer.Write(text);
            }
        }
    }
}

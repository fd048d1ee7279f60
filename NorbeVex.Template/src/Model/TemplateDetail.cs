#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

#endregion Using Directives

namespace NorbeVex.Template.Model
{
    /// <summary>
    /// Represents the Template object
    /// </summary>

    [DataContract]
    [Serializable]
    public class TemplateDetail
    {
        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The id of the template.</value>

        [DataMember]
        public String TemplateId
        {
            // Empty means new; SaveTemplate then adds and assigns the id.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        /// <value>The ID of the tenant.</value>

        [DataMember]
        public String TenantId
        {
            // Required by SaveTemplate and used in the duplicate-name check.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the template.
        /// </summary>
        /// <value>The template's Name.</value>
        [DataMember]
        public String TemplateName
        {
            // Must be unique within the tenant; SaveTemplate checks this.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template's Description.
        /// </summary>
        /// <value>The template's Description.</value>
        [DataMember]
        public String Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template's Cateogry.
        /// </summary>
        /// <value>The template's Category.</value>
        [DataMember]
        public String Category
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template content text.
        /// </summary>
        /// <value>The content text.</value>
        [DataMember]
        public StringBuilder TemplateContentText
        {
            // A StringBuilder, unlike the string ContentText of LocaleTemplate.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>
        [DataMember]
        public DateTime CreatedOn
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        [DataMember]
        public String CreatedBy
        {
            // Filled with the current user on add when left empty.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>The updated on.</value>
        [DataMember]
        public DateTime? UpdatedOn
        {
            // Nullable, so a template never updated can carry no value.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        /// <value>The updated by.</value>
        [DataMember]
        public String UpdatedBy
        {
            // Filled with the current user on update when left empty.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets a value indicating whether this NorbeVex.Template.Model.TemplateDetail is status.
        /// </summary>
        /// <value><c>true</c> if status; otherwise, <c>false</c>.</value>
        [DataMember]
        public Boolean? Status
        {
            // Nullable; changed through ActivateTemplate and DeActivateTemplate rather than
            // SaveTemplate.
            get;
            set;
        }

        /// <summary>
        /// Gets a collection of localized templates
        /// </summary>
        [DataMember]
        public Dictionary<string, LocaleTemplate> LocaleTemplates
        {
            // Keyed as the DAL returns; null when the template has no locale version in
            // GetTemplates.
            get;
            set;
        }
    }
}

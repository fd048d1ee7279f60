#region Using directives

using System;
using System.Runtime.Serialization;

#endregion Using Directives

namespace NorbeVex.Template.Model
{
    /// <summary>
    /// Serialized both for WCF through DataMember and for binary or remoting through Serializable.
    /// </summary>
    [DataContract]
    [Serializable]
    public class LocaleTemplate
    {
        /// <summary>
        /// Gets or sets the id of the locale template.
        /// </summary>
        /// <value>The id of the locale template.</value>
        [DataMember]
        public String Id
        {
            // Empty or null marks a version not yet stored; SaveLocaleTemplate adds it instead of
            // updating.
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The template id.</value>
        [DataMember]
        public String TemplateId
        {
            // Required by SaveLocaleTemplate.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the id of the locale.
        /// </summary>
        /// <value>The id of the locale.</value>
        [DataMember]
        public String LocaleId
        {
            // Required by SaveLocaleTemplate; LocaleName is not.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the locale.
        /// </summary>
        /// <value>The name of the locale.</value>
        [DataMember]
        public String LocaleName
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the locale template's Description.
        /// </summary>
        /// <value>The locale template's Description.</value>
        [DataMember]
        public String Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Content Text.
        /// </summary>
        /// <value> The Content Text.</value>
        [DataMember]
        public String ContentText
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
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>

        [DataMember]
        public DateTime CreatedOn
        {
            // Non-nullable, so an unset value serializes as DateTime.MinValue.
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
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>The updated on.</value>

        [DataMember]
        public DateTime UpdatedOn
        {
            // Non-nullable, unlike TemplateDetail.UpdatedOn.
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether this NorbeVex.Template.Model.LocaleTemplate is status.
        /// </summary>
        /// <value><c>true</c> if status; otherwise, <c>false</c>.</value>
        [DataMember]
        public Boolean Status
        {
            // Non-nullable, unlike TemplateDetail.Status.
            get;
            set;
        }

    }
}

/*
 * Collects the field definitions of one data view through chained calls, as in the lambda that
 * DataViewConfigExpression.WithFields runs before taking Fields. Add and AddProperty create a
 * field, store it under its id and make it CurrentField, and the other builder calls then edit
 * that field, so they have to follow an Add. WithFieldType and WithPickupListId may replace
 * CurrentField with a pickup-list subclass copy stored back under the same FieldID. Ordinals count
 * up per builder, while field IDs come from a static counter shared by all builders of the same T.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.Configuration
{
    public class DataViewFieldExpression<T> where T : BaseEntity
    {
        #region Data

        private int ViewId { get; set; }

        private String DataViewName { get; set; }

        private String EntityId { get; set; }

        internal Dictionary<String, DataViewFieldMetaData> Fields { get; set; }

        /// <summary>
        /// Created and filled only when the constructor gets a null or empty entityId; otherwise it
        /// stays null.
        /// </summary>
        Dictionary<String, EntityMetaData> EntityMetaDataDetails;
        /// <summary>
        /// Static in a generic class, so each closed type has one counter shared by all its
        /// builders. Two views built with the same T and three fields each get IDs 1 to 3 and 4 to
        /// 6, while a different T counts separately.
        /// </summary>
        private static int autoFieldId = 1;

        /// <summary>
        /// Null until the first Add or AddProperty. The editing methods dereference it, so calling
        /// one of them first throws NullReferenceException.
        /// </summary>
        private DataViewFieldMetaData CurrentField { get; set; }

        private int CurrentOrdinal { get; set; }

        #endregion Data

        #region Ctor
        public DataViewFieldExpression(int viewId, string dataViewName, string entityId)
        {
            this.ViewId = viewId;
            this.DataViewName = dataViewName;
            this.EntityId = entityId;
            // The metadata lookup runs only when entityId is null or empty, and it passes that
            // same value to GetEntityMetadata.
            if (string.IsNullOrEmpty(entityId))
            {
                EntityMetaDataDetails = new Dictionary<string, EntityMetaData>();
               
                EntityMetaData entityMetaData = new CelloConfigurationManager().GetEntityMetadata(entityId);

                if (entityMetaData != null)
                {
                    EntityMetaDataDetails.Add(entityMetaData.EntityIdentifier, entityMetaData);
                }
            }
            Fields = new Dictionary<string, DataViewFieldMetaData>();
            CurrentOrdinal = 1;
        } 

        #endregion Ctor

        #region Add field

        public DataViewFieldExpression<T> Add(Expression<System.Func<T, object>> memberExpression)
        {
            var memberInfo = ReflectionHelper.ToMember(memberExpression);
            // The field id and dictionary key are the member name, so x => x.Name gives "Name".
            // Add throws if that id already exists.
            var fieldId = memberInfo.Name;
            Add(fieldId);
            // The cast fails with InvalidCastException when the lambda names a field rather than a
            // property, after the entry has already been stored. The property's type picks the
            // FieldType, which may swap CurrentField for a pickup-list subclass.
            WithFieldType((FieldType)DataViewUtility.GetFieldType(((PropertyInfo)memberInfo).PropertyType));
            return this;
        }

        public DataViewFieldExpression<T> AddProperty(String propertyName)
        {
            // Unlike Add(String), a repeated name is skipped without an error and CurrentField is
            // left unchanged, so the following With* calls edit the previously current field.
            if (!Fields.ContainsKey(propertyName))
            {
                CurrentField = new DataViewFieldMetaData()
                 {
                     ID = autoFieldId++,
                     FieldID = propertyName,
                     EntityFieldIdentifier = propertyName,
                     PropertyName = propertyName,
                     EntityIdentifier = this.EntityId,
                     DisplayName = String.Empty,
                     Description = String.Empty,
                     FieldType = FieldType.String,
                     RegularExpression = String.Empty,
                     PickupListId = String.Empty,
                     Ordinal = CurrentOrdinal++,
                     IsVisible = true,
                     IsEditable = true,
                     IsMandatory = false,
                     CreatedBy = "Admin",
                     CreatedOn = DateTime.Now
                 };

                Fields.Add(propertyName, CurrentField);
            }

            return this;
        }

        [Obsolete]
        public DataViewFieldExpression<T> WithFieldIdentifier(String fieldId)
        {
            var oldPropName = this.CurrentField.PropertyName;

            // An id equal to the current FieldID passes through unchanged; an id held by another
            // field throws.
            if (!this.CurrentField.FieldID.Equals(fieldId) && Fields.ContainsKey(fieldId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Field [{0}] already added to the dataView [{1}]!", fieldId, DataViewName));
            }
            else if (!Fields.ContainsKey(fieldId))
            {
                // Renames only when the id is free. The entry is re-keyed only when PropertyName
                // is set, and the key removed is that PropertyName, which matches the entry's key
                // for a field from AddProperty that was not yet renamed.
                CurrentField.FieldID = fieldId;
                CurrentField.EntityFieldIdentifier = fieldId;
                if (!string.IsNullOrEmpty(oldPropName))
                {
                    Fields.Remove(oldPropName);
                    Fields.Add(fieldId, CurrentField);
                }
            }

            return this;
        }

        public DataViewFieldExpression<T> WithEntityFieldIdentifier(String entityFieldId)
        {
            this.CurrentField.EntityFieldIdentifier = entityFieldId;

            return this;
        }

        public DataViewFieldExpression<T> Add(String fieldId)
        {
            if (!Fields.ContainsKey(fieldId))
            {
                // A new field starts as a visible, editable, optional String field with empty text
                // settings. ID and Ordinal come from the counters, which then advance: with no
                // WithOrdinal, the third Add gets Ordinal 3.
                CurrentField = new DataViewFieldMetaData()
                {
                    ID = autoFieldId++,
                    FieldID = fieldId,
                    EntityFieldIdentifier = fieldId,
                    EntityIdentifier = this.EntityId,
                    DisplayName = String.Empty,
                    Description = String.Empty,
                    FieldType = FieldType.String,
                    RegularExpression = String.Empty,
                    PickupListId = String.Empty,
                    Ordinal = CurrentOrdinal++,
                    IsVisible = true,
                    IsEditable = true,
                    IsMandatory = false,
                    CreatedBy = "Admin",
                    CreatedOn = DateTime.Now
                };

                Fields.Add(fieldId, CurrentField);
            }
            else
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Field [{0}] already added to the dataView [{1}]!", fieldId, DataViewName));
            }

            return this;
        }

        public DataViewFieldExpression<T> WithProperty(String propertyName)
        {
            CurrentField.PropertyName = propertyName;
            return this;
        }

        /// <summary>
        /// The property the field reads, typed: the field type follows the property's type.
        /// </summary>
        public DataViewFieldExpression<T> WithProperty<TProperty>(String propertyName)
        {
            // The type is set first because WithFieldType may replace CurrentField; WithProperty
            // then names the replacement that is stored in Fields.
            WithFieldType((FieldType)DataViewUtility.GetFieldType(typeof(TProperty)));
            return WithProperty(propertyName);
        }

        public DataViewFieldExpression<T> WithDisplayName(String name)
        {
            CurrentField.DisplayName = name;

            return this;
        }

        public DataViewFieldExpression<T> WithDescription(String description)
        {
            CurrentField.Description = description;
            return this;
        }

        public DataViewFieldExpression<T> WithFieldType(FieldType fieldType)
        {
            this.CurrentField.FieldType = fieldType;

            // The type is written before any swap so the copy carries it. CascadePickupList always
            // makes a new CascadePickupListMetaData, even when the field already is one;
            // PickupList swaps only when the field is not yet a PickupListMetaData.
            if (fieldType == FieldType.CascadePickupList || (fieldType == FieldType.PickupList && !(CurrentField is PickupListMetaData)))
            {
                var dvFMD = CurrentField;

                CurrentField = fieldType == FieldType.CascadePickupList ? (DataViewFieldMetaData)new CascadePickupListMetaData() : new PickupListMetaData();

                // Only the properties FillDataViewFieldMetaData lists are copied. MaxLength,
                // ViewDataName and other unlisted values set before the swap are not carried over,
                // so set them after the field type.
                FillDataViewFieldMetaData(CurrentField, dvFMD);

                this.Fields[CurrentField.FieldID] = CurrentField;
            }
            return this;
        }

        private void FillDataViewFieldMetaData(DataViewFieldMetaData fieldMetaData, DataViewFieldMetaData dataViewFieldMetaData)
        {
            fieldMetaData.ID = dataViewFieldMetaData.ID;
            fieldMetaData.FieldID = dataViewFieldMetaData.FieldID;
            fieldMetaData.EntityFieldIdentifier = dataViewFieldMetaData.EntityFieldIdentifier;
            fieldMetaData.EntityIdentifier = dataViewFieldMetaData.EntityIdentifier;
            fieldMetaData.DisplayName = dataViewFieldMetaData.DisplayName;
            fieldMetaData.Description = dataViewFieldMetaData.Description;
            fieldMetaData.FieldType = dataViewFieldMetaData.FieldType;
            fieldMetaData.RegularExpression = dataViewFieldMetaData.RegularExpression;
            fieldMetaData.PickupListId = dataViewFieldMetaData.PickupListId;
            fieldMetaData.Ordinal = dataViewFieldMetaData.Ordinal;
            fieldMetaData.IsVisible = dataViewFieldMetaData.IsVisible;
            fieldMetaData.IsEditable = dataViewFieldMetaData.IsEditable;
            fieldMetaData.IsMandatory = dataViewFieldMetaData.IsMandatory;
            fieldMetaData.CreatedBy = dataViewFieldMetaData.CreatedBy;
            fieldMetaData.CreatedOn = dataViewFieldMetaData.CreatedOn;
            fieldMetaData.PropertyName = dataViewFieldMetaData.PropertyName;
            fieldMetaData.IsHidden = dataViewFieldMetaData.IsHidden;
            fieldMetaData.DefaultValue = dataViewFieldMetaData.DefaultValue;
        }

        public DataViewFieldExpression<T> WithPickupListId(String pickupListId)
        {
            this.CurrentField.PickupListId = pickupListId;

            // The id is set before the swap so the PickupListMetaData copy carries it; a field
            // that already is a PickupListMetaData is edited in place.
            if (!(CurrentField is PickupListMetaData))
            {
                var dvFMD = CurrentField;

                CurrentField = new PickupListMetaData();

                FillDataViewFieldMetaData(CurrentField, dvFMD);

                this.Fields[CurrentField.FieldID] = CurrentField;
            }

            return this;
        }

        public DataViewFieldExpression<T> WithRegExpression(String regularExpression)
        {
            this.CurrentField.RegularExpression = regularExpression;

            return this;
        }

        public DataViewFieldExpression<T> WithMaxLength(Int32 length)
        {
            this.CurrentField.MaxLength = length;

            return this;
        }

        /// <summary>
        /// Fields added after this one continue from this ordinal, plus one. For example,
        /// WithOrdinal(10) and then Add gives the new field ordinal 11, after which the counter is
        /// 12.
        /// </summary>
        public DataViewFieldExpression<T> WithOrdinal(Int32 ordinal)
        {
            this.CurrentField.Ordinal = ordinal;

            // The next Add uses this value and then increments it, so the next field gets the
            // ordinal after this one.
            CurrentOrdinal = ordinal + 1;

            return this;
        }

        /// <summary>
        /// Clears IsVisible, which is a different flag from the IsHidden flag that Hidden sets;
        /// GenerateConfigXml writes the two as separate attributes.
        /// </summary>
        public DataViewFieldExpression<T> Hide()
        {
            CurrentField.IsVisible = false;

            return this;
        }

        public DataViewFieldExpression<T> NotEditable()
        {
            CurrentField.IsEditable = false;

            return this;
        }

        public DataViewFieldExpression<T> Mandatory()
        {
            CurrentField.IsMandatory = true;

            return this;
        }

        public DataViewFieldExpression<T> WithViewDataName(String viewDataName)
        {
            CurrentField.ViewDataName = viewDataName;

            return this;
        }

        public DataViewFieldExpression<T> Hidden()
        {
            CurrentField.IsHidden = true;

            return this;
        }

        public DataViewFieldExpression<T> WithDefaultValue(String defaultValue)
        {
            CurrentField.DefaultValue = defaultValue;

            return this;
        }
        #endregion Add Field
    }
}

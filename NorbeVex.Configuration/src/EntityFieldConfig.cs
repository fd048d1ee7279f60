using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Entity field configuration fluent class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EntityFieldConfig<T> where T : class
    {
        private string entityId;
        private EntityFieldMetaData currentField;

        internal Dictionary<string, EntityFieldMetaData> Fields = new Dictionary<string, EntityFieldMetaData>();

        private EntityFieldConfig() { }

        /// <summary>
        /// Constructor to initialize entity Id
        /// </summary>
        /// <param name="entityId"></param>
        public EntityFieldConfig(string entityId)
        {
            // The entity identifier is used only in the duplicate-field message.
            this.entityId = entityId;
        }

        /// <summary>
        /// Add field to the entity.
        /// </summary>
        /// <param name="memberExpression"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> Add(Expression<Func<T, object>> memberExpression)
        {
            // The cast below requires the expression to point at a property; a field or method
            // member makes it throw InvalidCastException.
            var memberInfo = ReflectionHelper.ToMember(memberExpression);
            var fieldName = memberInfo.Name;
            currentField = new EntityFieldMetaData
            {
                EntityFieldIdentifier = fieldName,
                Name = fieldName,
                TypeID = DataViewUtility.GetEntityFieldDataType(((PropertyInfo)memberInfo).PropertyType),
                PickupListId = string.Empty,
                ReferenceTableName = string.Empty,
                ReferenceColumnName = string.Empty,
                ReferenceEntityId = string.Empty,
                MappedColumnName = string.Empty,
                ValidationRegEx = string.Empty,
                IsUnique = false
            };
            // Add throws when the property name is already registered, before any WithIdentifier
            // rename can run.
            Add();

            return this;
        }

        /// <summary>
        /// Configure field identifier
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithIdentifier(string identifier)
        {
            // The key must be removed before renaming, because the dictionary holds the field
            // under its old identifier.
            Fields.Remove(currentField.EntityFieldIdentifier);
            currentField.EntityFieldIdentifier = identifier;
            // A rename to an identifier already used throws after the old key has been removed, so
            // the current field is then in no entry.
            Add();

            return this;
        }

        /// <summary>
        /// Field name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithFieldName(string name)
        {
            currentField.Name = name;
            return this;
        }

        /// <summary>
        /// Field Type
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithType(string typeId)
        {
            currentField.TypeID = typeId;
            return this;
        }

        /// <summary>
        /// Field picklist id
        /// </summary>
        /// <param name="pickupListId"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithPickupListId(string pickupListId)
        {
            currentField.PickupListId = pickupListId;
            return this;
        }

        /// <summary>
        /// Field validation regular expression
        /// </summary>
        /// <param name="regularExpression"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithValidationRegularExpression(string regularExpression)
        {
            currentField.ValidationRegEx = regularExpression;
            return this;
        }

        /// <summary>
        /// Mapped column name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithMappedColumnName(string name)
        {
            currentField.MappedColumnName = name;
            return this;
        }

        /// <summary>
        /// Primary key column name of the reference entity.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithReferenceColumnName(string columnName)
        {
            currentField.ReferenceColumnName = columnName;
            return this;
        }

        /// <summary>
        /// Reference entity Schema table name
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithReferenceTableName(string tableName)
        {
            currentField.ReferenceTableName = tableName;
            return this;
        }

        /// <summary>
        /// Primary key column name of the reference entity.
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> WithReferenceEntityId(string entityId)
        {
            currentField.ReferenceEntityId = entityId;
            return this;
        }

        /// <summary>
        /// Unique field
        /// </summary>
        /// <returns></returns>
        public EntityFieldConfig<T> Unique()
        {
            return Unique(true);
        }

        /// <summary>
        /// Unique field
        /// </summary>
        ///<param name="value" type="bool"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> Unique(bool value)
        {
            currentField.IsUnique = value;
            return this;
        }

        /// <summary>
        /// Add field to the entity.
        /// </summary>
        /// <param name="memberExpression"></param>
        /// <param name="fieldDetailFunction"></param>
        /// <returns></returns>
        public EntityFieldConfig<T> Add(Expression<Func<T, object>> memberExpression, Action<EntityFieldMetaData> fieldDetailFunction)
        {
            Add(memberExpression);
            if (fieldDetailFunction != null)
            {
                // The callback gets the stored metadata object itself, so its changes land in
                // Fields, but changing EntityFieldIdentifier here leaves the dictionary key
                // unchanged.
                fieldDetailFunction(currentField);
            }
            return this;
        }

        /// <summary>
        /// Internal Method to add field to the entity field identifiers
        /// </summary>
        /// <returns></returns>
        private EntityFieldConfig<T> Add()
        {
            if (!Fields.ContainsKey(currentField.EntityFieldIdentifier))
            {
                Fields.Add(currentField.EntityFieldIdentifier, currentField);
            }
            else
            {
                // Unlike entities, duplicate fields are rejected with an exception instead of
                // being traced and skipped.
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Field [{0}] already added to the entity [{1}]!", currentField.EntityFieldIdentifier, entityId));
            }
            return this;
        }
    }
}

/*
 * Builds the in-memory description of one data view for entity type T and lets subclasses fill it
 * in fluently. The constructor reads the EntityIdentifierAttribute on T to get the main entity and
 * creates the DataViewMetaData that every protected property reads and writes through, so those
 * properties only work after construction. SetColumns collects fields through a
 * DataViewFieldExpression, fills blank field settings from entity field metadata looked up per
 * entity through CelloConfigurationManager, and stores the result as AvailableFields. SetFeatures
 * replaces the feature list with the codes a callback adds.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// CelloDataView
    /// </summary>
    public class CelloDataView<T> where T : BaseEntity
    {
        #region Properties

        /// <summary>
        /// Features
        /// </summary>
        protected List<string> Features
        {
            get
            {
                // Returns a new list built from MetaData.Features, so adding to the returned list
                // leaves the metadata unchanged; assign the property to replace the features.
                // ToList throws if MetaData.Features is null.
                return MetaData.Features.ToList();
            }
            set
            {
                MetaData.Features = value;
            }
        }

        /// <summary>
        /// DataViewID
        /// </summary>
        protected int Id
        {
            get
            {
                return MetaData.DataView.ID;
            }
            set
            {
                MetaData.DataView.ID = value;
            }
        }

        /// <summary>
        /// DataViewID
        /// </summary>
        protected string DataViewID
        {
            get
            {
                return MetaData.DataView.DataViewID;
            }
            set
            {
                MetaData.DataView.DataViewID = value;
            }
        }

        /// <summary>
        /// Data View Name.
        /// </summary>
        protected string DataViewName
        {
            get
            {
                return MetaData.DataView.Name;
            }
            set
            {
                // Keeps DataView.Name and the metadata's own DataViewName equal, as the
                // constructor started them; DataViewID is not changed by a rename.
                MetaData.DataView.Name = MetaData.DataViewName = value;
            }
        }

        /// <summary>
        /// MainEntity.
        /// </summary>
        protected string MainEntity
        {
            get
            {
                return MetaData.DataView.MainEntity;
            }
            set
            {
                MetaData.DataView.MainEntity = value;
            }
        }

        /// <summary>
        /// Description.
        /// </summary>
        protected string Description
        {
            get
            {
                return MetaData.DataView.Description;
            }
            set
            {
                MetaData.DataView.Description = value;
            }
        }

        /// <summary>
        /// view meta data.
        /// </summary>
        internal DataViewMetaData MetaData { get; private set; }

        /// <summary>
        /// Data view field expressions
        /// </summary>
        private DataViewFieldExpression<T> Columns
        {
            get;
            set;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Creates an instance
        /// </summary>
         public CelloDataView() : this(0, string.Empty) { }

        /// <summary>
        /// Creats an instance
        /// </summary>
        /// <param name="id">DataViewID</param>
        public CelloDataView(int id)
            : this(id, string.Empty)
        { }

        /// <summary>
        /// Creates an instance
        /// </summary>
        /// <param name="id">A unique integer value that identifies a dataview.</param>
        /// <param name="dataViewID">A string identifier, which acts as confiiguration key.</param>
        public CelloDataView(int id, string dataViewID)
        {
            // A null or empty string id falls back to the runtime class name, so a
            // TenantDetailsGrid built with only a numeric id gets DataViewID "TenantDetailsGrid".
            if (string.IsNullOrEmpty(dataViewID))
            {
                dataViewID = this.GetType().Name;
            }

            // T must itself carry an EntityIdentifierAttribute (base classes are not searched);
            // without one the array is empty and indexing [0] throws IndexOutOfRangeException.
            // Subclasses may overwrite MainEntity afterwards.
            string mainEntity = ((EntityIdentifierAttribute)typeof(T).GetCustomAttributes(typeof(EntityIdentifierAttribute), false)[0]).Name;
            // DataViewName, DataView.Name and DataView.DataViewID all start as the same
            // identifier.
            this.MetaData = new DataViewMetaData
            {
                DataViewName = dataViewID,
                DataView = new DataView
                {
                    ID = id,
                    Name = dataViewID,
                    DataViewID = dataViewID,
                    MainEntity = mainEntity
                }
            };
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the dataview columns
        /// </summary>
        /// <param name="expression">LExpression contains dataview fields.</param>
        /// <returns>CelloDataView</returns>
        public CelloDataView<T> SetColumns(System.Action<DataViewFieldExpression<T>> expression)
        {
            // The field expression is created once, on the first call, from Id, DataViewName and
            // MainEntity as they stand at that moment; later calls reuse and extend it, so those
            // properties must be set before the first SetColumns.
            if (Columns == null) Columns = new DataViewFieldExpression<T>(Id, DataViewName, MainEntity);

            // The callback adds fields to the expression; the keys of its Fields are matched
            // against entity field identifiers in the next step.
            expression(Columns);

            // Defaults are written into the field objects before the field set is stored. A second
            // SetColumns call runs this again over all fields, but values set earlier are kept
            // because only blank settings are filled.
            this.FillDataViewFieldMetaDataDefaultValues(Columns.Fields);
            this.MetaData.AvailableFields = Columns.Fields;

            return this;
        }

        /// <summary>
        /// Frills the data view field meta data default values.
        /// </summary>
        /// <param name="dataViewFieldMetaDataDetails">The data view field meta data details.</param>
        private void FillDataViewFieldMetaDataDefaultValues(Dictionary<string, DataViewFieldMetaData> dataViewFieldMetaDataDetails)
        {
            // Null here means no entity metadata was found, and the check below then leaves every
            // field as configured.
            Dictionary<string, Model.DataManagement.EntityFieldMetaData> entityFieldMetaDataDetails = this.GetEntityFieldMetaDataDetails(dataViewFieldMetaDataDetails.Values.ToList());

            if (entityFieldMetaDataDetails == null || entityFieldMetaDataDetails.Count < 1) return;

            // Fields whose key has no entity metadata are left untouched. For the rest, an
            // explicit regex, display name, pickup list or nonzero MaxLength from the column setup
            // wins over the entity value.
            foreach (var d in dataViewFieldMetaDataDetails)
            {
                if (entityFieldMetaDataDetails.ContainsKey(d.Key))
                {
                    var fieldMetaData = entityFieldMetaDataDetails[d.Key];
                    if (string.IsNullOrEmpty(d.Value.RegularExpression))
                    {
                        d.Value.RegularExpression = fieldMetaData.ValidationRegEx;
                    }

                    if (string.IsNullOrEmpty(d.Value.DisplayName))
                    {
                        // Falls back to the field key when the entity field has no name, e.g. key
                        // Tenant_Website with an unnamed entity field gets display name
                        // Tenant_Website.
                        d.Value.DisplayName = string.IsNullOrEmpty(fieldMetaData.Name) ? d.Key : fieldMetaData.Name;
                    }

                    if (string.IsNullOrEmpty(d.Value.PickupListId))
                    {
                        d.Value.PickupListId = fieldMetaData.PickupListId;
                    }

                    // Zero counts as unset, so an explicit MaxLength of 0 is replaced by the
                    // entity field's length.
                    if (d.Value.MaxLength == 0)
                    {
                        d.Value.MaxLength = fieldMetaData.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the entity field meta data details.
        /// </summary>
        /// <param name="dataViewFieldMetaDataDetails">dataview field meta data details</param>
        private Dictionary<string, Model.DataManagement.EntityFieldMetaData> GetEntityFieldMetaDataDetails(List<Model.ViewManagement.DataViewFieldMetaData> dataViewFieldMetaDataDetails)
        {
            // Groups field IDs by entity identifier so the configuration manager is asked once per
            // entity, not once per field; e.g. four fields from User and one from Address give two
            // lookups.
            Dictionary<string, List<string>> fieldIdsDictionary = new Dictionary<string, List<string>>();

            foreach (Model.ViewManagement.DataViewFieldMetaData dataViewFieldMetaData in dataViewFieldMetaDataDetails)
            {
                if (fieldIdsDictionary.ContainsKey(dataViewFieldMetaData.EntityIdentifier))
                {
                    fieldIdsDictionary[dataViewFieldMetaData.EntityIdentifier].Add(dataViewFieldMetaData.FieldID);
                }
                else
                {
                    fieldIdsDictionary.Add(dataViewFieldMetaData.EntityIdentifier, new List<string>() { dataViewFieldMetaData.FieldID });
                }
            }

            List<Model.DataManagement.EntityFieldMetaData> entityFieldMetaDataDetails = new List<Model.DataManagement.EntityFieldMetaData>();

            CelloConfigurationManager celloConfigManager = new CelloConfigurationManager();

            foreach (KeyValuePair<string, List<string>> item in fieldIdsDictionary)
            {
                Dictionary<string, Model.DataManagement.EntityFieldMetaData> entityFieldMetaDataDetail = celloConfigManager.GetEntityFieldMetaDataDetails(item.Value, item.Key);

                // Entities with no metadata are skipped and add nothing.
                if (entityFieldMetaDataDetail != null && entityFieldMetaDataDetail.Count > 0)
                {
                    entityFieldMetaDataDetails.AddRange(entityFieldMetaDataDetail.Values.ToList());
                }
            }

            // Null instead of an empty dictionary when nothing was found; the caller checks for
            // both.
            if (entityFieldMetaDataDetails.Count <= 0)
            {
                return null;
            }

            // ToDictionary throws ArgumentException if two returned entries share an
            // EntityFieldIdentifier.
            return entityFieldMetaDataDetails.ToDictionary(x => x.EntityFieldIdentifier, y => y);
        }

        /// <summary>
        /// Sets data view features.
        /// </summary>
        /// <param name="featureExpression">Contains features which are having access to this dataview.</param>
        /// <returns>CelloDataView</returns>
        public CelloDataView<T> SetFeatures(System.Action<FluentList<string>> featureExpression)
        {
            // The callback fills a fresh list, so each call replaces earlier features instead of
            // adding to them.
            FluentList<string> featureCodes = new FluentList<string>();

            featureExpression(featureCodes);

            this.Features = featureCodes;

            return this;
        }
        #endregion
    }
}

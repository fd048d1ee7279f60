/*
 * Registers data view definitions in an in-memory map keyed by data view ID string, fed from
 * fluent calls, from CelloDataView subclasses given by type or found by an assembly scan, and from
 * an XML document. The fluent Add overloads set CurrentDataViewId, and WithMainEntity, WithName,
 * WithDescription and WithFields then edit that view, so each chain has to start with an Add.
 * WithFields hands a DataViewFieldExpression to the caller's lambda and stores the fields it
 * collected. GenerateConfigXml writes the map back out in the element layout ReadFromXml reads,
 * though not every value survives the round trip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using NorbeVex.Configuration.Helper;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.Configuration
{
    public class DataViewConfigExpression
    {
        #region Data
        
        /// <summary>
        /// Keyed by the DataViewID string. The Add paths also keep the numeric DataView.ID unique
        /// across entries, but ReadFromXml checks only the key.
        /// </summary>
        internal Dictionary<String, DataViewMetaData> Views { get; set; }

        /// <summary>
        /// Set by each successful Add and never by ReadFromXml. The With* methods index Views with
        /// it, so calling one before any Add passes a null key and the dictionary throws
        /// ArgumentNullException.
        /// </summary>
        private String CurrentDataViewId { get; set; }

        #endregion Data

        #region Ctor
        public DataViewConfigExpression()
        {
            Views = new Dictionary<string, DataViewMetaData>();
        }

        #endregion Ctor

        #region AddDataView
        public DataViewConfigExpression Add<T>(int id, String dataViewID) where T : BaseEntity
        {
            // Reads only an EntityIdentifierAttribute declared on T itself, since inherit is
            // false. If T has none, nothing is added and CurrentDataViewId keeps pointing at the
            // previous view, so the following With* calls edit that view instead.
            var attributes = typeof(T).GetCustomAttributes(typeof(EntityIdentifierAttribute), false);
            if (attributes != null && attributes.Count() > 0)
            {
                var entityName = (attributes[0] as EntityIdentifierAttribute).Name;
                this.Add(id, dataViewID, entityName);
            }

            return this;
        }

        public DataViewConfigExpression Add(int id, String dataViewID, String entityId)
        {
            // A view is rejected if either its string key or its numeric ID is taken. For example,
            // Add(5, "Orders", ...) after Add(5, "Customers", ...) throws even though the keys
            // differ.
            if (!Views.ContainsKey(dataViewID) &&
                !Views.Any(v => v.Value.DataView.ID == id))
            {
                // Name starts equal to the key and Description starts empty; WithName and
                // WithDescription overwrite them later.
                var metaData = new DataViewMetaData()
                {
                    DataViewName = dataViewID,
                    DataView = new DataView()
                    {
                        DataViewID = dataViewID,
                        ID = id,
                        Name = dataViewID,
                        Description = String.Empty,
                        MainEntity = entityId
                    }
                };

                Views.Add(dataViewID, metaData);
                CurrentDataViewId = dataViewID;
            }
            else
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "DataView [{0}] already added to the system!", dataViewID));
            }

            return this;
        }

        #endregion AddDataView

        #region WithMainEntity

        public DataViewConfigExpression WithMainEntity(String entityId)
        {
            // Changes only the view's main entity. Fields already built by WithFields keep the
            // EntityIdentifier they were created with, so call this before WithFields.
            this.Views[this.CurrentDataViewId].DataView.MainEntity = entityId;

            return this;
        }

        #endregion WithMainEntity

        #region WithDisplayMainEntity

        public DataViewConfigExpression WithName(String displayName)
        {
            // Sets both DataViewName and DataView.Name, while the dictionary key and DataViewID
            // stay as given to Add. GenerateConfigXml writes Name from DataViewID, so this display
            // name is not saved to XML.
            this.Views[this.CurrentDataViewId].DataViewName = this.Views[this.CurrentDataViewId].DataView.Name = displayName;

            return this;
        }

        #endregion WithDisplayMainEntity

        #region WithDescription

        public DataViewConfigExpression WithDescription(String description)
        {
            this.Views[this.CurrentDataViewId].DataView.Description = description;

            return this;
        }

        #endregion WithDescription

        #region AddFields

        public DataViewConfigExpression WithFields<T>(Action<DataViewFieldExpression<T>> fieldExpression) where T : BaseEntity
        {
            // The builder gets the view's numeric ID, its key and its current main entity; it
            // stamps that entity on every field it creates.
            var expression = new DataViewFieldExpression<T>(this.Views[this.CurrentDataViewId].DataView.ID, this.CurrentDataViewId, this.Views[this.CurrentDataViewId].DataView.MainEntity);
            fieldExpression.Invoke(expression);
            // Replaces any earlier field set for this view rather than merging with it, so a
            // second WithFields call on the same view discards the first call's fields.
            this.Views[this.CurrentDataViewId].AvailableFields = expression.Fields;

            return this;
        }

        #endregion AddFields

        #region Add CelloDataView

        /// <summary>
        /// Adds the specified CelloDataView.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public DataViewConfigExpression Add<T, E>() where T : CelloDataView<E> , new() where E : BaseEntity
        {
            T view = new T();
            this.Add<E>(view);
            return this;
        }

        /// <summary>
        /// Adds data views to the system from the assembly of <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="E"></typeparam>
        /// <returns></returns>
        public DataViewConfigExpression AddFromAssemblyOf<T, E>() where T : CelloDataView<E> where E : BaseEntity
        {
            // Only T's assembly is used, and every matching view type in it is registered, not
            // just T. E serves only the constraint.
            return AddFromAssembly(typeof(T).Assembly);
        }

        /// <summary>
        /// Adds data views from the specicified assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        public DataViewConfigExpression AddFromAssembly(Assembly assembly)
        {
            // Matching is left to ReflectionHelper.InheritsOrImplements against the open generic
            // CelloDataView<>. GetTypes loads every type, so an assembly with a type that cannot
            // load throws ReflectionTypeLoadException here.
            var viewTypes = assembly.GetTypes().Where(t => ReflectionHelper.InheritsOrImplements(t, typeof(CelloDataView<>)));
            if (viewTypes != null && viewTypes.Count() > 0)
            {
                foreach (var vt in viewTypes)
                {
                    // Takes the entity type from the direct base class. Each matched type
                    // therefore has to derive immediately from a closed CelloDataView<E>.
                    var eType = vt.BaseType.GetGenericArguments()[0];
                    // Needs a public parameterless constructor, so an abstract or open generic
                    // matched type makes CreateInstance throw.
                    var instance = System.Activator.CreateInstance(vt);

                    // Without BindingFlags.Public this lookup sees only non-public instance
                    // methods named Add, which here is the private Add<E> overload; a second
                    // non-public Add would make GetMethod throw AmbiguousMatchException. A
                    // duplicate view throws inside Invoke, wrapped in TargetInvocationException,
                    // and views registered earlier in the loop stay in Views.
                    GetType().GetMethod("Add", 
                        BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance)
                    .MakeGenericMethod(eType)
                    .Invoke(this, new object[] { instance });
                }
            }

            return this;
        }

        /// <summary>
        /// Adds the specified CelloDataView.
        /// </summary>
        /// <typeparam name="E"></typeparam>
        /// <param name="view">The view.</param>
        private void Add<E>(CelloDataView<E> view) where E : BaseEntity
        {
            // Same two-way uniqueness check as the public Add: both the view's DataViewID and its
            // numeric ID must be new.
            if (!Views.ContainsKey(view.MetaData.DataView.DataViewID) &&
                !Views.Any(v => v.Value.DataView.ID == view.MetaData.DataView.ID))
            {
                // Stores the view's MetaData under its DataViewID and makes it current, so With*
                // calls after Add<T, E> edit this view.
                Views.Add(view.MetaData.DataView.DataViewID, view.MetaData);
                CurrentDataViewId = view.MetaData.DataView.DataViewID;
            }
            else
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "DataView [{0}] already added to the system!", view.MetaData.DataView.DataViewID));
            }
        }

        #endregion Add CelloDataView
        #region Convert Xml to DataViewMetaDataExpression and Vice Versa

        /// <summary>
        /// Reads the configuration from xml.
        /// </summary>
        /// <param name="xmlContent">Content of the XML.</param>
        /// <returns></returns>
        public DataViewConfigExpression ReadFromXml(String xmlContent)
        {
            // The XPath below is relative to the document node, so the root element must be
            // DataViewConfiguration or no view is read.
            XmlDocument root = CelloConfigurationHelper.LoadXml(xmlContent);
            XmlNodeList dataViewNodeList = root.SelectNodes("DataViewConfiguration/DataViews/DataView");

            if (dataViewNodeList != null && dataViewNodeList.Count > 0)
            {
                foreach (XmlElement dataViewElement in dataViewNodeList)
                {
                    // The metadata is added to Views only after all of its fields parse. A failure
                    // partway through leaves earlier DataView elements registered and this one
                    // absent.
                    DataViewMetaData currentDataViewMetaData = new DataViewMetaData();
                    currentDataViewMetaData.DataView = new DataView();

                    //Fill Data View Details
                    currentDataViewMetaData.DataView.DataViewID = dataViewElement.GetAttribute("Name");
                    // The Name attribute feeds the key, DataViewID and both display names. This
                    // mirrors GenerateConfigXml, which writes Name from DataViewID.
                    currentDataViewMetaData.DataView.Name = dataViewElement.GetAttribute("Name");
                    currentDataViewMetaData.DataViewName = dataViewElement.GetAttribute("Name");
                    // GetAttribute returns an empty string for a missing attribute, so a DataView
                    // without ID fails here with FormatException. Parsing uses the invariant
                    // culture, so "12" gives 12 under any current culture.
                    currentDataViewMetaData.DataView.ID = Int32.Parse(dataViewElement.GetAttribute("ID"), NumberStyles.Integer, CultureInfo.InvariantCulture);
                    currentDataViewMetaData.DataView.Description = dataViewElement.GetOptionalAttribute("Description");
                    currentDataViewMetaData.DataView.MainEntity = dataViewElement.GetAttribute("MainEntity");

                    XmlNodeList featureElementList = dataViewElement.SelectNodes("Features/Feature");
                    if (featureElementList != null)
                    {
                        List<String> list = new List<string>();
                        foreach (XmlElement featureElement in featureElementList)
                        {
                            list.Add(featureElement.InnerText);
                        }
                        currentDataViewMetaData.Features = list.ToArray();
                    }
                    //Fill Field details
                    XmlNodeList fieldNodeList = dataViewElement.SelectNodes("Fields/Field");
                    if (fieldNodeList != null)
                    {
                        // Created fresh for each view and keyed by FieldId. A repeated FieldId
                        // within one view makes Dictionary.Add throw ArgumentException.
                        currentDataViewMetaData.AvailableFields = new Dictionary<string, DataViewFieldMetaData>();
                        foreach (XmlElement fieldElement in fieldNodeList)
                        {
                            // Enum.Parse is case-sensitive and throws ArgumentException for a
                            // missing or unknown name, so FieldType is effectively required.
                            FieldType fieldType = (FieldType)Enum.Parse(typeof(FieldType), fieldElement.GetAttribute("FieldType"));

                            // FieldType picks the metadata class: CascadePickupList adds
                            // ControlFieldId, PickupList adds IsMultiLine, and every other type
                            // uses DataViewFieldMetaData. Each branch sets the field's ID to the
                            // view's numeric ID and its EntityIdentifier to the view's MainEntity.
                            if (fieldType.Equals(FieldType.CascadePickupList))
                            {
                                // Flags and numbers pass through GetOptionalAttribute with their
                                // type and then through Boolean.Parse or Int32.Parse. Whatever
                                // that helper returns for an absent attribute must therefore
                                // parse.
                                currentDataViewMetaData.AvailableFields.Add(fieldElement.GetAttribute("FieldId"), new CascadePickupListMetaData()
                                {
                                    EntityFieldIdentifier = fieldElement.GetAttribute("EntityFieldIdentifier"),
                                    EntityIdentifier = currentDataViewMetaData.DataView.MainEntity,
                                    FieldID = fieldElement.GetAttribute("FieldId"),
                                    FieldType = (FieldType)Enum.Parse(typeof(FieldType), fieldElement.GetAttribute("FieldType")),
                                    ID = currentDataViewMetaData.DataView.ID,
                                    IsEditable = Boolean.Parse(fieldElement.GetOptionalAttribute("IsEditable", typeof(Boolean))),
                                    IsExtendedField = Boolean.Parse(fieldElement.GetOptionalAttribute("IsExtendedField", typeof(Boolean))),
                                    IsFixed = Boolean.Parse(fieldElement.GetOptionalAttribute("IsFixed", typeof(Boolean))),
                                    IsMandatory = Boolean.Parse(fieldElement.GetOptionalAttribute("IsMandatory", typeof(Boolean))),
                                    IsVisible = Boolean.Parse(fieldElement.GetOptionalAttribute("IsVisible", typeof(Boolean))),
                                    MaxLength = Int32.Parse(fieldElement.GetOptionalAttribute("MaxLength", typeof(Int32)), NumberStyles.Integer, CultureInfo.InvariantCulture),
                                    Ordinal = Int32.Parse(fieldElement.GetOptionalAttribute("Ordinal", typeof(Int32)), NumberStyles.Integer, CultureInfo.InvariantCulture),
                                    PickupListId = fieldElement.GetOptionalAttribute("PickupListId"),
                                    RegularExpression = fieldElement.GetOptionalAttribute("RegularExpression"),
                                    DisplayName = fieldElement.GetAttribute("DisplayName"),
                                    Description = fieldElement.GetOptionalAttribute("Description"),
                                    RequiredFieldErrorMessage = fieldElement.GetOptionalAttribute("RequiredFieldErrorMessage"),
                                    RegularExpressionErrorMessage = fieldElement.GetOptionalAttribute("RegularExpressionErrorMessage"),
                                    IsHidden = Boolean.Parse(fieldElement.GetOptionalAttribute("IsHidden", typeof(Boolean))),
                                    DefaultValue = fieldElement.GetOptionalAttribute("DefaultValue"),
                                    ControlFieldId = fieldElement.GetAttribute("ControlFieldId")

                                });
                            }
                            else if (fieldType.Equals(FieldType.PickupList))
                            {
                                currentDataViewMetaData.AvailableFields.Add(fieldElement.GetAttribute("FieldId"), new PickupListMetaData()
                                {
                                    EntityFieldIdentifier = fieldElement.GetAttribute("EntityFieldIdentifier"),
                                    EntityIdentifier = currentDataViewMetaData.DataView.MainEntity,
                                    FieldID = fieldElement.GetAttribute("FieldId"),
                                    FieldType = (FieldType)Enum.Parse(typeof(FieldType), fieldElement.GetAttribute("FieldType")),
                                    ID = currentDataViewMetaData.DataView.ID,
                                    IsEditable = Boolean.Parse(fieldElement.GetOptionalAttribute("IsEditable", typeof(Boolean))),
                                    IsExtendedField = Boolean.Parse(fieldElement.GetOptionalAttribute("IsExtendedField", typeof(Boolean))),
                                    IsFixed = Boolean.Parse(fieldElement.GetOptionalAttribute("IsFixed", typeof(Boolean))),
                                    IsMandatory = Boolean.Parse(fieldElement.GetOptionalAttribute("IsMandatory", typeof(Boolean))),
                                    IsVisible = Boolean.Parse(fieldElement.GetOptionalAttribute("IsVisible", typeof(Boolean))),
                                    MaxLength = Int32.Parse(fieldElement.GetOptionalAttribute("MaxLength", typeof(Int32)), NumberStyles.Integer, CultureInfo.InvariantCulture),
                                    Ordinal = Int32.Parse(fieldElement.GetOptionalAttribute("Ordinal", typeof(Int32)), NumberStyles.Integer, CultureInfo.InvariantCulture),
                                    PickupListId = fieldElement.GetOptionalAttribute("PickupListId"),
                                    RegularExpression = fieldElement.GetOptionalAttribute("RegularExpression"),
                                    DisplayName = fieldElement.GetAttribute("DisplayName"),
                                    Description = fieldElement.GetOptionalAttribute("Description"),
                                    RequiredFieldErrorMessage = fieldElement.GetOptionalAttribute("RequiredFieldErrorMessage"),
                                    RegularExpressionErrorMessage = fieldElement.GetOptionalAttribute("RegularExpressionErrorMessage"),
                                    IsHidden = Boolean.Parse(fieldElement.GetOptionalAttribute("IsHidden", typeof(Boolean))),
                                    DefaultValue = fieldElement.GetOptionalAttribute("DefaultValue"),
                                    IsMultiLine = Boolean.Parse(fieldElement.GetOptionalAttribute("IsMultiLine", typeof(Boolean)))
                                });
                            }
                            else
                            {
                                currentDataViewMetaData.AvailableFields.Add(fieldElement.GetAttribute("FieldId"), new DataViewFieldMetaData()
                                {
                                    EntityFieldIdentifier = fieldElement.GetAttribute("EntityFieldIdentifier"),
                                    EntityIdentifier = currentDataViewMetaData.DataView.MainEntity,
                                    FieldID = fieldElement.GetAttribute("FieldId"),
                                    FieldType = (FieldType)Enum.Parse(typeof(FieldType), fieldElement.GetAttribute("FieldType")),
                                    ID = currentDataViewMetaData.DataView.ID,
                                    IsEditable = Boolean.Parse(fieldElement.GetOptionalAttribute("IsEditable", typeof(Boolean))),
                                    IsExtendedField = Boolean.Parse(fieldElement.GetOptionalAttribute("IsExtendedField", typeof(Boolean))),
                                    IsFixed = Boolean.Parse(fieldElement.GetOptionalAttribute("IsFixed", typeof(Boolean))),
                                    IsMandatory = Boolean.Parse(fieldElement.GetOptionalAttribute("IsMandatory", typeof(Boolean))),
                                    IsVisible = Boolean.Parse(fieldElement.GetOptionalAttribute("IsVisible", typeof(Boolean))),
                                    MaxLength = Int32.Parse(fieldElement.GetOptionalAttribute("MaxLength", typeof(Int32)), NumberStyles.Integer, CultureInfo.InvariantCulture),
                                    Ordinal = Int32.Parse(fieldElement.GetOptionalAttribute("Ordinal", typeof(Int32)), NumberStyles.Integer, CultureInfo.InvariantCulture),
                                    PickupListId = fieldElement.GetOptionalAttribute("PickupListId"),
                                    RegularExpression = fieldElement.GetOptionalAttribute("RegularExpression"),
                                    DisplayName = fieldElement.GetAttribute("DisplayName"),
                                    Description = fieldElement.GetOptionalAttribute("Description"),
                                    RequiredFieldErrorMessage = fieldElement.GetOptionalAttribute("RequiredFieldErrorMessage"),
                                    RegularExpressionErrorMessage = fieldElement.GetOptionalAttribute("RegularExpressionErrorMessage"),
                                    IsHidden = Boolean.Parse(fieldElement.GetOptionalAttribute("IsHidden", typeof(Boolean))),
                                    DefaultValue = fieldElement.GetOptionalAttribute("DefaultValue")

                                });
                            }
                        }
                    }

                    // Keyed by the Name attribute. Dictionary.Add throws on a name already in
                    // Views, including views added fluently before this call, but no numeric ID
                    // clash is checked here.
                    Views.Add(currentDataViewMetaData.DataViewName, currentDataViewMetaData);
                }
            }

            // Add dataviews to features automatically.
            CelloConfigurator.AddDataViewsToFeatures();
            return this;
        }

        /// <summary>
        /// Generates the configuration XML.
        /// </summary>
        /// <returns></returns>
        public String GenerateConfigXml()
        {
            // Builds the layout ReadFromXml expects: a DataViewConfiguration root holding
            // DataViews, with one DataView element per entry of Views.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DataViewConfiguration");
            XmlElement dataViewNodes = doc.CreateElement("DataViews");
            root.AppendChild(dataViewNodes);
            doc.AppendChild(root);

            foreach (KeyValuePair<string, DataViewMetaData> view in Views)
            {
                XmlElement dataView = doc.CreateElement("DataView");
                // Written with the invariant culture, so Int32.Parse in ReadFromXml reads it back
                // the same under any current culture.
                dataView.SetAttribute("ID", view.Value.DataView.ID.ToString(CultureInfo.InvariantCulture));
                // Name comes from DataViewID, so reading the XML back gives a view whose Name
                // equals its ID, whatever WithName had set.
                dataView.SetAttribute("Name", view.Value.DataView.DataViewID);
                dataView.SetAttribute("MainEntity", view.Value.DataView.MainEntity);
                dataView.SetOptionalAttribute("Description", view.Value.DataView.Description);

                // Features and Fields elements are written even when empty. A view with no
                // features therefore reads back with an empty Features array.
                XmlElement featuresNode = doc.CreateElement("Features");
                dataView.AppendChild(featuresNode);

                if (view.Value.Features != null && view.Value.Features.Count > 0)
                {
                    foreach (String feature in view.Value.Features)
                    {
                        XmlElement featureNode = doc.CreateElement("Feature");
                        featureNode.InnerText = feature;
                        featuresNode.AppendChild(featureNode);
                    }
                }

                XmlElement fieldsNode = doc.CreateElement("Fields");
                dataView.AppendChild(fieldsNode);

                if (view.Value.AvailableFields != null && view.Value.AvailableFields.Count > 0)
                {
                    foreach (KeyValuePair<string, DataViewFieldMetaData> field in view.Value.AvailableFields)
                    {
                        XmlElement fieldNode = doc.CreateElement("Field");
                        fieldNode.SetAttribute("EntityFieldIdentifier", field.Value.EntityFieldIdentifier);
                        // EntityId and DataViewId are written for each field, but ReadFromXml
                        // reads neither. On reading, the entity comes from the view's MainEntity
                        // and the field ID from the view's ID.
                        fieldNode.SetAttribute("EntityId", field.Value.EntityIdentifier);
                        fieldNode.SetAttribute("FieldId", field.Value.FieldID);
                        fieldNode.SetAttribute("DataViewId", field.Value.ID.ToString(CultureInfo.InvariantCulture));
                        fieldNode.SetOptionalAttribute("DisplayName", field.Value.DisplayName);
                        fieldNode.SetOptionalAttribute("Description", field.Value.Description);
                        fieldNode.SetOptionalAttribute("FieldType", field.Value.FieldType.ToString());
                        // Flags are written only when true, as Boolean.ToString's "True", which
                        // Boolean.Parse accepts; false is passed to SetOptionalAttribute as an
                        // empty string. MaxLength and Ordinal likewise pass an empty string when
                        // zero or below: Ordinal 0 is written as empty, Ordinal 3 as "3".
                        fieldNode.SetOptionalAttribute("IsEditable", field.Value.IsEditable ? field.Value.IsEditable.ToString() : String.Empty);
                        fieldNode.SetOptionalAttribute("IsVisible", field.Value.IsVisible ? field.Value.IsVisible.ToString() : String.Empty);
                        fieldNode.SetOptionalAttribute("IsMandatory", field.Value.IsMandatory ? field.Value.IsMandatory.ToString() : String.Empty);
                        fieldNode.SetOptionalAttribute("IsFixed", field.Value.IsFixed ? field.Value.IsFixed.ToString() : String.Empty);
                        fieldNode.SetOptionalAttribute("IsExtendedField", field.Value.IsExtendedField ? field.Value.IsExtendedField.ToString() : String.Empty);
                        fieldNode.SetOptionalAttribute("MaxLength", field.Value.MaxLength > 0 ? field.Value.MaxLength.ToString(CultureInfo.InvariantCulture) : String.Empty);
                        fieldNode.SetOptionalAttribute("Ordinal", field.Value.Ordinal > 0 ? field.Value.Ordinal.ToString(CultureInfo.InvariantCulture) : String.Empty);
                        fieldNode.SetOptionalAttribute("PickupListId", field.Value.PickupListId);
                        fieldNode.SetOptionalAttribute("RegularExpression", field.Value.RegularExpression);
                        fieldNode.SetOptionalAttribute("RequiredFieldErrorMessage", field.Value.RequiredFieldErrorMessage);
                        fieldNode.SetOptionalAttribute("RegularExpressionErrorMessage", field.Value.RegularExpressionErrorMessage);
                        fieldNode.SetOptionalAttribute("IsHidden", field.Value.IsHidden ? field.Value.IsHidden.ToString() : String.Empty);
                        fieldNode.SetOptionalAttribute("DefaultValue", field.Value.DefaultValue);
                        // The two type checks run independently, so a field object matching both
                        // types gets both IsMultiLine and ControlFieldId.
                        var pickupListField = field.Value as PickupListMetaData;
                        if (pickupListField != null)
                        {
                            fieldNode.SetOptionalAttribute("IsMultiLine", pickupListField.IsMultiLine ? pickupListField.IsMultiLine.ToString() : String.Empty);
                        }
                        var cascadeField = field.Value as CascadePickupListMetaData;
                        if (cascadeField != null)
                        {
                            fieldNode.SetOptionalAttribute("ControlFieldId", cascadeField.ControlFieldId);
                        }
                        fieldsNode.AppendChild(fieldNode);
                    }
                }

                dataViewNodes.AppendChild(dataView);
            }

            return doc.OuterXml;
        }

        #endregion  Convert XML to DataViewMetaDataExpresion and Vice Versa

    }
}

/*
 * Converts a change-tracking Changes record into a History of two XML strings and back, walking
 * objects by reflection. Serialize writes the current object as a snapshot and the delta as a
 * change document. GetFieldValueBasedOnDataType picks the class, list, dictionary or array writer
 * by runtime type, and those writers call it again for each property or item, so nesting is
 * followed to any depth. Each value has a path key: the root type's full name, then ".Property"
 * for a property and "~index" or "~key" for an item; change set entries are looked up under these
 * keys to decide what is written and to stamp ChangedType attributes. Deserialize runs the mirror
 * path through ConvertClassFromXml, FillObjectValues and the Convert...FromXml readers, creating
 * instances with Activator and rebuilding a change set from the ChangedType attributes it meets.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Security;
using NorbeVex.Library.Helpers;
using System.Globalization;

#endregion

namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Serializes the given entity to xml
    /// </summary>
    public class Serializer : ISerializer
    {
        /// <summary>
        /// Change set rebuilt while reading. Deserialize replaces it at the start of each call and
        /// the readers add to it as they go, so one instance must not run two Deserialize calls at
        /// once. The writer methods take their own changeSet parameter, which hides this field
        /// inside them.
        /// </summary>
        private Dictionary<string, ChangeStatus> changeSet;

        /// <summary>
        /// Serializes the given changes
        /// </summary>
        /// <param name="changes"></param>
        /// <returns></returns>
        public History Serialize(Changes changes)
        {
            // Only a null Changes is rejected; a null Current or Delta becomes an empty string in
            // the History.
            if (changes == null)
            {
                throw new ArgumentException(string.Format("Change is null."), "changes");
            }

            // The history is marked with the change of the object as a whole, the change set's
            // entry under the delta's type name; without one it marks no change.
            ChangeStatus changeAction = ChangeStatus.None;
            // When either is null the lookup is skipped and the None set above stays; when the key
            // is missing, TryGetValue itself writes the enum's default value into changeAction.
            if (changes.Delta != null && changes.ChangeSet != null)
            {
                changes.ChangeSet.TryGetValue(changes.Delta.GetType().FullName, out changeAction);
            }

            // The snapshot is written with no change set and status 1. With no change set, the
            // writers include a member only when the status equals the int value of Inserted or
            // Deleted. The delta starts at status 0, and only a change set entry under its type
            // name raises that; at 0 the writers write no members or items, leaving just the root
            // element with its type attributes.
            History history = new History
            {
                SnapShot = ConvertXmlFromObject(changes.Current, null, 1),
                Changes = ConvertXmlFromObject(changes.Delta, changes.ChangeSet, 0),
                ChangeAction=changeAction
            };
            return history;
        }

        /// <summary>
        /// Deserializes the given history details
        /// </summary>
        /// <param name="historyDetails"></param>
        /// <returns></returns>
        public Changes Deserialize(History historyDetails)
        {
            if (historyDetails == null)
            { 
                throw new ArgumentException(string.Format("History details is null"));
            }

            Changes change = new Changes();
            // A fresh change set is made before reading, because the readers add to this field and
            // the collection readers use Add, which throws on a key already present.
            changeSet = new Dictionary<string, ChangeStatus>();
            // Both calls start with an empty path, so ConvertClassFromXml takes the entity type
            // name as the root key, the same key the writer used. The snapshot was written without
            // a change set and carries no ChangedType attributes, so only the delta's reading
            // fills the change set.
            change.Current = ConvertClassFromXml(historyDetails.SnapShot, string.Empty);
            change.Delta = ConvertClassFromXml(historyDetails.Changes, string.Empty);
            change.ChangeSet = changeSet;
            // ChangedBy and ChangedDate are copied straight from the History; Serialize does not
            // fill them.
            change.ChangedBy = historyDetails.ChangedBy;
            change.ChangedDate = historyDetails.ChangedDate;
            return change;
        }

        /// <summary>
        /// Converts the given value to Xml data
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="changeSet">This information will be available in case of serializing the changes data. 
        /// While serializing the complete snapshot data, this ChangeSet value will be null
        /// </param>
        /// <param name="changeStatusValue"></param>
        /// <returns></returns>
        private string ConvertXmlFromObject(object obj, Dictionary<string, ChangeStatus> changeSet, int changeStatusValue)
        {
            // Null becomes an empty string, which ConvertClassFromXml reads back as null.
            if (obj == null)
            {
                return string.Empty;
            }

            int objectChangeStatusValue = changeStatusValue;
            string fieldIdentifier = obj.GetType().FullName;

            // A change set entry under the object's type name overrides the passed status. For
            // example, a delta of type My.Order with the entry "My.Order" set to Changed is
            // written at Changed's int value instead of 0.
            if (changeSet != null && changeSet.ContainsKey(fieldIdentifier))
            {
                objectChangeStatusValue = Convert.ToInt32(changeSet[fieldIdentifier]);
            }

            // The type's full name becomes the root of every path key below it, e.g.
            // "My.Order.Lines~0.Price" for the Price of the first element of the Lines list.
            return GetFieldValueBasedOnDataType(obj, fieldIdentifier, changeSet, objectChangeStatusValue);
        }

        /// <summary>
        /// Converts the object to XML format
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="baseObjectName"></param>
        /// <param name="changeSet"></param>
        /// <param name="changeStatusValue"></param>
        /// <returns></returns>
        private string ConvertXmlFormClass(object obj, string baseObjectName, Dictionary<string, ChangeStatus> changeSet, int changeStatusValue)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            // EntityType and AssemblyName are what ConvertClassFromXml passes to
            // Activator.CreateInstance, so a written type needs a public parameterless constructor
            // to be read back. AssemblyName is the simple assembly name.
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement entityIdentifierElement = xmlDocument.CreateElement("EntityIdentifier");
            XmlAttribute attribute = xmlDocument.CreateAttribute("EntityType");
            attribute.InnerText = obj.GetType().FullName;
            entityIdentifierElement.Attributes.Append(attribute);
            attribute = xmlDocument.CreateAttribute("AssemblyName");
            attribute.InnerText = obj.GetType().Assembly.GetName().Name;
            entityIdentifierElement.Attributes.Append(attribute);

            // The entity's own ChangedType is read back by ConvertClassFromXml into the change set
            // under this same path key.
            if (changeSet != null && changeSet.ContainsKey(baseObjectName))
            {
                attribute = xmlDocument.CreateAttribute("ChangedType");
                attribute.InnerText = Convert.ToInt32(changeSet[baseObjectName]).ToString();
                entityIdentifierElement.Attributes.Append(attribute);
            }

            // GetProperties returns the public properties, read-only ones included. These are
            // written but never restored, because FillObjectValues sets only writable properties.
            // A public indexer makes GetValue throw below, since no index is passed.
            PropertyInfo[] properties = obj.GetType().GetProperties();

            StringBuilder sbXMLBuilder = new StringBuilder();

            foreach (PropertyInfo property in properties)
            {
                string propertyXmlValue = string.Empty;
                // FieldIdentifier is the declaring type's name plus the property name, not the
                // path key, so it is the same for every instance of the type.
                string fieldIdentifier = obj.GetType().FullName + "." + property.Name;
                string fieldType = string.Empty;

                // Nullable properties are recorded as "Nullable " plus the underlying name, e.g.
                // int? gives "Nullable Int32". The reader ignores FieldType and uses the
                // property's own type.
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    fieldType = "Nullable " + property.PropertyType.GetGenericArguments()[0].Name;
                }
                else
                {
                    fieldType = property.PropertyType.Name;
                }

                string propertyName = property.Name;

                // Path key of the property, e.g. "My.Order" and "Total" give "My.Order.Total".
                string objectName = AddBreadCrumb(baseObjectName, propertyName, string.Empty, -1);

                object objectValue = property.GetValue(obj, null);

                // Inserted or Deleted writes every property. Changed writes only properties whose
                // path key is in the change set. Zero, negative or any other value writes none.
                // For example, status Changed with entries "My.Order" and "My.Order.Total" writes
                // only Total.
                if (changeStatusValue > 0)
                {
                    if ((changeStatusValue == Convert.ToInt32(ChangeStatus.Inserted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Deleted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Changed) && changeSet != null && changeSet.ContainsKey(objectName)))
                    {
                        string changedType = string.Empty;
                        int changedStatusValue = changeStatusValue;

                        // The property's own entry overrides the inherited status and is also
                        // written as ChangedType. Without an entry the property inherits the
                        // parent's status with no ChangedType attribute, so members nested in an
                        // Inserted object are all written.
                        if (changeSet != null && !string.IsNullOrEmpty(objectName) && changeSet.Keys.ToList().Contains(objectName.Trim()))
                        {
                            changedStatusValue = Convert.ToInt32(changeSet[objectName]);
                            changedType = changedStatusValue.ToString();
                        }

                        // A null value gives a Field with no content. On reading, a simple-type
                        // property then keeps the value its constructor set, and a class, list,
                        // dictionary or array property is set to null.
                        if (objectValue != null)
                        {
                            propertyXmlValue = GetFieldValueBasedOnDataType(objectValue, objectName, changeSet, changedStatusValue);
                        }
                        sbXMLBuilder.Append(FormFieldIdentifier(fieldIdentifier, fieldType, propertyName, propertyXmlValue, changedType));
                    }
                }

            }

            // Fields is wrapped around the content only when something was written.
            // FillObjectValues returns null for empty inner XML, so an entity with no written
            // fields reads back as null, not as an empty instance.
            if (sbXMLBuilder.Length > 0)
            {
                entityIdentifierElement.InnerXml = "<Fields>" + sbXMLBuilder.ToString() + "</Fields>";
            }
            else
            {
                entityIdentifierElement.InnerXml = sbXMLBuilder.ToString();
            }
            xmlDocument.AppendChild(entityIdentifierElement);
            // Returns the element as text, e.g. an EntityIdentifier element holding EntityType,
            // AssemblyName and an optional ChangedType, with a Fields element inside.
            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Converts the dictionary object to Xml format
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="baseObjectName"></param>
        /// <param name="changeSet"></param>
        /// <param name="changeStatusValue"></param>
        /// <returns></returns>
        private string ConvertXmlFormDictionary(object obj, string baseObjectName, Dictionary<string, ChangeStatus> changeSet, int changeStatusValue)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            // Reached only through the IsIDictionary check in GetFieldValueBasedOnDataType, so the
            // cast holds.
            IDictionaryEnumerator dictionaryEnumerator = (obj as IDictionary).GetEnumerator();
            XmlDocument xmlDocument = new XmlDocument();
            // Type holds the short type name, e.g. "Dictionary`2"; the readers do not use it and
            // take the type from the property instead.
            XmlElement arrayElement = xmlDocument.CreateElement("List");
            XmlAttribute attr = xmlDocument.CreateAttribute("Type");
            attr.InnerText = obj.GetType().Name;
            arrayElement.Attributes.Append(attr);
            xmlDocument.AppendChild(arrayElement);

            while (dictionaryEnumerator.MoveNext())
            {
                // The path key uses the key's trimmed text, e.g. "My.Order.Tags~red". Keys whose
                // text is the same after trimming share one path key.
                string objectName = baseObjectName + "~" + dictionaryEnumerator.Key.ToString().Trim();

                // Same status filter as the class writer, applied to each entry.
                if (changeStatusValue > 0)
                {
                    if ((changeStatusValue == Convert.ToInt32(ChangeStatus.Inserted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Deleted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Changed) && changeSet != null && changeSet.ContainsKey(objectName)))
                    {
                        arrayElement = xmlDocument.CreateElement("ListItem");
                        attr = xmlDocument.CreateAttribute("Key");
                        // A null key gives an empty Key and no KeyType or KeyAssembly attributes.
                        if (dictionaryEnumerator.Key != null)
                        {
                            attr.InnerText = dictionaryEnumerator.Key.ToString();
                        }
                        else
                        {
                            attr.InnerText = string.Empty;
                        }
                        arrayElement.Attributes.Append(attr);

                        if (dictionaryEnumerator.Key != null)
                        {
                            attr = xmlDocument.CreateAttribute("KeyType");
                            attr.InnerText = dictionaryEnumerator.Key.GetType().FullName;
                            arrayElement.Attributes.Append(attr);

                            attr = xmlDocument.CreateAttribute("KeyAssembly");
                            attr.InnerText = dictionaryEnumerator.Key.GetType().Assembly.FullName;
                            arrayElement.Attributes.Append(attr);
                        }

                        string innerText = string.Empty;

                        // A null value gives an item with only key attributes and no ValueType,
                        // which the reader turns back into a null value. Such an item never gets a
                        // ChangedType, even when its path key is in the change set.
                        if (dictionaryEnumerator.Value != null)
                        {
                            attr = xmlDocument.CreateAttribute("ValueType");
                            attr.InnerText = dictionaryEnumerator.Value.GetType().FullName;
                            arrayElement.Attributes.Append(attr);

                            attr = xmlDocument.CreateAttribute("ValueAssembly");
                            attr.InnerText = dictionaryEnumerator.Value.GetType().Assembly.FullName;
                            arrayElement.Attributes.Append(attr);

                            int changedValue = changeStatusValue;

                            // The entry's own change status overrides the inherited one, both in
                            // the attribute and in the status passed down for nested values.
                            if (changeSet != null && !string.IsNullOrEmpty(objectName) && changeSet.Keys.ToList().Contains(objectName.Trim()))
                            {
                                attr = xmlDocument.CreateAttribute("ChangedType");
                                attr.InnerText = Convert.ToInt32(changeSet[objectName]).ToString();
                                changedValue = Convert.ToInt32(changeSet[objectName]);
                                arrayElement.Attributes.Append(attr);
                            }

                            innerText = GetFieldValueBasedOnDataType(dictionaryEnumerator.Value, objectName, changeSet, changedValue);
                        }
                        // Simple values arrive already escaped, so they are safe as InnerXml.
                        arrayElement.InnerXml = innerText;
                        xmlDocument.DocumentElement.AppendChild(arrayElement);
                    }
                }
            }

            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Converts the object to List format
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="baseObjectName"></param>
        /// <param name="changeSet"></param>
        /// <param name="changeStatusValue"></param>
        /// <returns></returns>
        private string ConvertXmlFormList(object obj, string baseObjectName, Dictionary<string, ChangeStatus> changeSet, int changeStatusValue)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            IEnumerator enumerator = (obj as IList).GetEnumerator();

            XmlDocument xmlDocument = new XmlDocument();
            XmlElement arrayElement = xmlDocument.CreateElement("List");
            XmlAttribute attr = xmlDocument.CreateAttribute("Type");
            attr.InnerText = obj.GetType().Name;
            arrayElement.Attributes.Append(attr);
            xmlDocument.AppendChild(arrayElement);

            // i counts every element, nulls included, so Key records each item's original
            // position.
            int i = 0;

            while (enumerator.MoveNext())
            {
                string objectName = baseObjectName + "~" + i.ToString().Trim();

                // Null elements produce no ListItem. ConvertListFromXml appends items in document
                // order, so nulls drop out and later items move up on reading.
                if (enumerator.Current != null && changeStatusValue > 0)
                {
                    if ((changeStatusValue == Convert.ToInt32(ChangeStatus.Inserted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Deleted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Changed) && changeSet != null && changeSet.ContainsKey(objectName)))
                    {
                        arrayElement = xmlDocument.CreateElement("ListItem");
                        attr = xmlDocument.CreateAttribute("Key");
                        attr.InnerText = i.ToString();
                        arrayElement.Attributes.Append(attr);

                        // ValueType is the element's runtime full name and ValueAssembly the full
                        // assembly name. The reader resolves the type from the first item only.
                        attr = xmlDocument.CreateAttribute("ValueType");
                        attr.InnerText = enumerator.Current.GetType().FullName;
                        arrayElement.Attributes.Append(attr);

                        attr = xmlDocument.CreateAttribute("ValueAssembly");
                        attr.InnerText = enumerator.Current.GetType().Assembly.FullName;
                        arrayElement.Attributes.Append(attr);

                        string innerText = string.Empty;
                        int changedValue = changeStatusValue;
                        if (changeSet != null && !string.IsNullOrEmpty(objectName) && changeSet.Keys.ToList().Contains(objectName.Trim()))
                        {
                            attr = xmlDocument.CreateAttribute("ChangedType");
                            attr.InnerText = Convert.ToInt32(changeSet[objectName]).ToString();
                            arrayElement.Attributes.Append(attr);
                            changedValue = Convert.ToInt32(changeSet[objectName]);
                        }
                        innerText = GetFieldValueBasedOnDataType(enumerator.Current, objectName, changeSet, changedValue);
                        arrayElement.InnerXml = innerText;
                        xmlDocument.DocumentElement.AppendChild(arrayElement);
                    }
                }

                i++;
            }

            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Converts the array to Xml format
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="baseObjectName"></param>
        /// <param name="changeSet"></param>
        /// <param name="changeStatusValue"></param>
        /// <returns></returns>
        private string ConvertXmlFormArray(object obj, string baseObjectName, Dictionary<string, ChangeStatus> changeSet, int changeStatusValue)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            // Unlike the list writer, Length records the full array length. The reader builds an
            // array of that size and places items by Key, so null slots come back as null.
            Array arrayObj = obj as Array;

            IEnumerator enumerator = arrayObj.GetEnumerator();
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement arrayElement = xmlDocument.CreateElement("List");
            XmlAttribute attr = xmlDocument.CreateAttribute("Type");
            attr.InnerText = obj.GetType().Name;
            arrayElement.Attributes.Append(attr);
            attr = xmlDocument.CreateAttribute("Length");
            attr.InnerText = arrayObj.Length.ToString();
            arrayElement.Attributes.Append(attr);
            xmlDocument.AppendChild(arrayElement);

            int i = 0;

            while (enumerator.MoveNext())
            {
                string objectName = baseObjectName + "~" + i.ToString().Trim();

                // Same filter as the other writers; null elements are skipped, but their index is
                // still counted.
                if (enumerator.Current != null && changeStatusValue > 0)
                {
                    if ((changeStatusValue == Convert.ToInt32(ChangeStatus.Inserted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Deleted))
                        || (changeStatusValue == Convert.ToInt32(ChangeStatus.Changed) && changeSet != null && changeSet.ContainsKey(objectName)))
                    {
                        arrayElement = xmlDocument.CreateElement("ListItem");
                        attr = xmlDocument.CreateAttribute("Key");
                        attr.InnerText = i.ToString();
                        arrayElement.Attributes.Append(attr);

                        attr = xmlDocument.CreateAttribute("ValueType");
                        attr.InnerText = enumerator.Current.GetType().FullName;
                        arrayElement.Attributes.Append(attr);

                        attr = xmlDocument.CreateAttribute("ValueAssembly");
                        attr.InnerText = enumerator.Current.GetType().Assembly.FullName;
                        arrayElement.Attributes.Append(attr);

                        string innerText = string.Empty;
                        int changedValue = changeStatusValue;
                        if (changeSet != null && !string.IsNullOrEmpty(objectName) && changeSet.Keys.ToList().Contains(objectName.Trim()))
                        {
                            attr = xmlDocument.CreateAttribute("ChangedType");
                            attr.InnerText = Convert.ToInt32(changeSet[objectName]).ToString();
                            arrayElement.Attributes.Append(attr);
                            changedValue = Convert.ToInt32(changeSet[objectName]);
                        }
                        innerText = GetFieldValueBasedOnDataType(enumerator.Current, objectName, changeSet, changedValue);
                        arrayElement.InnerXml = innerText;
                        xmlDocument.DocumentElement.AppendChild(arrayElement);
                    }
                }

                i++;
            }

            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Forms the FieldIdentifier node
        /// </summary>
        /// <param name="fieldIdentifier"></param>
        /// <param name="fieldType"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <param name="changedType"></param>
        /// <returns></returns>
        private static string FormFieldIdentifier(string fieldIdentifier, string fieldType, string propertyName, string propertyValue, string changedType)
        {
            // Builds a Field element with FieldIdentifier, FieldType and PropertyName attributes.
            // propertyValue is set as InnerXml, so it must be a well-formed fragment or escaped
            // text, which is what GetFieldValueBasedOnDataType returns.
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement fieldIdentifierElement = xmlDocument.CreateElement("Field");
            XmlAttribute attribute = xmlDocument.CreateAttribute("FieldIdentifier");
            attribute.InnerText = fieldIdentifier;
            fieldIdentifierElement.Attributes.Append(attribute);
            attribute = xmlDocument.CreateAttribute("FieldType");
            attribute.InnerText = fieldType;
            fieldIdentifierElement.Attributes.Append(attribute);
            attribute = xmlDocument.CreateAttribute("PropertyName");
            attribute.InnerText = propertyName;
            fieldIdentifierElement.Attributes.Append(attribute);
            // ChangedType is written only when the caller found the property's path key in the
            // change set.
            if (!string.IsNullOrEmpty(changedType))
            {
                fieldIdentifierElement.Attributes.Append(attribute);
                attribute = xmlDocument.CreateAttribute("ChangedType");
                attribute.InnerText = changedType;
                fieldIdentifierElement.Attributes.Append(attribute);
            }

            fieldIdentifierElement.InnerXml = propertyValue;
            xmlDocument.AppendChild(fieldIdentifierElement);
            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Gets the object value based on the data type of its data
        /// </summary>
        /// <param name="objValue"></param>
        /// <param name="baseObjectName"></param>
        /// <param name="changeSet"></param>
        /// <param name="changeStatusValue"></param>
        /// <returns></returns>
        private string GetFieldValueBasedOnDataType(object objValue, string baseObjectName, Dictionary<string, ChangeStatus> changeSet, int changeStatusValue)
        {
            // Callers never pass null; GetType would throw on it. Order matters: arrays also
            // implement IList, so testing them first gives them the Length form the array reader
            // needs.
            if (IsArray(objValue.GetType()))
            {
                return ConvertXmlFormArray(objValue, baseObjectName, changeSet, changeStatusValue);
            }

            // An enum is written as its name, e.g. "Red", and read back with Enum.Parse.
            if (IsEnum(objValue.GetType()))
            {
                return objValue.ToString();
            }

            // A type implementing both IList and IDictionary takes the list writer.
            if (IsIList(objValue.GetType()))
            {
                return ConvertXmlFormList(objValue, baseObjectName, changeSet, changeStatusValue);
            }

            if (IsIDictionary(objValue.GetType()))
            {
                return ConvertXmlFormDictionary(objValue, baseObjectName, changeSet, changeStatusValue);
            }

            // Simple here means primitives, DateTime, decimal, string and Guid. They are tested
            // before IsClass because string is a class.
            if (IsSimpleType(objValue.GetType()))
            {
                if (objValue.GetType().IsEquivalentTo(typeof(DateTime)))
                {
                    // The configured date format is used, else the full date-time pattern of the
                    // UI culture. The readers parse with the same lookup, so a format without time
                    // parts drops the time, and changing the setting between writing and reading
                    // makes ParseExact fail.
                    string dateTimeFormat = ConfigHelper.ConfiguredDateTimeFormat;
                    
                    if (string.IsNullOrEmpty(dateTimeFormat))
                    {
                        dateTimeFormat = CultureInfo.CurrentUICulture.DateTimeFormat.FullDateTimePattern;
                    }

                    DateTime value = (DateTime)objValue;
                    if (objValue != null && objValue != DBNull.Value)
                    {
                        // SecurityElement.Escape turns less-than, greater-than, ampersand and
                        // quote characters into entities so the text can be set as InnerXml.
                        // FillObjectValues reads InnerText, which undoes this.
                        return SecurityElement.Escape(value.ToString(dateTimeFormat));
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    if (objValue != null && objValue != DBNull.Value)
                    {
                        // ToString formats with the current culture, e.g. decimal 1.5 becomes
                        // "1,5" under a comma-decimal culture. Convert.ChangeType on reading also
                        // uses the current culture, so both sides must share it.
                        return SecurityElement.Escape(objValue.ToString());
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }

            // Any other class is written member by member, including collection types without
            // IList or IDictionary, such as HashSet<T>.
            if (IsClass(objValue.GetType()))
            {
                return ConvertXmlFormClass(objValue, baseObjectName, changeSet, changeStatusValue);
            }

            // Value types outside these cases, such as TimeSpan or other structs, are written as
            // empty text.
            return string.Empty;
        }

        /// <summary>
        /// Converts the given xml data to an object value
        /// </summary>
        /// <param name="xmlValue"></param>
        /// <param name="baseObjectName"></param>
        /// <returns></returns>
        private object ConvertClassFromXml(string xmlValue, string baseObjectName)
        {
            // Empty text is what the writers produce for null, so it reads back as null.
            if (string.IsNullOrEmpty(xmlValue))
            {
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlValue);
            object dynObject = null;

            // The document element is the single EntityIdentifier written by ConvertXmlFormClass.
            foreach (XmlNode node in xmlDocument.SelectNodes("EntityIdentifier"))
            {
                string entityType = node.Attributes["EntityType"].Value;
                string assemblyName = node.Attributes["AssemblyName"].Value;
                // The assembly is loaded by its simple name and the type created through its
                // public parameterless constructor; Unwrap gives the object itself.
                dynObject = Activator.CreateInstance(assemblyName, entityType).Unwrap();

                // At the root the path starts from the entity type, matching the writer's root
                // key. Nested calls pass the path of the property or item instead.
                if (string.IsNullOrEmpty(baseObjectName))
                {
                    baseObjectName = entityType;
                }

                if (node.Attributes["ChangedType"] != null)
                {
                    string changedType = node.Attributes["ChangedType"].Value;
                    // The first status recorded under a path key is kept.
                    if (changeSet != null && !changeSet.ContainsKey(baseObjectName))
                    {
                        changeSet.Add(baseObjectName, (ChangeStatus)Convert.ToInt32(changedType));
                    }
                }

                // The new instance is replaced by FillObjectValues' result, which is null when no
                // Fields were written.
                dynObject = FillObjectValues(dynObject, node.InnerXml, baseObjectName);
            }

            return dynObject;
        }

        /// <summary>
        /// Fills the object values
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="innerXml"></param>
        /// <param name="baseObjectName"></param>
        /// <returns></returns>
        private object FillObjectValues(object obj, string innerXml, string baseObjectName)
        {
            // The instance made by the caller is discarded and null returned, so an entity with no
            // written fields reads back as null.
            if (string.IsNullOrEmpty(innerXml))
            {
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(innerXml);

            object dynObject = obj;
            PropertyInfo[] properties = dynObject.GetType().GetProperties();

            // innerXml is the Fields element, so its Field children are selected from the
            // document.
            foreach (XmlNode node in xmlDocument.SelectNodes("Fields/Field"))
            {
                string propertyName = node.Attributes["PropertyName"].Value;
                
                string propertyValue = node.InnerXml;

                // The path key is rebuilt the same way the writer built it, e.g. "My.Order" and
                // "Total" give "My.Order.Total".
                string objectName = AddBreadCrumb(baseObjectName, propertyName, string.Empty, -1);
                
                // Records the property's change status in the rebuilt change set, keeping the
                // first one seen.
                if (node.Attributes["ChangedType"] != null)
                {
                    string changedType = node.Attributes["ChangedType"].Value;
                    if (changeSet != null && !changeSet.ContainsKey(objectName))
                    {
                        changeSet.Add(objectName, (ChangeStatus)Convert.ToInt32(changedType));
                    }
                }

                // Properties are matched by trimmed name; a Field naming a property the type no
                // longer has is ignored.
                foreach (PropertyInfo property in properties)
                {
                    if (property.Name.Trim().Equals(propertyName.Trim()))
                    {
                        // Read-only properties are skipped even though the writer wrote them.
                        if (property.CanWrite)
                        {
                            object objectValue = null;
                            bool isNullable = false;
                            Type propertyType = property.PropertyType;
                            // For int? the value is parsed as int, and SetValue stores it into the
                            // nullable property.
                            if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                            {
                                propertyType = property.PropertyType.GetGenericArguments()[0];
                                isNullable = true;
                            }

                            // Here the declared property type picks the branch, while writing used
                            // the runtime type. The declared type must be an array, an enum, a
                            // type implementing IList or IDictionary, a simple type or a class;
                            // any other type is set to null at the end.
                            if (IsArray(propertyType))
                            {
                                objectValue = ConvertArrayFromXml(propertyValue, propertyType, objectName) as IEnumerable;
                                property.SetValue(dynObject, objectValue, null);
                                break;
                            }

                            if (IsEnum(propertyType))
                            {
                                // Enum names are matched ignoring case, from the element's inner
                                // XML.
                                property.SetValue(dynObject, Enum.Parse(propertyType, propertyValue, true), null);
                                break;
                            }

                            if (IsIList(propertyType))
                            {
                                objectValue = ConvertListFromXml(propertyValue, propertyType, objectName) as IEnumerable;
                                property.SetValue(dynObject, objectValue, null);
                                break;
                            }

                            if (IsIDictionary(propertyType))
                            {
                                objectValue = ConvertDictionaryFromXml(propertyValue, propertyType, objectName) as IEnumerable;
                                property.SetValue(dynObject, objectValue, null);
                                break;
                            }

                            if (IsSimpleType(propertyType))
                            {
                                // A simple value was written escaped; its text is the value.
                                propertyValue = node.InnerText;
                                // Empty text moves the inner loop on to the remaining properties;
                                // none match this name, so the property keeps its constructor
                                // value. A null and an empty string are therefore read back the
                                // same.
                                if ((isNullable && string.IsNullOrEmpty(propertyValue)) || (!isNullable && string.IsNullOrEmpty(propertyValue)))
                                {
                                    continue;
                                }

                                if (propertyType.IsEquivalentTo(typeof(Guid)))
                                {
                                    // Guid.Parse accepts the default hyphenated text that
                                    // Guid.ToString writes.
                                    objectValue = Guid.Parse(propertyValue);
                                    property.SetValue(dynObject, objectValue, null);
                                    break;
                                }
                                else if (propertyType.IsEquivalentTo(typeof(DateTime)))
                                {
                                    // Same format lookup as the writer. ParseExact with the
                                    // current culture throws FormatException when the text does
                                    // not match.
                                    string dateTimeFormat = ConfigHelper.ConfiguredDateTimeFormat;

                                    if (string.IsNullOrEmpty(dateTimeFormat))
                                    {
                                        dateTimeFormat = CultureInfo.CurrentUICulture.DateTimeFormat.FullDateTimePattern;
                                    }
                                    DateTimeFormatInfo info = new DateTimeFormatInfo();
                                    info.FullDateTimePattern = dateTimeFormat;

                                    CultureInfo cultureInfo = CultureInfo.CurrentCulture;

                                    objectValue = DateTime.ParseExact(
                                        propertyValue, dateTimeFormat, cultureInfo);
                                    property.SetValue(dynObject, objectValue, null);
                                    break;
                                }
                                else
                                {
                                    // Converts with the current culture, e.g. "True" to bool or
                                    // "42" to int; text in the wrong form throws FormatException.
                                    objectValue = Convert.ChangeType(propertyValue, propertyType);
                                    property.SetValue(dynObject, objectValue, null);
                                    break;
                                }
                            }

                            if (IsClass(propertyType))
                            {
                                // Nested objects are rebuilt recursively under the property's
                                // path. ChangeType returns an object already of the target type as
                                // it is, and null stays null.
                                objectValue = Convert.ChangeType(ConvertClassFromXml(propertyValue, objectName), propertyType);
                                property.SetValue(dynObject, objectValue, null);
                                break;
                            }

                            // Reached only for declared types that none of the branches take;
                            // objectValue is still null here.
                            property.SetValue(dynObject, objectValue, null);
                        }
                        // The loop stops once the named property is found, whether or not it could
                        // be written.
                        break;
                    }
                }
            }

            return dynObject;
        }

        /// <summary>
        /// Converts the given xml data to Dictionary object
        /// </summary>
        /// <param name="xmlValue"></param>
        /// <param name="type"></param>
        /// <param name="baseObjectName"></param>
        /// <returns></returns>
        private object ConvertDictionaryFromXml(string xmlValue, Type type, string baseObjectName)
        {
            if (string.IsNullOrEmpty(xmlValue))
            {
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlValue);

            // The dictionary is created from the property's declared type, which needs a public
            // parameterless constructor.
            IDictionary listObj = Activator.CreateInstance(type) as IDictionary;
            foreach (XmlNode listNode in xmlDocument.SelectNodes("List"))
            {
                if (!string.IsNullOrEmpty(listNode.InnerXml))
                {
                    XmlDocument listXmlDocument = new XmlDocument();
                    // The items are copied into a new List document and selected as List/ListItem
                    // children.
                    string xml = "<List>" + listNode.InnerXml + "</List>";
                    listXmlDocument.LoadXml(xml);
                    XmlNodeList childNodes = listXmlDocument.SelectNodes("List/ListItem");
                    // Key and value types come from the first item that carries them and are
                    // reused for every item, so all entries are parsed as those types.
                    Type keyType = null, valueType = null;
                    foreach (XmlNode childNode in childNodes)
                    {
                        string index = childNode.Attributes["Key"].Value;
                        string objectName = baseObjectName + "~" + index;
                        
                        if (childNode.Attributes["ChangedType"] != null)
                        {
                            string changedType = childNode.Attributes["ChangedType"].Value;
                            // Dictionary.Add throws ArgumentException when this path key is
                            // already in the change set.
                            changeSet.Add(objectName, (ChangeStatus)Convert.ToInt32(changedType));
                        }

                        if (keyType == null)
                        {
                            if (childNode.Attributes["KeyType"] != null && childNode.Attributes["KeyAssembly"] != null)
                            {
                                string keyTypeName = childNode.Attributes["KeyType"].Value;
                                string keyAssemblyName = childNode.Attributes["KeyAssembly"].Value;
                                // Type.GetType finds a type from its bare full name only in
                                // mscorlib or the calling assembly. Otherwise an instance is
                                // created from the named assembly just to obtain its Type, which
                                // needs a public parameterless constructor.
                                keyType = Type.GetType(keyTypeName);
                                if (keyType == null)
                                {
                                    keyType = Activator.CreateInstance(keyAssemblyName, keyTypeName).Unwrap().GetType();
                                }
                            }
                        }

                        if (valueType == null)
                        {
                            if (childNode.Attributes["ValueType"] != null && childNode.Attributes["ValueAssembly"] != null)
                            {
                                string valueTypeName = childNode.Attributes["ValueType"].Value;
                                string valueAssemblyName = childNode.Attributes["ValueAssembly"].Value;
                                valueType = Type.GetType(valueTypeName);
                                if (valueType == null)
                                {
                                    valueType = Activator.CreateInstance(valueAssemblyName, valueTypeName).Unwrap().GetType();
                                }
                            }
                        }

                        object keyObj = null;
                        if (childNode.Attributes["KeyType"] != null && childNode.Attributes["KeyAssembly"] != null)
                        {
                            // The key is parsed from the Key attribute's text, not from the item's
                            // content.
                            keyObj = GetObjectValueFromInnerXml(index, keyType, objectName);
                        }

                        object valueObj = null;
                        if (childNode.Attributes["ValueType"] != null && childNode.Attributes["ValueAssembly"] != null)
                        {
                            valueObj = GetObjectValueFromInnerXml(childNode.InnerXml, valueType, objectName);
                        }

                        // IDictionary.Add throws when two items yield the same key.
                        listObj.Add(keyObj, valueObj);
                    }
                }
            }

            return listObj;
        }

        /// <summary>
        /// Converts the given xml data to List
        /// </summary>
        /// <param name="xmlValue"></param>
        /// <param name="type"></param>
        /// <param name="baseObjectName"></param>
        /// <returns></returns>
        private object ConvertListFromXml(string xmlValue, Type type, string baseObjectName)
        {
            if (string.IsNullOrEmpty(xmlValue))
            {
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlValue);

            // The list is created from the property's declared type, which needs a public
            // parameterless constructor.
            IList listObj = Activator.CreateInstance(type) as IList;
            foreach (XmlNode listNode in xmlDocument.SelectNodes("List"))
            {
                if (!string.IsNullOrEmpty(listNode.InnerXml))
                {
                    XmlDocument listXmlDocument = new XmlDocument();
                    string xml = "<List>" + listNode.InnerXml + "</List>";
                    listXmlDocument.LoadXml(xml);
                    XmlNodeList childNodes = listXmlDocument.SelectNodes("List/ListItem");
                    Type valueType = null;
                    foreach (XmlNode childNode in childNodes)
                    {
                        string index = childNode.Attributes["Key"].Value;
                        string objectName = baseObjectName + "~" + index;

                        if (childNode.Attributes["ChangedType"] != null)
                        {
                            string changedType = childNode.Attributes["ChangedType"].Value;
                            changeSet.Add(objectName, (ChangeStatus)Convert.ToInt32(changedType));
                        }

                        if (valueType == null)
                        {
                            // The list writer always writes ValueType and ValueAssembly, since it
                            // skips null elements; the value type is resolved once, from the first
                            // item.
                            string valueTypeName = childNode.Attributes["ValueType"].Value;
                            string valueAssemblyName = childNode.Attributes["ValueAssembly"].Value;
                            valueType = Type.GetType(valueTypeName);
                            if (valueType == null)
                            {
                                valueType = Activator.CreateInstance(valueAssemblyName, valueTypeName).Unwrap().GetType();
                            }
                        }

                        object value = GetObjectValueFromInnerXml(childNode.InnerXml, valueType, objectName);
                        // Items are appended in document order; Key serves only to build the path
                        // key.
                        listObj.Add(value);
                    }
                }
            }

            return listObj;
        }

        /// <summary>
        /// Converts the xml data to the array do
        /// </summary>
        /// <param name="xmlValue"></param>
        /// <param name="type"></param>
        /// <param name="baseObjectName"></param>
        /// <returns></returns>
        private object ConvertArrayFromXml(string xmlValue, Type type, string baseObjectName)
        {
            if (string.IsNullOrEmpty(xmlValue))
            {
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlValue);

            Array arrayObj = null;

            foreach (XmlNode listNode in xmlDocument.SelectNodes("List"))
            {
                // Length comes from the writer and sizes the array before any item is placed.
                int length = Convert.ToInt32(listNode.Attributes["Length"].Value);
                if (!string.IsNullOrEmpty(listNode.InnerXml))
                {
                    XmlDocument listXmlDocument = new XmlDocument();
                    string xml = "<List>" + listNode.InnerXml + "</List>";
                    listXmlDocument.LoadXml(xml);
                    XmlNodeList childNodes = listXmlDocument.SelectNodes("List/ListItem");
                    Type valueType = null;
                    foreach (XmlNode childNode in childNodes)
                    {
                        string index = childNode.Attributes["Key"].Value;
                        string objectName = baseObjectName + "~" + index;

                        if (childNode.Attributes["ChangedType"] != null)
                        {
                            string changedType = childNode.Attributes["ChangedType"].Value;
                            changeSet.Add(objectName, (ChangeStatus)Convert.ToInt32(changedType));
                        }

                        if (arrayObj == null)
                        {
                            string valueTypeName = childNode.Attributes["ValueType"].Value;
                            string valueAssemblyName = childNode.Attributes["ValueAssembly"].Value;
                            valueType = Type.GetType(valueTypeName);
                            if (valueType == null)
                            {
                                valueType = Activator.CreateInstance(valueAssemblyName, valueTypeName).Unwrap().GetType();
                            }
                            // The element type is the first written item's runtime type, not the
                            // property's declared element type.
                            arrayObj = Array.CreateInstance(valueType, length);
                        }

                        object value = GetObjectValueFromInnerXml(childNode.InnerXml, valueType, objectName);
                        // Items are placed by their Key index, so slots for unwritten null
                        // elements keep their default.
                        arrayObj.SetValue(value, Convert.ToInt32(index));
                    }
                }
            }

            // Null when no item was written, so an empty array, or one holding only nulls, reads
            // back as null.
            return arrayObj;
        }

        /// <summary>
        /// Gets the object value from the inner xml data
        /// </summary>
        /// <param name="innerXml"></param>
        /// <param name="objectType"></param>
        /// <param name="baseObjectName"></param>
        /// <returns></returns>
        private object GetObjectValueFromInnerXml(string innerXml, Type objectType, string baseObjectName)
        {
            // Same dispatch order as FillObjectValues, used for list, array and dictionary items
            // and for dictionary keys.
            if (IsArray(objectType))
            {
                return ConvertArrayFromXml(innerXml, objectType, baseObjectName);
            }

            if (IsEnum(objectType))
            {
                // Unlike FillObjectValues, names are matched here with case sensitivity.
                return Enum.Parse(objectType, innerXml);
            }

            if (IsIList(objectType))
            {
                return ConvertListFromXml(innerXml, objectType, baseObjectName);
            }

            if (IsIDictionary(objectType))
            {
                return ConvertDictionaryFromXml(innerXml, objectType, baseObjectName);
            }

            if (IsSimpleType(objectType))
            {
                if (objectType.IsEquivalentTo(typeof(Guid)))
                {
                    return Guid.Parse(innerXml);
                }

                if (objectType.IsEquivalentTo(typeof(DateTime)))
                {
                    string dateTimeFormat = ConfigHelper.ConfiguredDateTimeFormat;

                    if (string.IsNullOrEmpty(dateTimeFormat))
                    {
                        dateTimeFormat = CultureInfo.CurrentUICulture.DateTimeFormat.FullDateTimePattern;
                    }

                    // The date is parsed with the same format lookup the writer used.
                    return DateTime.ParseExact(innerXml, dateTimeFormat, CultureInfo.CurrentCulture);
                }

                return Convert.ChangeType(innerXml, objectType);
            }

            if (IsClass(objectType))
            {
                // Nested objects in items are rebuilt under the item's path key, e.g.
                // "My.Order.Lines~0".
                return ConvertClassFromXml(innerXml, baseObjectName);
            }

            return null;
        }

        /// <summary>
        /// Validates whether the current type has the simple type or not
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsSimpleType(Type t)
        {
            // Primitives cover bool, char and the integer and floating types; decimal, DateTime,
            // string and Guid are listed because they are not primitive.
            return t.IsPrimitive || t == typeof(DateTime) || t == typeof(decimal) || t == typeof(String) || t == typeof(Guid);
        }

        /// <summary>
        /// Validates whether the given type object denotes the array or not
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsArray(Type t)
        {
            return t.IsArray;
        }

        /// <summary>
        /// Validates whether the given type has the enum value or not
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsEnum(Type t)
        {
            return t.IsEnum;
        }

        /// <summary>
        /// Validates whether the given type has the class object or not
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsClass(Type t)
        {
            return t.IsClass;
        }

        /// <summary>
        /// Validates whether the type contains IDictionary or not
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsIDictionary(Type t)
        {
            // Looks up the non-generic IDictionary by name, ignoring case; Dictionary<TKey,TValue>
            // implements it.
            return t.GetInterface("System.Collections.IDictionary", true) != null;
        }

        /// <summary>
        /// Validates whether the type has IList object
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsIList(Type t)
        {
            // Looks up the non-generic IList by name; List<T> and arrays implement it, while
            // HashSet<T> does not.
            return t.GetInterface("System.Collections.IList", true) != null;
        }

        /// <summary>
        /// Adds the breadcrumb to the object
        /// </summary>
        /// <param name="existing"></param>
        /// <param name="name"></param>
        /// <param name="extra"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static string AddBreadCrumb(string existing, string name, string extra, int index)
        {
            // Builds a path key, e.g. ("My.Order", "Total", "", -1) gives "My.Order.Total", and
            // index 2 would add "[2]". Every caller here passes an empty extra and -1.
            bool indexed = index >= 0;
            bool named = name.Length > 0;
            StringBuilder result = new StringBuilder();
            result.Append(existing);
            if (named)
            {
                // The dot is added only when there is a name, so an empty name leaves the existing
                // path unchanged.
                result.AppendFormat(".", new object[0]);
                result.Append(name);
            }
            result.Append(extra);
            if (indexed)
            {
                result.AppendFormat("[{0}]", (object)index);
            }
            return result.ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ServiceContracts;
using NorbeVex.ExpressionBuilder.ServiceProxies;
using NorbeVex.Model.Reporting;

namespace NorbeVex.ExpressionBuilder.Helpers
{
    /// <summary>
    /// Lite weight helper class to Deserialize the Expression Columns from XML
    /// </summary>
    public partial class SerializationHelper
    {
        /// <summary>
        /// Holds the element name for CelloFields
        /// </summary>
        const string CelloFields = "Fields";

        /// <summary>
        /// Holds the element name for CelloField
        /// </summary>
        const string CelloField = "Field";

        /// <summary>
        /// Holds the element name for CelloField Attribute FieldIdentifier
        /// </summary>
        const string CelloFieldAttrFieldIdentifier = "FieldIdentifier";

        /// <summary>
        /// Holds the element name for CelloField Attribute DisplayName
        /// </summary>
        const string CelloFieldAttrDisplayName = "DisplayName";

        /// <summary>
        /// Holds the element name for CelloField Attribute IsExtensionField
        /// </summary>
        const string CelloFieldAttrIsExtensionField = "IsExtensionField";

        /// <summary>
        /// Holds the element name for CelloField Attribute IsReferenceField
        /// </summary>
        const string CelloFieldAttrIsReferenceField = "IsReferenceField";

        /// <summary>
        /// Holds the element name for CelloField Attribute IsExpressionColumn
        /// </summary>
        const string CelloFieldAttrIsExpressionColumn = "IsExpressionColumn";

        /// <summary>
        /// Holds the element name for CelloField Attribute IsVisible
        /// </summary>
        const string CelloFieldAttrIsVisible = "IsVisible";

        /// <summary>
        /// Holds the element name for CelloField Attribute HasPrivilege
        /// </summary>
        const string CelloFieldAttrHasPrivilege = "HasPrivilege";

        /// <summary>
        /// Holds the element name for CelloField Attribute MappedFieldName
        /// </summary>
        const string CelloFieldAttrMappedFieldName = "MappedFieldName";

        /// <summary>
        /// Holds the element name for CelloField Attribute Type
        /// </summary>
        const string CelloFieldAttrType = "Type";

        /// <summary>
        /// Holds the element name for CelloField Attribute Alias
        /// </summary>
        const string CelloFieldAttrAlias = "Alias";

        /// <summary>
        /// Holds the XmlDocument so that once initialized, only the elements are created
        /// </summary>
        private XmlDocument ExpressionColumnDocument { get; set; }

        /// <summary>
        /// Holds the Document Root element where all the expression columns are appended to
        /// </summary>
        private XmlElement DocumentRootElement { get; set; }

        /// <summary>
        /// Holds the Current Xml Element to be used for deserialization
        /// </summary>
        private XmlElement RootElement { get; set; }

        /// <summary>
        /// Initializes the Serialization Helper
        /// </summary>
        public void Init()
        {
            // Each call starts a fresh document, so output from an earlier SerializeObject call is
            // never carried into the next one.
            ExpressionColumnDocument = new XmlDocument();

            // The ExpressionColumns element is the document root; DeserializeExpressions looks for
            // Expression elements directly beneath an element of this name.
            XmlElement element = CreateElement(ExpressionElementConstants.ExpressionColumns);
            ExpressionColumnDocument.AppendChild(element);

            DocumentRootElement = element;
        }

        /// <summary>
        /// Serializes the expressions
        /// </summary>
        /// <param name="expressionColumns">The expression columns.</param>
        /// <returns>Returns a list of serialized expressions</returns>
        public string SerializeObject(List<ExpressionColumn> expressionColumns)
        {
            // Init runs on every call, so this helper can be reused, but one instance must not
            // serialize from two threads at once because the document is held in a property.
            Init();
            // An empty list yields a root element with no children, and DeserializeExpressions
            // turns that back into null rather than an empty list.
            foreach (ExpressionColumn item in expressionColumns)
            {
                TranslateExpressionColumn(item);
            }
            return ExpressionColumnDocument.OuterXml;
        }

        /// <summary>
        /// Translates the expression column into an XmlElement
        /// </summary>
        /// <param name="expressionColumn">The expression column.</param>
        private void TranslateExpressionColumn(ExpressionColumn expressionColumn)
        {
            XmlElement element = CreateElement(ExpressionElementConstants.Expression);
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Name, expressionColumn.Name));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Ordinal, expressionColumn.Ordinal.ToString()));
            // The type is written with the enum format, and DeserializeExpression reads it back
            // with Enum.Parse, so both sides must agree on that format.
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Type, expressionColumn.Type.ToString(ExpressionConstants.EnumFormat)));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.TranslatedContent, expressionColumn.TranslatedContent));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.IsFreeFlowExpression, expressionColumn.IsFreeFlowExpression.ToString()));

            //Append the document to the root element
            DocumentRootElement.AppendChild(element);

            // Free-flow expressions keep only their translated text; their functions are never
            // written, and on load Functions is set to null for them.
            if (!expressionColumn.IsFreeFlowExpression && expressionColumn.Functions != null && expressionColumn.Functions.Count > 0)
            {
                //Now iterate through the functions within the expression column and add them to the current Expression Element
                foreach (IFunction function in expressionColumn.Functions)
                {
                    element.AppendChild(TranslateFunction(function));
                }
            }

            // Fields are written after the functions, so a Fields element can sit beside Functions
            // elements under the same Expression element.
            SerializeExpressionFields(expressionColumn, element);
        }

        /// <summary>
        /// Translates the function into an XML element
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns>Returns an XmlElement</returns>
        private XmlElement TranslateFunction(IFunction function)
        {
            XmlElement element = CreateElement(ExpressionElementConstants.Functions);
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Name, function.Name));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.FunctionId, function.FunctionId));

            // Inputs are written in dictionary order, not by Ordinal; on load each argument is
            // matched by name, so this order does not matter there.
            foreach (var input in function.Inputs)
            {
                element.AppendChild(TranslateArgument(input.Value)); //Translate the Input to an XML element and add them to the function
            }

            return element;
        }

        /// <summary>
        /// Translates the argument into an XML element
        /// </summary>
        /// <param name="iInput">The input.</param>
        /// <returns>Returns an XML Element</returns>
        private XmlElement TranslateArgument(IInput iInput)
        {
            XmlElement element = ExpressionColumnDocument.CreateElement(ExpressionElementConstants.Argument);

            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Name, iInput.Name));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Id, iInput.InputId));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Format, iInput.FormatType.ToString(ExpressionConstants.EnumFormat)));
            element.Attributes.Append(CreateAttribute(ExpressionAttributeConstants.Value, iInput.Value));

            // An argument can carry a nested expression, a nested function, or both, and each
            // becomes a child element of the argument.
            if (iInput.InputExpression != null)
            {
                // On load only a Functions element that is the first child of an argument is read
                // back; an Expression format argument restores nothing beyond its id and format.
                element.AppendChild(TranslateExpression(element, iInput.InputExpression));
            }

            if (iInput.InputFunction != null)
            {
                element.AppendChild(TranslateFunction(iInput.InputFunction));
            }

            return element;
        }

        /// <summary>
        /// Translates an argument's nested expression into an Expression element holding its inputs
        /// as arguments, in order.
        /// </summary>
        private XmlElement TranslateExpression(XmlElement parent, Expression expression)
        {
            XmlElement element = CreateElement(ExpressionElementConstants.Expression);
            if (expression.Inputs != null)
            {
                foreach (var input in expression.Inputs)
                {
                    element.AppendChild(TranslateArgument(input.Value));
                }
            }

            return element;
        }

        /// <summary>
        /// Creates the element.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        /// <returns></returns>
        private XmlElement CreateElement(string elementName)
        {
            return ExpressionColumnDocument.CreateElement(elementName);
        }

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns></returns>
        private XmlAttribute CreateAttribute(string attributeName, string attributeValue)
        {
            XmlAttribute attribute = ExpressionColumnDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            return attribute;
        }

        //Deserialization

        /// <summary>
        /// Deserializes the expressions
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <returns></returns>
        public List<ExpressionColumn> DeserializeExpressions(string xmlString)
        {
            // Null, an empty string, or a document with no Expression elements all give null
            // rather than an empty list, so callers have to check for null.
            if (string.IsNullOrEmpty(xmlString))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTD references in the stored XML are not
            // fetched while loading.
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);
            // RootElement is kept on the instance because DeserializeExpressionFields searches
            // from it once for each expression.
            RootElement = doc.DocumentElement;

            if (RootElement == null)
            {
                return null;
            }

            // This absolute path finds Expression elements only when the document element is named
            // ExpressionColumns.
            XmlNodeList expressions = RootElement.SelectNodes("/" + ExpressionElementConstants.ExpressionColumns + "/" + ExpressionElementConstants.Expression);

            if (expressions == null || expressions.Count < 1)
            {
                return null;
            }

            var expressionColumns = new List<ExpressionColumn>();

            foreach (XmlElement element in expressions)
            {
                expressionColumns.Add(DeserializeExpression(element));
            }

            return expressionColumns;
        }

        /// <summary>
        /// Deserializes the expression.
        /// </summary>
        /// <param name="expressionNode">The expression node.</param>
        /// <returns>Returns an expression column</returns>
        private ExpressionColumn DeserializeExpression(XmlElement expressionNode)
        {
            var expression = new ExpressionColumn
            {
                Name = expressionNode.GetAttribute(ExpressionAttributeConstants.Name),
                TranslatedContent = expressionNode.GetAttribute(ExpressionAttributeConstants.TranslatedContent),
                Ordinal = string.IsNullOrEmpty(expressionNode.GetAttribute(ExpressionAttributeConstants.Ordinal)) ? 0 : int.Parse(expressionNode.GetAttribute(ExpressionAttributeConstants.Ordinal)),
                Type = string.IsNullOrEmpty(expressionNode.GetAttribute(ExpressionAttributeConstants.Type)) ? SqlDbType.Variant : (SqlDbType)Enum.Parse(typeof(SqlDbType), expressionNode.GetAttribute(ExpressionAttributeConstants.Type)),
                IsFreeFlowExpression = !string.IsNullOrEmpty(expressionNode.GetAttribute(ExpressionAttributeConstants.IsFreeFlowExpression)) && Convert.ToBoolean(expressionNode.GetAttribute(ExpressionAttributeConstants.IsFreeFlowExpression))
            };

            expression.TranslatedContent = expressionNode.GetAttribute(ExpressionAttributeConstants.TranslatedContent);

            if (expression.IsFreeFlowExpression)
            {
                expression.Functions = null;
                return expression;
            }

            // An expression with no child nodes keeps a null Functions list and null
            // ExpressionFields.
            if (expressionNode.ChildNodes.Count < 1)
            {
                return expression;
            }

            expression.Functions = new List<IFunction>();
            // Every child is cast to XmlElement, so whitespace or comment nodes kept inside an
            // Expression element would throw InvalidCastException here.
            foreach (XmlElement child in expressionNode.ChildNodes)
            {
                // This name check is case-sensitive, while argument names below are compared
                // ignoring case.
                if (child.Name.Equals(ExpressionElementConstants.Functions))
                {
                    expression.Functions.Add(GetFunction(child));
                }
            }

            // Fields are looked up again by the expression's Name attribute from the root, so two
            // expressions with the same name get the fields of both.
            expression.ExpressionFields = DeserializeExpressionFields(expression.Name);

            return expression;
        }

        /// <summary>
        /// Gets the function.
        /// </summary>
        /// <param name="expressionFunction">The expression function.</param>
        /// <returns>Returns a specific function object with the Xml values populated</returns>
        /// <exception cref="NorbeVex.ExpressionBuilder.Inputs.InvalidFunctionException">No Arguments found for this Function " + function.Name</exception>
        /// <exception cref="InvalidFunctionException">No Arguments found for this Function " + function.Name</exception>
        private IFunction GetFunction(XmlElement expressionFunction)
        {
            // A new function object is resolved from the name and then checked against the stored
            // id, so a renamed function or a changed id makes loading fail.
            var function = ResolveFunctionFromXml(expressionFunction);

            // A function with no child nodes can only be loaded when its definition has no inputs.
            if (expressionFunction.ChildNodes.Count < 1 && function.InputDefinition != null && function.InputDefinition.Count > 0)
            {
                throw new InvalidFunctionException("No Arguments found for this Function " + function.Name);
            }

            // The function's own InputDefinition dictionary is filled in place and then also
            // becomes its Inputs, so both properties refer to the same dictionary.
            var definitions = function.InputDefinition;

            foreach (XmlElement child in expressionFunction.ChildNodes)
            {
                if (child.Name.Equals(ExpressionElementConstants.Argument, StringComparison.OrdinalIgnoreCase))
                {
                    ProcessFunctionArguments(child, definitions);
                }
            }

            function.Inputs = definitions;

            return function;
        }

        private void ProcessFunctionArguments(XmlElement functionArgument, Dictionary<string, IInput> functionDefinitions)
        {
            //Name cannot be empty or null
            string argName = functionArgument.GetAttribute(ExpressionAttributeConstants.Name);
            if (string.IsNullOrEmpty(argName))
            {
                throw new ArgumentException("The argument name is Null or Empty");
            }

            //Check if the function definitions have the argument or throw
            if (string.IsNullOrEmpty(functionDefinitions.Keys.Single(d => d.Equals(argName, StringComparison.OrdinalIgnoreCase))))
            {
                throw new ArgumentException("Argument name mismatch");
            }

            string formatType = functionArgument.GetAttribute(ExpressionAttributeConstants.Format);
            if (string.IsNullOrEmpty(formatType))
            {
                throw new ArgumentException("Invalid Argument format type");
            }

            // A format name that is not a FormatTypes member makes Enum.Parse throw.
            var enumFormatType = (FormatTypes)Enum.Parse(typeof(FormatTypes), formatType);
            // This indexer lookup is case-sensitive, while the Single check above ignores case, so
            // a name that differs only in case passes the check and then throws
            // KeyNotFoundException.
            var definition = functionDefinitions[argName];
            definition.FormatType = enumFormatType;
            definition.InputId = functionArgument.GetAttribute(ExpressionAttributeConstants.Id);

            switch (enumFormatType)
            {
                case FormatTypes.Column:
                case FormatTypes.Static:
                case FormatTypes.Variable:
                    definition.Value = functionArgument.GetAttribute(ExpressionAttributeConstants.Value);
                    break;
                case FormatTypes.Function:
                    // Only the first child is looked at; a nested function has to come before any
                    // other child node of the argument.
                    if (functionArgument.ChildNodes.Count > 0 && functionArgument.ChildNodes[0].Name.Equals(ExpressionElementConstants.Functions))
                    {
                        definition.InputFunction = GetFunction((XmlElement)functionArgument.ChildNodes[0]);
                    }
                    break;
                case FormatTypes.Expression:
                    break;
            }
        }

        private static IFunction ResolveFunctionFromXml(XmlElement expressionFunction)
        {
            var functionName = expressionFunction.GetAttribute(ExpressionAttributeConstants.Name);
            if (string.IsNullOrEmpty(functionName))
            {
                throw new InvalidFunctionException("The Function Name cannot be Null or Empty");
            }
            var function = FunctionServiceProxy.GetFunctionByFunctionName(functionName);
            if (function == null)
            {
                throw new InvalidFunctionException("The supplied name was not correct enough to fetch the function");
            }
            var functionId = expressionFunction.GetAttribute(ExpressionAttributeConstants.FunctionId);
            // The id is compared ignoring case, so a stored id written in different letter case
            // still matches.
            if (string.IsNullOrEmpty(functionId) || !functionId.Equals(function.FunctionId, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidFunctionException("The Function Id is null or does not match with that of the function " + function.Name);
            }
            return function;
        }

        /// <summary>
        /// Serializes the Expression Fields
        /// </summary>
        /// <param name="expressionColumn">The expression column.</param>
        /// <param name="xmlElement">The XML element.</param>
        private void SerializeExpressionFields(ExpressionColumn expressionColumn, XmlElement xmlElement)
        {
            // Nothing is written when the fields list is null or empty, and
            // DeserializeExpressionFields then returns null.
            if (expressionColumn != null && expressionColumn.ExpressionFields != null && expressionColumn.ExpressionFields.Count >= 1)
            {
                var fields = ExpressionColumnDocument.CreateElement(CelloFields);

                foreach (var field in expressionColumn.ExpressionFields)
                {
                    // The field's EntityName is stored under the Alias attribute, and on load
                    // Alias is read back into EntityName.
                    XmlElement element = FormFieldXml(field, field.EntityName);
                    fields.AppendChild(element);
                }

                xmlElement.AppendChild(fields);
            }
        }

        private XmlElement FormFieldXml(EntityFieldInfo entityFieldInfo, string alias)
        {
            var doc = ExpressionColumnDocument;
            var element = doc.CreateElement(CelloField);
            var fieldAttrFieldIdentifier = doc.CreateAttribute(CelloFieldAttrFieldIdentifier);
            fieldAttrFieldIdentifier.InnerText = entityFieldInfo.FieldIdentifier;
            element.Attributes.Append(fieldAttrFieldIdentifier);
            var fieldAttrDisplayName = doc.CreateAttribute(CelloFieldAttrDisplayName);
            fieldAttrDisplayName.InnerText = entityFieldInfo.DisplayName;
            element.Attributes.Append(fieldAttrDisplayName);
            var fieldAttrIsExtensionField = doc.CreateAttribute(CelloFieldAttrIsExtensionField);
            fieldAttrIsExtensionField.InnerText = entityFieldInfo.IsExtensionField.ToString();
            element.Attributes.Append(fieldAttrIsExtensionField);
            var fieldAttrIsReferenceField = doc.CreateAttribute(CelloFieldAttrIsReferenceField);
            fieldAttrIsReferenceField.InnerText = entityFieldInfo.IsReferenceField.ToString();
            element.Attributes.Append(fieldAttrIsReferenceField);
            var fieldAttrIsExpressionColumn = doc.CreateAttribute(CelloFieldAttrIsExpressionColumn);
            fieldAttrIsExpressionColumn.InnerText = entityFieldInfo.IsExpressionColumn.ToString();
            element.Attributes.Append(fieldAttrIsExpressionColumn);
            var fieldAttrIsVisible = doc.CreateAttribute(CelloFieldAttrIsVisible);
            // ToString on a bool is never empty, so this always writes the field's own value and
            // the true fallback is never taken.
            fieldAttrIsVisible.InnerText = !string.IsNullOrEmpty(entityFieldInfo.IsVisible.ToString()) ? entityFieldInfo.IsVisible.ToString() : true.ToString();
            element.Attributes.Append(fieldAttrIsVisible);
            var fieldAttrHasPrivilege = doc.CreateAttribute(CelloFieldAttrHasPrivilege);
            fieldAttrHasPrivilege.InnerText = !string.IsNullOrEmpty(entityFieldInfo.HasPrivilege.ToString()) ? entityFieldInfo.HasPrivilege.ToString() : true.ToString();
            element.Attributes.Append(fieldAttrHasPrivilege);
            var fieldAttrMappedFieldName = doc.CreateAttribute(CelloFieldAttrMappedFieldName);
            fieldAttrMappedFieldName.InnerText = entityFieldInfo.MappedFieldName;
            element.Attributes.Append(fieldAttrMappedFieldName);
            var fieldAttrType = doc.CreateAttribute(CelloFieldAttrType);
            fieldAttrType.InnerText = entityFieldInfo.Type;
            element.Attributes.Append(fieldAttrType);
            var fieldAttrAlias = doc.CreateAttribute(CelloFieldAttrAlias);
            fieldAttrAlias.InnerText = alias;
            element.Attributes.Append(fieldAttrAlias);
            return element;
        }

        /// <summary>
        /// Deserializes the expression fields.
        /// </summary>
        /// <param name="expressionName">Name of the expression.</param>
        /// <returns>A list of EntityFieldInfo</returns>
        private List<EntityFieldInfo> DeserializeExpressionFields(string expressionName)
        {
            // The expression name is quoted with ToXPathLiteral so that names holding quotes still
            // give a valid XPath.
            string xpath = "Expression[@Name=" + ToXPathLiteral(expressionName) + "]/" + CelloFields + "/" + CelloField;
            XmlNodeList expressions = RootElement.SelectNodes(xpath);

            if (expressions == null || expressions.Count < 1)
            {
                return null;
            }

            var entityFieldInfoCollection = new List<EntityFieldInfo>();

            foreach (XmlElement element in expressions)
            {
                var entityFieldInfo = new EntityFieldInfo();
                bool isExpressionColumn = false;
                if (!string.IsNullOrEmpty(element.GetAttribute(CelloFieldAttrIsExpressionColumn)))
                {
                    isExpressionColumn = bool.Parse(element.GetAttribute(CelloFieldAttrIsExpressionColumn));
                }
                string alias = element.GetAttribute(CelloFieldAttrAlias);
                // One field with no alias that is not an expression column makes the whole list
                // null, dropping every other field of this expression.
                if (string.IsNullOrEmpty(alias) && !isExpressionColumn)
                {
                    return null;
                }
                entityFieldInfo.EntityName = alias;
                entityFieldInfo.FieldIdentifier = element.GetAttribute(CelloFieldAttrFieldIdentifier);
                entityFieldInfo.DisplayName = element.GetAttribute(CelloFieldAttrDisplayName);
                // These two attributes are required; if either is missing, bool.Parse throws on
                // the empty string.
                entityFieldInfo.IsExtensionField = bool.Parse(element.GetAttribute(CelloFieldAttrIsExtensionField));
                entityFieldInfo.IsReferenceField = bool.Parse(element.GetAttribute(CelloFieldAttrIsReferenceField));
                entityFieldInfo.IsExpressionColumn = isExpressionColumn;
                // A missing IsVisible or HasPrivilege reads as false, while a serialized field
                // always has both written.
                entityFieldInfo.IsVisible = !string.IsNullOrEmpty(element.GetAttribute(CelloFieldAttrIsVisible)) && bool.Parse(element.GetAttribute(CelloFieldAttrIsVisible));
                entityFieldInfo.HasPrivilege = !string.IsNullOrEmpty(element.GetAttribute(CelloFieldAttrHasPrivilege)) && bool.Parse(element.GetAttribute(CelloFieldAttrHasPrivilege));
                entityFieldInfo.MappedFieldName = element.GetAttribute(CelloFieldAttrMappedFieldName);
                entityFieldInfo.Type = element.GetAttribute(CelloFieldAttrType);
                entityFieldInfoCollection.Add(entityFieldInfo);
            }

            return entityFieldInfoCollection;
        }

        /// <summary>
        /// Builds an XPath string literal for the given value, quoting it safely.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The XPath literal</returns>
        private static string ToXPathLiteral(string value)
        {
            // Example: O'Brien contains a single quote but no double quote, so it becomes
            // "O'Brien" in double quotes.
            if (value == null)
            {
                return "''";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // Example: a'b"c becomes concat('a',"'",'b"c'), splitting at each single quote so
            // every piece is quoted with a character it does not contain.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}

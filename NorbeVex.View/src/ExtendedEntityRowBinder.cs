/*
 * Binds an extended entity row from a posted form or JSON body and validates its dynamic columns
 * on the server. BindModel first lets the default binder build the row. It then gathers the
 * request values, resolves the tenant and loads field metadata for the data views whose modal
 * prefix matches the model prefix. Each form key under that prefix's ExtendedRow is copied into
 * the row's column dictionary. When server validation is switched on in configuration, the key is
 * also checked against its field metadata. Failures become errors on the controller's ModelState
 * entries, with the text taken from metadata, configuration or a fixed fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ViewManagement;
using Newtonsoft.Json;
using NorbeVex.ServiceProxies.ViewManagement;


namespace NorbeVex.View
{
    public class ExtendedEntityRowBinder : DefaultModelBinder
    {
        /// <summary>
        /// Marker inside form keys; the column id is the text after it and one separator character.
        /// </summary>
        const string extendedFormId = "ExtendedRow";
        const string keyStartDelimiter = "{{";
        const string keyEndDelimiter = "}}";
        /// <summary>
        /// Placeholder that configured error messages may contain; it is replaced with the field's
        /// display name.
        /// </summary>
        static string pattern = "{{DisplayName}}";

        /// <summary>
        /// Binds the model.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <param name="bindingContext">The binding context.</param>
        /// <returns></returns>
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            string selectedTenantId = null;
            string fieldValue = null;
            string modalKey = string.Empty;
            string validationMessage = string.Empty;

            // The model name is expected to contain '.ExtendedRow', and the prefix is the text
            // before it, e.g. 'Order.ExtendedRow' gives 'Order'. A null model name leaves the
            // prefix null, so no modal prefix matches below.
            string modelPrefix = null;
            if (bindingContext.ModelName != null)
            {
                modelPrefix = bindingContext.ModelName.Substring(0, bindingContext.ModelName.IndexOf(".ExtendedRow"));
            }

            DataViewFieldMetaData dataViewFormField;

            // The default binder fills the row first; the loops below only add or overwrite column
            // values. The cast assumes this binder is registered for ExtendedEntityRow.
            object result = base.BindModel(controllerContext, bindingContext);
            ExtendedEntityRow extendedEntityRow = (ExtendedEntityRow)result;

            HttpRequestBase request = controllerContext.HttpContext.Request;

            // Ensures the dictionary exists before columns are written into it.
            if (extendedEntityRow.ExtendedEntityColumnValues == null)
                extendedEntityRow.ExtendedEntityColumnValues = new Dictionary<string, ExtendedEntityColumn>();

            Dictionary<string, string> requestFormCollection = new Dictionary<string, string>();

            // Copies the posted form into a plain dictionary so that form posts and JSON bodies
            // are handled the same way afterwards.
            foreach (string key in request.Form.AllKeys)
            {
                requestFormCollection.Add(key, request.Form[key]);
            }

            // With no form fields, the body is read as a JSON object of string values. The stream
            // is rewound first because earlier reading may have moved its position.
            if (requestFormCollection.Count == 0)
            {
                request.InputStream.Position = 0;
                requestFormCollection = JsonConvert.DeserializeObject<IDictionary<string, string>>(new StreamReader(request.InputStream).ReadToEnd()) as Dictionary<string, string>;
            }

            // Repeated form fields arrive comma-joined, so only the first tenant id is kept. When
            // none is posted, the signed-in user's tenant is used.
            requestFormCollection.TryGetValue("OperationalTenantId", out selectedTenantId);
            if (string.IsNullOrEmpty(selectedTenantId))
            {
                selectedTenantId =  UserIdentity.TenantID;
            }
            else
            {
                selectedTenantId = selectedTenantId.Split(',')[0].Trim();
            }
            
            
            // DataViewId and ModalPrefix must both be posted as parallel comma-separated lists:
            // the view id at index i belongs to the prefix at index i, e.g. 'v1,v2' with
            // 'Order,Item'.
            string[] dataViewIds = requestFormCollection["DataViewId"].Split(',');
            string[] modalPrefixes = requestFormCollection["ModalPrefix"].Split(',');

            if (requestFormCollection.ContainsKey("ValidateSummaryMessage"))
                validationMessage = requestFormCollection["ValidateSummaryMessage"];

            Dictionary<string, DataViewFieldMetaData> dataViewAvailableFields = null;

            // Only data views whose prefix equals the model prefix, ignoring case, contribute
            // metadata. modalKey keeps the last matching prefix as it was written in the form.
            for (int i = 0; i < dataViewIds.Length; i++)
            {
                if (modalPrefixes[i].Equals(modelPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    modalKey = modalPrefixes[i];

                    // Get Data View MetaData
                    var dataViewMetaData = NorbeVex.ServiceProxies.ViewManagement.ViewMetaDataProxy.GetDataViewMetaData(selectedTenantId, dataViewIds[i], null);
                    // Update AvailableFiles Dictionary
                    if (dataViewMetaData != null && dataViewMetaData.AvailableFields != null && dataViewMetaData.AvailableFields.Count != 0)
                    {
                        // The first non-empty metadata set becomes the field dictionary. Later
                        // matching views can only replace fields already present, and only with
                        // their visible versions, so fields that appear only in a later view are
                        // not added.
                        if (dataViewAvailableFields == null)
                        {
                            if (dataViewMetaData != null) dataViewAvailableFields = dataViewMetaData.AvailableFields;
                        }
                        else
                        {
                            foreach (DataViewFieldMetaData viewField in dataViewMetaData.AvailableFields.Values)
                            {
                                if (dataViewAvailableFields != null && dataViewAvailableFields.ContainsKey(viewField.FieldID) && viewField.IsVisible)
                                {
                                    dataViewAvailableFields.Remove(viewField.FieldID);
                                    dataViewAvailableFields.Add(viewField.FieldID, viewField);
                                }
                            }
                        }
                    }
                }
            }

            // Selects the keys under this prefix's ExtendedRow. If no prefix matched, modalKey is
            // empty and every key containing '.ExtendedRow' is taken.
            foreach (string formKey in requestFormCollection.Keys)
            {
                if (formKey.Contains((modalKey + ".ExtendedRow")))
                {
                    // Each matching key gets a ModelState entry holding its raw posted value, so
                    // the view can redisplay it and the validation errors below attach to that
                    // same entry.
                    ModelState modelState = new ModelState();
                    ValueProviderResult valueProviderResult = bindingContext.ValueProvider.GetValue(formKey);
                    modelState.Value = valueProviderResult;
                    ((Controller)controllerContext.Controller).ModelState.Add(formKey, modelState);

                    if (ConfigHelper.UseServerValidation)
                    {
                        // The column id is the rest of the key after 'ExtendedRow' and one
                        // separator. For example, 'Order.ExtendedRow.Field1' has the marker at
                        // position 6, so the id starts at 6+11+1 = 18 and runs for 24-18 = 6
                        // characters, giving 'Field1'.
                        int extendedFormIdPosition = formKey.IndexOf(extendedFormId, 0);
                        string currentColumnId = formKey.Substring(extendedFormIdPosition + extendedFormId.Length + 1, formKey.Length - (extendedFormIdPosition + extendedFormId.Length + 1));

                        dataViewFormField = null;
                        if (dataViewAvailableFields != null)
                            dataViewAvailableFields.TryGetValue(currentColumnId, out dataViewFormField);

                        // Keys without field metadata or entity field metadata are recorded in
                        // ModelState but are neither copied into the row nor validated.
                        if (dataViewFormField != null && dataViewFormField.EntityFieldMetaData != null)
                        {
                            fieldValue = requestFormCollection[formKey];
                            
                            // A dropdown field posting the combined value 'true,false' is treated
                            // as 'true'.
                            if (dataViewFormField.FieldType == FieldType.DropDown && fieldValue == "true,false")
                                fieldValue = "true";

                            // Creates or updates the column entry, so the row ends with one column
                            // per id holding the posted value.
                            if (extendedEntityRow.ExtendedEntityColumnValues.ContainsKey(currentColumnId))
                            {
                                if (extendedEntityRow.ExtendedEntityColumnValues[currentColumnId] == null)
                                    extendedEntityRow.ExtendedEntityColumnValues[currentColumnId] = new ExtendedEntityColumn(currentColumnId, fieldValue);
                                else
                                {
                                    extendedEntityRow.ExtendedEntityColumnValues[currentColumnId].EntityFieldIdentifier = currentColumnId;
                                    extendedEntityRow.ExtendedEntityColumnValues[currentColumnId].Value = fieldValue;
                                }
                            }
                            else
                            {
                                extendedEntityRow.ExtendedEntityColumnValues.Add(currentColumnId, new ExtendedEntityColumn(currentColumnId, fieldValue));
                            }

                            // Perform server side validations
                            fieldValue = extendedEntityRow.ExtendedEntityColumnValues[currentColumnId].Value;
                            // A mandatory empty field gets the metadata's required message.
                            // Without one, it gets the configured or fixed fallback.
                            if (dataViewFormField.IsMandatory && string.IsNullOrEmpty(fieldValue))
                            {
                                modelState.Errors.Add(!string.IsNullOrEmpty(dataViewFormField.RequiredFieldErrorMessage) ?
                                                    dataViewFormField.RequiredFieldErrorMessage :
                                                    GetRequiredFieldErrorMessage(dataViewFormField.DisplayName));
                            }
                            else if (dataViewFormField.IsMandatory || !string.IsNullOrEmpty(fieldValue))
                            {
                                // Apply server side validations
                                bool isValidField = true;

                                var typeId = dataViewFormField.EntityFieldMetaData.TypeID;
                                // Type ids not listed here keep isValidField true and pass.
                                switch (typeId)
                                {
                                    case "904da674-2436-43c3-be5e-422b46d73c84":
                                        DateTime dateValue;
                                        // A valid date is rewritten in the DateTimeHelper format,
                                        // so the row stores the normalized date instead of the
                                        // posted text.
                                        isValidField = FieldValidators.ValidateDate(fieldValue, dataViewFormField.RegularExpression, out dateValue);
                                        if (isValidField)
                                        {
                                            extendedEntityRow.ExtendedEntityColumnValues[currentColumnId].Value = dateValue.ToString(DateTimeHelper.GetDateFormat());
                                        }
                                        break;
                                    case "0886b5c3-ac29-495b-891f-a3518080f119":
                                        isValidField = FieldValidators.ValidateVarchar(fieldValue, dataViewFormField.RegularExpression);
                                        break;
                                    case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                                        isValidField = FieldValidators.ValidateInt(fieldValue, dataViewFormField.RegularExpression);
                                        break;
                                    case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                                        isValidField = FieldValidators.ValidateFloat(fieldValue, dataViewFormField.RegularExpression);
                                        break;
                                    case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                                        isValidField = true;
                                        break;
                                    case "0419e788-0182-4f85-a91c-5b13fc71de85":
                                        // These two types only require a value, which the branch
                                        // above already guarantees, so they pass here.
                                        isValidField = !string.IsNullOrEmpty(fieldValue);
                                        break;
                                    case "f195bb56-894f-4ab0-9fc3-de7baf40ff31":
                                        isValidField = !string.IsNullOrEmpty(fieldValue);
                                        break;
                                }
                                // A failing non-empty value with a regular expression gets the
                                // regular expression message. Any other failure gets a generic
                                // message naming the type, e.g. 'Amount is not valid integer!'.
                                if (!isValidField && !string.IsNullOrEmpty(fieldValue) && !string.IsNullOrEmpty(dataViewFormField.RegularExpression))
                                {
                                    modelState.Errors.Add(!string.IsNullOrEmpty(dataViewFormField.RegularExpressionErrorMessage) ?
                                                        dataViewFormField.RegularExpressionErrorMessage :
                                                        GetRegularExpressionErrorMessage(dataViewFormField.DisplayName));
                                }
                                else if (!isValidField)
                                {
                                    modelState.Errors.Add(GetInvalidFieldErrorMessage(dataViewFormField.DisplayName, dataViewFormField.EntityFieldMetaData.TypeID));
                                }
                            }
                        }
                    }
                }
            }

            // Returns the row bound by the default binder; the outcome of validation is carried
            // only in ModelState.
            return result;
            
        }

        /// <summary>
        /// Turns a field type id into the word used in invalid-field messages. Unknown ids,
        /// including null, fall back to 'string'.
        /// </summary>
        public static string GetDataFieldTypeDisplayName(string entityFieldTypeGuid)
        {
            switch (entityFieldTypeGuid)
            {
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    return "boolean";
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    return "date time";
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    return "floating point number";
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    return "integer";
                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                    return "pickup field";
                default:
                    return "string";
            }
        }

        private static string GetInvalidFieldErrorMessage(string displayName, string typeId)
        {
            return string.Format("{0} is not valid {1}!", displayName, GetDataFieldTypeDisplayName(typeId));
        }

        private static string GetRegularExpressionErrorMessage(string displayName)
        {
            // Uses the configured message when present and substitutes the display name for every
            // {{DisplayName}}, e.g. '{{DisplayName}} is invalid' with 'Code' gives 'Code is
            // invalid'. Without a configured message it builds a fixed sentence.
            string customMsg = ConfigHelper.RegularExpressionErrorMessage;
            if (string.IsNullOrEmpty(customMsg))
            {
                return displayName + " doesnot match regular expression";
            }
            else
            {
                if (customMsg.Contains(pattern))
                {
                    customMsg = customMsg.Replace(pattern, displayName);
                }
                return customMsg;
            }
        }

        private static string GetRequiredFieldErrorMessage(string displayName)
        {
            // Same scheme as GetRegularExpressionErrorMessage but with the required-field setting,
            // e.g. display name 'Name' and no setting give 'Name should not be empty'.
            string customMsg = ConfigHelper.RequiredFieldErrorMessage;
            if (string.IsNullOrEmpty(customMsg))
            {
                return displayName + " should not be empty";
            }
            else
            {
                if (customMsg.Contains(pattern))
                {
                    customMsg = customMsg.Replace(pattern, displayName);
                }
                return customMsg;
            }
        }
    }
}

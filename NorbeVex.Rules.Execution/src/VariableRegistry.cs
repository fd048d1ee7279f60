/*
 * Keeps the rule variables that activities register, storing each RuleVariableInfo as both key and
 * value. Typed Register methods build a plain, dictionary, lookup or expression variable, tag it
 * with the loading activity and add it, first deleting older entries of the same name and source
 * when HasVariable reports a match from that activity. RegisterType and RegisterXml derive
 * variables from a CLR type's public properties or from XML name/value pairs. The indexer and
 * ToList read entries back, ToList filtering by ruleset code and letting dynamic activities
 * refresh variables first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;
using NorbeVex.Library;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Will not track duplicate variables. 
    /// </summary>
    public class VariableRegistry : RegistryBase<RuleVariableInfo, RuleVariableInfo>, IVariableRegistry
    {
        /// <summary>
        /// Registers the bool.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        /// <param name="RequiresDynamicUpdation"></param>
        public void RegisterBool(string name, string source, IRuleActivity activity,bool RequiresDynamicUpdation=false)
        {
            // Each scalar Register method forwards to RegisterAsVariable with its own
            // VariableType. RequiresDynamicUpdation defaults to false and is copied onto the
            // variable, where ToList later reads it to decide whether the loading activity must
            // refresh the variable.
            RegisterAsVariable(name, source, VariableType.Bool, activity,RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the int.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        /// <param name="RequiresDynamicUpdation"></param>
        public void RegisterInt(string name, string source, IRuleActivity activity,bool RequiresDynamicUpdation=false)
        {
            RegisterAsVariable(name, source, VariableType.Int, activity,RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the double.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterDouble(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            RegisterAsVariable(name, source, VariableType.Double, activity, RequiresDynamicUpdation);
        }

        /// <summary>
        /// Registers the date.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterDate(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            RegisterAsVariable(name, source, VariableType.Date, activity, RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterString(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            RegisterAsVariable(name, source, VariableType.String, activity, RequiresDynamicUpdation);
        }

        /// <summary>
        /// Registers the bool data list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterBoolDataList(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            BoolDictionaryVariable v = new BoolDictionaryVariable();
            // The bool, int, decimal and string dictionary methods differ only in the
            // DictionaryVariable subclass created here; RegisterAsDictionaryVariable sets name,
            // keys, source and flag on it.
            RegisterAsDictionaryVariable<bool>(v, name, Keys, source, activity, RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the int dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterIntDictionary(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            IntDictionaryVariable v = new IntDictionaryVariable();
            RegisterAsDictionaryVariable<int>(v, name, Keys, source, activity, RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the decimal dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterDecimalDictionary(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            DecimalDictionaryVariable v = new DecimalDictionaryVariable();
            RegisterAsDictionaryVariable<decimal>(v, name, Keys, source, activity, RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the string dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterStringDictionary(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            StringDictionaryVariable v = new StringDictionaryVariable();
            RegisterAsDictionaryVariable<string>(v, name, Keys, source, activity, RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the string data list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Values">The values.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterStringDataList(string name, LookupList Values, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            // Both RegisterStringDataList overloads create a StringDictionaryVariable, so a string
            // data list is stored like a string dictionary, with the given values serving as its
            // keys.
            StringDictionaryVariable v = new StringDictionaryVariable();
            RegisterAsDictionaryVariable<string>(v, name, Values, source, activity, RequiresDynamicUpdation);
        }

        public void RegisterStringDataList(string name, MultiSelectLookupValue Value, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            StringDictionaryVariable v = new StringDictionaryVariable();
            // Only the DisplayValues of the multi-select value become the keys; Value must not be
            // null, since DisplayValues is read without a check.
            RegisterAsDictionaryVariable<string>(v, name, Value.DisplayValues, source, activity, RequiresDynamicUpdation);
        }
        /// <summary>
        /// Registers the expression list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Values">The values.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterExpressionList(string name, ExpressionList Values, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            // HasVariable is given default(VariableType), so it matches only an earlier entry from
            // the same activity whose stored Type equals that default value.
            if (HasVariable(name, source, default(VariableType), activity))
            {
                // When a match exists, DeleteAll removes every entry with this name and source,
                // whatever its type or loading activity, not just the matched one.
                DeleteAll(item => item.Variable.Name.IsEqualTo(name) && item.Variable.Source.IsEqualTo(source));
            }

            RuleVariableInfo varInfo = new RuleVariableInfo();
            // The expression list is stored as the variable's Keys; varInfo.Type is not set here,
            // unlike in RegisterAsVariable and RegisterAsDictionaryVariable.
            ExpressionVariable v = new ExpressionVariable { Name = name, Keys = Values, Source = source, RequiresDynamicUpdation = RequiresDynamicUpdation};
            varInfo.Variable = v;
            varInfo.LoadedFromActivity = activity;

            if (Log != null)
            {
                // The traces read activity.Name, so with Log set the activity must not be null;
                // without Log a null activity is simply stored as LoadedFromActivity.
                Log.VerboseTrace("Variable Registry: Register Expression variable  ({1}) -> '{0}'", name,activity.Name);
                if (Values != null)
                {
                    Log.VerboseTrace("Keys = {0}", Values.ToString());
                }
                if (RequiresDynamicUpdation)
                {
                    Log.VerboseTrace("RequiresDynamicUpdation = {0}", RequiresDynamicUpdation);
                }
            }
            // The same RuleVariableInfo is passed as key and value, matching the registry's type
            // arguments, which use RuleVariableInfo for both.
            this.Add(varInfo, varInfo);
        }
        /// <summary>
        /// Registers the lookup.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Values">The values.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterLookup(string name, LookupList Values, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false)
        {
            // Follows the same replace-then-add sequence as RegisterExpressionList, with the
            // lookup list stored as the LookupVariable's Keys; RegisterType uses this for enum
            // properties.
            if (HasVariable(name, source, default(VariableType), activity))
            {
                DeleteAll(item => item.Variable.Name.IsEqualTo(name) && item.Variable.Source.IsEqualTo(source));
            }
            RuleVariableInfo varInfo = new RuleVariableInfo();
            LookupVariable v = new LookupVariable { Name = name, Keys = Values, Source=source,RequiresDynamicUpdation=RequiresDynamicUpdation};
            varInfo.Variable = v;
            varInfo.LoadedFromActivity = activity;
            if (Log != null)
            {
                Log.VerboseTrace("Variable Registry: Register Lookup variable ({1}) -> '{0}'", name, activity.Name);
                if (Values != null)
                {
                    Log.VerboseTrace("Keys = {0}", Values.ToString());
                }
                if (RequiresDynamicUpdation)
                {
                    Log.VerboseTrace("RequiresDynamicUpdation = {0}", RequiresDynamicUpdation);
                }
            }
            this.Add(varInfo, varInfo);
        }

        /// <summary>
        /// Registers as variable.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="type">The type.</param>
        /// <param name="activity">The activity.</param>
        private void RegisterAsVariable(string name, string source, VariableType type, 
                                            IRuleActivity activity, bool RequiresDynamicUpdation)
        {
            // The real type is passed here, so a re-registration is caught only when name, source,
            // type and activity name all match. Example: registering Age as Int twice from
            // activity A replaces the first entry, while registering Age as Int and then as Double
            // from A finds no match and keeps both.
            if (HasVariable(name, source, type, activity))
            {
                // This call is made only when Log is set, like the trace calls below.
                if (Log != null)
                this.Log.Warning("Removing variable Name: {0}, Source: {1}, Type: {2}, Activity: {3}", 
                    name, source, type, activity.Name);
                // The match required the same type and activity, but DeleteAll removes all entries
                // sharing name and source, so an Age registered as Double by activity B also goes
                // when A registers Age as Int a second time.
                DeleteAll(item => item.Variable.Name.IsEqualTo(name) && item.Variable.Source.IsEqualTo(source));
            }
            RuleVariableInfo varInfo = new RuleVariableInfo();
            Variable v = new Variable { Name = name, Source = source, Type = type,RequiresDynamicUpdation=RequiresDynamicUpdation};
            varInfo.Variable = v;
            // The type is stored on both the variable and the info; HasVariable compares only
            // varInfo.Type.
            varInfo.Type = type;
            varInfo.LoadedFromActivity = activity;

            if (Log != null)
            {
                Log.VerboseTrace("Register variable: Name: {0}, Source: {1}, Type: {2}, Activity: {3}",
                    name, source, type, activity.Name);
                if (RequiresDynamicUpdation)
                {
                    Log.VerboseTrace("RequiresDynamicUpdation = {0}", RequiresDynamicUpdation);
                }
            }
            this.Add(varInfo, varInfo);
        }
        /// <summary>
        /// Registers as dictionary variable.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="v">The v.</param>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        private void RegisterAsDictionaryVariable<T>(DictionaryVariable<T> v, string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation)
        {
            // The match check uses default(VariableType), while the entry stored below carries
            // VariableType.Dictionary.
            if (HasVariable(name, source, default(VariableType), activity))
            {
                DeleteAll(item => item.Variable.Name.IsEqualTo(name) && item.Variable.Source.IsEqualTo(source));
            }
            RuleVariableInfo varInfo = new RuleVariableInfo();
            v.Name = name;
            // Keys is stored as given, so null keys are accepted; the Keys trace below is skipped
            // in that case.
            v.Keys = Keys;
            v.Source = source;
            v.RequiresDynamicUpdation = RequiresDynamicUpdation;
            varInfo.Variable = v;
            varInfo.Type = VariableType.Dictionary;
            varInfo.LoadedFromActivity = activity;

            if (Log != null)
            {
                // typeof(T) in the trace shows the dictionary's value type, for example
                // System.Decimal for RegisterDecimalDictionary.
                Log.VerboseTrace("Variable Registry: Register dict variable ({2}) -> '{0}' [{1}] ", name, typeof(T), activity.Name);
                if (Keys != null)
                {
                    Log.VerboseTrace("Keys = {0}", Keys.ToString());
                }
                if (RequiresDynamicUpdation)
                {
                    Log.VerboseTrace("RequiresDynamicUpdation = {0}", RequiresDynamicUpdation);
                }
            }
            this.Add(varInfo, varInfo);
        }
        /// <summary>
        /// Determines whether the specified variable name has Fact.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="source">The source.</param>
        /// <param name="variableType">Type of the variable.</param>
        /// <param name="activity">The activity.</param>
        /// <returns>
        /// <c>true</c> if the specified variable name has Fact; otherwise, <c>false</c>.
        /// </returns>
        public bool HasVariable(string variableName,string source,  VariableType variableType, IRuleActivity activity)
        {
            // Scans every entry. Name and source are compared with IsEqualTo while activity names
            // use ==, and a null activity on either side means no match, so a registration without
            // an activity never replaces an earlier one.
            foreach (RuleVariableInfo varInfo in this.Dict.Values)
            {
                if (varInfo.Variable != null 
                    && varInfo.Variable.Name.IsEqualTo(variableName)
                     && varInfo.Variable.Source.IsEqualTo(source)
                    && varInfo.Type == variableType
                    && varInfo.LoadedFromActivity != null
                    && activity != null
                    && varInfo.LoadedFromActivity.Name == activity.Name)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the IRuleVariable with the specified variable name.
        /// </summary>
        /// <value></value>
        public IRuleVariable this[string variableName]
        {
            get
            {
                // Matches on name only, ignoring source and type, and returns the first entry in
                // Dict.Values order, so when several sources register the same name the result
                // depends on that order; returns null when nothing matches.
                foreach (var varInfo in this.Dict.Values)
                {
                    if (varInfo.Variable != null
                            && varInfo.Variable.Name.IsEqualTo(variableName)
                            )
                    {
                        if (Log != null)
                        {
                            Log.VerboseTrace("Fetch variable '{0}'", varInfo.Variable.Name);
                        }
                        return varInfo.Variable;
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// Converts current object to equivalent list.
        /// </summary>
        /// <returns></returns>
        public RuleVariableList ToList(ScreenContext context)
        {
            if (Log != null)
            {
                // With Log set, context must not be null because ScreenType is read; a null
                // RuleContext only changes the trace text here.
                Log.Trace(string.Format("Variable Registry: Start Fetch variable list {0} :: {1}", context.ScreenType, context.RuleContext == null ? "Invalid Rulesetcode given!" : context.RuleContext.RulesetCode));    
            }
            
            RuleVariableList vars = new RuleVariableList();


            // Keeps entries whose Source equals the ruleset code by == rather than IsEqualTo; a
            // null RuleContext or empty RulesetCode yields an empty list. Example: with
            // RulesetCode RS1, variables registered with source RS1 are kept and those with RS2
            // are dropped.
            List<RuleVariableInfo> varInfos = this.GetAll(v => v.Variable != null 
                && context.RuleContext != null
                && !string.IsNullOrEmpty(context.RuleContext.RulesetCode) 
                && v.Variable.Source == context.RuleContext.RulesetCode);

            for(int i = 0; i < varInfos.Count; i++)
            {
                RuleVariableInfo varInfo = varInfos[i];
                if (varInfo.Variable != null)
                {
                    // Variables flagged RequiresDynamicUpdation are handed to their loading
                    // activity before being listed; all others are added as stored.
                    if (varInfo.Variable.RequiresDynamicUpdation)
                    {
                        if (Log != null)
                        {
                            Log.VerboseTrace("Variable Registry: Update variable '{0}'", varInfo.Variable.Name);
                        }
                        // The activity is taken from varInfo and it is cast directly. A loading
                        // activity that does not implement IDynamicActivity throws
                        // InvalidCastException.
                        IDynamicActivity act = (IDynamicActivity)varInfo.LoadedFromActivity;
                        // A new, empty WorkingMemory is created for each dynamic variable, so the
                        // activity updates it without facts from any execution, and this registry
                        // is passed as the variable registry.
                        WorkingMemory workingmem = new WorkingMemory();
                        act.UpdateDynamicVariable(varInfo.Variable, workingmem, this);
                        if (Log != null)
                        {
                            Log.VerboseTrace("Variable Registry: Add variable '{0}' to list ", varInfo.Variable.Name);
                        }
                        // The list receives the same variable object that was passed to
                        // UpdateDynamicVariable.
                        vars.Add(varInfo.Variable);
                    }
                    else
                    {
                        if (Log != null)
                        {
                            Log.VerboseTrace("Variable Registry: Add variable '{0}' to list ", varInfo.Variable.Name);
                        }
                        vars.Add(varInfo.Variable);
                    }
                }

            }
            return vars;
        }


        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterType(Type type, string source, IRuleActivity activity)
        {
            // Only public instance properties declared on this type are read, so inherited
            // properties are not registered.
            var propertyInfos = type.GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (propertyInfos == null)
            {
                return;                     // no available properties to use.
            }

            foreach (var property in propertyInfos)
            {
                //check whether type is FrameWork type or not
                //if type is not Framework type and it has expand property set as true.
                //rule variable enumeration for Nested type will be done
                if (!property.PropertyType.IsFrameWorkType() && Attribute.IsDefined(property, typeof(ExpandAttribute)))
                {
                    RegisterType(property.PropertyType, source, activity);
                    continue;
                }

                if (Attribute.IsDefined(property, typeof(IgnoreAttribute)))
                {
                    continue;
                }
                // Ignore Collections.
                if (property.MemberType == System.Reflection.MemberTypes.Property
                    && !property.PropertyType.IsArray
                    && !property.PropertyType.IsEnum
                    && property.PropertyType.IsPublic)
                {
                    string propType = property.PropertyType.Name;
                    // Nullable wrappers are unwrapped so a property of type int? switches on Int32
                    // rather than Nullable`1.
                    if (property.PropertyType.IsGenericType
                        && property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        propType = Nullable.GetUnderlyingType(property.PropertyType).Name;
                    }

                    // The switch uses the CLR type name: Char maps to string, Decimal and Single
                    // to double, TimeSpan to date. Example: a decimal? Price unwraps to Decimal
                    // and registers Price as Double. Unlisted types such as Byte or Guid register
                    // nothing.
                    switch (propType)
                    {
                        case "String":
                        case "Char":
                            this.RegisterString(property.Name, source, activity);
                            break;
                        case "Int":
                        case "Int16":
                        case "Int32":
                        case "Int64":
                            this.RegisterInt(property.Name, source, activity);
                            break;
                        case "Decimal":
                        case "Float":
                        case "Single":
                        case "Double":
                            this.RegisterDouble(property.Name, source, activity);
                            break;
                        case "Bool":
                        case "Boolean":
                            this.RegisterBool(property.Name, source, activity);
                            break;
                        case "DateTime":
                        case "TimeSpan":
                            this.RegisterDate(property.Name, source, activity);
                            break;
                        default:
                            break;
                    }
                }
                else if (property.PropertyType.IsEnum)
                {
                    // Enum properties become lookups whose key and display text are both the
                    // member name, since ToString on a boxed enum value and GetEnumName both give
                    // it; for enum Status { Open = 1 } the entry is Open/Open.
                    LookupList lookupList = new LookupList();

                    foreach (object enumValue in property.PropertyType.GetEnumValues())
                    {
                        lookupList.Add(enumValue.ToString(), property.PropertyType.GetEnumName(enumValue));
                    }

                    this.RegisterLookup(property.Name, lookupList, source, activity);
                    continue;
                }
            }
        }
        /// <summary>
        /// Registers the xml.
        /// </summary>
        /// <param name="inputXml">The input XML.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity.</param>
        public void RegisterXml(string inputXml, string source, IRuleActivity activity)
        {
            // XmlHelper flattens the XML into name/value pairs; each value picks the registration,
            // and a null or empty result registers nothing.
            Dictionary<string, object> nvPair = XmlHelper.GetVariableAndValuesFromXml(inputXml);
            if (nvPair != null && nvPair.Count > 0)
            {
                foreach (KeyValuePair<string, object> nvpair in nvPair)
                {
                    string name = nvpair.Key;
                    object value = nvpair.Value;

                    if (value == null)
                    {
                        // A null value gives no type to go by, so the name is registered as a
                        // string.
                        RegisterString(name, source, activity);
                    }
                    else
                    {
                        // Any string containing a comma is treated as a multi-select value whose
                        // options come from a data source: for a name Regions the XPath
                        // //Regions/@source is evaluated and its result passed to GetKeyValues,
                        // whose Guard check rejects a null or empty name.
                        if (value is string && ((string)value).Contains(","))
                        {
                            LookupList lookup = RuleDataSource.RuleDataSourceHelper.GetKeyValues(XmlHelper.EvaluateXPath(string.Format("//{0}/@source", name), inputXml));
                            RegisterStringDataList(name, new MultiSelectLookupValue { DisplayValues = lookup }, source, activity);

                            continue;
                        }

                        // Values without a comma are typed by their runtime type.
                        var typeInfo = value.GetType();

                        if (typeInfo.IsEquivalentTo(typeof(System.Boolean)))
                        {
                            RegisterBool(name, source, activity);
                        }
                        else if (typeInfo.IsEquivalentTo(typeof(short))
                            || typeInfo.IsEquivalentTo(typeof(int))
                            || typeInfo.IsEquivalentTo(typeof(long)))
                        {
                            RegisterInt(name, source, activity);
                        }
                        else if (typeInfo.IsEquivalentTo(typeof(decimal))
                            || typeInfo.IsEquivalentTo(typeof(double)))
                        {
                            RegisterDouble(name, source, activity);
                        }
                        else if (typeInfo.IsEquivalentTo(typeof(DateTime))
                            || typeInfo.IsEquivalentTo(typeof(double)))
                        {
                            RegisterDate(name, source, activity);
                        }
                        else
                        {
                            RegisterString(name, source, activity);
                        }

                        continue;

                    }
                }
            }
        }

        public IVariableContextConfigRegistry VarContextRegistry { get; set; }
    }
}

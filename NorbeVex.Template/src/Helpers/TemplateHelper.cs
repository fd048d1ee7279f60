/*
 * Fills {{...}} placeholders in template text with values from two dictionaries and a list of
 * argument objects, then keeps or drops {{if(...)}}...{{endif}} blocks by evaluating their
 * conditions. ProcessTemplate sends each placeholder to ProcessPattern, which tries three stages
 * in turn. The first is a one-letter prefix that picks one argument object. The second is a method
 * call, either a built-in from CustomMethods or a public method found on an argument. The third is
 * an object or object.property path resolved by TemplateValueProvider.GetPropertyValue. Block tags
 * pass through that first pass unchanged, and ProcessIfBlock then evaluates each outermost block's
 * condition with ExpressionEvaluator, using a TemplateValueProvider so that names resolve through
 * the same lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NorbeVex.Library;
using System.Reflection;
using System.Dynamic;
using System.Xml.Linq;
using System.Data;
using System.Xml.XPath;
using NorbeVex.Model.UserManagement;
using System.Diagnostics;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Template.Model;
using NorbeVex.Library.Helpers;
using NorbeVex.Rules;
using System.Globalization;
using ExpressionEvaluator;
using NorbeVex.Library.Utilities;

namespace NorbeVex.Template.Helpers
{
    public static class TemplateHelper
    {
        /// <summary>
        /// Captures the text between double braces. The content may hold no brace, so {{Order.Id}}
        /// yields field Order.Id.
        /// </summary>
        private const string TemplatePattern = @"\{\{(?<field>[^{}]*)\}\}";

        private static Regex TemplateRegex = new Regex(TemplatePattern, RegexOptions.Compiled);

        /// <summary>
        /// The greedy args group runs to the last closing parenthesis, so Outer(a(b)) gives name
        /// Outer and args a(b). The match is not anchored, so text before the name stays in place
        /// after Replace.
        /// </summary>
        private const string MethodPattern = @"(?<methodName>\w+)\((?<args>.*)\)";

        private static Regex MethodRegex = new Regex(MethodPattern, RegexOptions.Compiled);

        /// <summary>
        /// Each item is double-quoted, single-quoted, wrapped in single braces, or an unquoted run
        /// without quotes or whitespace, and is ended by a comma or the end of input. Quotes are
        /// dropped from the captured value and braces are kept. Example: "a b", 'c', d gives a b, c
        /// and d.
        /// </summary>
        private const string MethodArgsPattern = @"(?:""(?<args>.*?)""|'(?<args>.*?)'|(?<args>\{{1}.*?\}{1})|(?<args>[^""'\s]+))(?:\s*,|\s*$)";

        private static Regex MethodArgsRegex = new Regex(MethodArgsPattern, RegexOptions.Compiled);

        /// <summary>
        /// Splits at the first dot: Order.Customer.Name gives obj Order and prop Customer.Name,
        /// while Total gives obj Total and an empty prop.
        /// </summary>
        private const string ObjectPropertyPattern = @"\b(?<obj>\w+)\.?(?<prop>.*)?\b";

        private static Regex ObjectPropertyRegex = new Regex(ObjectPropertyPattern, RegexOptions.Compiled);

        /// <summary>
        /// Recognises a one-character prefix followed by a colon, as in T:Name, and captures
        /// everything after the colon as prop.
        /// </summary>
        private const string CustomPattern = "(?<id>[Ss|Cc|Tt]):(?<prop>.*)?";

        private static Regex CustomPatternRegex = new Regex(CustomPattern, RegexOptions.Compiled);

        /// <summary>
        /// Group A works as a balancing counter. Each nested if tag pushes a capture, each nested
        /// endif pops one, and (?(A)(?!)) rejects an unbalanced body, so a match runs from an if
        /// tag to its own endif. The cond group keeps both parentheses, so {{if(Total &gt; 5)}}
        /// yields (Total &gt; 5). Newlines right after the if tag and right before the endif tag
        /// are consumed.
        /// </summary>
        private const string IfBlockPattern = @"\{{2}(?:\s)*if(?<cond>\(.*?)(?:\s)*\}{2}(?:\n)*
(?<body>
   (?> (?:\n)*\{{2}(?:\s)*if(?:\(.*?)(?:\s)*\}{2}(?:\n)* (?<A>) | (?:\n)*\{{2}(?:\s)*endif(?:\s)*\}{2}(?:\n)*(?<-A>) | [\S\s]?)*	(?(A)(?!))
)
(?:\n)*\{{2}(?:\s)*endif(?:\s)*\}{2}";

        /// <summary>
        /// IgnorePatternWhitespace is why spaces in the pattern are written as \s. IgnoreCase lets
        /// {{IF(...)}} and {{EndIf}} match too.
        /// </summary>
        private static Regex IfBlockRegex = new Regex(IfBlockPattern, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        /// <summary>
        /// These names go to InvokeCustomeMethod instead of reflection. ProcessPattern compares
        /// them after ToUpperInvariant, so today() and TODAY() both count.
        /// </summary>
        private static string[] CustomMethods = new string[] { "IF", "EQUALS", "RULE", "ISNULLOREMPTY", "TODAY", "DATEFORMAT", "ENCRYPT", "DECRYPT" };

        /// <summary>
        /// Process the template placeholders
        /// </summary>
        public static string ProcessTemplate(
            string text,
            Dictionary<string, string> keyValue,
            Dictionary<string, object> keyObjectValue,
            object[] args,
            string tenantId, string pattern = TemplatePattern)
        {
            // Null or empty text gives an empty string, never null.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // Only an argument whose runtime type is exactly PlaceholderXml turns XML mode on; a
            // subclass does not.
            var isXmlMode = args != null && args.Any(x => x != null && x.GetType() == typeof(PlaceholderXml));

            string result = text;
            result = TemplateRegex.Replace(result, (match) =>
            {
                string field = match.Groups["field"].Value;

                // In XML mode a dotted path becomes an Element call. Example: S:Order.Id becomes
                // S:Order/Id, the first two characters S: are split off, the rest gets a leading
                // //, and the field ends as S:Element(//Order/Id), which ProcessPattern routes
                // through the S prefix to a method call.
                if (isXmlMode && !string.IsNullOrEmpty(field) && field.Contains(".") == true)
                {
                    field = field.Replace(".", "/");

                    string element = string.Empty;
                    if (field.Contains(":"))
                    {
                        // The first two characters are taken as the prefix, wherever the colon
                        // actually sits.
                        element = string.Join(string.Empty, field.Skip(0).Take(2));
                        field = field.Remove(0, 2);
                    }

                    // A path that already starts with / is kept as it is.
                    if (!field.StartsWith("/"))
                    {
                        field = "//" + field;
                    }

                    field = string.Format(CultureInfo.InvariantCulture, element + "Element({0})", field);
                }

                // The returned text replaces the whole match, braces included.
                field = ProcessPattern(field, keyValue, keyObjectValue, args, tenantId);

                return field;
            });

            // This runs after placeholder replacement, so block bodies already hold resolved
            // values. The if and endif tags are still present because ProcessPattern returned them
            // re-wrapped.
            result = ProcessIfBlock(result, keyValue, keyObjectValue, args, tenantId);

            return result;
        }

        /// <summary>
        /// Checks for If/EndIf Block and executes the statement inside if/endif block
        /// </summary>
        private static string ProcessIfBlock(string result, Dictionary<string, string> keyValue,
            Dictionary<string, object> keyObjectValue, object[] args, string tenantId)
        {
            // Each replacement covers one outermost block. Nested blocks are handled when a kept
            // body goes back through ProcessTemplate.
            result = IfBlockRegex.Replace(result, (match) =>
            {
                var condition = match.Groups["cond"].Value;
                var matchValue = match.Groups["body"].Value;

                if (ExecuteIfCondition(condition, keyValue, keyObjectValue, args, tenantId))
                {
                    // The body goes through the full pipeline again, which resolves nested blocks.
                    // Values substituted in the first pass are scanned a second time, so a value
                    // that itself contains {{...}} gets expanded here.
                    matchValue = ProcessTemplate(matchValue, keyValue, keyObjectValue, args, tenantId, TemplatePattern);
                }
                else
                {
                    // A false or failed condition removes the body together with both tags.
                    matchValue = string.Empty;
                }

                return matchValue;
            });

            return result;
        }

        /// <summary>
        /// Prepares the ExpressionEvalator to execute the condition
        /// </summary>
        private static bool ExecuteIfCondition(string condition, Dictionary<string, string> keyValue, Dictionary<string, object> keyObjectValue, object[] args, string tenantId)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return false;
            }

            condition = condition.Trim();
            // This provider is set as Global below. Its TryGetMember answers every name it is
            // asked for, returning an empty string for a missing one rather than failing.
            TemplateValueProvider valueProvider = new TemplateValueProvider(keyValue, keyObjectValue, args, tenantId);

            try
            {
                var evaluator = new ExpressionEvaluator.CompiledExpression(condition) { Global = valueProvider };
                evaluator.RegisterDefaultTypes();

                // Register Arguments to the evaluator
                if (args != null && args.Length > 0)
                {
                    foreach (var o in args.Where(x => x != null))
                    {
                        // Each non-null argument is registered under its runtime type name, so two
                        // arguments of the same type share one name.
                        evaluator.RegisterType(o.GetType().Name, o);
                    }
                }

                // A string result must read True or False, or the conversion throws and the catch
                // below applies.
                return Convert.ToBoolean(evaluator.Eval());
            }
            catch (Exception ex)
            {
                // If HandleException returns, the condition counts as false and the block is
                // dropped.
                ExceptionService.HandleException(ex);
            }

            return false;
        }

        /// <summary>
        /// Processes a single placeholder expression
        /// </summary>
        internal static string ProcessPattern(string text, Dictionary<string, string> keyValue,
            Dictionary<string, object> keyObjectValue, object[] args, string tenantId)
        {
            // The regex callbacks set this flag because Regex.Replace does not report whether
            // anything matched. It decides which stage's result is returned.
            bool isProcessed = false;

            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            //if the template contains the custom datacontainer or block for job like loop start/end tag then no need to process so return as it is
            if (text.StartsWith("if(", StringComparison.OrdinalIgnoreCase)
                || text.StartsWith("foreach(", StringComparison.OrdinalIgnoreCase)
                || text.ToLowerInvariant() == "endif"
                || text.ToLowerInvariant() == "endfor")
            {
                // Block tags come back with their braces so the later if-block pass and any loop
                // handling still find them.
                return "{{" + text + "}}";
            }

            // Stage one: the prefix picks an argument object, and the rest is processed again with
            // that object as the only argument. Example: T:Name takes args[1] and resolves Name
            // against it, though a keyValue entry named Name still wins.
            string result = CustomPatternRegex.Replace(text, (cusMatch) =>
            {
                string objName = cusMatch.Groups["id"].Value;
                string r = ProcessPattern(cusMatch.Groups["prop"].Value, keyValue, keyObjectValue, new[] { GetObject(objName, args) }, tenantId);
                isProcessed = true;
                return r;
            });

            //Proceed if the pattern is not matched
            if (isProcessed)
            {
                return result;
            }

            // Stage two: a call goes either to a built-in or to a public method of that name on
            // the first argument that has one.
            result = MethodRegex.Replace(result, (methodMatch) =>
            {
                // If custom method found then process the inner members.
                string name = methodMatch.Groups["methodName"].Value;
                // Arguments stay literal strings and are not resolved as placeholders before the
                // call.
                var margs = GetMethodArgs(methodMatch.Groups["args"].Value);
                if (CustomMethods.Contains(name.ToUpperInvariant()))
                {
                    isProcessed = true;
                    return InvokeCustomeMethod(name, margs, keyValue, keyObjectValue, args, tenantId);
                }

                object mObj = GetObjectForMethod(name, args);
                // With no such method the call text becomes an empty string and the flag stays
                // false, so stage three runs on whatever text is left.
                if (mObj == null)
                {
                    LogService.Write(@"Given Method '{0}' not found in the passed objects!");
                    return string.Empty;
                }

                string r1 = InvokeMethod(name, margs, mObj, tenantId);
                isProcessed = true;
                return r1;
            });

            //Proceed if the pattern is not matched
            if (isProcessed)
            {
                return result;
            }

            // Stage three always yields a string, which is empty when nothing matches.
            result = ObjectPropertyRegex.Replace(result, (cusMatch) =>
            {
                string objName = cusMatch.Groups["obj"].Value;
                string propName = cusMatch.Groups["prop"].Value;
                return TemplateValueProvider.GetPropertyValue(objName, propName, keyValue, keyObjectValue, args);
            });

            return result;
        }

        /// <summary>
        /// Collects MethodArgsRegex matches from left to right, skipping text that fits no item
        /// form. Null or empty input gives an empty array, so Today() has no arguments.
        /// </summary>
        private static string[] GetMethodArgs(string marg)
        {
            if (!string.IsNullOrEmpty(marg))
            {
                Match mArgMatch = Regex.Match(marg, MethodArgsPattern);
                List<string> oargs = new List<string>();
                while (mArgMatch.Success)
                {
                    string argVal = mArgMatch.Groups["args"].Value;
                    oargs.Add(argVal);
                    mArgMatch = mArgMatch.NextMatch();
                }

                return oargs.ToArray();
            }
            return new string[] { };
        }


        /// <summary>
        /// Each branch reads its arguments as plain text. A wrong argument count gives an empty
        /// result, which is logged for IF, EQUALS and RULE.
        /// </summary>
        public static string InvokeCustomeMethod(string methodName, string[] methodArgs,
            Dictionary<string, string> keyValue, Dictionary<string, object> keyObjectValue,
            object[] placeholderObjects, string tenantId)
        {
            string result = string.Empty;
            switch (methodName.ToUpperInvariant())
            {
                case "IF":
                    //Ex: {{{If(2==2,2,3)}}}
                    if (methodArgs == null || methodArgs.Length == 0)
                    {
                        LogService.Write("Invalid If method arguments");
                        return string.Empty;
                    }

                    // Only True in any case, or 1, counts as true. Example: If(1,Yes,No) gives
                    // Yes, If(0,Yes,No) gives No, and If(0,Yes) falls back to the condition text
                    // 0.
                    var val = methodArgs[0];
                    if (val != null && (val.ToUpperInvariant() == "TRUE" || val == "1"))
                    {
                        result = methodArgs.Length > 1 ? methodArgs[1] : val;
                    }
                    else
                    {
                        result = methodArgs.Length > 2 ? methodArgs[2] : val;
                    }
                    break;
                case "EQUALS":
                    //Ex: {{{Equals(Field1,Field2)}}}
                    if (methodArgs == null || methodArgs.Length != 2)
                    {
                        LogService.Write("Invalid Equals method arguments");
                        return string.Empty;
                    }
                    string v1 = methodArgs[0];
                    string v2 = methodArgs[1];
                    // The comparison is ordinal and case-sensitive, and the result is True or
                    // False as text.
                    result = (v1 == v2).ToString();
                    break;
                case "RULE":
                    //Ex: {{{Rule(RuleName)}}}
                    if (methodArgs == null || methodArgs.Length != 1)
                    {
                        LogService.Write("Invalid Rule method arguments");
                        return string.Empty;
                    }

                    // Rule args should not be trimmed at the beginning
                    // If rule request & rule result values are 'GBP' and '   GBP' then rule result will have wrong value if we trim here.
                    string ruleArgs = methodArgs[0];
                    ruleArgs = !string.IsNullOrEmpty(ruleArgs) ? ruleArgs : methodArgs[0].Trim();
                    // The tenant and all placeholder objects are passed along with the rule
                    // argument.
                    result = RuleHelper.Rule(ruleArgs, tenantId, null, placeholderObjects);
                    break;
                case "TODAY":
                    if (methodArgs != null && methodArgs.Length == 1)
                    {
                        string format = methodArgs[0];
                        // The format is applied under the current culture. Without exactly one
                        // argument, the format comes from DateTimeHelper.GetDateFormat.
                        result = DateTime.Today.ToString(format);
                    }
                    else
                    {
                        result = DateTime.Today.ToString(DateTimeHelper.GetDateFormat());
                    }
                    break;
                case "DATEFORMAT":
                    if (methodArgs != null)
                    {
                        if (methodArgs.Length == 2)
                        {
                            string date = methodArgs[0];
                            string format = methodArgs[1];
                            // The date is parsed with the current culture, and unparsable text
                            // throws FormatException to the caller. Any argument count other than
                            // two gives an empty result.
                            return Convert.ToDateTime(date).ToString(format);
                        }
                    }
                    break;
                case "ISNULLOREMPTY":
                    if (methodArgs != null)
                    {
                        if (methodArgs.Length == 1)
                        {
                            // Example: IsNullOrEmpty("") gives True, because the quoted empty
                            // argument is captured as an empty string.
                            result = string.IsNullOrEmpty(methodArgs[0]).ToString();
                        }
                    }
                    break;
                case "ENCRYPT":
                    if (methodArgs != null)
                    {
                        if (methodArgs.Length == 1)
                        {
                            string stringToEncrypt = methodArgs[0];
                            // Only ArgumentException is caught and logged, which leaves the result
                            // empty; other exceptions reach the caller. DECRYPT below works the
                            // same way.
                            try
                            {
                                result = EncryptionUtility.Encrypt(stringToEncrypt);
                            }
                            catch (ArgumentException ex)
                            {
                                LogService.Write(ex.ToString());
                            }
                        }
                    }
                    break;
                case "DECRYPT":
                    if (methodArgs != null)
                    {
                        if (methodArgs.Length == 1)
                        {
                            string stringToDecrypt = methodArgs[0];
                            try
                            {
                                result = EncryptionUtility.Decrypt(stringToDecrypt);
                            }
                            catch (ArgumentException ex)
                            {
                                LogService.Write(ex.ToString());
                            }
                        }
                    }
                    break;
                // ProcessPattern filters on CustomMethods, so only direct callers with an unknown
                // name land here, and they get an empty string.
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Finds the public method by name, invokes it with the string arguments and returns the
        /// result's ToString. A null result becomes an empty string.
        /// </summary>
        private static string InvokeMethod(string methodName, string[] methodArgs, object methodObject, string tenantId)
        {
            object resValue = null;
            MethodInfo method = methodObject.GetType().GetMethod(methodName);
            var mParameters = method.GetParameters();
            if (mParameters != null)
            {
                List<string> args = (methodArgs != null) ? methodArgs.ToList() : new List<string>();

                //Set the tenant id when the method has a tenantid parameter
                var hasTenantArg = mParameters.Where(pm => pm.Name.Equals("tenantid", StringComparison.OrdinalIgnoreCase)).Select(pm => pm.Name).FirstOrDefault();

                if (!string.IsNullOrEmpty(hasTenantArg))
                {
                    // The tenant id is appended after the template arguments, so it fills the
                    // tenant parameter only when that parameter is last. Example: Format(a,b)
                    // against Format(x, y, tenantId) passes a, b and the tenant id.
                    args.Add(tenantId);
                }

                // The count must match exactly, and optional parameters are not filled in; a
                // mismatch is logged and gives an empty string. Values are passed as strings, so
                // the parameters must accept strings.
                if (mParameters.Length == args.Count)
                {
                    resValue = method.Invoke(methodObject, args.ToArray());
                }
                else
                {
                    LogService.Write("Invalid method arguments. Method name: {0}, args:{1}", methodName, string.Join(",", args));
                }
            }
            else
            {
                resValue = method.Invoke(methodObject, null);
            }

            return (resValue != null) ? resValue.ToString() : string.Empty;
        }

        /// <summary>
        /// Maps the prefix letter to a fixed slot: S to args[0], T to args[1], C to args[2]. A
        /// missing slot gives null, which then becomes the only argument. Other names are matched
        /// against argument type names, ignoring case.
        /// </summary>
        private static object GetObject(string name, object[] args)
        {
            if (args == null) return null;

            if (name.StartsWith("S", StringComparison.OrdinalIgnoreCase))
            {
                return args.Length == 0 ? null : args[0];
            }
            if (name.StartsWith("T", StringComparison.OrdinalIgnoreCase))
            {
                return args.Length <= 1 ? null : args[1];
            }
            if (name.StartsWith("C", StringComparison.OrdinalIgnoreCase))
            {
                return args.Length <= 2 ? null : args[2];
            }

            foreach (object arg in args)
            {
                if (arg != null && arg.GetType().Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return arg;
                }
            }

            return null;
        }

        private static object GetObjectForMethod(string methodName, object[] args)
        {
            if (args == null)
            {
                return null;
            }

            // The first non-null argument with a public method of that name wins, so argument
            // order decides between candidates.
            return args.Where(x => x != null && x.GetType().GetMethod(methodName) != null).FirstOrDefault();
        }

    }

    /// <summary>
    /// Exposes the template dictionaries and argument objects to the expression evaluator as
    /// dynamic members, answering each read with the lookup used for placeholders.
    /// </summary>
    public class TemplateValueProvider : DynamicObject
    {
        private Dictionary<string, string> keyValue;
        private Dictionary<string, object> keyObjectValue;
        private object[] args;
        private string tenantId;

        public TemplateValueProvider(Dictionary<string, string> keyValue,
            Dictionary<string, object> keyObjectValue, object[] args, string tenantId)
            : base()
        {
            // Null dictionaries are replaced with empty ones; args may stay null.
            this.keyValue = keyValue ?? new Dictionary<string, string>();
            this.keyObjectValue = keyObjectValue ?? new Dictionary<string, object>();
            this.args = args;
            this.tenantId = tenantId;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // This always succeeds, so an unknown name yields an empty string instead of a binding
            // error, and every value comes back as a string.
            result = GetPropertyValue(binder.Name, null, keyValue, keyObjectValue, args);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Assignments are accepted and discarded, so the dictionaries and arguments never
            // change.
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            // Names can repeat, for example a key present in both dictionaries or two arguments of
            // the same type.
            List<string> lstNames = new List<string>();

            if (keyValue != null)
            {
                lstNames.AddRange(keyValue.Keys);
            }

            if (keyObjectValue != null)
            {
                lstNames.AddRange(keyObjectValue.Keys);
            }

            if (args != null)
            {
                foreach (var arg in args.Where(x => x != null))
                {
                    string name = arg.GetType().Name;
                    lstNames.Add(name);
                }
            }

            return lstNames;
        }

        /// <summary>
        /// For a bare name the order is keyValue, then a property or field of args[0], then an
        /// argument whose type name matches. keyObjectValue is consulted only when args is null or
        /// empty or args[0] is null. For a dotted name the order is a type-matched argument, then
        /// keyObjectValue, then the full dotted key in keyValue.
        /// </summary>
        internal static string GetPropertyValue(string objectName, string propertyName,
            Dictionary<string, string> keyValue, Dictionary<string, object> keyObjectValue, object[] args)
        {
            if (string.IsNullOrEmpty(objectName) && string.IsNullOrEmpty(propertyName))
            {
                return string.Empty;
            }

            if ((args == null || args.Length == 0) &&
                (keyValue == null || keyValue.Count == 0) && (keyObjectValue == null || keyObjectValue.Count == 0))
            {
                LogService.Write("No Objects available to replace '{0}.{1}'", objectName, propertyName);
                return string.Empty;

            }

            if (!string.IsNullOrEmpty(objectName) && string.IsNullOrEmpty(propertyName))
            {
                if (keyValue != null && keyValue.ContainsKey(objectName))
                {
                    return keyValue[objectName];
                }

                if (args != null && args.Length > 0 && args[0] != null)
                {
                    var val = GetPropValue(objectName, args[0]);

                    //Check args Types to identify the object
                    if (val == null)
                    {
                        var oargs = args.Where(x => x != null && x.GetType().Name.Equals(objectName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        if (oargs == null)
                        {
                            return string.Empty;
                        }

                        // The matched argument's own ToString is returned, not any of its
                        // properties.
                        return oargs.ToString();
                    }

                    return val.ToString();
                }

                if (keyObjectValue != null && keyObjectValue.ContainsKey(objectName))
                {
                    if (keyObjectValue[objectName] == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return keyObjectValue[objectName].ToString();
                    }
                }

                return string.Empty;
            }

            if (args != null && args.Length > 0)
            {
                // A matching argument ends the search even when the property is missing, and the
                // result is then an empty string.
                var sarg = args.Where(x => x != null && x.GetType().Name.Equals(objectName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (sarg != null)
                {
                    var val = GetPropValue(propertyName, sarg);

                    return (val != null) ? val.ToString() : string.Empty;
                }
            }

            //If Object is not available in args, find in objectvalues
            if (keyObjectValue != null && keyObjectValue.Count > 0 && keyObjectValue.ContainsKey(objectName))
            {
                var val = GetPropValue(propertyName, keyObjectValue[objectName]);

                return (val != null) ? val.ToString() : string.Empty;
            }

            //Check the key value collection
            if (keyValue != null && keyValue.Count > 0)
            {
                // Example: Order.Id, with no Order argument and no Order entry in keyObjectValue,
                // reads keyValue["Order.Id"].
                string key = objectName + "." + propertyName;

                if (keyValue.ContainsKey(key))
                {
                    return keyValue[key];
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks a dotted path one segment at a time: Customer.Address.City reads Customer, then
        /// Address.City on its value, and a null along the way gives null. Only public members
        /// match, names are case-sensitive, and properties are tried before fields.
        /// </summary>
        internal static object GetPropValue(string propertyName, object obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (propertyName.Contains('.'))
            {
                string[] propParts = propertyName.Split(new char[] { '.' }, 2);
                var o = GetPropValue(propParts[0], obj);

                return GetPropValue(propParts[1], o);
            }

            PropertyInfo prop = obj.GetType().GetProperty(propertyName);
            if (prop != null)
            {
                return prop.GetValue(obj, null);
            }

            FieldInfo field = obj.GetType().GetField(propertyName);
            if (field != null)
            {
                return field.GetValue(obj);
            }

            return null;
        }

    }
}

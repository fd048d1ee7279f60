/*
 * Turns rule text into Windows Workflow rule objects by rewriting it into expressions over a
 * dictionary named Dict, then calling the framework's non-public rules Parser through reflection.
 * The constructor builds a map from each ruleset variable name to a conversion wrapper chosen from
 * the variable's declared type, and creates a RuleValidation over the rule type. ParseCondition
 * replaces bare variable names with those wrappers. ParseStatementList splits statements on
 * semicolons, turns assignments into Dict writes whose right side is converted to the type already
 * in working memory, and substitutes only names prefixed with $ or @. Both log the rewritten text
 * before parsing it.
 */
using System;
using System.Collections.Generic;
using System.Workflow.Activities.Rules;
using System.Reflection;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System.Workflow.ComponentModel.Compiler;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;


namespace NorbeVex.Rules.Execution
{
	public class RuleParser
	{
		#region Constants
		private const string TypeName = "System.Workflow.Activities.Rules.Parser, System.Workflow.Activities, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

		#endregion

		#region MS Parser Activity + Ctor
		/// <summary>
		/// Resolved once, when the class is first used. The constructor that takes a single
		/// RuleValidation is non-public, so NonPublic binding flags are needed to find it.
		/// </summary>
		static Type msWFActivityType = Type.GetType(TypeName);
		static ConstructorInfo ctor = msWFActivityType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(RuleValidation) }, null);
		#endregion
		
		#region Variables

		Type ruleType;
		#endregion
		#region Properties
		ExecutionContext context
		{
			get;
			set;
		}

		Dictionary<string,string> subsitutions
		{
			get;
			set;
		}

		public RuleValidation ruleValidation { get; set; }
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of RuleParser object
		/// </summary>
		public RuleParser(Type ruleType,ExecutionContext context,string ruleSetCode)
		{
			this.ruleType = ruleType;
			this.context = context;
			// This must run after context is assigned, because GetVariableSubstitutions reads
			// context.Sandbox.
			this.subsitutions=this.GetVariableSubstitutions(ruleSetCode);
			ruleValidation = new RuleValidation(this.ruleType,null);
		}
		#endregion

		#region Public Methods

		public RuleExpressionCondition ParseCondition(string expression)	
		{
			foreach(string varName in this.subsitutions.Keys) {
				
				// The \b anchors match the variable only as a whole word. With an Int variable
				// Age, 'Age > 5' becomes 'Convert.ToInt32(Dict["Age"]) > 5', because $1 in the
				// template is filled with group 1, the matched name. 'Ages' is left untouched.
				Regex pat = new Regex(@"\b("+varName+ @")\b");
				
				expression = pat.Replace(expression,this.subsitutions[varName]);
			}
			context.Log.SpecialInfoTrace(string.Format(CultureInfo.CurrentCulture,"Transformed WF Condition is {0}",expression));
			// The as cast returns null when the parser's result is not a RuleExpressionCondition.
			return RuleParser.ExecuteMethod("ParseCondition", new object[] { this.ruleValidation }, new object[] { expression }) as RuleExpressionCondition;
		}
		
		public List<RuleAction> ParseStatementList(string expressions)
		{
			StringBuilder sb = new StringBuilder();
            // Each semicolon-separated piece is rewritten on its own and re-emitted with a
            // trailing semicolon, and the whole list is parsed in one call at the end. An empty
            // piece, such as the one after a trailing semicolon, takes the non-assignment branch
            // and adds a lone ';'.
            foreach(string expression in expressions.Split(new char[]{';'}))
            {
				// If the statement has '=' it should be broken into the left and right side
				if (expression.Contains("="))
				{
					string[] statementParts = null;
					if (expression.Contains("+=")) {

						// '+=' is checked before the plain split, which would otherwise leave the
						// '+' on the left side. At most two parts are taken.
						statementParts = new Regex(@"\+=").Split(expression, 2); // get left and right hand side
						if (statementParts.Length == 2) {
                            // Rewrites x += y as a string concatenation with the current value.
                            // 'Total += 5' gets the right side Convert.ToString(Dict["Total"]) +
                            // 5, and the assignment below stores it back into Dict["Total"] after
                            // the usual type conversion.
                            statementParts[1] = string.Format(CultureInfo.CurrentCulture, "Convert.ToString(Dict[\"{0}\"])" + " + " + "{1}", statementParts[0].Trim(), statementParts[1].Trim());
						}
					}
					else {

						// A split limit of 2 keeps any later '=' characters, for example those in
						// '==', inside the right side.
						statementParts = expression.Split(new char[] { '=' }, 2); // get left and right hand side
					}
					if (statementParts.Length == 2) {

						string leftExpression = statementParts[0].Trim();
						string rightExpression = statementParts[1].Trim();
						foreach (var varName in this.subsitutions.Keys)
						{
							// substitue right hand side
							Regex pat = new Regex(@"(?:\$|@)(?<var>" + varName + @")\b");

							// Only names written with a $ or @ prefix are replaced, and the prefix
							// is consumed along with the name. For an Int variable Qty, '$Qty * 2'
							// becomes 'Convert.ToInt32(Dict["Qty"]) * 2'. The left side is never
							// substituted.
							rightExpression = pat.Replace(rightExpression, this.subsitutions[varName]);
						}
						// A left side already written as a Dict[...] indexer is kept as it is. Any
						// other left side is taken as a key name and written as Dict["name"].
						if (leftExpression.Contains("Dict["))
						{
							sb.Append(string.Format(CultureInfo.CurrentCulture, "{0} = {1}; ", leftExpression, GetConvertTypeString(leftExpression, rightExpression)));
						}
						else {
							sb.Append(string.Format(CultureInfo.CurrentCulture, "Dict[\"{0}\"] = {1}; ", leftExpression, GetConvertTypeString(leftExpression, rightExpression)));
						}
						
					}
					else {
						context.Log.Warning(string.Format(CultureInfo.CurrentCulture,"Invalid Expression {0}",expression));
					}
				}
				else // Call a method that will execute the statement
				{
					string inputExpression = expression;
					foreach (var varName in this.subsitutions.Keys)
					{
						// substitue right hand side
						Regex pat = new Regex(@"(?:\$|@)(?<var>" + varName + @")\b");

						inputExpression = pat.Replace(inputExpression, this.subsitutions[varName]);
					}

					// Statements without '=', such as method calls, are kept as written apart from
					// the $/@ substitution.
					sb.Append(inputExpression+";");
				}

				
            }
			context.Log.SpecialInfoTrace(string.Format(CultureInfo.CurrentCulture,"Transformed WF Action Statement is {0}",sb.ToString()));
			return RuleParser.ExecuteMethod("ParseStatementList", new object[] { this.ruleValidation }, new object[] { sb.ToString() }) as List<RuleAction>;
		}

        /// <summary>
        /// Wraps the right side so the stored value takes the runtime type of the value already
        /// held under key in working memory. An Int32 there gives Convert.ToInt32(rhs), and a
        /// Decimal gives Convert.ToDecimal(rhs). If the key is absent, or its value has an Empty,
        /// DBNull or Object type code, rhs is returned unchanged.
        /// </summary>
        private string GetConvertTypeString(string key, string rightExpression)
        {
            if (context.WorkingMemory.ContainsKey(key))
            {
                // Enums are checked first because Convert.GetTypeCode reports an enum's underlying
                // integral code. Without this check an enum would produce, for example,
                // Convert.ToInt32 instead of a string conversion.
                if (context.WorkingMemory[key].GetType().IsEnum)
                  return string.Format(CultureInfo.CurrentCulture, "Convert.ToString({0})", rightExpression);
                TypeCode code = Convert.GetTypeCode(context.WorkingMemory[key]);
                switch (code)
                {
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                        break;

                    default:
                    {
                        // Convert has no ToObject method, so values with type code Object are left
                        // as written.
                        if (TypeCode.Object != code)
                        {
                            return string.Format(CultureInfo.CurrentCulture, "Convert.To{0}({1})", code.ToString(), rightExpression);
                        }
                        break;
                    }
                 }
            }
            return rightExpression;
        }

		/// <summary>
		/// Builds the name-to-wrapper map from the variables that the ruleset's activities
		/// register. The first entry for a name wins and later duplicates are skipped. $1 in each
		/// template is a regex back-reference that the callers' patterns fill with the matched
		/// variable name.
		/// </summary>
		Dictionary<string,string> GetVariableSubstitutions(string ruleSetCode) {
			Dictionary<string,string> res = new Dictionary<string, string>();
			foreach(var info in context.Sandbox.GetVariablesForRuleSet(ruleSetCode).GetAllKeys(r=>true)) {
				if(!res.ContainsKey(info.Variable.Name)) {
					string fct = string.Empty;
					switch(info.Type) {
						// Decimal shares the Double wrapper. Date, Object, String and any other
						// type fall back to the string conversion.
						case VariableType.Bool:fct = "Convert.ToBoolean(Dict[\"$1\"])";break;
						case VariableType.DateTime:fct = "Convert.ToDateTime(Dict[\"$1\"])";break;
						case VariableType.Decimal:
						case VariableType.Double:
							fct = "Convert.ToDouble(Dict[\"$1\"])";break;
						case VariableType.Int:fct = "Convert.ToInt32(Dict[\"$1\"])";break;
						
						
						case VariableType.Date:
						case VariableType.Object:
						case VariableType.String:
						default:
							fct = "Convert.ToString(Dict[\"$1\"])";break;
					}
					res.Add(info.Variable.Name,fct);
				}
			}
			return res;
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Creates an instance of the workflow rules parser and executes the specified method
		/// </summary>
		/// <param name="name"></param>
		/// <param name="ctorParameters"></param>
		/// <param name="methodParameters"></param>
		static object ExecuteMethod(string name, object[] ctorParameters, object[] methodParameters)
		{

            // A new parser instance is created for every call. The method is looked up by name on
            // that instance's type, public or not, and invoked with the given arguments.
            object pcInstance = DynamicType.InvokeConstructor(ctor, ctorParameters);
            MethodInfo method = pcInstance.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            return method.Invoke(pcInstance, methodParameters);

		}
		#endregion
	}
}

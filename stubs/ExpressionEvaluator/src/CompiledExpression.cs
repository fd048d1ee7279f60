// Stand-in for the ExpressionEvaluator library: a C# expression evaluated against a global object
// and registered names, handed on to CodingSeb.ExpressionEvaluator.
namespace ExpressionEvaluator
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Reflection;

    public class CompiledExpression
    {
        private readonly Dictionary<string, object> registered = new Dictionary<string, object>();

        public CompiledExpression(string expression)
        {
            StringToParse = expression;
        }

        public string StringToParse { get; set; }

        /// <summary>
        /// The object whose members the expression names without a prefix; a dynamic object
        /// answers them through its TryGetMember.
        /// </summary>
        public object Global { get; set; }

        /// <summary>
        /// The default types (Math, DateTime, Convert, string ...) are known to the evaluator.
        /// </summary>
        public void RegisterDefaultTypes()
        {
        }

        public void RegisterType(string name, object value)
        {
            registered[name] = value;
        }

        public object Eval()
        {
            var evaluator = new CodingSeb.ExpressionEvaluator.ExpressionEvaluator(registered);
            evaluator.EvaluateVariable += (sender, e) =>
            {
                object value;
                if (e.This == null && TryGetGlobal(e.Name, out value))
                {
                    e.Value = value;
                }
            };
            return evaluator.Evaluate(StringToParse);
        }

        private bool TryGetGlobal(string name, out object value)
        {
            value = null;
            var dynamicGlobal = Global as DynamicObject;
            if (dynamicGlobal != null)
            {
                return dynamicGlobal.TryGetMember(new MemberBinder(name), out value);
            }
            PropertyInfo property = Global == null ? null : Global.GetType().GetProperty(name);
            if (property == null)
            {
                return false;
            }
            value = property.GetValue(Global, null);
            return true;
        }

        private class MemberBinder : GetMemberBinder
        {
            public MemberBinder(string name)
                : base(name, false)
            {
            }

            public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
            {
                throw new NotSupportedException();
            }
        }
    }
}

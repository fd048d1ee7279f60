using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace NorbeVex.Library
{
    /// <summary>
    /// Reflection over the members, types and tenant values of the objects services receive.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// The parameter and property names, upper case, that carry a tenant id.
        /// </summary>
        public static readonly ICollection<string> TenantIdParamNames = new HashSet<string> { "TENANTID" };

        /// <summary>
        /// Gets the member a lambda such as <c>x =&gt; x.Name</c> reads.
        /// </summary>
        public static MemberInfo ToMember(LambdaExpression expression)
        {
            Guard.Null("expression", expression);
            Expression body = expression.Body;
            var unary = body as UnaryExpression;
            if (unary != null && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression does not read a member.", "expression");
            }

            return member.Member;
        }

        /// <summary>
        /// Tells whether the type is one of the core framework's (string, int, DateTime...).
        /// </summary>
        public static bool IsFrameWorkType(Type type)
        {
            return typeof(int).Assembly.Equals(type.Assembly);
        }

        /// <summary>
        /// Tells whether the type derives from or implements the other, which may be an open
        /// generic type such as <c>List&lt;&gt;</c>.
        /// </summary>
        public static bool InheritsOrImplements(Type child, Type parent)
        {
            if (child == null || parent == null || child == parent)
            {
                return false;
            }

            if (!parent.IsGenericTypeDefinition)
            {
                return parent.IsAssignableFrom(child);
            }

            for (Type current = child; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == parent)
                {
                    return true;
                }
            }

            return child.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == parent);
        }

        /// <summary>
        /// Gets the value of the named instance property, public or not; null when there is none.
        /// </summary>
        public static object GetPropertyValue(object instance, string propertyName)
        {
            if (instance == null)
            {
                return null;
            }

            PropertyInfo property = instance.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return property == null ? null : property.GetValue(instance, null);
        }

        /// <summary>
        /// Gets the tenant id an object carries in a property named as in TenantIdParamNames.
        /// </summary>
        public static string GetTenantIdPropertyValue(object instance)
        {
            if (instance == null)
            {
                return null;
            }

            PropertyInfo property = instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && TenantIdParamNames.Contains(p.Name.ToUpperInvariant()));
            object value = property == null ? null : property.GetValue(instance, null);
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Gets the full name of the first interface of the type that declares the method (with
        /// these parameter types when given), else the type's own full name.
        /// </summary>
        public static string GetInterfaceName(Type type, string methodName, Type[] parameterTypes)
        {
            Type match = type.GetInterfaces().FirstOrDefault(i => parameterTypes == null
                ? i.GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == methodName)
                : i.GetMethod(methodName, parameterTypes) != null);
            return (match ?? type).FullName;
        }

        /// <summary>
        /// Creates the workflow rules parser (System.Workflow.Activities.Rules.Parser, which is not
        /// public) with the given constructor arguments and runs its method of that name.
        /// </summary>
        public static object ExecuteMethod(string name, object[] ctorParameters, object[] methodParameters)
        {
            Type parserType = Type.GetType("System.Workflow.Activities.Rules.Parser, System.Workflow.Activities, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true);
            object parser = Activator.CreateInstance(parserType, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, ctorParameters, null);
            MethodInfo method = parserType.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            return method.Invoke(parser, methodParameters);
        }
    }
}

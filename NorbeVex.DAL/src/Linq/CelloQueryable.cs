using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using System.Runtime;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;

namespace NorbeVex.DAL.Linq
{
    /// <summary>
    /// Extends IQuerable with Tenant specific filter methods.
    /// Used when LINQ is used against DbContext /ObjectContext with Code first/DB first design respectively.
    /// </summary>
    public static class CelloQueryable
    {
        /// <summary>
        /// Query filtered with required tenant
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query"></param>
        /// <returns></returns>
        public static IQueryable<T> FilterTenant<T>(this IQueryable<T> query) where T : CelloEntityObject
        {
            // Guid.Parse throws when UserIdentity.TenantID is null or not a valid GUID, so a
            // missing tenant context fails here instead of returning rows. The local is captured
            // by the lambda, so Entity Framework sends it as a query parameter.
            Guid tenantId = Guid.Parse(UserIdentity.TenantID);
            return query.Where(x => x.TenantId == tenantId);
        }        

        /// <summary>
        ///  Query filtered with required tenant
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectSet"></param>
        /// <returns></returns>
        public static IQueryable<T> FilterTenant<T>(this ObjectSet<T> objectSet) where T : CelloEntityObject
        {
            Guid tenantId = Guid.Parse(UserIdentity.TenantID);
            return objectSet.Where(x => x.TenantId == tenantId);
        }

        /// <summary>
        /// Restricts rows to every tenant returned by GetScopedTenantIds rather than one tenant.
        /// Today that set holds only the current tenant, so the result matches FilterTenant.
        /// </summary>
        public static IQueryable<T> FilterTenantScope<T>(this IQueryable<T> query) where T : TenantTransactionalEntity
        {
            // The array is captured so that Contains can be translated into an IN list by the LINQ
            // provider.
            Guid[] scopedTenantIds = GetScopedTenantIds();
            return query.Where(x => scopedTenantIds.Contains(x.TenantId));
        }
        public static IQueryable<T> FilterTenantScope<T>(this ObjectSet<T> query) where T : TenantTransactionalEntity
        {
            Guid[] scopedTenantIds = GetScopedTenantIds();
            return query.Where(x => scopedTenantIds.Contains(x.TenantId));
        }


        public static IQueryable<T> FilterDataScope<T>(this IQueryable<T> query,string primaryKeyName) where T : TenantTransactionalEntity
        {
            GetPropertyExpressionFunc<T>(primaryKeyName);
            return query;
        }

        public static IQueryable<T> FilterDataScope<T>(this IQueryable<T> query, MemberExpression primaryKeyExpression) where T : TenantTransactionalEntity
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression<Func<T, string>> GetPropertyExpression = GetPropExpression<T>(parameter, primaryKeyExpression);

            Func<T, object> pexpression = GetPropertyExpression.Compile();
            return query;
        }

        /// <summary>
        /// Always returns exactly one element, the current tenant. Callers of FilterTenantScope get
        /// a wider filter only if this method returns more ids.
        /// </summary>
        private static Guid[] GetScopedTenantIds()
        {
            return new Guid[] { Guid.Parse(UserIdentity.TenantID) };
        }

        /// <summary>
        /// Function to get the property expression
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private static Func<T, object> GetPropertyExpressionFunc<T>(string propertyName)
        {
            Expression<Func<T, string>> propertyExpression = GetPropertyExpression<T>(propertyName);

            // Compile the expression and return delegate.
            return propertyExpression != null ? propertyExpression.Compile() : null;

        }

        /// <summary>
        /// Function to get the property expression
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private static Expression<Func<T, string>> GetPropertyExpression<T>(string propertyName)
        {
            Type type = typeof(T);
            var parameter = Expression.Parameter(type, "x");
            MemberExpression propertyExpr = GetPropertyExpression(parameter, type, propertyName);


            return GetPropExpression<T>(parameter, propertyExpr);
        }

        private static Expression<Func<T, string>> GetPropExpression<T>(ParameterExpression parameter, MemberExpression propertyExpr)
        {
            // A null member expression gives a null lambda, and GetPropertyExpressionFunc then
            // returns a null delegate. A string property is used as is; any other type is turned
            // into a string through its ToString method.
            return propertyExpr != null ? Expression.Lambda<Func<T, string>>(propertyExpr.Type == typeof(string) ? (Expression)propertyExpr : Expression.Call(propertyExpr, "ToString", null), parameter) : null;
        }

        /// <summary>
        /// Returns a member expression for the specified property, following '_' separated nested properties.
        /// </summary>
        /// <param name="param">Parameter expression</param>
        /// <param name="type">Type on which the expression is evaluated.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        private static MemberExpression GetPropertyExpression(Expression param, Type type, string propertyName)
        {
            // A direct property match is tried first, so a property whose own name contains '_' is
            // never split.
            PropertyInfo propertyInfo = type.GetProperty(propertyName);

            if (propertyInfo == null)
            {
                if (propertyName.Contains("_"))
                {
                    // Splits only at the first '_'. For example, "Address_City_Name" becomes
                    // "Address" and "City_Name", and the remainder is resolved against the type of
                    // Address.
                    string[] propertyNames = propertyName.Split(new char[] { '_' }, 2);

                    propertyInfo = type.GetProperty(propertyNames[0]);

                    if (propertyInfo != null)
                    {
                        // Recurses with the accessed property as the new base, so each step adds
                        // one level of member access.
                        return GetPropertyExpression(Expression.Property(param, propertyInfo), propertyInfo.PropertyType, propertyNames[1]);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return Expression.Property(param, propertyInfo);
            }

            // Reached only when no property matches and the name has no '_'. The result is then
            // the incoming expression cast to MemberExpression.
            return param as MemberExpression;
        }

    }
}

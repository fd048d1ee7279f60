/*
 * Collects grid column settings in a private list so the grid wrapper can enumerate them after a
 * configuration callback has filled them in. ForColumn appends a settings object and returns that
 * same instance, so the caller can keep configuring it. The ICollection members are implemented
 * explicitly and forward straight to the list, so only ForColumn and enumeration appear on the
 * class itself. A static helper turns a lambda such as m => m.Name into the member name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telerik.Web.Mvc.UI;

namespace NorbeVex.View.Controls.TelerikGrid
{
    /// <summary>
    /// Implements fluent interface to ease Telerik Grid column configuration   
    /// </summary>
    public class CelloColumnBuilder<TModel> : ICollection<CelloTelerikGridColumnSettings> where TModel : class
    {
        /// <summary>
        /// No duplicate check is made, so passing the same settings object twice makes it appear
        /// twice in enumeration.
        /// </summary>
        public CelloTelerikGridColumnSettings ForColumn(CelloTelerikGridColumnSettings celloGridcolumnSettings)
        {
            _columns.Add(celloGridcolumnSettings);
            return celloGridcolumnSettings;
        }

        #region ICollection<ColumnBuilder<TModel>> Members


        public IEnumerator<CelloTelerikGridColumnSettings> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        #endregion

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Converts lambda expression to column name. 
        /// </summary>
        public static string ExpressionToName<TProperty>(Expression<Func<TModel, object>> expression)
        {
            // A value-type property typed as object arrives as Convert(m.Count), a
            // UnaryExpression, so that wrapper is removed first; a body that is not a member
            // access, such as a method call or constant, gives null.
            MemberExpression memberExpression =
                RemoveUnary(expression.Body) as MemberExpression;

            if (memberExpression != null)
            {
                return memberExpression.Member.Name;
            }

            return null;
        }

        /// <summary>
        /// Removes only one level of unary wrapping; nested conversions are left as they are.
        /// </summary>
        private static Expression RemoveUnary(Expression body)
        {
            var unaryExpression = body as UnaryExpression;

            if (unaryExpression == null)
            {
                return body;
            }

            return unaryExpression.Operand;
        }

        #region Explicit Interface Implementation 

        void ICollection<CelloTelerikGridColumnSettings>.Add(CelloTelerikGridColumnSettings column)
        {
            _columns.Add(column);
        }

        void ICollection<CelloTelerikGridColumnSettings>.Clear()
        {
            _columns.Clear();
        }

        bool ICollection<CelloTelerikGridColumnSettings>.Contains(CelloTelerikGridColumnSettings column)
        {
            return _columns.Contains(column);
        }

        void ICollection<CelloTelerikGridColumnSettings>.CopyTo(CelloTelerikGridColumnSettings[] array, int arrayIndex)
        {
            _columns.CopyTo(array, arrayIndex);
        }

        bool ICollection<CelloTelerikGridColumnSettings>.Remove(CelloTelerikGridColumnSettings column)
        {
            return _columns.Remove(column);
        }

        int ICollection<CelloTelerikGridColumnSettings>.Count
        {
            get
            {
                return _columns.Count;
            }
        }

        bool ICollection<CelloTelerikGridColumnSettings>.IsReadOnly
        {
            get
            {
                // The collection is always writable through the interface.
                return false;
            }
        }

        #endregion


        /// <summary>
        /// Backing store shared by ForColumn, enumeration and the explicit ICollection members;
        /// enumeration follows insertion order.
        /// </summary>
        IList<CelloTelerikGridColumnSettings> _columns = new List<CelloTelerikGridColumnSettings>();
    }
}

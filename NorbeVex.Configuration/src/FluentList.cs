/*
 * A List<T> whose Add returns the list itself, so additions can be chained.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.Configuration
{
    [Serializable]
    public class FluentList<T> : List<T>
    {
        public FluentList<T> Add(T item)
        {
            base.Add(item);
            return this;
        }
    }
}

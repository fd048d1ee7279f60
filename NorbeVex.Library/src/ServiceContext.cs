/*
 * Holds one service's key-value context; the dictionary starts null and is only set through
 * Context.
 */
using System.Collections.Generic;


namespace NorbeVex.Library
{
    public class ServiceContext
    {
        Dictionary<object, object> context;

        public Dictionary<object, object> Context
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
            }
        }
    }
}

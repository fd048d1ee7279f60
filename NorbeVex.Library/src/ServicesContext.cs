/*
 * Maps a string key to each service's ServiceContext; the dictionary is null until assigned
 * through Contexts.
 */
using System.Collections.Generic;

namespace NorbeVex.Library
{
    public class ServicesContext
    {
        private Dictionary<string, ServiceContext> contexts;

        public Dictionary<string, ServiceContext> Contexts
        {
            get
            {
                return contexts;
            }
            set
            {
                contexts = value;
            }
        }
    }
}

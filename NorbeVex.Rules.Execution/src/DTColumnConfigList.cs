/*
 * Named list type that holds column configs of any kind derived from DTColumnConfigBase.
 */
using System.Collections.Generic;


namespace NorbeVex.Rules.Execution
{
    public class DTColumnConfigList : List<DTColumnConfigBase>
    {
        public DTColumnConfigList()
        {
        }
    }
}

/*
 * An editor row whose properties are the columns registered in CustomTypeHelper<DTRowData>.
 */
using NorbeVex.BusinessRules.UI.Helpers;

namespace NorbeVex.BusinessRules.UI.Models
{
    public class DTRowData : CustomTypeHelper<DTRowData>
    {
      public DTRowData():base()
      {
      }
    }
}

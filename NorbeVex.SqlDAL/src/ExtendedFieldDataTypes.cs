using NorbeVex.Model.DataManagement;

namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// The field type ids (see DataFieldType) that the extended field searches and value checks
    /// tell apart. NVARCHAR has no field type of its own: an id that no field carries, so its
    /// fields take the same text branch as unknown types.
    /// </summary>
    public static class ExtendedFieldDataTypes
    {
        public const string VARCHAR = DataFieldType.Varchar;
        public const string NVARCHAR = "nvarchar";
        public const string INT = DataFieldType.Int;
        public const string FLOAT = DataFieldType.Float;
        public const string BIT = DataFieldType.Boolean;
        public const string DATE = DataFieldType.Date;
    }
}

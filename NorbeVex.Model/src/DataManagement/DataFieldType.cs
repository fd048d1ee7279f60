/*
 * Field type ids kept as compile-time string constants, so their values are copied into each
 * assembly that uses them.
 */
namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// This class consists of constants of Data Field type Uids.
    /// </summary>
    public static class DataFieldType
    {
        /// <summary>
        /// The SqlDAL ExtendedFieldDataTypes reuses Varchar, Int, Float, Boolean and Date;
        /// PickUpField, Entity and File have no entry there.
        /// </summary>
        public const string Varchar = "0886b5c3-ac29-495b-891f-a3518080f119";
        public const string Int = "0cb87b97-1064-4bd5-9446-19f63cb44913";
        public const string Float = "18dd64f3-330a-40ce-8777-c8a0256f6df6";
        public const string Boolean = "7a31dc0a-6e6e-4284-88c1-cef92aa54782";
        public const string Date = "904da674-2436-43c3-be5e-422b46d73c84";
        public const string PickUpField = "0419e788-0182-4f85-a91c-5b13fc71de85";
        public const string Entity = "f195bb56-894f-4ab0-9fc3-de7baf40ff31";
        public const string File = "baf4eade-cf20-4345-a2da-03aa0b47d51c";
    }
}

namespace NorbeVex.Model
{
    /// <summary>
    /// this class consist of constants of Pickup List Uids
    /// </summary>
    public static class PickupListConstants
    {
        /// <summary>
        /// Fixed pick list identifiers; changing a value detaches code from existing list rows.
        /// </summary>
        public const string CompanySizePickupList = "4405b143-ba1e-4554-8b32-fe31bab8d5ba";
        public const string SelfRegistrationPackagePickupList = "450f9b19-c3b0-e211-87c3-000c29f3404b";
    }
}

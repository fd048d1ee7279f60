/*
 * Tenant type ids as lowercase GUID string constants, one each for ISV, Reseller, Enterprise, SMB
 * and OrgUnit; all five values differ.
 */
namespace NorbeVex.Model.TenantManagement
{
    public static class TenantTypeConstants
    {
        public const string ISV = "634d5275-b5c5-49eb-b92c-726cde403e15";
        public const string Reseller = "af4d738c-6b7c-49b3-afa8-f7840568ba9d";
        public const string Enterprise = "88144449-0a44-4da7-950c-d18c937dcf44";
        public const string SMB = "1056db3b-a45d-414b-8dff-4c9833a9988e";
        public const string OrgUnit = "a459db23-d2bd-4b7a-a761-deb236499c1a";
    }
}

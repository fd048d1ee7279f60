/*
 * Holds a single string key, TenantsToConsolidate, whose value equals its name.
 */
namespace NorbeVex.Library
{
    public static class AdditionalPropertyConstants
    {
        public const string TenantsToConsolidate = "TenantsToConsolidate";
    }
}

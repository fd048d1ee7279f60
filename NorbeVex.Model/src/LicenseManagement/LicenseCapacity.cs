namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// A capacity chosen for a tenant's licence: the usage (CapacityPackId, a usage code of the
    /// licence) and its maximum (Count; 0 leaves the usage as it is).
    /// </summary>
    public class LicenseCapacity
    {
        public string CapacityPackId { get; set; }

        public int Count { get; set; }
    }
}

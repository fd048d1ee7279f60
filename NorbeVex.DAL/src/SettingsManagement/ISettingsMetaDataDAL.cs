using NorbeVex.Model.SettingsManagement;




namespace NorbeVex.DAL.SettingsManagement
{
    /// <summary>
    /// Settings MetaDataDAL
    /// </summary>
    public interface ISettingsMetaDataDAL
    {
        /// <summary>
        /// Gets the settings meta data.
        /// </summary>
        /// <returns></returns>
        SettingsMetaData GetSettingsMetaData();
    }
}

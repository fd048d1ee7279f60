#region Namespace
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.SettingsManagement;
#endregion

namespace NorbeVex.SqlDAL.SettingsManagement
{
    /// <summary>
    /// SqlServer specific implementation for Settings
    /// </summary>
    public class SettingsMetaDataDAL : ISettingsMetaDataDAL
    {
        /// <summary>
        /// Gets the settings meta data.
        /// </summary>
        /// <returns></returns>
        public SettingsMetaData GetSettingsMetaData()
        {
            #region SQL
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SA.*,ASet.AttributeSet_Name,M.Module_Name,F.Feature_Name from SettingsAttribute SA ");
            // The joins are outer joins so that settings without a set, module or feature are
            // still returned. For such rows the joined name columns are NULL.
            strSql.Append(" LEFT OUTER JOIN AttributeSet ASet on ASet.AttributeSet_ID=SA.SettingsAttribute_AttributeSetId ");
            strSql.Append(" LEFT OUTER JOIN Modules M on M.Module_Code=SA.SettingsAttribute_ModuleCode ");
            strSql.Append(" LEFT OUTER JOIN Features F on F.Feature_Code=SA.SettingsAttribute_FeatureCode");
            // Only active settings are loaded. The status column is compared to the literal
            // 'true', so any other stored value leaves the row out.
            strSql.Append(" where SA.SettingsAttribute_Status='true' ");
            #endregion

            // The connection string is looked up by a fixed name and is the same for every call.
            Database dataBase = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            IDataReader dr = null;
            // The three dictionaries are created before the query runs. A query that returns no
            // rows therefore gives empty, non-null dictionaries.
            SettingsMetaData settingMetaData = new SettingsMetaData();
            try
            {
                ModuleSettingsMetaData moduleSettingMetaData = null;
                settingMetaData.AttributeMetaData = new Dictionary<string, AttributeMetaData>();
                settingMetaData.ModuleSettingsMetaData = new Dictionary<string, ModuleSettingsMetaData>();
                settingMetaData.AttributeSetSettingsMetaData = new Dictionary<string, AttributeSetSettingsMetaData>();

                dr = dataBase.ExecuteReader(dbCommand);

                while (dr.Read())
                {
                    // A NULL column converts to an empty string through ToString. The empty checks
                    // below therefore treat NULL and empty codes the same way.
                    string attributeId = dr["SettingsAttribute_ID"].ToString();
                    string moduleCode = dr["SettingsAttribute_ModuleCode"].ToString();
                    string featureCode = dr["SettingsAttribute_FeatureCode"].ToString();
                    string attributeSetId = dr["SettingsAttribute_AttributeSetId"].ToString();

                    //if the module code , feature code and attribute set id is empty, go ahead and pack this as attribute meta data
                    if (string.IsNullOrEmpty(moduleCode) && string.IsNullOrEmpty(featureCode) && string.IsNullOrEmpty(attributeSetId))
                    {
                        // On a duplicate attribute id, the first row read wins and later rows are
                        // ignored.
                        if (!settingMetaData.AttributeMetaData.ContainsKey(attributeId))
                        {
                            settingMetaData.AttributeMetaData.Add(attributeId, PackAttributeMetaData(dr));
                        }
                    }
                    else if(!string.IsNullOrEmpty(attributeSetId))
                    {
                       
                        //pack the attributesetbased on the attribute set id and store it in this collection, we will be storing all the attribute sets in the settings cache itself regardless whether it is associated with any modules and features or not.
                        if (settingMetaData.AttributeSetSettingsMetaData.ContainsKey(attributeSetId))
                        {
                            // The existing set is filled in with this row's attribute and then
                            // stored again under the same key.
                            settingMetaData.AttributeSetSettingsMetaData[attributeSetId] = PackAttributeSetSettingsMetaData(settingMetaData.AttributeSetSettingsMetaData[attributeSetId], attributeSetId, attributeId, dr);
                        }
                        else
                        {
                            // A new set needs its attribute dictionary created first, because the
                            // packing step adds to it.
                            AttributeSetSettingsMetaData attributeSetMetaData = new AttributeSetSettingsMetaData();
                            attributeSetMetaData.AttributeMetaData = new Dictionary<string, AttributeMetaData>();
                            settingMetaData.AttributeSetSettingsMetaData.Add(attributeSetId, PackAttributeSetSettingsMetaData(attributeSetMetaData, attributeSetId, attributeId, dr));
                        }

                        //pack the attribute based on the attribute id and store it in this collection, we will be storing all the attribute regardless whether it is associated with any modules and features or not.
                        if (!settingMetaData.AttributeMetaData.ContainsKey(attributeId))
                        {
                            // Attributes inside a set are also indexed at top level, so a lookup
                            // by id finds them without knowing the set.
                            settingMetaData.AttributeMetaData.Add(attributeId, PackAttributeMetaData(dr));
                        }
                    }
                    // A row with a module or feature code, with or without a set, is also packed
                    // into its module.
                    if (!string.IsNullOrEmpty(moduleCode) || !string.IsNullOrEmpty(featureCode))
                    {
                        // A fresh module is built for every row. It is replaced below by the
                        // cached one when the module code is already known.
                        moduleSettingMetaData = new ModuleSettingsMetaData()
                        {
                            FeatureSettingsMetaData = new Dictionary<string, FeatureSettingsMetaData>(),
                            AttributeSetSettingsMetaData = new Dictionary<string, AttributeSetSettingsMetaData>(),
                            AttributeMetaData = new Dictionary<string, AttributeMetaData>()
                        };

                        //if module code is not null, check if the module available in the module cache , if available pull it up, otherwise it is added to the settings after packing
                        if (!string.IsNullOrEmpty(moduleCode) && settingMetaData.ModuleSettingsMetaData.ContainsKey(moduleCode))
                        {
                            moduleSettingMetaData = settingMetaData.ModuleSettingsMetaData[moduleCode];
                        }

                        // The module code may be empty for a row that has only a feature code. The
                        // packed module is then used only to index its contents and is not cached
                        // by code.
                        moduleSettingMetaData = PackModuleSettingsMetaData(moduleSettingMetaData, moduleCode, featureCode, attributeSetId, attributeId, dr);
                        
                        if (!string.IsNullOrEmpty(moduleCode) && !settingMetaData.ModuleSettingsMetaData.ContainsKey(moduleCode))
                        {
                            settingMetaData.ModuleSettingsMetaData.Add(moduleCode, moduleSettingMetaData);
                        }

                        // Entries gathered inside the module are copied up to the top-level
                        // dictionaries. The first entry for each key is kept.
                        if (moduleSettingMetaData != null )
                        {
                            if (!string.IsNullOrEmpty(attributeSetId) && !settingMetaData.AttributeSetSettingsMetaData.ContainsKey(attributeSetId))
                            {
                                settingMetaData.AttributeSetSettingsMetaData.Add(attributeSetId, moduleSettingMetaData.AttributeSetSettingsMetaData[attributeSetId]);
                            }

                            if (!string.IsNullOrEmpty(attributeId) && !settingMetaData.AttributeMetaData.ContainsKey(attributeId))
                            {
                                settingMetaData.AttributeMetaData.Add(attributeId, moduleSettingMetaData.AttributeMetaData[attributeId]);
                            }
                        }
                    }

                }
                // The reader is closed as soon as reading ends. The finally block also closes it
                // when an exception escapes the loop or the execute call.
                dr.Close();

            }
            finally
            {
                if (dr != null)
                    dr.Close();
            }

            return settingMetaData;
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Packs the module settings meta data.
        /// </summary>
        /// <param name="moduleSettingsMetaData">The module settings meta data.</param>
        /// <param name="moduleCode">The module code.</param>
        /// <param name="featureCode">The feature code.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        static ModuleSettingsMetaData PackModuleSettingsMetaData(ModuleSettingsMetaData moduleSettingsMetaData, string moduleCode, string featureCode, string attributeSetId, string attributeId, IDataReader dataReader)
        {
            if (dataReader != null)
            {
                // The module code and name are written again for every row of the same module.
                // They come from the current row's joined Module_Name, which is empty when the
                // join found no module.
                moduleSettingsMetaData.ModuleCode = moduleCode;

                moduleSettingsMetaData.ModuleName = dataReader["Module_Name"].ToString();

                // A new feature is used unless this module already holds one under the same
                // non-empty feature code.
                FeatureSettingsMetaData featureSettingsMetaData = new FeatureSettingsMetaData()
                {
                        AttributeSetSettingsMetaData = new Dictionary<string, AttributeSetSettingsMetaData>(),
                         AttributeMetaData = new Dictionary<string, AttributeMetaData>()
                };
                
                if (!string.IsNullOrEmpty(featureCode) && moduleSettingsMetaData.FeatureSettingsMetaData.ContainsKey(featureCode))
                {
                    featureSettingsMetaData = moduleSettingsMetaData.FeatureSettingsMetaData[featureCode];
                }

                featureSettingsMetaData = PackFeatureSettingsMetaData(featureSettingsMetaData, featureCode, attributeSetId, attributeId, dataReader);
                // A row without a feature code is not kept as a feature. Only the set and
                // attribute entries it produced are carried up.
                if (!string.IsNullOrEmpty(featureCode))
                {
                    moduleSettingsMetaData.FeatureSettingsMetaData[featureCode] = featureSettingsMetaData;
                }

                if (featureSettingsMetaData != null)
                {
                    // Set and attribute entries are copied up from the feature into the module.
                    // The first entry for each key is kept.
                    if (!string.IsNullOrEmpty(attributeSetId) && !moduleSettingsMetaData.AttributeSetSettingsMetaData.ContainsKey(attributeSetId))
                    {
                        moduleSettingsMetaData.AttributeSetSettingsMetaData.Add(attributeSetId, featureSettingsMetaData.AttributeSetSettingsMetaData[attributeSetId]);
                    }

                    if (!string.IsNullOrEmpty(attributeId) && !moduleSettingsMetaData.AttributeMetaData.ContainsKey(attributeId))
                    {
                        moduleSettingsMetaData.AttributeMetaData.Add(attributeId, featureSettingsMetaData.AttributeMetaData[attributeId]);
                    }
                }
            }

            return moduleSettingsMetaData;
        }

        /// <summary>
        /// Packs the feature settings meta data.
        /// </summary>
        /// <param name="featureSettingsMetaData">The feature settings meta data.</param>
        /// <param name="featureCode">The feature code.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        static FeatureSettingsMetaData PackFeatureSettingsMetaData(FeatureSettingsMetaData featureSettingsMetaData, string featureCode, string attributeSetId, string attributeId, IDataReader dataReader)
        {
            if (dataReader != null)
            {
                // The feature's name comes from the current row's joined Feature_Name. It is empty
                // when the join found no feature.
                featureSettingsMetaData.FeatureCode = featureCode;

                featureSettingsMetaData.FeatureName = dataReader["Feature_Name"].ToString();

                AttributeSetSettingsMetaData attributeSetSettingsMetaData = new AttributeSetSettingsMetaData()
                {
                    AttributeMetaData = new Dictionary<string, AttributeMetaData>()
                };

                // Without a set id the attribute is stored on the feature itself.
                if (!string.IsNullOrEmpty(attributeSetId))
                {
                    if (featureSettingsMetaData.AttributeSetSettingsMetaData.ContainsKey(attributeSetId))
                    {
                        attributeSetSettingsMetaData = featureSettingsMetaData.AttributeSetSettingsMetaData[attributeSetId];
                    }

                    attributeSetSettingsMetaData = PackAttributeSetSettingsMetaData(attributeSetSettingsMetaData, attributeSetId, attributeId, dataReader);
                    featureSettingsMetaData.AttributeSetSettingsMetaData[attributeSetId] = attributeSetSettingsMetaData;

                    // The attribute is looked up in the set that was just packed, so the set must
                    // hold it under the same id.
                    if(attributeSetSettingsMetaData != null && !string.IsNullOrEmpty(attributeId) && !featureSettingsMetaData.AttributeMetaData.ContainsKey(attributeId))
                    {
                        featureSettingsMetaData.AttributeMetaData.Add(attributeId, attributeSetSettingsMetaData.AttributeMetaData[attributeId]);
                    }
                }
                else if (!string.IsNullOrEmpty(attributeId) && !featureSettingsMetaData.AttributeMetaData.ContainsKey(attributeId))
                {
                    featureSettingsMetaData.AttributeMetaData.Add(attributeId, PackAttributeMetaData(dataReader));
                }
            }

            return featureSettingsMetaData;
        }

        /// <summary>
        /// Packs the attribute set settings meta data.
        /// </summary>
        /// <param name="attributeSetSettingsMetaData">The attribute set settings meta data.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        static AttributeSetSettingsMetaData PackAttributeSetSettingsMetaData(AttributeSetSettingsMetaData attributeSetSettingsMetaData, string attributeSetId, string attributeId, IDataReader dataReader)
        {
            if (dataReader != null)
            {
                // The set name comes from the joined AttributeSet_Name. It is empty when the set
                // id has no matching AttributeSet row.
                attributeSetSettingsMetaData.AttributeSetId = attributeSetId;
                attributeSetSettingsMetaData.AttributeSetName = dataReader["AttributeSet_Name"].ToString();
                AttributeMetaData attributeMetaData = new AttributeMetaData();

                // An empty attribute id adds nothing to the set but still sets its id and name.
                if (!string.IsNullOrEmpty(attributeId))
                {
                    if (attributeSetSettingsMetaData.AttributeMetaData.ContainsKey(attributeId))
                    {
                        attributeMetaData = attributeSetSettingsMetaData.AttributeMetaData[attributeId];
                    }

                    // The attribute entry is always built fresh from the current row, whether or
                    // not one was found above.
                    attributeMetaData = PackAttributeMetaData(dataReader);
                    attributeSetSettingsMetaData.AttributeMetaData.Add(attributeId, attributeMetaData);
                }
            }

            return attributeSetSettingsMetaData;
        }

        /// <summary>
        /// Packs the attribute meta data.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        static AttributeMetaData PackAttributeMetaData(IDataReader dataReader)
        {
            // When no reader is given, an attribute with every property unset is returned rather
            // than null.
            AttributeMetaData attributeMetaData = new AttributeMetaData();

            if (dataReader != null)
            {
                attributeMetaData.AttributeId = dataReader["SettingsAttribute_ID"].ToString();
                attributeMetaData.AttributeName = dataReader["SettingsAttribute_Name"].ToString();
                // The codes and set id are copied as strings. Columns that are NULL become empty
                // strings here, as they do in the caller.
                attributeMetaData.AttributeSetId = dataReader["SettingsAttribute_AttributeSetId"].ToString();
                attributeMetaData.DataFieldTypeId = dataReader["SettingsAttribute_DataFieldTypeId"].ToString();
                attributeMetaData.ModuleCode = dataReader["SettingsAttribute_ModuleCode"].ToString();
                attributeMetaData.FeatureCode = dataReader["SettingsAttribute_FeatureCode"].ToString();
            }

            return attributeMetaData;
        }
    }
}

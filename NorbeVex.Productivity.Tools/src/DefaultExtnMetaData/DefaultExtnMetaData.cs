/*
 * Runs the DefaultExtnMetadata stored procedure for each BaseEntity-derived type in the assembly
 * named by the EntityXMLGenAssembly setting, skipping entities that already have rows in
 * EntityExtnColumnMetadata. Types come from assemblies already loaded in the current AppDomain,
 * and only types carrying an EntityIdentifierAttribute are processed. One connection is reused,
 * opened and closed once per processed entity, and all work runs inside a single TransactionScope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using NorbeVex.Model;
using System.Reflection;
using System.Transactions;
using System.Data.SqlClient;
using System.Data;

namespace NorbeVex.Productivity.Tools.DefaultExtnMetaData
{
    public static class DefaultExtnMetaData
    {
        public static void Generate()
        {
            String assemblyName = System.Configuration.ConfigurationManager.AppSettings["EntityXMLGenAssembly"];

            // With no assembly configured, nothing is queried and no transaction is started.
            if (string.IsNullOrEmpty(assemblyName))
            {
                return;
            }

            Type type = typeof(BaseEntity);

            // Loaded assemblies are matched by simple name only, so an assembly not yet loaded
            // yields no types; BaseEntity itself is excluded by name while derived types at any
            // depth are kept.
            IEnumerable<Type> entityCollection = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == assemblyName).SelectMany(s => s.GetTypes()).Where
                          (p => type.IsAssignableFrom(p) && p.Name != type.Name);

            // The connection opened inside this scope enlists in its ambient transaction.
            using (TransactionScope scope = new TransactionScope())
            {
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ConnectionString))
                {
                    foreach (var entityType in entityCollection)
                    {
                        EntityIdentifierAttribute identityAttribute = new EntityIdentifierAttribute();
                        object[] customAttributesEntityIdentifierAttribute = entityType.GetCustomAttributes(typeof(EntityIdentifierAttribute), false);
                        if (customAttributesEntityIdentifierAttribute != null)
                        {
                            // GetCustomAttributes returns an empty array when the attribute is
                            // absent, so FirstOrDefault yields null and the entity is skipped by
                            // the check below.
                            identityAttribute = (EntityIdentifierAttribute)customAttributesEntityIdentifierAttribute.FirstOrDefault();
                        }
                        if (identityAttribute != null)
                        {
                            StringBuilder queryBuilder = new StringBuilder();
                            queryBuilder.Append("select Count(*) from EntityExtnColumnMetadata");
                            queryBuilder.Append(" where EntityExtnColumnMetadata_EntityId=@entityId");

                            SqlCommand cmd = new SqlCommand();
                            cmd.Connection = conn;
                            cmd.CommandText = queryBuilder.ToString();
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add(new SqlParameter
                            {
                                ParameterName = "@entityId",
                                Value = identityAttribute.Name,
                                DbType = DbType.String
                            });
                            // The count query references only @entityId; @tableName stays on the
                            // same command so the stored procedure later receives both, e.g.
                            // identifier Order gives OrdersExtn.
                            cmd.Parameters.Add(new SqlParameter
                            {
                                ParameterName = "@tableName",
                                Value = identityAttribute.Name + "sExtn",
                                DbType = DbType.String
                            });
                            // Opened for each entity because both branches below close it again.
                            conn.Open();
                            // COUNT(*) comes back as an int, so the cast holds; zero means the
                            // entity has no metadata rows yet.
                            var isDataExist = (int)cmd.ExecuteScalar();
                            if (isDataExist > 0)
                            {
                                conn.Close();
                            }
                            else
                            {
                                // Reuses the command and both of its parameters, switching it to
                                // call the procedure by name.
                                cmd.CommandText = "DefaultExtnMetadata";
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                    }
                }
                // Reached only if every entity was processed without an exception; otherwise
                // disposing the scope discards the procedure calls made for earlier entities.
                scope.Complete();
            }
        }
    }
}

/*
 * Forwards master data operations to IMasterDataService closed over GenericMasterData, resolved
 * through ServiceLocator by that exact generic type on every call. Create, update and delete pass
 * the caller's GenericMasterData straight through. The two fetch methods instead take a plain
 * entity identifier string and build a new GenericMasterData from it for the service. No state is
 * kept between calls.
 */
using System;
using NorbeVex.Library;
using NorbeVex.Model.MasterDataManagement;
using NorbeVex.ServiceContracts.MasterDataManagement;

namespace NorbeVex.ServiceProxies.MasterDataManagement
{
    public static class MasterDataServiceProxy
    {
        public static String CreateMasterDataDetails(GenericMasterData masterDataEntity)
        {
            var masterDataServices = (IMasterDataService<GenericMasterData>)ServiceLocator.GetServiceImplementation(typeof(IMasterDataService<GenericMasterData>));
            return masterDataServices.CreateMasterDataDetails(masterDataEntity);
        }

        public static GenericMasterData FetchMasterDataDetails(string masterDataName, string referenceId, string entityIdentifier)
        {
            var masterDataServices = (IMasterDataService<GenericMasterData>)ServiceLocator.GetServiceImplementation(typeof(IMasterDataService<GenericMasterData>));
            // The service's third parameter is a GenericMasterData, so the identifier string is
            // wrapped in a fresh instance on every call; the proxy sets nothing else on that
            // instance.
            return masterDataServices.FetchMasterDataDetails(masterDataName, referenceId, new GenericMasterData(entityIdentifier));
        }

        /// <summary>
        /// fetch the entire masterdatalist with all common masterdatas
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, GenericMasterData> FetchMasterDataList(string masterDataName, string tenantId, string entityIdentifier)
        {
            var masterDataServices = (IMasterDataService<GenericMasterData>)ServiceLocator.GetServiceImplementation(typeof(IMasterDataService<GenericMasterData>));
            // Wraps entityIdentifier the same way FetchMasterDataDetails does; the second argument
            // here is tenantId, where the details call takes a referenceId.
            return masterDataServices.FetchMasterDataList(masterDataName, tenantId, new GenericMasterData(entityIdentifier));
        }

        /// <summary>
        /// Update and delete return nothing, so the caller gets no result back through the proxy.
        /// </summary>
        public static void UpdateMasterDataDetails(GenericMasterData masterDataEntity)
        {
            var masterDataServices = (IMasterDataService<GenericMasterData>)ServiceLocator.GetServiceImplementation(typeof(IMasterDataService<GenericMasterData>));
            masterDataServices.UpdateMasterDataDetails(masterDataEntity);
        }

        public static void DeleteMasterDataDetails(GenericMasterData masterDataEntity)
        {
            var masterDataServices = (IMasterDataService<GenericMasterData>)ServiceLocator.GetServiceImplementation(typeof(IMasterDataService<GenericMasterData>));
            masterDataServices.DeleteMasterDataDetails(masterDataEntity);
        }

        /// <summary>
        /// To fetch the childrelation data for the given name.
        /// </summary>
        public static ChildRelationData GetChildRelationData(string masterDataName, string tenantId)
        {
            var masterDataServices = (IMasterDataService<GenericMasterData>)ServiceLocator.GetServiceImplementation(typeof(IMasterDataService<GenericMasterData>));

            return masterDataServices.GetChildRelationData(masterDataName, tenantId);
        }
    }
}

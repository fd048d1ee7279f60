using NorbeVex.ChartBuilder.Model;
using System;
using System.Collections.Generic;

using System.ServiceModel;

namespace NorbeVex.ChartBuilder.ServiceContracts
{
    /// <summary>
    /// This contract specifies the methods involved in managing  chart properties and its values
    /// </summary>
    [ServiceContract]
    public interface IChartPropertiesService
    {
        /// <summary>
        /// This method is used to get the chart properties for the given chart ids
        /// </summary>
        /// <param name="chartIds">List of chart ids</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing the chart properties</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, Dictionary<string, ChartPropertyValues>>> GetChartsProperties(string[] chartIds, string tenantId);

        #region Chart Properties

        /// <summary>
        /// This method is used to delete the chart property
        /// </summary>
        /// <param name="propertyId">Id of the chart property which has to be deleted</param>
        [OperationContract]
        void DeleteChartProperty(string propertyId);

        /// <summary>
        /// This method is used to add the newly created chart property
        /// </summary>
        /// <param name="chartProperty">Object containing the chart property details</param>
        /// <returns>string containing the id generated for the new chart property</returns>
        [OperationContract]
        string AddChartProperty(ChartProperty chartProperty);

        /// <summary>
        /// This method is used to get all the chart properties
        /// </summary>
        /// <returns>Dictionary containing all the chart properties</returns>
        [OperationContract]
        Dictionary<string, ChartProperty> GetAllChartProperties();

        /// <summary>
        /// This method is used to get the chart properties for the given property ids
        /// </summary>
        /// <param name="propertyId">List containing the property ids</param>
        /// <returns>Dictionary containing all the chart properties for the given property ids</returns>
        [OperationContract(Name = "GetAllChartPropertiesByIds")]
        Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId);

        /// <summary>
        /// This method is used to get the chart properties 
        /// </summary>
        /// <param name="propertyId">List containing the property ids</param>
        /// <param name="allChartProperties">contains the indicator value for whether the retrieved property should be an
        /// affected one or not</param>
        /// <returns>Dictionary containing all the chart properties for the given property ids</returns>
        [OperationContract(Name = "GetAllChartPropertiesByIdsAndFlag")]
        Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId,bool allChartProperties);

        /// <summary>
        /// This method is used to update the chart property details
        /// </summary>
        /// <param name="chartProperty">Object containing the updated chart property details</param>
        [OperationContract]
        void UpdateChartProperty(ChartProperty chartProperty);

        /// <summary>
        /// This method is used to add the chart property values
        /// </summary>
        /// <param name="chartPropertyValues">Object containing the chart property values</param>
        [OperationContract]
        void AddChartPropertyValues(ChartPropertyValues chartPropertyValues);

        /// <summary>
        /// This method is used to update the chart property values
        /// </summary>
        /// <param name="chartPropertyValues">Object containing the updated chart property values</param>
        [OperationContract]
        void UpdateChartPropertyValues(ChartPropertyValues chartPropertyValues);

        /// <summary>
        /// This method is used to add the chart section
        /// </summary>
        /// <param name="chartSections">Object containing the chart section details</param>
        /// <returns>string containing the id generated for the new chart section</returns>
        [OperationContract]
        string AddChartSection(ChartSections chartSections);

        /// <summary>
        /// This method is used to delets the chart section
        /// </summary>
        /// <param name="sectionId">Id of the chart section whoch has to be deleted</param>
        [OperationContract]
        void DeleteChartSection(string sectionId);

        /// <summary>
        /// This method is used to get all the chart sections for the given section ids
        /// </summary>
        /// <param name="sectionId">List containing the section ids</param>
        /// <param name="allSections">indicator value for whether the retrived sections should be the 
        /// affected ones(or) all sections</param>
        /// <returns>Dictionary containing all the chart sections for the given section ids</returns>
        [OperationContract(Name = "GetAllChartSectionsByIdsAndFlag")]
        Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId,bool allSections);

        /// <summary>
        /// This method is used to get the chart properties for the given chart id and tenant Id
        /// </summary>
        /// <param name="chartId">Chart Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing the chart properties</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ChartPropertyValues>> GetChartPropertyValues(string chartId, string tenantId);
        
        /// <summary>
        /// This method is used to map the property to section
        /// </summary>
        /// <param name="chartSectionProperties">Object containing the chart section properties</param>
        [OperationContract]
        void MapPropertyToSection(ChartSectionProperties chartSectionProperties);
        
        /// <summary>
        /// This method is used to get all the chart section properties for the given tenant Id
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing all the chart section properties</returns>
        [OperationContract]
        Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string tenantId);

        /// <summary>
        /// This method is used to deactivate the chart property
        /// </summary>
        /// <param name="chartId">Chart Id</param>
        /// <param name="tenantId">Tenant Id</param>
        [OperationContract]
        void DeactivateChartPropertyValues(string chartId, string tenantId);

        /// <summary>
        /// This method is used to get the chart section properties for the given chart Id and tenant Id
        /// </summary>
        /// <param name="chartId">Chart Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing the chart section properties</returns>
        [OperationContract(Name = "GetChartSectionPropertiesByChart")]
        Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string chartId, string tenantId);

        /// <summary>
        /// This method is used to get all the chart sections for the given chart Id and tenant Id
        /// </summary>
        /// <param name="chartId">Chart Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing the chart sections</returns>
        [OperationContract]
        Dictionary<string, ChartSections> GetChartSections(string chartId, string tenantId);

        /// <summary>
        /// This method is used to get all the chart sections for the given section ids
        /// </summary>
        /// <param name="sectionId">List containing the section ids</param>
        /// <returns>Dictionary containing all the chart sections for the given section ids</returns>
        [OperationContract(Name = "GetAllChartSectionsByIds")]
        Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId);

        /// <summary>
        /// This method is used to get all teh chart sections
        /// </summary>
        /// <returns>Dictionary containing all the chart sections</returns>
        [OperationContract]
        Dictionary<string, ChartSections> GetAllChartSections();

        /// <summary>
        /// This method is used to update the chart section details
        /// </summary>
        /// <param name="chartSections">Object containing the updated chart sections details</param>
        [OperationContract]
        void UpdateChartSection(ChartSections chartSections);
        #endregion
    }

}

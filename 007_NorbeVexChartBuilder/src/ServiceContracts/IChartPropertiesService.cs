namespace NorbeVex.ChartBuilder.ServiceContracts
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.DataAccess;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ChartBuilder.ServiceProxies.Common;

    /// <summary>
    /// This Interface represents all the IChartPropertiesService functions
    /// </summary>
    public interface IChartPropertiesService
    {
        #region ChartProperty

        /// <summary>
        /// Add Chart Properties
        /// </summary>
        /// <param name="chartProperty">The chart property.</param>
        /// <returns>The id of the added property.</returns>
        string AddChartProperty(ChartProperty chartProperty);

        /// <summary>
        /// Update Chart Properties
        /// </summary>
        /// <param name="chartProperty">The chart property.</param>
        void UpdateChartProperty(ChartProperty chartProperty);

        /// <summary>
        /// Delete Chart Properties
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        void DeleteChartProperty(String propertyId);

        /// <summary>
        /// Get All Chart Properties
        /// </summary>
        Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId, bool allChartProperties);
        #endregion ChartProperty

        #region ChartSections

        /// <summary>
        /// Add Sections for Chart
        /// </summary>
        /// <param name="chartSections">The chart section.</param>
        /// <returns>The id of the added section.</returns>
        string AddChartSection(ChartSections chartSections);

        /// <summary>
        /// Update Sections for Chart
        /// </summary>
        /// <param name="chartSections">The chart section.</param>
        void UpdateChartSection(ChartSections chartSections);

        /// <summary>
        /// Delete Sections for Chart
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        void DeleteChartSection(String sectionId);

        /// <summary>
        /// Get All Charts Sections
        /// </summary>
        Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId, bool allSections);

        #endregion ChartSections

        #region Mapping

        /// <summary>
        /// Map Properties to Section
        /// </summary>
        /// <param name="chartSectionProperties">The section properties mapping.</param>
        void MapPropertyToSection(ChartSectionProperties chartSectionProperties);

        /// <summary>
        /// Get Chart Section Properties
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        Dictionary<string, ChartSectionProperties> GetChartSectionProperties(String tenantId);

        /// <summary>
        /// Get Chart Properties Matrix
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        Dictionary<string, Dictionary<string, ChartPropertyValues>> GetChartPropertyValues(string chartId, string tenantId);

        #endregion Mapping
    }
}

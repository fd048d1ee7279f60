namespace NorbeVex.ChartBuilder.ServiceProxies
{
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ChartBuilder.ServiceContracts;
    using NorbeVex.Library;

    /// <summary>
    /// This class represents Chart Properties Service Proxy
    /// </summary>
    public static class ChartPropertiesProxy
    {
        #region Chart Property Methods
        /// <summary>
        /// Add Chart Property
        /// </summary>
        /// <param name="chartProperty">The chart property.</param>
        /// <returns>The id of the added property.</returns>
        public static string AddChartProperty(ChartProperty chartProperty)
        {
            // Every member looks the service up again on each call and keeps no reference to it.
            // The explicit cast throws InvalidCastException if the registered object does not
            // implement IChartPropertiesService. A null lookup result fails with
            // NullReferenceException when the method is invoked.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation (typeof (IChartPropertiesService))).AddChartProperty(chartProperty);
        }

        /// <summary>
        /// Update Chart Property
        /// </summary>
        /// <param name="chartProperty">The chart property.</param>
        public static void UpdateChartProperty(ChartProperty chartProperty)
        {
            ((IChartPropertiesService)ServiceLocator.GetServiceImplementation (typeof (IChartPropertiesService))).UpdateChartProperty(chartProperty);
        }

        /// <summary>
        /// Delete Chart Property
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        public static void DeleteChartProperty(string propertyId)
        {
            ((IChartPropertiesService)ServiceLocator.GetServiceImplementation (typeof (IChartPropertiesService))).DeleteChartProperty(propertyId);
        }

        /// <summary>
        /// Get All Chart Properties
        /// </summary>
        public static Dictionary<string, ChartProperty> GetAllChartProperties()
        {
            // Same as GetAllChartProperties(null, true). No id filter is passed and the flag is
            // fixed at true, so callers get whatever the service returns for that combination.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetAllChartProperties(null, true);
        }

        /// <summary>
        /// Get All Chart Properties
        /// </summary>
        /// <param name="allChartProperties">Whether all chart properties are fetched.</param>
        public static Dictionary<string, ChartProperty> GetAllChartProperties(bool allChartProperties)
        {
            // Passes null for the ids, so only the flag differs from the parameterless overload.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetAllChartProperties(null, allChartProperties);
        }

        /// <summary>
        /// Get all Chart Properties
        /// </summary>
        /// <param name="propertyId">The property ids.</param>
        /// <param name="allChartProperties">Whether all chart properties are fetched.</param>
        public static Dictionary<string, ChartProperty> GetAllChartProperties (string[] propertyId, bool allChartProperties)
        {
            // The ids array is forwarded as given. Handling of a null or empty array, or of
            // repeated ids, is left to the service.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetAllChartProperties (propertyId, allChartProperties);
        }
        #endregion

        #region Chart Section Methods
        /// <summary>
        /// Get all Chart Sections
        /// </summary>
        public static Dictionary<string, ChartSections> GetAllChartSections()
        {
            // Defaults match the property overloads: no id filter, and the flag set to true.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetAllChartSections(null, true);
        }

        /// <summary>
        /// Get All Chart Sections
        /// </summary>
        /// <param name="allSections">Whether all sections are fetched.</param>
        public static Dictionary<string, ChartSections> GetAllChartSections(bool allSections)
        {
            // Passes null for the ids, so only the flag differs from the parameterless overload.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetAllChartSections(null, allSections);
        }

        /// <summary>
        /// Get All Chart Sections
        /// </summary>
        /// <param name="sectionId">The section ids.</param>
        /// <param name="allSections">Whether all sections are fetched.</param>
        public static Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId, bool allSections)
        {
            // The section ids are forwarded unchanged. Null, empty and repeated ids are handled by
            // the service.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetAllChartSections(sectionId, allSections);
        }

        /// <summary>
        /// Add Chart Section
        /// </summary>
        /// <param name="chartSections">The chart section.</param>
        /// <returns>The id of the added section.</returns>
        public static string AddChartSection(ChartSections chartSections)
        {
            // Returns the id from the service. This proxy does not check whether an equal section
            // already exists.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).AddChartSection(chartSections);
        }

        /// <summary>
        /// Update Chart Sections
        /// </summary>
        /// <param name="chartSections">The chart section.</param>
        public static void UpdateChartSection(ChartSections chartSections)
        {
            ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).UpdateChartSection(chartSections);
        }

        /// <summary>
        /// Delete Chart Section
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        public static void DeleteChartSection(string sectionId)
        {
            ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).DeleteChartSection(sectionId);
        }
        #endregion

        #region Mapping Methods
        /// <summary>
        /// Get Chart Properties for Chart
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static Dictionary<string, Dictionary<string, ChartPropertyValues>> GetChartPropertyValues(string chartId, string tenantId)
        {
            // The result is keyed at two levels, and both levels come from the service. The chart
            // id and tenant id are passed through unchecked.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetChartPropertyValues(chartId, tenantId);
        }

        /// <summary>
        /// Map Properties to Sections
        /// </summary>
        /// <param name="chartSectionProperties">The section properties mapping.</param>
        public static void MapPropertiesToSection(ChartSectionProperties chartSectionProperties)
        {
            ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).MapPropertyToSection(chartSectionProperties);
        }

        /// <summary>
        /// Get Chart Section Properties
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public static Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string tenantId)
        {
            // Scoped by tenant only, with no chart id, unlike GetChartPropertyValues.
            return ((IChartPropertiesService)ServiceLocator.GetServiceImplementation(typeof(IChartPropertiesService))).GetChartSectionProperties(tenantId);
        }
        #endregion
    }
}

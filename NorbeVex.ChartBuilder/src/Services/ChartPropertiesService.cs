using System;
using System.Collections.Generic;
using System.Linq;

using NorbeVex.ChartBuilder.DAL;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ChartBuilder.ServiceContracts;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorbeVex.ChartBuilder.Services {
	/// <summary>
	/// Converts nested json objects to dictionaries.
	/// </summary>
	class NestedJsonObjectConverter : CustomCreationConverter<IDictionary<string, object>> {
		/// <summary>
		/// Creates the generic object.
		/// </summary>
		/// <param name="objectType">The type of the object.</param>
		/// <returns>The new generic object.</returns>
		public override IDictionary<string, object> Create(Type objectType) {
			// A new dictionary is made for each JSON object, so nested objects each get their own
			// instance and never share one.
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Determines whether this instance can convert the specified object type.
		/// </summary>
		/// <param name="objectType">The type of the object.</param>
		/// <returns>The boolean value based on type.</returns>
		public override bool CanConvert(Type objectType) {
			// in addition to handling IDictionary<string, object>
			// we want to handle the deserialization of dict value
			// which is of type object
			return objectType == typeof(object) || base.CanConvert(objectType);
		}

		/// <summary>
		/// Reads the json.
		/// </summary>
		/// <param name="reader">The Json Reader.</param>
		/// <param name="objectType">The type of the object.</param>
		/// <param name="existingValue">The existing value.</param>
		/// <param name="serializer">The serializer.</param>
		/// <returns>The converted value.</returns>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			// Objects, and null tokens, go to the base converter, which builds the dictionary
			// through Create. This is why a nested object comes back as a dictionary rather than
			// as a JObject. A null token gives back null.
			if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.Null) {
				// The base converter fills the dictionary, and each value is typed object. Because
				// CanConvert accepts object, those values come back through this method, so the
				// conversion applies at every depth.
				return base.ReadJson(reader, objectType, existingValue, serializer);
			}

			// if the next token is not an object
			// then fall back on standard deserializer (strings, numbers etc.)
			return serializer.Deserialize(reader);
		}
	}
	/// <summary>
	/// Each method checks its arguments, then fetches the data layer from DALImplementationFactory
	/// on every call and passes the work on. Only DbException is turned into ChartBuilderException
	/// here. The update and delete methods also wrap ArgumentException. Any other exception reaches
	/// the caller unchanged.
	/// </summary>
	public class ChartPropertiesService : NorbeVex.ChartBuilder.ServiceContracts.IChartPropertiesService {
		/// <summary>
		/// Gets the chart's Custom Properties
		/// </summary>
		/// <param name="chartIds">The chart id.</param>
		/// <param name="tenantId">The tenant id.</param>
		/// <returns>Dictionary having the chart property values.</returns>
		public Dictionary<string, Dictionary<string, Dictionary<string, ChartPropertyValues>>> GetChartsProperties(string[] chartIds, string tenantId) {

			// A null or zero-length array is rejected with a plain ArgumentException before the
			// data layer is reached. It is not wrapped in ChartBuilderException.
			if (chartIds == null || chartIds.Length < 1) {
				throw new ArgumentException("The chart ids cannot be null or empty");
			}
			Guard.NullOrEmpty("tenantId", tenantId);
			try {
				// The "as" cast yields null if the factory returns some other type. The call on it
				// would then throw NullReferenceException, which the catch below does not turn
				// into a domain error.
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetChartsProperties(chartIds, tenantId);
			}
			catch (System.Data.Common.DbException dbex) {
				// The ids are joined with commas for the message, so { "a", "b" } reads as "a,b".
				throw new ChartBuilderException(string.Format("Exception while getting the chart property values for {0}", string.Join(",", chartIds)), dbex);
			}
		}

		/// <summary>
		/// Adds the chart property.
		/// </summary>
		/// <param name="chartProperty">The chart property.</param>
		/// <returns>The new chart id.</returns>
		public string AddChartProperty(ChartProperty chartProperty) {
			// The checks run before the data layer is fetched, so a bad argument never opens a
			// database call.
			Guard.Null("chartProperty", chartProperty);
			Guard.NullOrEmpty("chartProperty.PropertyName", chartProperty.PropertyName, true);
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).AddChartProperty(chartProperty);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while adding the {0} chart property", chartProperty.PropertyName), dbex);
			}
		}

		/// <summary>
		/// Updates the chart property.
		/// </summary>
		/// <param name="chartProperty">The chart property.</param>
		public void UpdateChartProperty(ChartProperty chartProperty) {
			Guard.Null("chartProperty", chartProperty);
			Guard.NullOrEmpty("chartProperty.PropertyName", chartProperty.PropertyName);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).UpdateChartProperty(chartProperty);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while updating the chart property {0}", chartProperty.PropertyName), dbex);
			}
			catch (ArgumentException argumentException) {
				// An ArgumentException raised inside the data layer is rewrapped with its message
				// kept, so callers only need to handle ChartBuilderException.
				throw new ChartBuilderException(argumentException.Message, argumentException);
			}
		}

		/// <summary>
		/// Deletes the chart property.
		/// </summary>
		/// <param name="propertyId">The property id.</param>
		public void DeleteChartProperty(string propertyId) {
			Guard.NullOrEmpty("propertyId", propertyId);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).DeleteChartProperty(propertyId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while deleting the chart property to id : {0}", propertyId), dbex);
			}
			catch (ArgumentException argumentException) {
				// Same rewrap as in update: a delete the data layer rejects surfaces as
				// ChartBuilderException.
				throw new ChartBuilderException(argumentException.Message, argumentException);
			}
		}

		/// <summary>
		/// Gets the all the chart properties.
		/// </summary>
		/// <returns>The all chart properties.</returns>
		public Dictionary<string, ChartProperty> GetAllChartProperties() {
			// Passing null ids with true is the "fetch everything" form of the three-argument
			// overload.
			return this.GetAllChartProperties(null, true);
		}

		/// <summary>
		/// Gets all the chart properties
		/// </summary>
		/// <param name="propertyId">The property id.</param>
		/// <returns>Dictionary, the result set</returns>
		public Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId) {
			// The ids are passed on unchecked; a null array follows the same path as the
			// parameterless overload.
			return this.GetAllChartProperties(propertyId, true);
		}

		/// <summary>
		/// Gets all the chart properties.
		/// </summary>
		/// <param name="propertyId">The property id.</param>
		/// <param name="allChartProperties">if set to <c>true</c> [all chart properties].</param>
		/// <returns>Dictionary Result set.</returns>
		public Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId, bool allChartProperties) {
			// No argument checks are made here. Null ids and either flag value go straight to the
			// data layer, which decides what they mean.
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetAllChartProperties(propertyId, allChartProperties);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while fetching all the chart properties"), dbex);
			}
		}

		/// <summary>
		/// Gets the chart sections.
		/// </summary>
		/// <param name="chartId">The chart id.</param>
		/// <param name="tenantId">The tenantid.</param>
		/// <returns>
		/// Returns Result set.
		/// </returns>
		public Dictionary<string, ChartSections> GetChartSections(string chartId, string tenantId) {
			// Both ids must be non-empty before the sections are looked up for one tenant's chart.
			Guard.NullOrEmpty("chartId", chartId);
			Guard.NullOrEmpty("tenantId", tenantId);
			try {
                      return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetChartSections(chartId, tenantId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while getting the chart property values for {0}", chartId), dbex);
			}
		}

		/// <summary>
		/// Adds the chart section.
		/// </summary>
		/// <param name="chartSections">The chart sections.</param>
		/// <returns>
		/// Returns Section id.
		/// </returns>
		public string AddChartSection(ChartSections chartSections) {
			Guard.Null("chartSections", chartSections);
			Guard.NullOrEmpty("chartSections.SectionName", chartSections.SectionName, true);
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).AddChartSection(chartSections);
			}
			catch (System.Data.Common.DbException dbex) {
				// The section name goes into the message, and the guard above has already made
				// sure the object is not null.
				throw new ChartBuilderException(string.Format("Exception while adding {0} to the database", chartSections.SectionName), dbex);
			}
		}

		/// <summary>
		/// Updates the chart section.
		/// </summary>
		/// <param name="chartSections">The chart sections.</param>
		public void UpdateChartSection(ChartSections chartSections) {
			Guard.Null("chartSections", chartSections);
			Guard.NullOrEmpty("chartSections.SectionName", chartSections.SectionName, true);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).UpdateChartSection(chartSections);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while updating the chart section to name : {0}", chartSections.SectionName), dbex);
			}
			catch (ArgumentException argumentException) {
				// As with the property methods, an ArgumentException from the data layer becomes
				// ChartBuilderException with the same message.
				throw new ChartBuilderException(argumentException.Message, argumentException);
			}
		}

		/// <summary>
		/// Deletes the chart section.
		/// </summary>
		/// <param name="sectionId">The section id.</param>
		public void DeleteChartSection(string sectionId) {
			Guard.NullOrEmpty("sectionId", sectionId);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).DeleteChartSection(sectionId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while deleting the chart Section to id : {0}", sectionId), dbex);
			}
			catch (ArgumentException argumentException) {
				throw new ChartBuilderException(argumentException.Message, argumentException);
			}
		}

		/// <summary>
		/// Gets the all chart sections.
		/// </summary>
		/// <returns>
		/// The Result set.
		/// </returns>
		public Dictionary<string, ChartSections> GetAllChartSections() {
			// Null ids with true, the same pairing that GetAllChartProperties uses.
			return this.GetAllChartSections(null, true);
		}

		/// <summary>
		/// Gets the all chart sections.
		/// </summary>
		/// <param name="sectionId">The section id.</param>
		/// <returns>Result set</returns>
		public Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId) {
			return this.GetAllChartSections(sectionId, true);
		}

		/// <summary>
		/// Gets all the chart sections.
		/// </summary>
		/// <param name="sectionId">The section id.</param>
		/// <param name="allSections">if set to <c>true</c> [all sections].</param>
		/// <returns>
		/// The Result set.
		/// </returns>
		public Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId, bool allSections) {
			// The ids and flag go to the data layer unchecked, as with the property listing.
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetAllChartSections(sectionId, allSections);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while fetching all the chart sections for the chart"), dbex);
			}
		}

		/// <summary>
		/// Maps the property to section.
		/// </summary>
		/// <param name="chartSectionProperties">The chart section properties.</param>
		public void MapPropertyToSection(ChartSectionProperties chartSectionProperties) {
			Guard.Null("chartSectionProperties", chartSectionProperties);
			// Both the section and the properties must be set. The error message at the catch
			// below reads Properties.PropertyName and Section.SectionName, so these checks keep it
			// from failing on null.
			Guard.Null("chartSectionProperties.Section", chartSectionProperties.Section, true);
			Guard.Null("chartSectionProperties.Properties", chartSectionProperties.Properties, true);

			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).MapPropertyToSection(chartSectionProperties);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while Mapping {0} proeprties to the section {1}", chartSectionProperties.Properties.PropertyName, chartSectionProperties.Section.SectionName), dbex);
			}
		}

		/// <summary>
		/// Gets the chart property values.
		/// </summary>
		/// <param name="chartId">The chart id.</param>
		/// <param name="tenantId">The tenantid.</param>
		/// <returns>Dictionary,Returns the Custom Properties and there values</returns>
		public Dictionary<string, Dictionary<string, ChartPropertyValues>> GetChartPropertyValues(string chartId, string tenantId) {
			// Only chartId is checked here, and tenantId goes to the data layer as given.
			Guard.NullOrEmpty("chartId", chartId);
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetChartPropertyValues(chartId, tenantId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while getting the chart property values for {0}", chartId), dbex);
			}
		}

		/// <summary>
		/// Gets the chart section properties.
		/// </summary>
		/// <param name="tenantId">The tenantid.</param>
		/// <returns>Result Set</returns>
		public Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string tenantId) {
			// tenantId is not checked, so a null or empty value reaches the data layer.
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetChartSectionProperties(tenantId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Unable to fetch the ChartSection Properties for tenant id : {0}", tenantId), dbex);
			}
		}

		/// <summary>
		/// Gets the chart section properties.
		/// </summary>
		/// <param name="chartId">The chart id.</param>
		/// <param name="tenantId">The tenant id.</param>
		/// <returns>The dictionary result set</returns>
		public Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string chartId, string tenantId) {
			// Neither id is checked before the call. The message names only the chart.
			try {
				return (DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).GetChartSectionProperties(chartId, tenantId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while getting the chart property values for {0}", chartId), dbex);
			}
		}

		/// <summary>
		/// Adds the chart property values.
		/// </summary>
		/// <param name="chartPropertyValues">The chart property values.</param>
		public void AddChartPropertyValues(ChartPropertyValues chartPropertyValues) {
			// Property and Sections must both be set before the values are stored.
			Guard.Null("chartPropertyValues", chartPropertyValues);
			Guard.Null("chartPropertyValues.ChartId", chartPropertyValues.Property, true);
			Guard.Null("chartPropertyValues.ChartId", chartPropertyValues.Sections, true);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).AddChartPropertyValues(chartPropertyValues);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while adding the chart property values."), dbex);
			}
		}

		/// <summary>
		/// Updates the chart property values.
		/// </summary>
		/// <param name="chartPropertyValues">The chart property values.</param>
		public void UpdateChartPropertyValues(ChartPropertyValues chartPropertyValues) {
			// Update uses the same checks as add. A database failure gives the same message as
			// add, so the message alone does not tell the two apart.
			Guard.Null("chartPropertyValues", chartPropertyValues);
			Guard.Null("chartPropertyValues.ChartId", chartPropertyValues.Property, true);
			Guard.Null("chartPropertyValues.ChartId", chartPropertyValues.Sections, true);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).UpdateChartPropertyValues(chartPropertyValues);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while adding the chart property values."), dbex);
			}
		}

		/// <summary>
		/// Deactivates the chart property values.
		/// </summary>
		/// <param name="chartId">The chart id.</param>
		/// <param name="tenantId">The tenant id.</param>
		public void DeactivateChartPropertyValues(string chartId, string tenantId) {
			// Both ids are required, so deactivation is always limited to one tenant's values for
			// one chart.
			Guard.NullOrEmpty("chartId", chartId);
			Guard.NullOrEmpty("tenantId", tenantId);
			try {
				(DALImplementationFactory.GetDALImplementation(typeof(IChartPropertiesDAL)) as IChartPropertiesDAL).DeactivateChartPropertyValues(chartId, tenantId);
			}
			catch (System.Data.Common.DbException dbex) {
				throw new ChartBuilderException(string.Format("Exception while deactivating the chart property values for {0}", chartId), dbex);
			}
		}
	}
}

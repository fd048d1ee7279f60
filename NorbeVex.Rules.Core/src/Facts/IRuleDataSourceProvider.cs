using System.Collections.Generic;

namespace NorbeVex.Rules.Core.Facts
{
	/// <summary>
	/// Represents the interface for the rules data source provider
	/// </summary>
	public interface IRuleDataSourceProvider
	{
		/// <summary>
		/// Plain values from the data source.
		/// </summary>
		List<string> GetValues();
		/// <summary>
		/// Key and value pairs from the data source.
		/// </summary>
		Dictionary<string, string> GetKeyValues();
	}
}

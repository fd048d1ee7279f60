using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the working memory interface.
	/// </summary>
	public interface IWorkingMemory : IDataCache<object>
	{
		/// <summary>
		/// Gets or sets the <see cref="System.Object"/> with the specified key in the working memory.
		/// </summary>
		/// <value></value>
		object this[string key]
		{
			// Values are stored as object, so callers cast them to the type they expect.
			get;
			set;
		}

		/// <summary>
		/// Determines whether the working memory contains the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>
		/// 	<c>true</c> if the working memory contains the specified key; otherwise, <c>false</c>.
		/// </returns>
		bool ContainsKey(string key);
	}
}

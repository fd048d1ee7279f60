/*
 * Contract for an extension field set up through Init and rendered to a string.
 */
using System.Collections.Generic;

namespace NorbeVex.View
{
	public interface ICelloExtensionField
	{
		void Init(string name, object value, Dictionary<string, object> htmlAttributes);
		string Render();
	}
}

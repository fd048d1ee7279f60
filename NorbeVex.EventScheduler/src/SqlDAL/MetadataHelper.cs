/*
 * Wraps an object with its type's full name and assembly name, and turns a string holding those
 * three fields back into an object of that type. GetDataWithType caches the name pair per type,
 * and GetTypeFromData rejoins the names to resolve the type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NorbeVex.Serialization.Providers;
using NorbeVex.EventScheduler.Model;
using System.Globalization;
using NorbeVex.Library;

namespace NorbeVex.EventScheduler.SqlDAL
{
	internal static class MetadataHelper
	{
		#region Constants

		private const string TypeCacheKey = "TC_";

		#endregion

		#region Methods

		internal static object GetDataWithType(object data)
		{
			var typeKey = data.GetType().ToString();

			// Key is "TC_" plus the type name, so repeated calls for one type reuse the stored
			// pair.
			var cachedData = CacheManager.GetData(TypeCacheKey + typeKey) as Tuple<string, string>;

			if (cachedData == null)
			{
				cachedData = Tuple.Create(data.GetType().FullName, data.GetType().Assembly.GetName().Name);
				CacheManager.AddToCacheWithAutoRefresh(TypeCacheKey + typeKey, cachedData);
			}

			// Name holds the assembly name, not the short type name.
			return new
			{
				FullName = cachedData.Item1,
				Name = cachedData.Item2,
				Data = data
			};
		}

		internal static object GetTypeFromData(string value, IDataSerializer _serializer)
		{
			var result = _serializer.DeserializeFromString<dynamic>(value);

			if (result != null)
			{
				string name = result.Name.Value;
				string typeNmae = result.FullName.Value;

				// If either name is missing, the method returns null without resolving a type.
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(typeNmae))
				{
					return null;
				}

				// Forms "FullName,AssemblyName", e.g. "A.B,A".
				Type type = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0},{1}", typeNmae, name));

				var data = result.Data.ToObject(type);

				return data;
			}

			return null;
		}
		#endregion
	}
}

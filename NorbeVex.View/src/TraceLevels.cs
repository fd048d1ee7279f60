/*
 * Two trace levels with no explicit values, so UrlTrace is 0 and Verbose is 1.
 */
namespace NorbeVex.View
{
	public enum TraceLevels
	{
		UrlTrace,
		Verbose
	}
}

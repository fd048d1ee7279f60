namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// An entry of a rule's meta data.
	/// </summary>
	public interface IMetaDataEntry
	{
	}
}

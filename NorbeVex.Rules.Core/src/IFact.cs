namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// A fact of the working memory: a rule variable or a rule value.
	/// </summary>
	public interface IFact
	{
	}
}

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// A method that rules can call, loaded as a plug-in.
	/// </summary>
	public interface IRuleMethod
	{
	}
}

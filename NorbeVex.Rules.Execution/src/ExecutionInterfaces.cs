namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// An object whose public properties are copied into the working memory before a rule runs.
	/// </summary>
	public interface IRuleInput
	{
	}

	/// <summary>
	/// An object whose properties are filled from the working memory after a rule has run.
	/// </summary>
	public interface IRuleResult
	{
	}

	/// <summary>
	/// A setting read from the settings configuration.
	/// </summary>
	public interface ISettingConfig
	{
	}

	/// <summary>
	/// A pipeline run as a workflow activity.
	/// </summary>
	public interface IWFPipeline
	{
	}

	/// <summary>
	/// The rules of a tenant, loaded and ready to run.
	/// </summary>
	public interface IRuleSandbox
	{
	}

	/// <summary>
	/// Binds the data of the activities to the facts of the working memory.
	/// </summary>
	public interface IFactDataBinder
	{
	}
}

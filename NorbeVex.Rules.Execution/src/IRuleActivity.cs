using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// The activity should implement this interface to register facts. 
    /// There is a convenient method RaiseFact that should take care of generic cases (of type etc), but can be overridden for custom 
    /// cases. Custom cases are left to the activity.
    /// </summary>
    public interface IRuleActivity
    {
        string Name { get; set; }
        void RegisterSupportedFacts(LoadingContext context);
        /// <summary>
        /// Called with the variable registry so that the activity can register its variables there.
        /// </summary>
        void RegisterFacts(IVariableRegistry variableRegistry);
        void Reload();
        void PopulateFacts(ExecutionContext context);
        /// <summary>
        /// Returns a new instance of the activity.
        /// </summary>
        IRuleActivity CreateInstance();
    }
}

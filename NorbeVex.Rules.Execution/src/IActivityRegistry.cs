using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Rule Activity Registry
    /// </summary>
    public interface IActivityRegistry : IRegistry<StringIdentifier, IRuleActivity>
    {
        void Add(ActivityList activities);

        void Add(IRuleActivity activity);

        void Add(IList<IRuleActivity> activities);
        /// <summary>
        /// Converts current object to equivalent list.
        /// </summary>
        /// <returns></returns>
        ActivityList ToList();

        int Count { get; }
        /// <summary>
        /// Looks up a registered activity by its name.
        /// </summary>
        IRuleActivity this[string activityName] { get; }
        /// <summary>
        /// Reloads the activity again from its source in the event of any modification done to its properties.
        /// </summary>
        /// <param name="activityname">The Activity name for which the change is to be reloaded.</param>
        void ReloadActivity(string activityname);
    }
}

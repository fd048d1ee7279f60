/*
 * Keeps rule activities in a dictionary inherited from RegistryBase, keyed by each activity's
 * Name. Both list overloads of Add feed each item through the single-item Add. Lookup by name
 * walks the keys, and ReloadActivity and ToList are built on that lookup and on the dictionary.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Represents the list of available activities
	/// </summary>
	public class ActivityRegistry : RegistryBase<StringIdentifier,IRuleActivity>, IActivityRegistry
	{
		public void Add(ActivityList activities) {
			foreach(var activity in activities) {
				this.Add(activity);
			}
		}
		
		public void Add(IList<IRuleActivity> activities) {
			foreach(var activity in activities) {
				this.Add(activity);
			}
		}
		public void Add(IRuleActivity activity) {
			base.Add(activity.Name,activity);
		}
		public IRuleActivity this[String activityName]{
		    get {
				// Keys are compared with IsEqualTo rather than through dictionary hashing, so this
				// lookup is a linear scan. The first key that matches wins, and null is returned
				// when no key matches.
				foreach(var key in Dict.Keys) {
				    if(key.IsEqualTo(activityName)) {
				        if(Log!=null) {
				            Log.VerboseTrace("Activity Registry: Fetch activity '{0}'",key);
				        }
				        return Dict[key];
				    }
				}
				return null;
			}
		}
		
		/// <summary>
		/// Refreshes the activity data
		/// </summary>
        /// <param name="activityname"></param>
		public void ReloadActivity(String activityname) {
			IRuleActivity activity = this[activityname];
			if(activity!=null) {
				activity.Reload();
			}
		}
		
		/// <summary>
		/// Returns the list of activities
		/// </summary>
		public ActivityList ToList() {
			ActivityList lst = new ActivityList();
			foreach(var pair in this.Dict) {
				lst.Add(pair.Value);
			}
			return lst;
		}


        public int Count
        {
            get
            {
				return Dict.Count;
            }
        }
	}
}

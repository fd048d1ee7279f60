using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Represents the Activity Object
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActivityDetails
    {
        /// <summary>
        /// ActivityDefinition
        /// </summary>
        private ITaskActivityDefinition _activityDefInstance;

        /// <summary>
        /// Gets or sets the Activity Id
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the Workflow Id
        /// </summary>
        [DataMember]
        public Guid WorkflowId { get; set; }

        /// <summary>
        /// Gets or sets TenantId
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets Out comes
        /// </summary>
        [DataMember]
        public string[] Outcomes { get; private set; }

        /// <summary>
        /// Gets KeyValues
        /// </summary>
        [DataMember]
        public string[] KeyValues { get; private set; }

        /// <summary>
        /// Gets or sets Name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets ActivityType
        /// </summary>
        [DataMember]
        public ActivityType ActivityType { get; set; }

        /// <summary>
        /// Gets or sets TypeName
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets AssemblyName
        /// </summary>
        [DataMember]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets ActivityDefinition
        /// </summary>
        public ITaskActivityDefinition ActivityDefinition
        {
            // Lazily creates the definition once and caches it in _activityDefInstance for later
            // reads.
            get
            {
                // Creation is attempted only when both TypeName and AssemblyName are set;
                // otherwise this returns whatever is cached, possibly null.
                if (_activityDefInstance == null && !string.IsNullOrEmpty(TypeName) && !string.IsNullOrEmpty(AssemblyName))
                {
                    // Activator.CreateInstance loads the type by name and can throw if the
                    // assembly or type cannot be found or has no public parameterless constructor.
                    var instance = Activator.CreateInstance(AssemblyName, TypeName).Unwrap();
                    // An instance that is not an ITaskActivityDefinition is dropped and nothing is
                    // cached, so every later read creates the object again.
                    if (instance is ITaskActivityDefinition)
                    {
                        _activityDefInstance = instance as ITaskActivityDefinition;
                    }
                }
                return _activityDefInstance;
            }
        }

        /// <summary>
        /// Gets or sets CreatedBy
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets CreatedOn
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets UpdatedBy
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets UpdatedOn
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets Status
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Initialize a new instance of ActivityDetails class
        /// </summary>
        public ActivityDetails()
        {
            // New activities start with Status set to true.
            Status = true;
        }

        /// <summary>
        /// Set Activity Outcomes
        /// </summary>
        public void SetOutcomes(string[] outcomes)
        {
            // The array reference is stored as given, so later changes the caller makes to that
            // array show up in Outcomes.
            Outcomes = outcomes;
        }

        /// <summary>
        /// Set Activity KeyValues
        /// </summary>
        public void SetKeyValues(string[] keyValues)
        {
            KeyValues = keyValues;
        }
    }
}

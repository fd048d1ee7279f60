using System;
using System.Collections.Generic;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Base mapper; every member throws NotImplementedException, so callers must use a subclass
    /// that overrides them.
    /// </summary>
    public class WorkflowAttributeMapper
    {
        /// <summary>
        /// The input is not stored.
        /// </summary>
        public WorkflowAttributeMapper(IWorkflowInput workflowInput)
        { }

        /// <summary>
        /// Gets the list of keys that are mapped for this workflow
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetMapKeys()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// get the value of the mapped key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual List<MappedObjectKeyValue> GetValue(string key)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps the context keys to workflow content keys
    /// </summary>
    public class DefaultWorkflowAttributeMapper : WorkflowAttributeMapper
    {
        /// <summary>
        /// Constructs DefaultWorkflowAttributeMapper class object with workflow input entity
        /// </summary>
        /// <param name="workflowInput"></param>
        public DefaultWorkflowAttributeMapper(IWorkflowInput workflowInput)
            : base(workflowInput)
        { }

        /// <summary>
        /// Gets the list of keys that are mapped for this workflow
        /// </summary>
        /// <returns></returns>
        public override List<string> GetMapKeys()
        {
            // Throws until overridden in a further subclass.
            throw new NotImplementedException();
        }

        /// <summary>
        /// get the value of the mapped key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override List<MappedObjectKeyValue> GetValue(string key)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// get the values for the list of keys provided
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MappedObjectKeyValue> GetValue(string[] key)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// to wrap the object attribute value for the given string key
    /// </summary>
    public class MappedObjectKeyValue
    {
    }

}

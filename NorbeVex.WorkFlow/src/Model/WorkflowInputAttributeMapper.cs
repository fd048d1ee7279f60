/*
 * Declares an attribute that records a single Type in MapType.
 */
using System;

namespace NorbeVex.WorkFlow.Model
{
    public class WorkflowInputAttributeMapper : Attribute
    {
        #region Public Properties

        public Type MapType { get; set; }
          

        #endregion

    }
}

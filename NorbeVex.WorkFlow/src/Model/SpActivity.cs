using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The activity of a stored procedure task: it runs the procedure its SPTaskActivityDefinition
    /// names, with the parameters read from the task's input (the first input object, else the
    /// workflow instance's input), and completes at once.
    /// </summary>
    public class SpActivity : EmptyDllActivity
    {
        /// <summary>
        /// What the procedure returned on the last run (a DataTable, a row count or a scalar).
        /// </summary>
        public object Output { get; private set; }

        public override List<string> Execute()
        {
            SPDefinition definition = ((SPTaskActivityDefinition)ActivityDefinition).SpDefinition;
            string connectionString = !string.IsNullOrEmpty(definition.ConnectionString)
                ? definition.ConnectionString
                : ConfigurationManager.ConnectionStrings[definition.ConnectionStringName].ConnectionString;
            object input = Inputs != null ? Inputs.FirstOrDefault(i => i != null) : null;
            if (input == null && TaskInstanceService != null && TaskInstanceService.WorkflowInstanceService != null)
            {
                input = TaskInstanceService.WorkflowInstanceService.Instance.WorkflowInput;
            }

            Output = new SpService(connectionString).InvokeSP(definition.SPName, definition.ExecutionType, definition.InputMappings, input ?? new object());
            return new List<string>();
        }
    }
}

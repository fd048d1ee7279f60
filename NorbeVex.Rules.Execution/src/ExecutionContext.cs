/*
 * Holds one rule run's state: input and result dictionaries, the working memory, mode and logging
 * flags, the sandbox, and a log shared with the working memory.
 */
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Execution
{
    public class ExecutionContext
    {
        public DataDictionary Inputs = new DataDictionary();
        public WorkingMemory WorkingMemory;
        public DataDictionary Results = new DataDictionary();
        public ExecutionMode ExecutionMode;
        public bool EnableLogging;

        private LogSession log;
        public LogSession Log
        {
            get { return log; }
            // The log is copied into the working memory only here, so a WorkingMemory assigned
            // later stays without it until Log is set again.
            set
            {
                log = value;
                if (WorkingMemory != null)
                    WorkingMemory.Log = value;
            }
        }
        public RuleSandbox Sandbox;
        public ExecutionContext(RuleSandbox sb)
        {
            WorkingMemory = new WorkingMemory();
            Sandbox = sb;
        }

    }
    
}

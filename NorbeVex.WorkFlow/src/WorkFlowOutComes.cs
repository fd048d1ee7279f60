/*
 * Evaluates workflow conditions in two ways. OutcomeExpression decides whether the latest instance
 * of a named task recorded a given outcome, reading a word of the form TaskCode.Outcome against a
 * collection of task instances supplied as a plain object. CodeExpressionEvaluator parses a
 * condition string against the runtime type of an input object with the Windows Workflow rules
 * engine, then evaluates it on that object. The condition is parsed with the same RuleValidation
 * that later backs the RuleExecution, so both work from one type.
 */
using NorbeVex.Library.Expressions;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Execution;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Rules.Utils;
using System ;
using System.Collections.Generic ;
using System.Data ;
using System.Linq;
using System.Workflow.Activities ;
using System.Workflow.Activities.Rules ;
using System.CodeDom ;
using System.Workflow.ComponentModel.Compiler ;
using System.Security.Principal;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow
{
    /// <summary>
    /// Boolean rule term bound to one word expression and one set of task instances; the instances
    /// are stored untyped and cast on every evaluation.
    /// </summary>
    public class OutcomeExpression : BooleanExpression
    {
        private WordExpression wordExpression;
        private object workflowInstance;

        public OutcomeExpression(WordExpression wordExpression, object workflowInstance)
        {
            this.wordExpression = wordExpression;
            this.workflowInstance = workflowInstance;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            // The stored object is cast here, so it must be a sequence of WorkflowTaskInstance; a
            // null or empty sequence makes the term false.
            var outcomes = (IEnumerable<NorbeVex.WorkFlow.Model.WorkflowTaskInstance>)workflowInstance;

            if (outcomes == null || outcomes.Count() < 1)
            {
                return false;
            }

            // For a word such as Review.Approved, taskName becomes Review and outcome becomes
            // Approved; any text after a second dot is ignored.
            string taskName = wordExpression.Value.Split('.')[0];
            string outcome = wordExpression.Value.Split('.')[1];

            if (string.IsNullOrEmpty(taskName) || string.IsNullOrEmpty(outcome))
            {
                return false;
            }

            NorbeVex.WorkFlow.Model.WorkflowTaskInstance latestTask = null;

            //Get the last updated incomplete task
            List<NorbeVex.WorkFlow.Model.WorkflowTaskInstance> incompleteTasks = outcomes.Where(x => x.Task.TaskDefinition.TaskCode == taskName && x.StartTime == null).ToList();

            // Tasks with no StartTime are preferred, and the most recently updated one wins; only
            // when none match does the fallback below pick the task with the latest StartTime.
            if (incompleteTasks != null && incompleteTasks.Count > 0)
                latestTask = incompleteTasks.OrderByDescending(x => x.DateTimeUpdated).FirstOrDefault();

            //If there is no incomplete task, then get the last updated task
            if (latestTask == null)
                latestTask = outcomes.Where(task => task.Task.TaskDefinition.TaskCode == taskName).OrderByDescending(x => x.StartTime).FirstOrDefault();

            if (latestTask == null)
            {
                return false;
            }
            //Incase task is not actually submitted outcomes can be null
            if (latestTask.OutComes == null || latestTask.OutComes.Count < 1)
                return false;

            // The term is true only if the chosen task's recorded outcomes contain the exact
            // outcome text.
            return (latestTask.OutComes).Contains(outcome);
        }
    }

    /// <summary>
    /// CodeExpressionEvaluator
    /// </summary>
    public static class CodeExpressionEvaluator
    {
        /// <summary>
        /// ObjectActivator
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public delegate object ObjectActivator(params object[] args);

        /// <summary>
        /// Evaluate
        /// </summary>
        /// <param name="inputObj"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static bool Evaluate(object inputObj, string expression)
        {
            Guard.NullOrEmpty("expression", expression, false);
            Guard.Null("inputObj", inputObj, false);
            // The validation is built from the input's runtime type, so member names in the
            // expression resolve against that type.
            RuleValidation ruleValidation = new RuleValidation(inputObj.GetType(), null);
            //Parse the Condition
            RuleExpressionCondition condition = ParseCondition(expression, ruleValidation);
            RuleExecution ruleExecution = new RuleExecution(ruleValidation, inputObj);
            
            return condition.Evaluate(ruleExecution);
        }

        /// <summary>
        /// ParseCondition
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="ruleValidation"></param>
        /// <returns></returns>
        public static RuleExpressionCondition ParseCondition(string expression, RuleValidation ruleValidation)
        {
            // The as cast yields null when the reflected call returns anything other than a
            // RuleExpressionCondition.
            return ReflectionHelper.ExecuteMethod("ParseCondition", new object[] { ruleValidation }, new object[] { expression }) as RuleExpressionCondition;
        }
    }   
}

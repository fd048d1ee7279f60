using NorbeVex.Library.Expressions;
using System.Security.Principal;
namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Provider class for Workflow Condition Expression
    /// </summary>
	public class WorkFlowConditionExpression : BooleanExpression {
        /// <summary>
        /// WordExpression
        /// </summary>
        private NorbeVex.Library.Expressions.WordExpression wordExpression;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wordExpression"></param>
		public WorkFlowConditionExpression(NorbeVex.Library.Expressions.WordExpression wordExpression)
		{
			this.wordExpression = wordExpression;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="condition"></param>
		public WorkFlowConditionExpression(string condition)
		{
			// Unlike RoleExpression, "*" gets no special handling here.
			this.wordExpression = new NorbeVex.Library.Expressions.WordExpression(condition);
		}

        /// <summary>
        /// Word
        /// </summary>
        public NorbeVex.Library.Expressions.WordExpression Word
		{
			get
			{
				return this.wordExpression;
			}
		}

        /// <summary>
        /// Evaluate
        /// </summary>
        /// <param name="principal">The principal.</param>
        /// <returns>is evaluate</returns>
        public override bool Evaluate(IPrincipal principal)
		{
			// This is an ordinal, case-sensitive match, so only "true" passes, and "True" or "1"
			// evaluate to false. The principal is not used.
			if (this.wordExpression.Value == "true")
			{
				return true;
			}
			return false;
		}
	}
}

using System.Security.Principal;
using NorbeVex.Library.Expressions;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Role Expression provider class
    /// </summary>
    public class RoleExpression :BooleanExpression
    {
        /// <summary>
        /// Word expression
        /// </summary>
        private WordExpression wordExpression;


        /// <summary>
        /// Role Expression
        /// </summary>
        /// <param name="wordExpression">Word Expression</param>
        public RoleExpression(WordExpression wordExpression)
        {
            this.wordExpression = wordExpression;
        }

        /// <summary>
        /// Permission Expression
        /// </summary>
        /// <param name="permission">permission</param>
        public RoleExpression(string permission)
        {
            // Only the exact string "*" becomes an AnyExpression. Any other value, including
            // empty, is wrapped as a plain WordExpression.
            if (permission == "*")
            {
                wordExpression = new AnyExpression();
            }
            else
            {
                wordExpression = new WordExpression(permission);
            }
        }

        /// <summary>
        /// Gets word expression
        /// </summary>
        public WordExpression Word
        {
            get
            {
                return wordExpression;
            }
        }

        /// <summary>
        /// Evaluates by User Role
        /// </summary>
        /// <param name="principal">User Identity</param>
        /// <returns>Return meet condition or not (true/false)</returns>
        public override bool Evaluate(IPrincipal principal)
        {
            // Membership is checked through UserIdentity using the word's value. The principal
            // argument is not consulted.
            return UserIdentity.IsInRole(Word.Value);
        }
    }
}

using System.Security.Principal;

namespace NorbeVex.Library.Expressions
{
    /// <summary>
    /// A term of an authorization rule, evaluated for a principal.
    /// </summary>
    public abstract class BooleanExpression
    {
        /// <summary>
        /// Evaluates the term for the principal.
        /// </summary>
        public abstract bool Evaluate(IPrincipal principal);
    }

    /// <summary>
    /// True when both terms are true.
    /// </summary>
    public class AndOperator : BooleanExpression
    {
        private readonly BooleanExpression left;
        private readonly BooleanExpression right;

        public AndOperator(BooleanExpression left, BooleanExpression right)
        {
            this.left = left;
            this.right = right;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            return this.left.Evaluate(principal) && this.right.Evaluate(principal);
        }
    }

    /// <summary>
    /// True when either term is true.
    /// </summary>
    public class OrOperator : BooleanExpression
    {
        private readonly BooleanExpression left;
        private readonly BooleanExpression right;

        public OrOperator(BooleanExpression left, BooleanExpression right)
        {
            this.left = left;
            this.right = right;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            return this.left.Evaluate(principal) || this.right.Evaluate(principal);
        }
    }

    /// <summary>
    /// True when the term is false.
    /// </summary>
    public class NotOperator : BooleanExpression
    {
        private readonly BooleanExpression expression;

        public NotOperator(BooleanExpression expression)
        {
            this.expression = expression;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            return !this.expression.Evaluate(principal);
        }
    }

    /// <summary>
    /// True when the principal's name is the word: "*" matches any signed-in user, "?" a user who
    /// is not signed in.
    /// </summary>
    public class IdentityExpression : BooleanExpression
    {
        private readonly WordExpression word;

        public IdentityExpression(WordExpression word)
        {
            this.word = word;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            IIdentity identity = principal == null ? null : principal.Identity;
            bool authenticated = identity != null && identity.IsAuthenticated;
            if (this.word is AnonymousExpression)
            {
                return !authenticated;
            }

            if (this.word is AnyExpression)
            {
                return authenticated;
            }

            return authenticated && string.Equals(identity.Name, this.word.Value, System.StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// True when the tenant setting the word names is set to true for the current user's tenant.
    /// </summary>
    public class TenantSettingsExpression : BooleanExpression
    {
        private readonly WordExpression word;

        public TenantSettingsExpression(WordExpression word)
        {
            this.word = word;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            var settings = UserIdentity.TenantSettings;
            string value;
            bool enabled;
            return settings != null && settings.TryGetValue(this.word.Value, out value) && bool.TryParse(value, out enabled) && enabled;
        }
    }
}

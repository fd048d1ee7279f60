using System;
using NorbeVex.Library.Expressions;
using NorbeVex.Library.Provider;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Represents the Expression Parser Provider.
    /// </summary>
    public class ExpressionParserProvider : IExpressionParserProvider
    {
        /// <summary>
        /// Gets the expression provider.
        /// </summary>
        /// <param name="tokenType">Type of the token.</param>
        /// <param name="wordExpression">The word expression.</param>
        public BooleanExpression GetExpressionProvider(TokenType tokenType, WordExpression wordExpression)
        {
            // Only permission tokens (P:) get a provider; every other token type throws instead of
            // returning null.
            switch (tokenType)
            {
                case TokenType.Permission:
                    // Each permission token becomes a permission check evaluated against the
                    // current principal.
                    return new PermissionExpression(wordExpression);
                default:
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Provider not available for the token {0}", tokenType.ToString()));
            }
        }
    }
}

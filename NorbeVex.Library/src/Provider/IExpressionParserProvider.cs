using NorbeVex.Library.Expressions;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Contract for expression parser provider.
    /// </summary>
    public interface IExpressionParserProvider
    {
        /// <summary>
        /// Gets the expression provider.
        /// </summary>
        /// <param name="tokenType">Type of the token.</param>
        /// <param name="wordExpression">The word expression.</param>
        /// <returns></returns>
        BooleanExpression GetExpressionProvider(TokenType tokenType, WordExpression wordExpression);
    }
}

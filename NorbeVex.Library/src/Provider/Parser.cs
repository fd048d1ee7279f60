/*
 * Turns a text condition into a tree of BooleanExpression objects by recursive descent over the
 * tokens produced by LexicalAnalyzer. Parse starts a fresh lexer, reads the first token and
 * requires the whole input to be consumed. ParseOrOperator calls ParseAndOperator, which calls
 * ParseSimpleExpression, so And binds tighter than Or, and Not and parentheses bind tightest. All
 * methods share the lexer and current-token fields, and each consumes the tokens it recognises
 * before returning, leaving the next unread token in the field.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using NorbeVex.Library.Expressions;


namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Parser class
    /// </summary>
	public class Parser
	{
        /// <summary>
        /// expression Parser Provider
        /// </summary>
        static IExpressionParserProvider expressionParserProvider = ServiceLocator.Resolve<IExpressionParserProvider>();
        
        /// <summary>
        /// LexicalAnalyzer
        /// </summary>
		private LexicalAnalyzer lexer;

        /// <summary>
        /// token
        /// </summary>
		private TokenType token;

        /// <summary>
        /// Parses the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>Boolean Expression </returns>
		public BooleanExpression Parse(string expression)
		{
			this.lexer = new LexicalAnalyzer(expression);
			this.MoveNext();
			BooleanExpression result = this.ParseOrOperator();
			// Tokens left after a complete expression raise SyntaxException instead of being
			// ignored.
			this.AssertTokenType(TokenType.EndOfFile);
			return result;
		}

        /// <summary>
        /// Parses the or operator.
        /// </summary>
        /// <returns>Boolean expression</returns>
		private BooleanExpression ParseOrOperator()
		{
			BooleanExpression booleanExpression = this.ParseAndOperator();
			// Builds left-associative chains: A Or B Or C becomes Or(Or(A, B), C).
			while (this.token == TokenType.Or)
			{
				this.MoveNext();
				booleanExpression = new OrOperator(booleanExpression, this.ParseAndOperator());
			}
			return booleanExpression;
		}
        
        /// <summary>
        /// Parses the and operator.
        /// </summary>
        /// <returns>boolean expression</returns>
		private BooleanExpression ParseAndOperator()
		{
			BooleanExpression booleanExpression = this.ParseSimpleExpression();
			// Since each operand comes from ParseSimpleExpression, A Or B And C becomes Or(A,
			// And(B, C)).
			while (this.token == TokenType.And)
			{
				this.MoveNext();
				booleanExpression = new AndOperator(booleanExpression, this.ParseSimpleExpression());
			}
			return booleanExpression;
		}
		
        /// <summary>
        /// Parses the simple expression.
        /// </summary>
        /// <returns>Boolean Expression</returns>
		public virtual BooleanExpression ParseSimpleExpression()
		{
			BooleanExpression result = null;
			switch (this.token)
			{
			case TokenType.LeftParenthesis:
				{
					this.MoveNext();
					BooleanExpression booleanExpression = this.ParseOrOperator();
					// Consumes the closing parenthesis after the inner expression; a missing one
					// raises SyntaxException.
					this.AssertTokenType(TokenType.RightParenthesis);
					result = booleanExpression;
					break;
				}
			case TokenType.Identity:
				this.MoveNext();
				result = new IdentityExpression(this.ParseWordExpression());
				break;
			case TokenType.Role:
				this.MoveNext();
				result = new RoleExpression(this.ParseWordExpression());
				break;
			case TokenType.Permission:
				this.MoveNext();
				// Permission nodes come from the provider resolved once when the class is first
				// used, so the node type depends on the registered IExpressionParserProvider.
				result = expressionParserProvider.GetExpressionProvider(TokenType.Permission, this.ParseWordExpression());
				break;
			case TokenType.Not:
				this.MoveNext();
				// Not applies to one simple expression only: Not A And B parses as And(Not A, B).
				result = new NotOperator(this.ParseSimpleExpression());
				break;
			case TokenType.True:
				this.MoveNext();
				result = new WorkFlowConditionExpression(new WordExpression("true"));
				break;
			case TokenType.False:
				this.MoveNext();
				result = new WorkFlowConditionExpression(new WordExpression("false"));
				break;
			case TokenType.TenantSetting :
				this.MoveNext();
				result = new TenantSettingsExpression(this.ParseWordExpression());
				break;
			default:
				{
					// Any other token in operand position, such as an operator or a closing
					// parenthesis, is reported as ArgumentException naming the token rather than
					// as SyntaxException.
					string message = string.Format(CultureInfo.InvariantCulture, "Provider not available for the token {0}", this.token.ToString());
					throw new ArgumentException(message);
				}
			}
			return result;
		}
		
        /// <summary>
        /// Parses the word expression.
        /// </summary>
        /// <returns>word Expression</returns>
        private WordExpression ParseWordExpression()
		{
			// Tokens other than the four accepted kinds fail in AssertTokenType, which throws
			// SyntaxException because the token is not Word.
			if (this.token != TokenType.Word && this.token != TokenType.QuotedString && this.token != TokenType.Anonymous && this.token != TokenType.Any)
			{
				this.AssertTokenType(TokenType.Word);
			}
			// The token text has to be read here, before MoveNext advances the lexer.
			string value = this.lexer.Current;
			WordExpression result = null;
			switch (this.token)
			{
			case TokenType.Word:
				result = new WordExpression(value);
				break;
			case TokenType.QuotedString:
				// Drops the first and last characters: a 7-character quoted token holding Admin
				// gives Substring(1, 5), the bare Admin.
				result = new WordExpression(value.Substring(1, value.Length - 2));
				break;
			case TokenType.Any:
				result = new AnyExpression();
				break;
			case TokenType.Anonymous:
				result = new AnonymousExpression();
				break;
			}
			this.MoveNext();
			return result;
		}

        /// <summary>
        /// Moves the next.
        /// </summary>
		protected void MoveNext()
		{
			this.token = this.lexer.MoveNext();
		}

        /// <summary>
        /// Asserts the type of the token.
        /// </summary>
        /// <param name="expected">The expected.</param>
        /// <exception cref="SyntaxException">Is thrown if you provide a wrong token type.</exception>
		private void AssertTokenType(TokenType expected)
		{
			if (this.token != expected)
			{
				throw new SyntaxException(string.Empty, this.GetIndex());
			}
			this.MoveNext();
		}
		
        /// <summary>
        /// Gets the index.
        /// </summary>
        private int GetIndex()
		{
			int num = 0;
			if (this.lexer.PreviousMatch != null)
			{
				// Points at the last character of the previously matched token: Index 4 with
				// Length 3 gives 6; 0 when nothing has matched yet.
				num = this.lexer.PreviousMatch.Index + this.lexer.PreviousMatch.Length - 1;
			}
			return num;
		}
	}
}

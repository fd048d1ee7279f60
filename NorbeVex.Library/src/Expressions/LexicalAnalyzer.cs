using System;
using System.Text.RegularExpressions;

namespace NorbeVex.Library.Expressions
{
    /// <summary>
    /// The tokens of an authorization rule.
    /// </summary>
    public enum TokenType
    {
        Any,
        Anonymous,
        And,
        Or,
        Not,
        True,
        False,
        LeftParenthesis,
        RightParenthesis,
        Identity,
        Role,
        Permission,
        TenantSetting,
        QuotedString,
        Word,
        InvalidCharacters,
        EndOfFile
    }

    /// <summary>
    /// Splits an authorization rule such as <c>R:Admin OR (P:"Add User" AND NOT I:?)</c> into
    /// tokens: the prefixes I:, R:, P: and T: (identity, role, permission, tenant setting), the
    /// words AND, OR, NOT, TRUE and FALSE in any case, parentheses, "*", "?", quoted strings and
    /// words.
    /// </summary>
    public class LexicalAnalyzer
    {
        private static readonly Regex tokenPattern = new Regex(
            @"\G\s*(?:(?<lp>\()|(?<rp>\))|(?<pre>[IRPT]:)|(?<any>\*)|(?<anon>\?)|(?<q>""[^""]*"")|(?<word>[^\s()""]+)|(?<bad>\S))",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly string expression;
        private int position;

        public LexicalAnalyzer(string expression)
        {
            this.expression = expression ?? string.Empty;
        }

        /// <summary>
        /// Gets the text of the current token.
        /// </summary>
        public string Current { get; private set; }

        /// <summary>
        /// Gets the match of the token read before the current one.
        /// </summary>
        public Match PreviousMatch { get; private set; }

        private Match currentMatch;

        /// <summary>
        /// Reads the next token.
        /// </summary>
        public TokenType MoveNext()
        {
            this.PreviousMatch = this.currentMatch;
            Match match = tokenPattern.Match(this.expression, this.position);
            if (!match.Success)
            {
                this.currentMatch = null;
                this.Current = null;
                return TokenType.EndOfFile;
            }

            this.currentMatch = match;
            this.position = match.Index + match.Length;
            this.Current = match.Value.Trim();
            if (match.Groups["lp"].Success) return TokenType.LeftParenthesis;
            if (match.Groups["rp"].Success) return TokenType.RightParenthesis;
            if (match.Groups["any"].Success) return TokenType.Any;
            if (match.Groups["anon"].Success) return TokenType.Anonymous;
            if (match.Groups["q"].Success) return TokenType.QuotedString;
            if (match.Groups["bad"].Success) return TokenType.InvalidCharacters;
            if (match.Groups["pre"].Success)
            {
                switch (char.ToUpperInvariant(this.Current[0]))
                {
                    case 'I': return TokenType.Identity;
                    case 'R': return TokenType.Role;
                    case 'P': return TokenType.Permission;
                    default: return TokenType.TenantSetting;
                }
            }

            switch (this.Current.ToUpperInvariant())
            {
                case "AND": return TokenType.And;
                case "OR": return TokenType.Or;
                case "NOT": return TokenType.Not;
                case "TRUE": return TokenType.True;
                case "FALSE": return TokenType.False;
                default: return TokenType.Word;
            }
        }
    }

    /// <summary>
    /// Thrown when an authorization rule does not follow the grammar.
    /// </summary>
    [Serializable]
    public class SyntaxException : Exception
    {
        public SyntaxException(string message, int index)
            : base(string.IsNullOrEmpty(message) ? "Syntax error in the rule at position " + index + "." : message)
        {
            this.Index = index;
        }

        protected SyntaxException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the position of the error in the rule.
        /// </summary>
        public int Index { get; private set; }
    }
}

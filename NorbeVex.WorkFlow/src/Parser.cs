/*
 * Parses the condition with recursive descent. The regex tokenizes the whole text up front, and
 * MoveNext keeps one token of lookahead in token and current. ParseOr calls ParseAnd, which calls
 * ParseSimple, so "and" binds tighter than "or" and "not" applies to a single simple term. All
 * parse state lives in instance fields that Parse resets at each call, and the routed tasks are
 * handed to every outcome and status term built.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorbeVex.Library.Expressions;
using NorbeVex.Library.Provider;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow
{
    /// <summary>
    /// Parses a task expression condition such as <c>O:Review.Approved and not (O:Check.Failed)</c>:
    /// each <c>O:TaskCode.Outcome</c> term is an OutcomeExpression over the instance's routed
    /// tasks, each <c>E:TaskCode.Status</c> term an ExecutionStatusExpression; and, or, not, true,
    /// false and parentheses combine them.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// \G makes each match start where the previous one ended. Because "bad" takes any other
        /// non-space character, such as a lone unclosed quote, every character ends up in some
        /// token. "O:" is tried before "word", so O:Review.Approved yields the tokens "O:" and
        /// "Review.Approved".
        /// </summary>
        private static readonly Regex tokenPattern = new Regex(
            @"\G\s*(?:(?<lp>\()|(?<rp>\))|(?<oc>O:)|(?<es>E:)|(?<q>""[^""]*"")|(?<word>[^\s()""]+)|(?<bad>\S))", RegexOptions.Compiled);

        private MatchCollection matches;
        private int position;
        private TokenType token;
        private string current;
        private IEnumerable<WorkflowTaskInstance> tasks;

        public BooleanExpression Parse(string expression, IEnumerable<WorkflowTaskInstance> routedTasks)
        {
            this.tasks = routedTasks;
            this.matches = tokenPattern.Matches(expression ?? string.Empty);
            this.position = 0;
            this.MoveNext();
            BooleanExpression result = this.ParseOr();
            // Requiring the end rejects leftover tokens; "true false" throws here.
            this.Expect(TokenType.EndOfFile);
            return result;
        }

        private BooleanExpression ParseOr()
        {
            BooleanExpression left = this.ParseAnd();
            // Repeated "or" nests to the left: a or b or c becomes Or(Or(a, b), c).
            while (this.token == TokenType.Or)
            {
                this.MoveNext();
                left = new OrOperator(left, this.ParseAnd());
            }
            return left;
        }

        private BooleanExpression ParseAnd()
        {
            BooleanExpression left = this.ParseSimple();
            while (this.token == TokenType.And)
            {
                this.MoveNext();
                left = new AndOperator(left, this.ParseSimple());
            }
            return left;
        }

        private BooleanExpression ParseSimple()
        {
            // The token text is captured before MoveNext overwrites current.
            string value = this.current;
            switch (this.token)
            {
                case TokenType.LeftParenthesis:
                    this.MoveNext();
                    BooleanExpression inner = this.ParseOr();
                    this.Expect(TokenType.RightParenthesis);
                    return inner;
                case TokenType.Not:
                    this.MoveNext();
                    // "not" takes one simple term, so not a and b parses as And(Not(a), b).
                    return new NotOperator(this.ParseSimple());
                case TokenType.True:
                case TokenType.False:
                    this.MoveNext();
                    // Lowercasing turns TRUE into the word true.
                    return new WorkFlowConditionExpression(new WordExpression(value.ToLowerInvariant()));
                case TokenType.OC:
                case TokenType.ES:
                    this.MoveNext();
                    // current now holds the token after the prefix. Quotes are trimmed, so
                    // O:"Review.Approved" gives Review.Approved. A following parenthesis or
                    // keyword fails the Expect.
                    WordExpression word = new WordExpression((this.current ?? string.Empty).Trim('"'));
                    this.Expect(this.token == TokenType.QuotedString ? TokenType.QuotedString : TokenType.Word);
                    // value is exactly "O:" or "E:" here because MoveNext trims the match.
                    return value == "O:" ? (BooleanExpression)new OutcomeExpression(word, this.tasks) : new ExecutionStatusExpression(word, this.tasks);
                default:
                    throw new SyntaxException("Unexpected " + this.token + " in the task condition.", this.Index());
            }
        }

        private void Expect(TokenType expected)
        {
            if (this.token != expected)
            {
                throw new SyntaxException("Expected " + expected + " in the task condition.", this.Index());
            }
            this.MoveNext();
        }

        private int Index()
        {
            // Gives the offset in the text of the last consumed token, which at the end is the
            // final token. Before the first token is consumed, or when there are no tokens, it
            // gives 0.
            return this.position > 0 && this.position <= this.matches.Count ? this.matches[this.position - 1].Index : 0;
        }

        private void MoveNext()
        {
            if (this.position >= this.matches.Count)
            {
                // At the end current is null, and ParseSimple reports "Unexpected EndOfFile".
                this.token = TokenType.EndOfFile;
                this.current = null;
                return;
            }
            Match match = this.matches[this.position++];
            // Trim drops the leading whitespace that \s* matched.
            this.current = match.Value.Trim();
            if (match.Groups["lp"].Success) this.token = TokenType.LeftParenthesis;
            else if (match.Groups["rp"].Success) this.token = TokenType.RightParenthesis;
            else if (match.Groups["oc"].Success) this.token = TokenType.OC;
            else if (match.Groups["es"].Success) this.token = TokenType.ES;
            else if (match.Groups["q"].Success) this.token = TokenType.QuotedString;
            else if (match.Groups["bad"].Success) this.token = TokenType.InvalidCharacter;
            else
            {
                // Keywords match in any case. A symbol form must stand alone: !a is one word
                // token, not "not" applied to a.
                switch (this.current.ToLowerInvariant())
                {
                    case "and": case "&&": this.token = TokenType.And; break;
                    case "or": case "||": this.token = TokenType.Or; break;
                    case "not": case "!": this.token = TokenType.Not; break;
                    case "true": this.token = TokenType.True; break;
                    case "false": this.token = TokenType.False; break;
                    default: this.token = TokenType.Word; break;
                }
            }
        }
    }
}

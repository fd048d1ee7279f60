namespace NorbeVex.Library.Expressions
{
    /// <summary>
    /// A word of an authorization rule: a name of a role, a permission, a user or a setting.
    /// </summary>
    public class WordExpression
    {
        public WordExpression(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the word.
        /// </summary>
        public string Value { get; private set; }
    }

    /// <summary>
    /// The word "*": any name.
    /// </summary>
    public class AnyExpression : WordExpression
    {
        public AnyExpression()
            : base("*")
        {
        }
    }

    /// <summary>
    /// The word "?": a user who is not signed in.
    /// </summary>
    public class AnonymousExpression : WordExpression
    {
        public AnonymousExpression()
            : base("?")
        {
        }
    }
}

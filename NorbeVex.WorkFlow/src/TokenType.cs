namespace NorbeVex.WorkFlow
{
    /// <summary>
    /// The token types of a condition expression
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// InvalidCharacter is set to -1, so NoToken falls to 0 and is the default value of an
        /// uninitialised TokenType.
        /// </summary>
        InvalidCharacter = -1,
        NoToken,
        Or,
        And,
        Not,
        Word,
        QuotedString,
        True,
        False,
        ES,
        OC,
        Equal,
        EndOfFile,
        LeftParenthesis,
        RightParenthesis
    }
}

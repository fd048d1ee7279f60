/*
 * Wraps plain text as a storage model; ToString returns the text, which is null after the default
 * constructor.
 */
namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// As Plain text
    /// </summary>
    public class TextRepresentation : IStorageModel
    {
        public string Text;

        public TextRepresentation()
        {
        }

        public TextRepresentation(string value)
        {
            Text = value;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}

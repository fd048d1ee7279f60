using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// A list of strings written as one text, joined by its separator ("," unless given): its
    /// StringValue sets the list from such a text, and a text converts to a set.
    /// </summary>
    [Serializable]
    public class StringSet : List<string>
    {
        public StringSet()
            : this(",")
        {
        }

        public StringSet(string separator)
        {
            this.Separator = separator;
        }

        public string Separator { get; set; }

        /// <summary>
        /// Gets the joined text, or replaces the items with the parts of a text.
        /// </summary>
        public string StringValue
        {
            get
            {
                return this.ToString();
            }

            set
            {
                this.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    this.AddRange(value.Split(new[] { this.Separator }, StringSplitOptions.None).Select(s => s.Trim()));
                }
            }
        }

        public override string ToString()
        {
            return this.ToString(this.Separator);
        }

        public string ToString(string separator)
        {
            return string.Join(separator, this);
        }

        public static explicit operator StringSet(string value)
        {
            return new StringSet { StringValue = value };
        }
    }

    /// <summary>
    /// A list of strings that rules fill value by value.
    /// </summary>
    [Serializable]
    public class StringList : List<string>
    {
    }

    /// <summary>
    /// String checks of the rules: comparison ignores case.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsEqualTo(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNotEqualTo(this string value, string other)
        {
            return !IsEqualTo(value, other);
        }

        public static bool IsInValid(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}

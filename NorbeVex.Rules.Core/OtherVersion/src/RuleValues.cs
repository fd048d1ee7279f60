/*
 * Concrete rule values that convert between display text, parsed input and rule-expression
 * fragments. Each type keeps its data in public fields, shows it through ToString, renders it as
 * rule code through ToRuleString and fills it from text through FromString. ReplaceValue and, for
 * the range types, ReplaceValueRange put the value into a condition template at each "@va"
 * placeholder. Several numeric types treat -1 as "no value" in their display text, range building
 * or hasValidValue. DateHelper computes the first and last day of a month.
 */
using System;
using System.Linq;
using System.Text;
using NorbeVex.Rules.Utils;
using System.Globalization;

namespace NorbeVex.Rules.Core
{
    public class BoolValue : RuleValueBase
    {
        public bool Value;

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Text that Boolean.TryParse rejects leaves Value as it was but still returns true; only
        /// input caught by IsInValid returns false.
        /// </summary>
        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            bool b = false;
            if (Boolean.TryParse(str, out b))
                Value = b;
            return true;
        }
        #endregion
        /// <summary>
        /// Lets a plain bool be used where a BoolValue is expected, creating a new object each
        /// time.
        /// </summary>
        public static implicit operator BoolValue(bool b)
        {
            var bv = new BoolValue();
            bv.Value = b;
            return bv;
        }
        #endregion
    }

    public class CurrencyValue : TrackedRuleValueBase
    {
        public decimal Value = 0;

        public CurrencyValue()
        {
        }

        public CurrencyValue(decimal d)
        {
            Value = d;
        }

        #region Operators Overloding

        #region Basic Opearations Overriden

        /// <summary>
        /// -1 marks an unset amount and displays as empty text.
        /// </summary>
        public override string ToString()
        {
            if (Value == -1)
                return string.Empty;
            else
                return Value.ToString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            decimal i = 0;
            // decimal.TryParse without a format provider uses the current culture; unparsable text
            // keeps the old Value but the method still returns true.
            if (decimal.TryParse(str, out i))
                Value = i;
            return true;
        }

        public override bool hasValidValue()
        {
            // Any amount at or below -1 counts as invalid, so -2.5 is invalid although ToString
            // still shows it.
            if (Value <= -1)
                return false;
            return true;
        }

        #endregion
        #endregion
    }

    public class DateValue : RuleValueBase
    {
        /// <summary>
        /// Defaults to the date and time at which the object is constructed.
        /// </summary>
        public DateTime Value = DateTime.Now;

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            return Value.ToShortDateString();
        }

        public override string ToRuleString()
        {
            // Produces rule code such as DateTime.Parse("<short date>"). The date text follows the
            // current culture and the time of day is dropped.
            return "DateTime.Parse(\"" + Value.ToShortDateString() + "\")";
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            DateTime ds = DateTime.Now;
            // Parsing uses the current culture; on failure Value keeps its previous date and true
            // is still returned.
            if (DateTime.TryParse(str, CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out ds))
                Value = ds;
            return true;
        }
        #endregion

        public static implicit operator DateValue(DateTime d)
        {
            var dv = new DateValue();
            dv.Value = d;
            return dv;
        }


        #endregion
    }

    /// <summary>
    /// A relative date condition made of a comparison Operator, the name of a DateTime Add method
    /// and an amount. It has no FromString override, so text is always rejected by the inherited
    /// one.
    /// </summary>
    public class TodayDateRuleValue : RuleValueBase
    {
        public string Operator = ">";
        public string DateFunction = "AddDays";//AddSeconds, AddMinutes, AddHours, AddDays, AddMonths, AddYears
        public int Value = 0;

        #region Basic Opearations Overriden

        public override string ToRuleString()
        {
            // With the defaults and Value 3 this gives "> DateTime.Now.AddDays(3)". DateFunction
            // is inserted as a method name, so it must name one of DateTime's Add methods.
            return string.Format(CultureInfo.InvariantCulture, "{0} DateTime.Now.{1}({2})", Operator, DateFunction, Value);
        }

        public override string ToString()
        {
            // This is the display form of the same condition. Value 3 gives "> Today+3 Days",
            // Value -2 gives "> Today-2 Days" because the minus sign comes from the number, and
            // Value 0 gives "> Today0 Days".
            return string.Format(CultureInfo.InvariantCulture, "{0} Today{1}{2} {3}", Operator, Value > 0 ? "+" : "", Value, DateFunction.Replace("Add", ""));
        }
        #endregion
    }

    public class DecimalValue : RuleValueBase
    {
        public decimal Value = 0;

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            decimal b = 0;
            // The parse rule matches CurrencyValue: the current culture is used, and the old value
            // is kept on failure while true is still returned.
            if (decimal.TryParse(str, out b))
                Value = b;
            return true;
        }
        #endregion

        #endregion
    }

    public class TrackedDecimalValue : TrackedRuleValueBase
    {
        public decimal Value = 0;

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool hasValidValue()
        {
            // Only exactly -1 is invalid here, unlike CurrencyValue, where anything at or below -1
            // is; ToString still prints -1 as "-1".
            if (Value == -1)
                return false;
            return true;
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            decimal b = 0;
            if (decimal.TryParse(str, out b))
                Value = b;
            return true;
        }
        #endregion

        #endregion
    }

    public class ExpressionValue : RuleValueBase
    {
        public ExpressionEntry Value;
        public ExpressionList DisplayValues = new ExpressionList();

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            return "";
        }

        public override string ToRuleString()
        {
            // Rule code is the raw Expression text, while display uses the entry's ToString; a
            // null Value gives empty text for both.
            if (Value != null)
                return Value.Expression;
            return "";
        }

        public override bool FromString(string str)
        {
            // Expressions are never read from text, so Value can only be set directly.
            return false;
        }

        public override bool hasValidValue()
        {
            // A null Value, or an entry whose IsEmpty returns true, counts as invalid.
            if (Value != null)
                return !Value.IsEmpty();
            return false;
        }
        #endregion

        #endregion
    }

    public class IntValue : TrackedRuleValueBase
    {
        public int Value = 0;

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            // -1 means unset: it shows as empty text, and hasValidValue reports it as invalid.
            if (Value == -1)
                return string.Empty;
            else
                return Value.ToString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            int b = 0;
            // If Int32.TryParse fails, the old Value is kept but success is still reported.
            if (Int32.TryParse(str, out b))
                Value = b;
            return true;
        }

        public override bool hasValidValue()
        {
            if (Value == -1)
                return false;
            return true;
        }
        #endregion

        public static implicit operator IntValue(int i)
        {
            var iv = new IntValue();
            iv.Value = i;
            return iv;
        }
        #endregion
    }

    public class LookupValue : RuleValueBase
    {
        public LookupEntry Value;
        public LookupList DisplayValues = new LookupList();

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            if (Value != null)
                return string.Format("{0}", Value.ToString());
            return "";
        }

        public override string ToRuleString()
        {
            // Rule code is the entry's Id wrapped in double quotes, while display uses the entry's
            // ToString; a null Value gives empty text for both.
            if (Value != null)
                return "\"" + Value.Id + "\"";
            return "";
        }

        public override bool FromString(string str)
        {
            // Lookup entries are never read from text, so Value can only be set directly.
            return false;
        }

        public override bool hasValidValue()
        {
            if (Value != null)
                return !Value.IsEmpty();
            return false;
        }
        #endregion

        #endregion
    }

    public class MultiSelectLookupValue : RuleValueBase, IMultiSelectLookup
    {
        /// <summary>
        /// DisplayValues holds the options that FromString matches names against, and
        /// SelectedValues holds the chosen entries.
        /// </summary>
        public LookupList DisplayValues = new LookupList();
        public LookupList SelectedValues = new LookupList();

        #region Basic Opearations Overriden

        public override string ToString()
        {
            if (SelectedValues.Count > 0)
                return SelectedValues.ToString();
            return "";
        }

        public string ReplaceValueUsingSeparator(string str, WorkingMemory wm, string separator)
        {
            // With nothing selected the result is null rather than an empty string.
            if (SelectedValues.Count == 0)
                return null;
            StringSet ss = new StringSet(separator);
            foreach (var s in SelectedValues)
                ss.Add("(" + str.Replace("@va", "\"" + s.Id + "\"") + ")");
            return ss.ToString();
        }

        public override string ReplaceValue(string str, WorkingMemory wm)
        {
            // Selected values are joined with " || ", so the resulting condition holds when any
            // one of them matches.
            return ReplaceValueUsingSeparator(str, wm, " || ");
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            // The old selection is dropped only after the input has passed IsInValid.
            SelectedValues.Clear();
            StringSet ss = new StringSet();
            ss.StringValue = str;

            // Matching compares each entry's Name with the parsed text. Names that are not in
            // DisplayValues are dropped, and the selection follows DisplayValues order rather than
            // the order of the input.
            foreach (var s in DisplayValues)
            {
                if (ss.Contains(s.Name))
                {
                    SelectedValues.Add(s);
                }
            }
            return true;
        }
        #endregion

        #region IMultiSelectLookup Members

        LookupList IMultiSelectLookup.DisplayValues
        {
            get { return DisplayValues; }
        }

        LookupList IMultiSelectLookup.SelectedValues
        {
            get { return SelectedValues; }
        }
        #endregion
    }

    public class NamedRuleValue : RuleValueBase
    {
        public string Name = "";
        public string ReferredRuleRefCode;

        #region Basic Opearations Overriden

        /// <summary>
        /// Display shows Name, while rule code is ReferredRuleRefCode, which stays null until it is
        /// assigned.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public override string ToRuleString()
        {
            return ReferredRuleRefCode;
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            // The text is not stored. base.FromString only returns false, and its result is
            // ignored; Name stays unchanged, and any input that passes IsInValid reports success.
            base.FromString(str);
            return true;
        }
        #endregion
    }

    public class DateValueRange : RuleValueBase, IRuleValueRange
    {
        public DateTime StartValue = DateTime.Now;
        public DateTime EndValue = DateTime.Now;

        #region Basic Opearations Overriden

        public override string ToString()
        {
            return StartValue.ToShortDateString() + " - " + EndValue.ToShortDateString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            // Splitting on every '-' means the text must contain exactly one hyphen. Dates written
            // with hyphens produce more than two parts and return false.
            var ds = str.Split(new char[] { '-' });
            var ss = ds.Select(x => x.Trim()).ToList();
            if (ss.Count != 2)
                return false;

            // DateTime.TryParse sets the out field to DateTime.MinValue when a side cannot be
            // parsed, and true is still returned.
            DateTime.TryParse(ss[0], out StartValue);
            DateTime.TryParse(ss[1], out EndValue);
            return true;
        }

        public override bool hasValidValue()
        {
            return true;
        }
        #endregion

        #region IRuleValueRange Members

        public string ReplaceValueRange(string strFirstCondition, string strSecondCondition, WorkingMemory wm)
        {
            StringBuilder sb = new StringBuilder();
            // Unlike the numeric ranges, both ends are always used. The date text is
            // DateTime.ToString in the current culture, including the time of day.
            sb.Append(strFirstCondition.Replace("@va", StartValue.ToString()));
            // " && " is added whenever the first part is non-empty, which happens unless the first
            // template is empty.
            if (sb.Length > 0)
                sb.Append(" && ");
            sb.Append(strSecondCondition.Replace("@va", EndValue.ToString()));
            return sb.ToString();
        }
        #endregion
    }

    public class DecimalValueRange : RuleValueBase, IRuleValueRange
    {
        public decimal StartValue = 0;
        public decimal EndValue = 0;

        #region Basic Opearations Overriden

        public override string ToString()
        {
            // -1 marks an open end. 10 and 20 give "10 - 20", -1 and 20 give "20 or less", and 10
            // and -1 give "10+ ".
            if (StartValue != -1 && EndValue != -1)
                return StartValue.ToString() + " - " + EndValue.ToString();
            if (EndValue != -1)
                return EndValue + " or less";
            else
                return StartValue + "+ ";
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            // Both sides are read with the %d pattern and converted with Convert.ToInt32, so the
            // parsed ends are whole numbers.
            var ss = str.scanf("%d - %d");
            if (ss.Count != 2)
                return false;

            StartValue = Convert.ToInt32(ss[0]);
            EndValue = Convert.ToInt32(ss[1]);

            return true;
        }
        #endregion

        #region IRuleValueRange Members

        public string ReplaceValueRange(string strFirstCondition, string strSecondCondition, WorkingMemory wm)
        {
            StringBuilder sb = new StringBuilder();

            // An end equal to -1 adds no condition. With templates "x >= @va" and "x <= @va", 10
            // and 20 give "x >= 10 && x <= 20", 10 and -1 give "x >= 10", and -1 and 20 give "x <=
            // 20".
            if (StartValue != -1)
            {
                sb.Append(strFirstCondition.Replace("@va", (StartValue).ToString()));

            }
            // The joiner is added only when both parts will be present.
            if (sb.Length > 0 && EndValue != -1)
                sb.Append(" && ");

            if (EndValue != -1)
            {
                sb.Append(strSecondCondition.Replace("@va", (EndValue).ToString()));
            }

            return sb.ToString();
        }
        #endregion
    }

    public class IntValueRange : RuleValueBase, IRuleValueRange
    {
        public int StartValue = 0;
        public int EndValue = 0;

        #region Basic Opearations Overriden

        public override string ToString()
        {
            // Display follows DecimalValueRange, with one addition: empty text when both ends are
            // -1.
            if (StartValue == -1 && EndValue == -1)
                return string.Empty;
            else if (StartValue != -1 && EndValue != -1)
                return StartValue + " - " + EndValue;
            else if (EndValue != -1)
                return EndValue + " or less";
            return StartValue + "+ ";
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            var ss = str.scanf("%d - %d");
            if (ss.Count != 2)
                return false;

            StartValue = Convert.ToInt32(ss[0]);
            EndValue = Convert.ToInt32(ss[1]);
            return true;
        }

        public override bool hasValidValue()
        {
            // Only a range with both ends open is invalid; a single open end is allowed.
            if (StartValue == -1 && EndValue == -1)
                return false;
            return true;
        }
        #endregion

        #region IRuleValueRange Members

        /// <summary>
        /// Builds the condition the same way as DecimalValueRange.ReplaceValueRange; when both ends
        /// are -1 the result is an empty string.
        /// </summary>
        public string ReplaceValueRange(string strFirstCondition, string strSecondCondition, WorkingMemory wm)
        {
            var sb = new StringBuilder();
            if (StartValue != -1)
            {
                sb.Append(strFirstCondition.Replace("@va", StartValue.ToString()));
            }
            if (sb.Length > 0 && EndValue != -1)
                sb.Append(" && ");
            if (EndValue != -1)
            {
                sb.Append(strSecondCondition.Replace("@va", EndValue.ToString()));
            }

            return sb.ToString();
        }
        #endregion
    }

    public class StringListValue : RuleValueBase, IMultiSelect
    {
        private const string separator = ", ";
        public StringSet Value = new StringSet();

        #region Basic Opearations Overriden

        public override string ToString()
        {
            // Display passes ", " to StringSet.ToString, whatever separator the rule code uses.
            return Value.ToString(separator);
        }

        public string ReplaceValueUsingSeparator(string str, WorkingMemory wm, string separator)
        {
            StringSet ss = new StringSet(separator);
            // Each item, in double quotes, fills its own copy of the template inside parentheses.
            // Unlike MultiSelectLookupValue, an empty list does not return null but whatever an
            // empty StringSet renders.
            foreach (var s in Value)
                ss.Add("(" + str.Replace("@va", "\"" + s + "\"") + ")");
            return ss.ToString();
        }

        public override string ReplaceValue(string str, WorkingMemory wm)
        {
            return ReplaceValueUsingSeparator(str, wm, " || ");
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;
            // Parsing of the list text is left entirely to StringSet.FromString.
            Value.FromString(str);
            return true;
        }
        #endregion
    }

    public class StringValue : RuleValueBase
    {
        public string Value = string.Empty;

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            // string.Format prints a null Value as empty text.
            return string.Format("{0}", Value);
        }

        public override string ToRuleString()
        {
            // Backslashes are escaped before quotes, so the backslash added in front of a quote is
            // not doubled: a"b\c becomes "a\"b\\c", and a null Value gives two quotes.
            return string.Format("\"{0}\"", (Value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""));
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;
            Value = str;
            return true;
        }
        #endregion
        /// <summary>
        /// Lets a plain string be used where a StringValue is expected; a null string is kept as a
        /// null Value.
        /// </summary>
        public static implicit operator StringValue(string s)
        {
            var sv = new StringValue();
            sv.Value = s;
            return sv;
        }
        #endregion
    }

    public class DateHelper
    {
        public string FOM(DateTime d)
        {
            // Formats the first day of d's month as yyyy-MM-dd.
            return FOMDate(d).ToString("yyyy-MM-dd");
        }

        public DateTime FOMDate(DateTime d)
        {
            // The date is built from the year and month only, so the time of day is reset to
            // midnight.
            var x = new DateTime(d.Year, d.Month, 1);
            return x;
        }

        public string EOM(DateTime d)
        {
            // Formats the last day of d's month as yyyy-MM-dd.
            return EOMDate(d).ToString("yyyy-MM-dd");
        }

        public DateTime EOMDate(DateTime d)
        {
            // Moving one month ahead and then back by that date's day number lands on the last day
            // of d's month. 15 March becomes 15 April, and minus 15 days gives 31 March; 31
            // January becomes the last day of February, and minus that day number gives 31 January
            // again. The time of day is kept.
            var x = d;
            x = x.AddMonths(1);
            x = x.AddDays(-x.Day);
            return x;
        }
    }
}

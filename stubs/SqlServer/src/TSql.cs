// Stand-in for SQL Server: reads T-SQL into tokens and rewrites a statement into the SQLite
// dialect (bracketed names, dbo. prefixes, table hints, TOP and OFFSET/FETCH, INSERT without
// INTO, OUTPUT INSERTED/DELETED, CONVERT/CAST, ISNULL, DATEADD/DATEDIFF parts, + on strings,
// IDENTITY columns and the collation SQL Server compares text with).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServer
{
    internal enum TokenKind { Word, Quoted, String, Number, Variable, Op }

    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public int Start;

        public Token(TokenKind kind, string text)
        {
            this.Kind = kind;
            this.Text = text;
        }

        public string Upper { get { return this.Kind == TokenKind.Word ? this.Text.ToUpperInvariant() : null; } }

        public bool Is(string word) { return this.Kind == TokenKind.Word && string.Equals(this.Text, word, StringComparison.OrdinalIgnoreCase); }

        public bool IsOp(string op) { return this.Kind == TokenKind.Op && this.Text == op; }

        public bool IsName { get { return this.Kind == TokenKind.Word || this.Kind == TokenKind.Quoted; } }

        public override string ToString()
        {
            switch (this.Kind)
            {
                case TokenKind.Quoted: return "\"" + this.Text.Replace("\"", "\"\"") + "\"";
                case TokenKind.Word: return this.Text.StartsWith("#", StringComparison.Ordinal) ? "\"" + this.Text + "\"" : this.Text;
                case TokenKind.String: return "'" + this.Text.Replace("'", "''") + "'";
                case TokenKind.Variable: return this.Text.StartsWith("@@", StringComparison.Ordinal) ? "@__" + this.Text.Substring(2) : this.Text;
                default: return this.Text;
            }
        }
    }

    internal static class TSql
    {
        private static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "XLOCK", "PAGLOCK", "TABLOCK", "TABLOCKX", "READUNCOMMITTED", "READCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "NOWAIT",
        };

        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "char", "nchar", "varchar", "nvarchar", "text", "ntext", "uniqueidentifier", "sysname", "xml",
        };

        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "LTRIM", "RTRIM", "UPPER", "LOWER", "REPLACE", "SUBSTRING", "SUBSTR", "NVX_LEFT", "NVX_RIGHT", "LEFT", "RIGHT", "NEWID", "NEWSEQUENTIALID", "REPLICATE", "SPACE",
        };

        private static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ISNULL", "IFNULL" }, { "LEFT", "NVX_LEFT" }, { "RIGHT", "NVX_RIGHT" }, { "SUBSTRING", "SUBSTR" },
            { "SCOPE_IDENTITY", "last_insert_rowid" }, { "CEILING", "NVX_CEILING" }, { "FLOOR", "NVX_FLOOR" }, { "STRING_AGG", "group_concat" },
        };

        public static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (sql[i] == '/' && i + 1 < n && sql[i + 1] == '*') { depth++; i += 2; }
                        else if (sql[i] == '*' && i + 1 < n && sql[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    }
                    while (i < n && depth > 0);
                    continue;
                }

                int begin = i;
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var text = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == close)
                        {
                            if (i + 1 < n && sql[i + 1] == close) { text.Append(close); i += 2; continue; }
                            break;
                        }

                        text.Append(sql[i++]);
                    }

                    i++;
                    Add(tokens, begin, new Token(c == '\'' ? TokenKind.String : TokenKind.Quoted, text.ToString()));
                    continue;
                }

                int start = i;
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    string hex = sql.Substring(start + 2, i - start - 2);
                    Add(tokens, begin, new Token(TokenKind.Number, "X'" + (hex.Length % 2 == 1 ? "0" : string.Empty) + hex + "'"));
                    continue;
                }

                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(sql[i])) i++;
                    }

                    Add(tokens, begin, new Token(TokenKind.Number, sql.Substring(start, i - start)));
                    continue;
                }

                if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    string word = sql.Substring(start, i - start);
                    Add(tokens, begin, c == '@' ? new Token(TokenKind.Variable, word.ToLowerInvariant()) : new Token(TokenKind.Word, word));
                    continue;
                }

                string two = i + 1 < n ? sql.Substring(i, 2) : null;
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "||" || two == "+=" || two == "-=" || two == "*=" || two == "/=")
                {
                    Add(tokens, begin, new Token(TokenKind.Op, two));
                    i += 2;
                    continue;
                }

                Add(tokens, begin, new Token(TokenKind.Op, c.ToString()));
                i++;
            }

            return tokens;
        }

        private static void Add(List<Token> tokens, int start, Token token)
        {
            token.Start = start;
            tokens.Add(token);
        }

        public static string Join(IEnumerable<Token> tokens)
        {
            return string.Join(" ", tokens.Select(t => t.ToString()));
        }

        /// <summary>Index of the parenthesis closing the one at <paramref name="open"/>.</summary>
        public static int Close(List<Token> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }

            return t.Count - 1;
        }

        /// <summary>Splits t[from..to) at the commas of depth 0.</summary>
        public static List<List<Token>> SplitCommas(List<Token> t, int from, int to)
        {
            var parts = new List<List<Token>> { new List<Token>() };
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth == 0 && t[i].IsOp(",")) { parts.Add(new List<Token>()); continue; }
                parts[parts.Count - 1].Add(t[i]);
            }

            return parts;
        }

        /// <summary>Rewrites one T-SQL statement into SQLite's dialect.</summary>
        public static List<Token> Rewrite(List<Token> input, Func<string, object> variable)
        {
            List<Token> outputInto;
            return Rewrite(input, variable, out outputInto);
        }

        /// <summary>As Rewrite; <paramref name="outputInto"/> is the target of OUTPUT ... INTO, whose rows the caller inserts.</summary>
        public static List<Token> Rewrite(List<Token> input, Func<string, object> variable, out List<Token> outputInto)
        {
            var t = new List<Token>(input);
            JoinComparisons(t);
            RemoveSchemaPrefixes(t);
            RemoveTableHints(t);
            string first = t.Count > 0 ? t[0].Upper : null;
            if (first == "CREATE") RewriteCreate(t);
            if (first == "CREATE" && t.Count > 2 && t[1].Is("TABLE") && t[2].Text.StartsWith("#", StringComparison.Ordinal)) t[1] = new Token(TokenKind.Word, "TEMP TABLE");
            if (first == "UPDATE") RemoveSetQualifiers(t);
            if (first == "UPDATE") RewriteUpdateFrom(t);
            if (first == "DELETE") RewriteDelete(t);
            if (first == "INSERT" && t.Count > 1 && !t[1].Is("INTO")) t.Insert(1, new Token(TokenKind.Word, "INTO"));
            if (first == "TRUNCATE") { t.RemoveAt(1); t[0] = new Token(TokenKind.Word, "DELETE FROM"); }
            outputInto = MoveOutputClause(t);
            RewriteSelectAssignments(t);
            RewriteDerivedColumnLists(t);
            RewritePivot(t);
            RewriteBitLiterals(t);
            RemoveForXmlPath(t);
            RewriteFunctions(t);
            RewriteLimits(t);
            RewriteConcatenation(t, variable);
            return t;
        }

        /// <summary>"&lt; =" with a space between, as SQL Server reads it, is one operator.</summary>
        private static void JoinComparisons(List<Token> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if ((t[i].IsOp("<") || t[i].IsOp(">") || t[i].IsOp("!")) && (t[i + 1].IsOp("=") || (t[i].IsOp("<") && t[i + 1].IsOp(">"))))
                {
                    t[i] = new Token(TokenKind.Op, t[i].Text + t[i + 1].Text);
                    t.RemoveAt(i + 1);
                }
            }
        }

        private static void RemoveSchemaPrefixes(List<Token> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (t[i].IsName && t[i].Text.Equals("sys", StringComparison.OrdinalIgnoreCase) && t[i + 1].IsOp(".") && i + 2 < t.Count && (i == 0 || !t[i - 1].IsOp(".")))
                {
                    // sys.all_columns, sys.dm_exec_sessions ...: the views of the same names the stand-in keeps (Sessions, CreateDatabase).
                    t[i] = new Token(TokenKind.Word, "sys_" + t[i + 2].Text.ToLowerInvariant());
                    t.RemoveRange(i + 1, 2);
                }
                else if (t[i].IsName && t[i].Text.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) && t[i + 1].IsOp(".") && i + 2 < t.Count)
                {
                    t[i] = new Token(TokenKind.Word, "INFORMATION_SCHEMA_" + t[i + 2].Text.ToUpperInvariant());
                    t.RemoveRange(i + 1, 2);
                }
                else if (t[i].IsName && t[i].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[i + 1].IsOp(".") && (i == 0 || !t[i - 1].IsOp(".")))
                {
                    t.RemoveRange(i, 2);
                    if (i >= 2 && t[i - 1].IsOp(".") && t[i - 2].IsName) { t.RemoveRange(i - 2, 2); i -= 2; }
                }
                else if (t[i].IsName && t[i + 1].IsOp(".") && i + 2 < t.Count && t[i + 2].IsOp("."))
                {
                    t.RemoveRange(i, 3);
                }
            }
        }

        private static void RemoveTableHints(List<Token> t)
        {
            // A statement's query hints, OPTION (MAXRECURSION n) ...: SQLite plans on its own.
            int option = t.FindLastIndex(x => x.Is("OPTION"));
            if (option > 0 && option + 1 < t.Count && t[option + 1].IsOp("(") && Close(t, option + 1) >= t.Count - 2) t.RemoveRange(option, Close(t, option + 1) - option + 1);

            for (int i = 0; i < t.Count; i++)
            {
                int open = t[i].Is("WITH") && i + 1 < t.Count && t[i + 1].IsOp("(") ? i + 1 : t[i].IsOp("(") && i > 0 && t[i - 1].IsName ? i : -1;
                if (open < 0) continue;
                int close = Close(t, open);
                var inner = t.Skip(open + 1).Take(close - open - 1).ToList();
                if (inner.Count > 0 && inner.All(x => x.IsOp(",") || (x.Kind == TokenKind.Word && TableHints.Contains(x.Text))))
                {
                    t.RemoveRange(i, close - i + 1);
                    i--;
                }
            }
        }

        private static void RewriteCreate(List<Token> t)
        {
            t.RemoveAll(x => x.Is("CLUSTERED") || x.Is("NONCLUSTERED"));
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("IDENTITY") && i + 1 < t.Count && t[i + 1].IsOp("("))
                {
                    // "Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY" becomes SQLite's row id column.
                    int close = Close(t, i + 1);
                    t.RemoveRange(i, close - i + 1);
                    t[i - 1] = new Token(TokenKind.Word, "INTEGER PRIMARY KEY AUTOINCREMENT");
                    for (int j = i; j + 1 < t.Count && !t[j].IsOp(",") && !t[j].IsOp(")"); j++)
                    {
                        if (t[j].Is("PRIMARY") && t[j + 1].Is("KEY")) { t.RemoveRange(j, 2); break; }
                    }
                }
                else if (t[i].Kind == TokenKind.Word && TextTypes.Contains(t[i].Text) && i > 0 && t[i - 1].IsName)
                {
                    int end = i;
                    if (i + 1 < t.Count && t[i + 1].IsOp("("))
                    {
                        end = Close(t, i + 1);
                        if (t[i + 2].Is("MAX")) { t.RemoveRange(i + 1, end - i); end = i; }
                    }

                    if (end + 1 >= t.Count || !t[end + 1].Is("COLLATE")) t.Insert(end + 1, new Token(TokenKind.Word, "COLLATE NOCASE"));
                }
                else if (t[i].Is("COLLATE") && i + 1 < t.Count && !t[i + 1].Is("NOCASE"))
                {
                    t[i + 1] = new Token(TokenKind.Word, "NOCASE");
                }
                else if (t[i].Is("INCLUDE") && i + 1 < t.Count && t[i + 1].IsOp("("))
                {
                    t.RemoveRange(i, Close(t, i + 1) - i + 1);
                }
            }
        }

        /// <summary>
        /// UPDATE T SET T.c = v, ...: SQLite takes no table name before the columns it sets, so T. is dropped.
        /// </summary>
        private static void RemoveSetQualifiers(List<Token> t)
        {
            int set = t.FindIndex(x => x.Is("SET"));
            for (int i = set + 1, depth = 0; set > 0 && i + 3 < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth == 0 && (t[i].Is("FROM") || t[i].Is("WHERE"))) break;
                if (depth == 0 && (t[i - 1].Is("SET") || t[i - 1].IsOp(",")) && t[i].IsName && t[i + 1].IsOp(".") && t[i + 2].IsName && t[i + 3].IsOp("=")) t.RemoveRange(i, 2);
            }
        }

        /// <summary>
        /// UPDATE a SET ... FROM T [AS] a [INNER JOIN X ON c] ... WHERE w: SQLite names the target table
        /// after UPDATE and keeps it out of FROM, so it becomes UPDATE T AS a SET ... [FROM X] WHERE c AND w.
        /// </summary>
        private static void RewriteUpdateFrom(List<Token> t)
        {
            int from = -1, where = t.Count;
            for (int i = 1, depth = 0; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth == 0 && t[i].Is("FROM") && from < 0) from = i;
                if (depth == 0 && t[i].Is("WHERE") && from >= 0) { where = i; break; }
            }

            if (from < 0 || from + 1 >= t.Count) return;
            string target = t[1].Text;
            int next = from + 2;
            string alias = null;
            if (next < where && t[next].Is("AS")) next++;
            if (next < where && t[next].IsName && !t[next].Is("INNER") && !t[next].Is("JOIN") && !t[next].Is("LEFT")) alias = t[next++].Text;
            if (!string.Equals(t[from + 1].Text, target, StringComparison.OrdinalIgnoreCase) && !string.Equals(alias, target, StringComparison.OrdinalIgnoreCase)) return;
            var table = t[from + 1];
            List<Token> condition = null;
            var rest = t.GetRange(next, where - next);
            if (rest.Count > 0)
            {
                int on = rest.FindIndex(x => x.Is("ON"));
                int joinEnd = rest.FindIndex(on + 1, x => x.Is("JOIN") || x.Is("INNER") || x.Is("LEFT"));
                if (on < 0 || !(rest[0].Is("JOIN") || rest[0].Is("INNER"))) return;
                if (joinEnd < 0) joinEnd = rest.Count;
                condition = rest.GetRange(on + 1, joinEnd - on - 1);
                rest = rest.Take(on).Where(x => !x.Is("INNER") && !x.Is("JOIN")).Concat(rest.Skip(joinEnd)).ToList();
            }

            var tail = t.Skip(where).ToList();
            if (condition != null)
            {
                var whereTokens = new List<Token> { new Token(TokenKind.Word, "WHERE"), new Token(TokenKind.Op, "(") };
                whereTokens.AddRange(condition);
                whereTokens.Add(new Token(TokenKind.Op, ")"));
                if (tail.Count > 0)
                {
                    whereTokens.Add(new Token(TokenKind.Word, "AND ("));
                    whereTokens.AddRange(tail.Skip(1));
                    whereTokens.Add(new Token(TokenKind.Op, ")"));
                }
                tail = whereTokens;
            }

            t.RemoveRange(from, t.Count - from);
            if (rest.Count > 0) { t.Add(new Token(TokenKind.Word, "FROM")); t.AddRange(rest); }
            t.AddRange(tail);
            t[1] = table;
            if (alias != null) t.InsertRange(2, new[] { new Token(TokenKind.Word, "AS"), new Token(TokenKind.Quoted, alias) });
        }

        /// <summary>SELECT name = expression, ...: the item becomes expression AS name.</summary>
        private static void RewriteSelectAssignments(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT")) continue;
                int j = i + 1;
                if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
                if (j + 1 < t.Count && t[j].Is("TOP")) j = (t[j + 1].IsOp("(") ? Close(t, j + 1) : j + 1) + 1;
                while (j < t.Count)
                {
                    int k = j;
                    for (int depth = 0; k < t.Count; k++)
                    {
                        if (t[k].IsOp("(")) depth++;
                        if (t[k].IsOp(")") && --depth < 0) break;
                        if (depth == 0 && (t[k].IsOp(",") || t[k].IsOp(";") || t[k].Is("FROM") || t[k].Is("WHERE") || t[k].Is("GROUP") || t[k].Is("ORDER") || t[k].Is("UNION") || t[k].Is("INTO"))) break;
                    }

                    if (k - j > 2 && t[j].IsName && t[j + 1].IsOp("="))
                    {
                        var name = t[j];
                        t.RemoveRange(j, 2);
                        k -= 2;
                        t.Insert(k, new Token(TokenKind.Word, "AS"));
                        t.Insert(k + 1, name);
                        k += 2;
                    }

                    if (k >= t.Count || !t[k].IsOp(",")) break;
                    j = k + 1;
                }
            }
        }

        /// <summary>(SELECT ...) AS n (c1, c2): the derived table's columns are named through a common table expression inside it.</summary>
        private static void RewriteDerivedColumnLists(List<Token> t)
        {
            for (int open = 0; open + 1 < t.Count; open++)
            {
                if (!t[open].IsOp("(") || !(t[open + 1].Is("SELECT") || t[open + 1].Is("VALUES"))) continue;
                int close = Close(t, open), at = close + 1;
                if (at < t.Count && t[at].Is("AS")) at++;
                if (at + 1 >= t.Count || !t[at].IsName || !t[at + 1].IsOp("(")) continue;
                int listEnd = Close(t, at + 1);
                var cte = new List<Token> { new Token(TokenKind.Word, "WITH"), t[at] };
                cte.AddRange(t.GetRange(at + 1, listEnd - at));
                cte.Add(new Token(TokenKind.Word, "AS"));
                var name = t[at];
                t.RemoveRange(at + 1, listEnd - at);
                t.InsertRange(close + 1, new[] { new Token(TokenKind.Word, "SELECT * FROM"), name, new Token(TokenKind.Op, ")") });
                t.InsertRange(open + 1, cte.Concat(new[] { new Token(TokenKind.Op, "(") }));
            }
        }

        /// <summary>
        /// column = 'true' / 'false' in a condition: SQL Server reads the text as a bit against a bit column, so it
        /// matches 1 / 0 as well as the text.
        /// </summary>
        private static void RewriteBitLiterals(List<Token> t)
        {
            int set = t.Count > 0 && t[0].Is("UPDATE") ? t.FindIndex(x => x.Is("SET")) : -1;
            int where = set < 0 ? -1 : t.FindIndex(set, x => x.Is("WHERE") || x.Is("FROM"));
            for (int i = 1; i + 1 < t.Count; i++)
            {
                if (!t[i].IsOp("=") || t[i + 1].Kind != TokenKind.String || !t[i - 1].IsName || (set >= 0 && i > set && (where < 0 || i < where))) continue;
                string text = t[i + 1].Text.ToLowerInvariant();
                if (text != "true" && text != "false") continue;
                t[i] = new Token(TokenKind.Word, "IN (");
                t.InsertRange(i + 2, new[] { new Token(TokenKind.Op, ","), new Token(TokenKind.Number, text == "true" ? "1" : "0"), new Token(TokenKind.Op, ")") });
            }
        }

        /// <summary>
        /// (query) p PIVOT (AGG(value) FOR column IN ([a], [b])) AS pvt: the query's rows grouped by its other
        /// columns, each listed value of the column a column of the aggregate over the rows that hold it.
        /// </summary>
        private static void RewritePivot(List<Token> t)
        {
            int pivot = t.FindIndex(x => x.Is("PIVOT"));
            if (pivot < 2 || !t[pivot - 2].IsOp(")") || pivot + 1 >= t.Count || !t[pivot + 1].IsOp("(")) return;
            int sourceClose = pivot - 2, sourceOpen = sourceClose;
            for (int depth = 0; sourceOpen >= 0; sourceOpen--)
            {
                if (t[sourceOpen].IsOp(")")) depth++;
                if (t[sourceOpen].IsOp("(") && --depth == 0) break;
            }

            int close = Close(t, pivot + 1), forAt = t.FindIndex(pivot, x => x.Is("FOR")), inAt = t.FindIndex(forAt, x => x.Is("IN"));
            var aggregate = t.GetRange(pivot + 2, forAt - pivot - 2);
            var column = t[forAt + 1];
            var values = SplitCommas(t, inAt + 2, Close(t, inAt + 1)).Select(v => v[0]).ToList();
            int valueOpen = aggregate.FindIndex(x => x.IsOp("("));
            var valueColumn = aggregate[Close(aggregate, valueOpen) - 1];
            var groups = SelectItems(t, sourceOpen + 1).Select(item => item[item.Count - 1])
                .Where(x => !string.Equals(x.Text, column.Text, StringComparison.OrdinalIgnoreCase) && !string.Equals(x.Text, valueColumn.Text, StringComparison.OrdinalIgnoreCase)).ToList();
            var query = new List<Token> { new Token(TokenKind.Op, "("), new Token(TokenKind.Word, "SELECT") };
            foreach (var group in groups)
            {
                query.Add(group);
                query.Add(new Token(TokenKind.Op, ","));
            }

            for (int v = 0; v < values.Count; v++)
            {
                if (v > 0) query.Add(new Token(TokenKind.Op, ","));
                query.AddRange(aggregate.Take(valueOpen + 1));
                query.Add(new Token(TokenKind.Word, "CASE WHEN"));
                query.Add(column);
                query.Add(new Token(TokenKind.Op, "="));
                query.Add(new Token(TokenKind.String, values[v].Text));
                query.Add(new Token(TokenKind.Word, "THEN"));
                query.AddRange(aggregate.Skip(valueOpen + 1).Take(aggregate.Count - valueOpen - 2));
                query.Add(new Token(TokenKind.Word, "END"));
                query.Add(new Token(TokenKind.Op, ")"));
                query.Add(new Token(TokenKind.Word, "AS"));
                query.Add(new Token(TokenKind.Quoted, values[v].Text));
            }

            query.Add(new Token(TokenKind.Word, "FROM"));
            query.AddRange(t.GetRange(sourceOpen, pivot - sourceOpen));
            if (groups.Count > 0)
            {
                query.Add(new Token(TokenKind.Word, "GROUP BY"));
                for (int g = 0; g < groups.Count; g++)
                {
                    if (g > 0) query.Add(new Token(TokenKind.Op, ","));
                    query.Add(groups[g]);
                }
            }

            query.Add(new Token(TokenKind.Op, ")"));
            t.RemoveRange(sourceOpen, close - sourceOpen + 1);
            t.InsertRange(sourceOpen, query);
        }

        /// <summary>The items of the select list that begins after t[select], up to its FROM (or the end of its query).</summary>
        public static List<List<Token>> SelectItems(List<Token> t, int select)
        {
            int from = select + 1;
            for (int depth = 0; from < t.Count; from++)
            {
                if (t[from].IsOp("(")) depth++;
                if (t[from].IsOp(")") && --depth < 0) break;
                if (depth == 0 && (t[from].Is("FROM") || t[from].Is("WHERE") || t[from].Is("UNION") || t[from].Is("ORDER"))) break;
            }

            return SplitCommas(t, select + 1, from);
        }

        /// <summary>
        /// (SELECT TOP 1 col ... FOR XML PATH(''), TYPE).value('.', 'type') is a scalar subquery of one
        /// row and column; the XML wrapping and .value() are dropped.
        /// </summary>
        private static void RemoveForXmlPath(List<Token> t)
        {
            for (int i = 0; i + 3 < t.Count; i++)
            {
                if (!t[i].Is("FOR") || !t[i + 1].Is("XML") || !t[i + 2].Is("PATH")) continue;
                int end = Close(t, i + 3) + 1;
                if (end + 1 < t.Count && t[end].IsOp(",") && t[end + 1].Is("TYPE")) end += 2;
                t.RemoveRange(i, end - i);
                if (i + 2 < t.Count && t[i].IsOp(")") && t[i + 1].IsOp(".") && t[i + 2].Is("value")) t.RemoveRange(i + 1, Close(t, i + 3) - i);
            }
        }

        /// <summary>
        /// DELETE T WHERE ... gets its FROM; DELETE a FROM T a [JOIN ...] WHERE ... deletes the rows of T
        /// that the joined query finds.
        /// </summary>
        private static void RewriteDelete(List<Token> t)
        {
            int next = t.Count > 1 && t[1].Is("TOP") ? 2 : 1;
            if (next >= t.Count || t[next].Is("FROM") || !t[next].IsName) return;
            int from = t.FindIndex(next, x => x.Is("FROM"));
            int where = t.FindIndex(next, x => x.Is("WHERE"));
            if (from < 0 || (where >= 0 && where < from))
            {
                t.Insert(next, new Token(TokenKind.Word, "FROM"));
                return;
            }

            string target = t[next].Text, tableName = target;
            var source = t.Skip(from + 1).ToList();
            for (int i = 0; i + 1 < source.Count; i++)
            {
                int aliasAt = source[i + 1].Is("AS") ? i + 2 : i + 1;
                if (source[i].IsName && !source[i].Is("AS") && aliasAt < source.Count && string.Equals(source[aliasAt].Text, target, StringComparison.OrdinalIgnoreCase))
                {
                    tableName = source[i].Text;
                    break;
                }
            }

            var query = new List<Token> { new Token(TokenKind.Word, "SELECT"), new Token(TokenKind.Quoted, target), new Token(TokenKind.Op, "."), new Token(TokenKind.Word, "rowid"), new Token(TokenKind.Word, "FROM") };
            query.AddRange(source);
            t.RemoveRange(1, t.Count - 1);
            t.Add(new Token(TokenKind.Word, "FROM"));
            t.Add(new Token(TokenKind.Quoted, tableName));
            t.Add(new Token(TokenKind.Word, "WHERE rowid IN ("));
            t.AddRange(query);
            t.Add(new Token(TokenKind.Op, ")"));
        }

        private static List<Token> MoveOutputClause(List<Token> t)
        {
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth != 0 || !t[i].Is("OUTPUT")) continue;
                int end = i + 1;
                for (int d = 0; end < t.Count; end++)
                {
                    if (t[end].IsOp("(")) d++;
                    if (t[end].IsOp(")")) d--;
                    if (d == 0 && (t[end].Is("VALUES") || t[end].Is("SELECT") || t[end].Is("FROM") || t[end].Is("WHERE") || t[end].Is("DEFAULT") || t[end].IsOp(";"))) break;
                }

                var items = t.Skip(i + 1).Take(end - i - 1).ToList();
                t.RemoveRange(i, end - i);
                int into = items.FindIndex(x => x.Is("INTO"));
                List<Token> target = null;
                if (into >= 0)
                {
                    target = items.Skip(into + 1).ToList();
                    items.RemoveRange(into, items.Count - into);
                }

                for (int k = 0; k + 1 < items.Count; k++)
                {
                    if ((items[k].Is("INSERTED") || items[k].Is("DELETED")) && items[k + 1].IsOp(".")) items.RemoveRange(k, 2);
                }

                int at = t.Count > 0 && t[t.Count - 1].IsOp(";") ? t.Count - 1 : t.Count;
                t.Insert(at, new Token(TokenKind.Word, "RETURNING"));
                t.InsertRange(at + 1, items);
                return target;
            }

            return null;
        }

        private static void RewriteFunctions(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Word || i + 1 >= t.Count || !t[i + 1].IsOp("(")) continue;
                string name = t[i].Upper;
                string renamed;
                if (Renamed.TryGetValue(name, out renamed))
                {
                    t[i] = new Token(TokenKind.Word, renamed);
                }

                if ((name == "DATEADD" || name == "DATEDIFF" || name == "DATEPART" || name == "DATENAME") && t[i + 2].Kind == TokenKind.Word)
                {
                    t[i + 2] = new Token(TokenKind.String, t[i + 2].Text.ToLowerInvariant());
                }
                else if (name == "CONVERT" || name == "TRY_CONVERT" || name == "CAST" || name == "TRY_CAST")
                {
                    int close = Close(t, i + 1);
                    List<Token> type, expr;
                    if (name.EndsWith("CAST", StringComparison.Ordinal))
                    {
                        int depth = 0, at = -1;
                        for (int k = i + 2; k < close; k++)
                        {
                            if (t[k].IsOp("(")) depth++;
                            if (t[k].IsOp(")")) depth--;
                            if (depth == 0 && t[k].Is("AS")) at = k;
                        }

                        if (at < 0) continue;
                        expr = t.Skip(i + 2).Take(at - i - 2).ToList();
                        type = t.Skip(at + 1).Take(close - at - 1).ToList();
                    }
                    else
                    {
                        var args = SplitCommas(t, i + 2, close);
                        type = args[0];
                        expr = args.Count > 1 ? args[1] : new List<Token>();
                    }

                    var replacement = CastTo(type.Count > 0 ? type[0].Text : "nvarchar", expr);
                    t.RemoveRange(i, close - i + 1);
                    t.InsertRange(i, replacement);
                    i--;
                }
            }
        }

        private static List<Token> CastTo(string type, List<Token> expr)
        {
            string target;
            switch (type.ToLowerInvariant())
            {
                case "int": case "bigint": case "smallint": case "tinyint": case "bit": target = "INTEGER"; break;
                case "decimal": case "numeric": case "money": case "smallmoney": case "float": case "real": target = "REAL"; break;
                case "date": target = "date"; break;
                case "datetime": case "datetime2": case "smalldatetime": case "uniqueidentifier": target = null; break;
                case "varbinary": case "binary": target = "BLOB"; break;
                default: target = "TEXT"; break;
            }

            var result = new List<Token>();
            if (target == "date")
            {
                result.Add(new Token(TokenKind.Word, "date"));
                result.Add(new Token(TokenKind.Op, "("));
                result.AddRange(expr);
                result.Add(new Token(TokenKind.Op, ")"));
                return result;
            }

            result.Add(new Token(TokenKind.Word, target == null ? string.Empty : "CAST"));
            result.Add(new Token(TokenKind.Op, "("));
            result.AddRange(expr);
            if (target != null)
            {
                result.Add(new Token(TokenKind.Word, "AS " + target));
            }

            result.Add(new Token(TokenKind.Op, ")"));
            return result;
        }

        private static void RewriteLimits(List<Token> t)
        {
            // TOP n moves to a LIMIT at the end of its query (the enclosing parenthesis or the statement).
            var limits = new Dictionary<int, List<Token>>();
            int depth = 0;
            for (int i = 0; i <= t.Count; i++)
            {
                if (i == t.Count || t[i].IsOp(")") || t[i].IsOp(";"))
                {
                    List<Token> limit;
                    if (limits.TryGetValue(depth, out limit))
                    {
                        limits.Remove(depth);
                        t.Insert(i, new Token(TokenKind.Word, "LIMIT"));
                        t.InsertRange(i + 1, limit);
                        i += limit.Count + 1;
                    }

                    if (i < t.Count && t[i].IsOp(")")) depth--;
                    continue;
                }

                if (t[i].IsOp("(")) { depth++; continue; }
                if (t[i].Is("TOP") && i > 0 && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT") || t[i - 1].Is("UPDATE") || t[i - 1].Is("DELETE") || t[i - 1].Is("ALL")))
                {
                    int end = t[i + 1].IsOp("(") ? Close(t, i + 1) : i + 1;
                    var limit = t.Skip(i + 1).Take(end - i).ToList();
                    t.RemoveRange(i, end - i + 1);
                    bool percent = i < t.Count && t[i].Is("PERCENT");
                    if (percent) t.RemoveAt(i);
                    if (i + 1 < t.Count && t[i].Is("WITH") && t[i + 1].Is("TIES")) t.RemoveRange(i, 2);
                    if (!percent && t[i - 1].Is("SELECT") | t[i - 1].Is("DISTINCT") | t[i - 1].Is("ALL")) limits[depth] = limit;
                    i--;
                    continue;
                }

                if (t[i].Is("OFFSET") && depth >= 0)
                {
                    int rows = t.FindIndex(i, x => x.Is("ROWS") || x.Is("ROW"));
                    if (rows < 0) continue;
                    var offset = t.Skip(i + 1).Take(rows - i - 1).ToList();
                    var limit = new List<Token> { new Token(TokenKind.Number, "-1") };
                    int end = rows;
                    if (rows + 1 < t.Count && t[rows + 1].Is("FETCH"))
                    {
                        int only = t.FindIndex(rows, x => x.Is("ONLY"));
                        limit = t.Skip(rows + 3).Take(only - rows - 4).ToList();
                        end = only;
                    }

                    t.RemoveRange(i, end - i + 1);
                    var replacement = new List<Token> { new Token(TokenKind.Word, "LIMIT") };
                    replacement.AddRange(limit);
                    replacement.Add(new Token(TokenKind.Word, "OFFSET"));
                    replacement.AddRange(offset);
                    t.InsertRange(i, replacement);
                    i += replacement.Count - 1;
                }
            }
        }

        private static void RewriteConcatenation(List<Token> t, Func<string, object> variable)
        {
            for (int i = 1; i + 1 < t.Count; i++)
            {
                if (!t[i].IsOp("+")) continue;
                if (IsText(t, i - 1, -1, variable) || IsText(t, i + 1, 1, variable)) t[i] = new Token(TokenKind.Op, "||");
            }
        }

        private static bool IsText(List<Token> t, int i, int direction, Func<string, object> variable)
        {
            var x = t[i];
            if (x.Kind == TokenKind.String) return true;
            if (x.Kind == TokenKind.Variable) return variable(x.Text) is string;
            if (x.IsOp("||")) return true;
            if (direction < 0 && x.IsOp(")"))
            {
                int depth = 0;
                for (int k = i; k >= 0; k--)
                {
                    if (t[k].IsOp(")")) depth++;
                    if (t[k].IsOp("(") && --depth == 0)
                    {
                        if (k > 0 && t[k - 1].Kind == TokenKind.Word && StringFunctions.Contains(t[k - 1].Text)) return true;
                        return t.Skip(k).Take(i - k).Any(y => y.Text == "AS TEXT") && t[k - 1].Is("CAST");
                    }
                }
            }

            if (direction > 0 && x.Kind == TokenKind.Word && i + 1 < t.Count && t[i + 1].IsOp("("))
            {
                if (StringFunctions.Contains(x.Text)) return true;
                if (x.Is("CAST")) { int close = Close(t, i + 1); return t[close - 1].Text == "AS TEXT"; }
            }

            return false;
        }
    }
}

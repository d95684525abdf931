/*
 * Splits the text of a SELECT statement into its top-level clause keywords by scanning it
 * character by character, recording each keyword with its start position and stepping over quoted
 * text, bracketed names, comments and anything inside parentheses. GetTokenizedQuery stops at the
 * first unterminated quote, bracket or block comment, or at unbalanced parentheses; it then
 * records a message in ParseErrors and returns null. Otherwise the nested TokenizedSqlQuery takes
 * the keyword list and the text. It picks out the main SELECT and refuses statements it cannot
 * reduce to one select list and one FROM table. It keeps the select list so that
 * ExtractUserDefinedAliasesTo can read the aliases later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;

namespace evrilix.ListLabel24.DataProviders.SqlTokenizer
{
    /// <summary>The clauses of a SELECT statement as far as the tokenizer recognised them.</summary>
    internal interface ITokenizedSqlQuery
    {
        /// <summary>Whether the statement is a single SELECT whose clauses were all recognised.</summary>
        bool SuccessfullyParsed { get; }

        /// <summary>The first table reference of the FROM clause (a subquery keeps an alias as "(...) AS alias").</summary>
        string From { get; }

        /// <summary>Adds the "expression AS alias" entries of the select list as alias → expression; existing keys are kept.</summary>
        void ExtractUserDefinedAliasesTo(Dictionary<string, string> aliases);
    }

    /// <summary>
    /// Splits a SQL SELECT statement into its top-level clauses. Text in quotes, brackets, comments and
    /// parentheses is skipped, so keywords inside subqueries or literals are not taken for clauses.
    /// </summary>
    internal sealed class SqlRegexTokenizer
    {
        /// <summary>
        /// \G anchors the match at the index handed to Match, so a keyword is only found where the
        /// scan stands. \b stops "SELECTED" or "FORMAT" from counting as SELECT or FOR.
        /// </summary>
        private static readonly Regex KeywordRegex = new Regex(@"\G(SELECT|FROM|WHERE|GROUP\s+BY|HAVING|ORDER\s+BY|LIMIT|OFFSET|FETCH|UNION|EXCEPT|INTERSECT|WINDOW|FOR|WITH)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// The leading \s makes a keyword count only as a separate word after other text; it is run
        /// on masked text, so joins inside subqueries are not found.
        /// </summary>
        private static readonly Regex JoinRegex = new Regex(@"\s(INNER|LEFT|RIGHT|FULL|CROSS|NATURAL|JOIN|ON|USING)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private readonly string _query;
        /// <summary>
        /// Messages are never cleared, so each failing call of GetTokenizedQuery adds one more.
        /// </summary>
        private readonly List<string> _parseErrors = new List<string>();

        /// <param name="query">The statement.</param>
        /// <param name="identifierPattern">The pattern of a delimited identifier; the caller applies it to the clauses it reads.</param>
        public SqlRegexTokenizer(string query, string identifierPattern)
        {
            // With a null query the scan finds no clauses, and the resulting query reports
            // SuccessfullyParsed as false.
            _query = query ?? string.Empty;
        }

        public ReadOnlyCollection<string> ParseErrors => _parseErrors.AsReadOnly();

        /// <summary>The tokenized statement, or null when the text cannot be split (see <see cref="ParseErrors"/>).</summary>
        public ITokenizedSqlQuery GetTokenizedQuery()
        {
            // Each entry is a normalised keyword and the index in the text where it starts, in
            // text order.
            var clauses = new List<KeyValuePair<string, int>>();
            // Keywords are recorded only at depth 0, so clauses of subqueries and function
            // arguments are ignored.
            int depth = 0;
            int i = 0;
            string text = _query;
            // A keyword may only start where the previous character cannot belong to a name; in
            // "t.from" or "@select" the '.' or '@' prevents a match.
            bool atWordStart = true;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\'' || c == '"' || c == '`')
                {
                    // SkipQuoted returns the index just after the closing quote, or -1 when there
                    // is none.
                    int end = SkipQuoted(text, i, c);
                    if (end < 0)
                    {
                        _parseErrors.Add("Unterminated quote at position " + i);
                        return null;
                    }
                    i = end;
                    atWordStart = false;
                    continue;
                }
                if (c == '[')
                {
                    // The bracketed name ends at the first ']' after the '['.
                    int end = text.IndexOf(']', i + 1);
                    if (end < 0)
                    {
                        _parseErrors.Add("Unterminated bracket at position " + i);
                        return null;
                    }
                    i = end + 1;
                    atWordStart = false;
                    continue;
                }
                if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    int end = text.IndexOf('\n', i);
                    // A line comment without a newline runs to the end of the text.
                    i = end < 0 ? text.Length : end + 1;
                    atWordStart = true;
                    continue;
                }
                if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        _parseErrors.Add("Unterminated comment at position " + i);
                        return null;
                    }
                    i = end + 2;
                    atWordStart = true;
                    continue;
                }
                if (c == '(')
                {
                    depth++;
                    i++;
                    atWordStart = true;
                    continue;
                }
                if (c == ')')
                {
                    depth--;
                    if (depth < 0)
                    {
                        _parseErrors.Add("Unbalanced parenthesis at position " + i);
                        return null;
                    }
                    i++;
                    atWordStart = true;
                    continue;
                }
                // Example: at "order   by x" the match is "order   by" and is stored as "ORDER
                // BY".
                if (depth == 0 && atWordStart && char.IsLetter(c))
                {
                    Match m = KeywordRegex.Match(text, i);
                    if (m.Success)
                    {
                        string keyword = Regex.Replace(m.Groups[1].Value.ToUpperInvariant(), @"\s+", " ");
                        clauses.Add(new KeyValuePair<string, int>(keyword, i));
                        // The scan resumes after the whole matched keyword, including any inner
                        // white space.
                        i += m.Length;
                        atWordStart = false;
                        continue;
                    }
                }
                atWordStart = !(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '@' || c == '#' || c == '.');
                i++;
            }
            // Parentheses still open at the end fail here, because the scan only catches too many
            // closing ones.
            if (depth != 0)
            {
                _parseErrors.Add("Unbalanced parenthesis");
                return null;
            }

            return new TokenizedSqlQuery(text, clauses);
        }

        /// <summary>
        /// Example: for 'it''s' starting at 0 the doubled quote is stepped over, and the result is
        /// 6, just past the last quote.
        /// </summary>
        private static int SkipQuoted(string text, int start, char quote)
        {
            int i = start + 1;
            while (i < text.Length)
            {
                if (text[i] == quote)
                {
                    // a doubled quote stands for the quote character itself
                    if (i + 1 < text.Length && text[i + 1] == quote)
                    {
                        i += 2;
                        continue;
                    }
                    return i + 1;
                }
                i++;
            }
            return -1;
        }

        private sealed class TokenizedSqlQuery : ITokenizedSqlQuery
        {
            /// <summary>
            /// Stays null whenever the constructor returns early; ExtractUserDefinedAliasesTo then
            /// throws.
            /// </summary>
            private readonly string _select;

            public TokenizedSqlQuery(string text, List<KeyValuePair<string, int>> clauses)
            {
                // a leading WITH defines common table expressions; the statement proper is the last top-level SELECT after it
                int first = 0;
                if (clauses.Count > 0 && clauses[0].Key == "WITH")
                {
                    // Common table expression bodies sit in parentheses, so the next top-level
                    // SELECT belongs to the main statement.
                    first = clauses.FindIndex(1, c => c.Key == "SELECT");
                    if (first < 0)
                        return;
                }
                clauses = clauses.GetRange(first, clauses.Count - first);
                // An early return leaves SuccessfullyParsed false and From null. This covers a
                // text without clauses, one not starting with SELECT, and one with a second
                // top-level SELECT or WITH.
                if (clauses.Count == 0 || clauses[0].Key != "SELECT" || clauses.FindIndex(1, c => c.Key == "SELECT" || c.Key == "WITH") >= 0)
                    return;

                // Example: for "SELECT a, b FROM t WHERE x", index 0 gives "a, b" and the FROM
                // index gives "t".
                string ClauseText(int index)
                {
                    // keywords with inner white space ("ORDER  BY") are longer than their normalised form
                    int start = clauses[index].Value + KeywordRegex.Match(text, clauses[index].Value).Length;
                    int end = index + 1 < clauses.Count ? clauses[index + 1].Value : text.Length;
                    return text.Substring(start, end - start).Trim();
                }

                int fromIndex = clauses.FindIndex(c => c.Key == "FROM");
                if (fromIndex < 0)
                    return;
                foreach (var clause in clauses)
                {
                    // Statements combined by a set operator have no single FROM to report.
                    if (clause.Key == "UNION" || clause.Key == "EXCEPT" || clause.Key == "INTERSECT")
                        return;
                }

                _select = ClauseText(0);
                From = FirstTableReference(ClauseText(fromIndex));
                // From can be empty, for instance for "SELECT 1 FROM", which marks the query as
                // not parsed.
                SuccessfullyParsed = !string.IsNullOrEmpty(From);
            }

            public bool SuccessfullyParsed { get; }
            public string From { get; }

            public void ExtractUserDefinedAliasesTo(Dictionary<string, string> aliases)
            {
                if (_select == null)
                    throw new LL_BadDatabaseStructure_Exception("The select list of the query could not be read.");

                foreach (string item in SplitTopLevel(_select, ','))
                {
                    // The lazy expression takes everything up to the last " AS alias", so "a + b
                    // AS total" maps total to "a + b". Items without AS are skipped.
                    Match m = Regex.Match(item, @"^(?<expr>.+?)\s+AS\s+(?<alias>""[^""]+""|\[[^\]]+\]|`[^`]+`|[\w$#@]+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
                    if (!m.Success)
                        continue;
                    // The quotes, brackets or backticks around an alias are removed, so "[Total]"
                    // is stored as Total.
                    string alias = m.Groups["alias"].Value.Trim('"', '[', ']', '`');
                    if (!aliases.ContainsKey(alias))
                        aliases.Add(alias, m.Groups["expr"].Value.Trim());
                }
            }

            /// <summary>The first item of a FROM clause without joins; a table alias is dropped, a subquery keeps it.</summary>
            private static string FirstTableReference(string from)
            {
                // SplitTopLevel always returns at least one item, so index 0 exists even for an
                // empty clause.
                string first = SplitTopLevel(from, ',')[0];
                // cut at the first top-level join keyword
                string masked = MaskParentheses(first);
                Match join = JoinRegex.Match(masked);
                if (join.Success)
                    first = first.Substring(0, join.Index);
                first = first.Trim();

                // Example: "(SELECT x FROM y) s" gives "(SELECT x FROM y) AS s", and "(SELECT x
                // FROM y) AS s" stays as it is.
                if (first.StartsWith("("))
                {
                    int end = FindClosing(first);
                    if (end < 0)
                        return null;
                    string alias = first.Substring(end + 1).Trim();
                    alias = Regex.Replace(alias, @"^AS\s+", string.Empty, RegexOptions.IgnoreCase);
                    return string.IsNullOrEmpty(alias) ? first.Substring(0, end + 1) : first.Substring(0, end + 1) + " AS " + alias;
                }

                // "schema.table alias" or "schema.table AS alias": keep the name
                Match name = Regex.Match(first, @"^((""[^""]+""|\[[^\]]+\]|`[^`]+`|[^\s""\[`.]+)(\s*\.\s*(""[^""]+""|\[[^\]]+\]|`[^`]+`|[^\s""\[`.]+))*)", RegexOptions.CultureInvariant);
                return name.Success ? Regex.Replace(name.Value, @"\s*\.\s*", ".") : first;
            }

            /// <summary>
            /// Returns the index of the parenthesis that closes the first opening one, or -1 if it
            /// never closes.
            /// </summary>
            private static int FindClosing(string text)
            {
                int depth = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '(')
                        depth++;
                    else if (text[i] == ')' && --depth == 0)
                        return i;
                }
                return -1;
            }

            /// <summary>Replaces the text inside parentheses by blanks so that searches only see the top level.</summary>
            private static string MaskParentheses(string text)
            {
                // The parentheses themselves are kept and only their contents are blanked, so
                // nested levels are still counted correctly.
                var sb = new StringBuilder(text);
                int depth = 0;
                for (int i = 0; i < sb.Length; i++)
                {
                    char c = sb[i];
                    if (c == '(')
                        depth++;
                    else if (c == ')')
                        depth--;
                    else if (depth > 0)
                        sb[i] = ' ';
                }
                return sb.ToString();
            }

            /// <summary>
            /// Example: "a, f(b, c), 'x,y'" with ',' gives three items, because commas inside
            /// parentheses or quotes do not split.
            /// </summary>
            private static List<string> SplitTopLevel(string text, char separator)
            {
                var result = new List<string>();
                int depth = 0;
                int start = 0;
                char quote = '\0';
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (quote != '\0')
                    {
                        if (c == quote)
                            quote = '\0';
                        continue;
                    }
                    if (c == '\'' || c == '"' || c == '`')
                        quote = c;
                    else if (c == '[')
                        quote = ']';
                    else if (c == '(')
                        depth++;
                    else if (c == ')')
                        depth--;
                    else if (c == separator && depth == 0)
                    {
                        result.Add(text.Substring(start, i - start).Trim());
                        start = i + 1;
                    }
                }
                // The last piece is always added, so a text without separators, even an empty one,
                // gives a single item.
                result.Add(text.Substring(start).Trim());
                return result;
            }
        }
    }
}

// Stand-in for the cloud P&ID services: an OData $filter, parsed and tested on entities. It takes what the OData client
// writes: and, eq, ne, startswith, paths (Tag, Drawings/Id), any over a collection (Drawings/any(y:y/Id eq '1')),
// string, number and null literals and parentheses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PlantCloudService
{
    /// <summary>
    /// Splits the text into tokens, parses them by recursive descent into nested delegates, and
    /// runs the result on each entity in Matches. Unlike standard OData, it has no or, not, gt, ge,
    /// lt, le or arithmetic, and it reads true and false as property paths rather than literals.
    /// </summary>
    public class ODataFilter
    {
        private static readonly Regex s_token = new Regex(@"\s*('(?:[^']|'')*'|-?\d+(?:\.\d+)?|[A-Za-z_][A-Za-z0-9_.]*|[()/,:])");
        private readonly List<string> m_tokens = new List<string>();
        private int m_at;
        private readonly Func<JObject, Dictionary<string, JToken>, bool> m_test;

        public ODataFilter(string text)
        {
            for (var at = 0; at < text.Length;)
            {
                var match = s_token.Match(text, at);
                if (!match.Success || match.Index != at || match.Length == 0)
                {
                    if (text.Substring(at).Trim().Length == 0)
                    {
                        break;
                    }
                    throw new FormatException("Bad $filter at: " + text.Substring(at));
                }
                m_tokens.Add(match.Value.Trim());
                at += match.Length;
            }
            var test = And();
            if (m_at != m_tokens.Count)
            {
                throw new FormatException("Bad $filter near: " + m_tokens[m_at]);
            }
            m_test = (entity, variables) => Truth(test(entity, variables));
        }

        public bool Matches(JObject entity) => m_test(entity, new Dictionary<string, JToken>());

        private delegate JToken Node(JObject entity, Dictionary<string, JToken> variables);

        private string Peek => m_at < m_tokens.Count ? m_tokens[m_at] : null;

        private string Next() => m_tokens[m_at++];

        private void Expect(string token)
        {
            if (Peek != token)
            {
                throw new FormatException($"Expected {token} in $filter, found {Peek ?? "the end"}");
            }
            m_at++;
        }

        private Node And()
        {
            var left = Comparison();
            while (Peek == "and")
            {
                Next();
                var l = left;
                var r = Comparison();
                left = (e, v) => Truth(l(e, v)) && Truth(r(e, v));
            }
            return left;
        }

        private Node Comparison()
        {
            var left = Primary();
            var op = Peek;
            if (op != "eq" && op != "ne")
            {
                return left;
            }
            Next();
            var right = Primary();
            return (e, v) => (Compare(left(e, v), right(e, v)) == 0) == (op == "eq");
        }

        private Node Primary()
        {
            var token = Next();
            if (token == "(")
            {
                var inner = And();
                Expect(")");
                return inner;
            }
            if (token.StartsWith("'"))
            {
                var text = token.Substring(1, token.Length - 2).Replace("''", "'");
                return (e, v) => text;
            }
            if (char.IsDigit(token[0]) || token[0] == '-')
            {
                var number = double.Parse(token, CultureInfo.InvariantCulture);
                return (e, v) => number;
            }
            switch (token)
            {
                case "null": return (e, v) => JValue.CreateNull();
                case "startswith":
                    Expect("(");
                    var source = And();
                    Expect(",");
                    var prefix = And();
                    Expect(")");
                    return (e, v) =>
                    {
                        var text = (string)source(e, v);
                        var start = (string)prefix(e, v);
                        return text != null && start != null && text.StartsWith(start, StringComparison.Ordinal);
                    };
            }
            return Path(token);
        }

        /// <summary>A member path from the entity (or from a lambda variable), which may end in any(...).</summary>
        private Node Path(string first)
        {
            Node node = (e, v) => v.TryGetValue(first, out var bound) ? bound : e[first];
            while (Peek == "/")
            {
                Next();
                var name = Next();
                var owner = node;
                if (name == "any" && Peek == "(")
                {
                    Next();
                    // Standard OData also allows any() with no lambda, which is true for a
                    // non-empty collection; here that form throws a FormatException, which the
                    // server answers with a 400.
                    var variable = Next();
                    Expect(":");
                    var body = And();
                    Expect(")");
                    node = (e, v) => (owner(e, v) as JArray ?? new JArray()).Any(item => Truth(body(e, new Dictionary<string, JToken>(v) { [variable] = item })));
                    continue;
                }
                node = (e, v) => owner(e, v) is JObject value ? value[name] : null;
            }
            return node;
        }

        private static bool Truth(JToken value) => value != null && value.Type == JTokenType.Boolean && (bool)value;

        /// <summary>Orders two values: numbers by value, else as text; null first.</summary>
        public static int Compare(JToken left, JToken right)
        {
            var l = left == null || left.Type == JTokenType.Null ? null : ((JValue)left).Value;
            var r = right == null || right.Type == JTokenType.Null ? null : ((JValue)right).Value;
            if (l == null || r == null)
            {
                return l == null && r == null ? 0 : l == null ? -1 : 1;
            }
            if (IsNumber(l) && IsNumber(r))
            {
                return Convert.ToDouble(l, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(r, CultureInfo.InvariantCulture));
            }
            return string.CompareOrdinal(Convert.ToString(l, CultureInfo.InvariantCulture), Convert.ToString(r, CultureInfo.InvariantCulture));
        }

        private static bool IsNumber(object value) => value is long || value is int || value is double || value is decimal || value is float;
    }
}

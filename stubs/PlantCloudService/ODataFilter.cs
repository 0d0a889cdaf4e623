// Stand-in for the cloud P&ID services: an OData $filter, parsed and tested on entities. It takes what the OData client
// writes: and, or, not, eq, ne, gt, ge, lt, le, startswith/endswith/contains, paths (Tag, Drawings/Id), any/all over a
// collection (Drawings/any(y:y/Id eq '1')), string, number, true/false/null literals and parentheses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PlantCloudService
{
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
            var test = Or();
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

        private Node Or()
        {
            var left = And();
            while (Peek == "or")
            {
                Next();
                var l = left;
                var r = And();
                left = (e, v) => Truth(l(e, v)) || Truth(r(e, v));
            }
            return left;
        }

        private Node And()
        {
            var left = Not();
            while (Peek == "and")
            {
                Next();
                var l = left;
                var r = Not();
                left = (e, v) => Truth(l(e, v)) && Truth(r(e, v));
            }
            return left;
        }

        private Node Not()
        {
            if (Peek == "not")
            {
                Next();
                var operand = Not();
                return (e, v) => !Truth(operand(e, v));
            }
            return Comparison();
        }

        private Node Comparison()
        {
            var left = Primary();
            var op = Peek;
            if (!new[] { "eq", "ne", "gt", "ge", "lt", "le" }.Contains(op))
            {
                return left;
            }
            Next();
            var right = Primary();
            return (e, v) =>
            {
                var order = Compare(left(e, v), right(e, v));
                switch (op)
                {
                    case "eq": return order == 0;
                    case "ne": return order != 0;
                    case "gt": return order > 0;
                    case "ge": return order >= 0;
                    case "lt": return order < 0;
                    default: return order <= 0;
                }
            };
        }

        private Node Primary()
        {
            var token = Next();
            if (token == "(")
            {
                var inner = Or();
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
                case "true": return (e, v) => true;
                case "false": return (e, v) => false;
                case "null": return (e, v) => JValue.CreateNull();
                case "startswith":
                case "endswith":
                case "contains":
                    Expect("(");
                    var source = Or();
                    Expect(",");
                    var part = Or();
                    Expect(")");
                    return (e, v) =>
                    {
                        var s = (string)source(e, v);
                        var p = (string)part(e, v);
                        return s != null && p != null && (token == "startswith" ? s.StartsWith(p, StringComparison.Ordinal)
                            : token == "endswith" ? s.EndsWith(p, StringComparison.Ordinal) : s.Contains(p));
                    };
            }
            return Path(token);
        }

        /// <summary>A member path from the entity (or from a lambda variable), which may end in any(...) or all(...).</summary>
        private Node Path(string first)
        {
            Node node = (e, v) => v.TryGetValue(first, out var bound) ? bound : e[first];
            while (Peek == "/")
            {
                Next();
                var name = Next();
                var owner = node;
                if ((name == "any" || name == "all") && Peek == "(")
                {
                    Next();
                    if (Peek == ")")
                    {
                        Next();
                        node = (e, v) => owner(e, v) is JArray items && items.Count > 0;
                        continue;
                    }
                    var variable = Next();
                    Expect(":");
                    var body = Or();
                    Expect(")");
                    var any = name == "any";
                    node = (e, v) =>
                    {
                        var items = owner(e, v) as JArray ?? new JArray();
                        Func<JToken, bool> holds = item => Truth(body(e, new Dictionary<string, JToken>(v) { [variable] = item }));
                        return any ? items.Any(holds) : items.All(holds);
                    };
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

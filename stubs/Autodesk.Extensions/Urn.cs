// Stand-in for the maker's extensions library: a URN ("urn:" then colon-separated parts), parsed from its text.
using System;

namespace Autodesk.Extensions
{
    public class Urn
    {
        private readonly string m_text;

        private Urn(string text) { m_text = text; }

        public static Maybe<Urn> TryFromString(string text) =>
            text != null && text.StartsWith("urn:", StringComparison.OrdinalIgnoreCase) && text.Length > 4 && text.IndexOf(' ') < 0
                ? new Urn(text)
                : Maybe.Empty<Urn>();

        public static Urn FromString(string text)
        {
            var urn = TryFromString(text);
            if (!urn.HasValue)
            {
                throw new ArgumentException($"'{text}' is not a URN.", nameof(text));
            }
            return urn.Value;
        }

        public override string ToString() => m_text;
        public override bool Equals(object obj) => obj is Urn other && string.Equals(other.m_text, m_text, StringComparison.Ordinal);
        public override int GetHashCode() => m_text.GetHashCode();
    }
}

// Stand-in for the maker's extensions library: an optional value, and its factory methods.
using System;

namespace Autodesk.Extensions
{
    public struct Maybe<T>
    {
        private readonly T m_value;

        public Maybe(T value)
        {
            m_value = value;
            HasValue = value != null;
        }

        public bool HasValue { get; }
        public bool HasNoValue => !HasValue;
        public T Value => HasValue ? m_value : throw new InvalidOperationException("The Maybe has no value.");

        public static implicit operator Maybe<T>(T value) => new Maybe<T>(value);
    }

    public static class Maybe
    {
        public static Maybe<T> Empty<T>() => default(Maybe<T>);
        public static Maybe<T> Of<T>(T value) => new Maybe<T>(value);
    }
}

// Stand-in for the maker's extensions library: argument checks that throw naming the argument.
using System;

namespace Autodesk.Extensions
{
    public static class Check
    {
        public static void IsNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void IsNotNull<T>(T argument, string name) => IsNotNull((object)argument, name);

        public static void IsNotNullOrWhitespace(string argument, string name)
        {
            IsNotNull(argument, name);
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException("The value is empty or white space.", name);
            }
        }
    }
}

/*
 * Argument guards that throw at once when a precondition fails. Null checks raise
 * ArgumentNullException, value checks raise ArgumentException, and path checks raise the matching
 * not-found exception. Several methods run the null or blank check first.
 */
using System;
using System.IO;

namespace Autodesk.ExtractorUtility
{
    public static class Check
    {
        public static void IsNotNull(object argument, string name)
        {
            if (argument == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Compares with expected.Equals, so boxed values must also match in type: int 1 against
        /// long 1 throws.
        /// </summary>
        public static void AreEqual(object expected, object actual, string message)
        {
            IsNotNull(expected, "expected");
            IsNotNull(actual, "actual");
            if (!expected.Equals(actual))
            {
                throw new ArgumentException(message);
            }
        }

        public static void AreNotEqual(object notExpected, object actual, string message)
        {
            IsNotNull(notExpected, "notExpected");
            IsNotNull(actual, "actual");
            if (notExpected.Equals(actual))
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Null is reported through IsNotNull as ArgumentNullException. Empty or whitespace-only
        /// text gives ArgumentException.
        /// </summary>
        public static void IsNotNullOrWhitespace(string argument, string name)
        {
            IsNotNull(argument, name);
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException("Invalid string argument value.", name);
            }
        }

        public static void IsFalse(bool condition, string name)
        {
            if (condition)
            {
                throw new ArgumentException("Invalid argument.", name);
            }
        }

        public static void IsTrue(bool condition, string name)
        {
            if (!condition)
            {
                throw new ArgumentException("Invalid argument.", name);
            }
        }

        /// <summary>
        /// A blank path fails as an argument error first. A missing directory raises
        /// DirectoryNotFoundException, whose message holds the path but not the parameter name.
        /// </summary>
        public static void DirectoryExists(string path, string name)
        {
            IsNotNullOrWhitespace(path, name);
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Cannot find directory " + path);
            }
        }

        /// <summary>
        /// Sets the path as the exception's FileName, so handlers can read which file was missing.
        /// </summary>
        internal static void FileExists(string path, string name)
        {
            IsNotNullOrWhitespace(path, name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Cannot find the file.", path);
            }
        }
    }
}

/*
 * Empty native-class struct whose AssignFrom takes target and source pointers and does nothing
 * with them.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace std
{
    [NativeCppClass]
    internal struct NativeValue
    {
        [SpecialName]
        public static unsafe void AssignFrom(NativeValue* target, NativeValue* source)
        {
        }
    }
}

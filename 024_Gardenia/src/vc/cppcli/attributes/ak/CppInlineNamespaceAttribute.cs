using System;

namespace vc.cppcli.attributes.ak
{
    /// <summary>Used by C++ modules to specify the name of the inline namespace to emit in their managed metadata</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string inlineNamespace)
        {
        }
    }
}

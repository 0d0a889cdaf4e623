using System;

namespace ATFRevitBroker
{
  /// <summary>
  /// Metadata for command line commands. This lets us know if a command can be interrupted by pressing CTRL-C.
  /// </summary>
  /// <remarks>
  /// The idea is to make it a conscious choice of the developer and test it rather than assume all commands are cancellable.
  /// </remarks>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  internal class CancellableCommandAttribute : Attribute
  {
    /// <summary>
    /// Only classes marked with this attribute opt in to CTRL-C handling.
    /// </summary>
    public CancellableCommandAttribute() { }
  }
}

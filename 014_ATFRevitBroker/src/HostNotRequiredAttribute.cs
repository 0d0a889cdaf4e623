using System;

namespace ATFRevitBroker
{
  /// <summary>
  /// Metadata for command line commands. This lets us know if a command “needs” an RCEHost or not
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  internal class HostNotRequiredAttribute : Attribute
  {
    /// <summary>
    /// Marks a command class that can run without a host process.
    /// </summary>
    public HostNotRequiredAttribute() { }
  }
}

/*
 * An exception reporting a module load failure, with constructors for a message, a message plus
 * inner exception, and serialization.
 */
namespace CrtImplementationDetails {
    [System.Serializable]
    internal class ModuleLoadException : System.Exception
{
/// <summary>
/// Fixed message text describing an exception raised after the primary load failure.
/// </summary>
public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
protected ModuleLoadException ( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base ( info, context )
{
}
public ModuleLoadException ( string message, System.Exception innerException ) : base ( message, innerException )
{
}
public ModuleLoadException ( string message ) : base ( message )
{
}
}
}

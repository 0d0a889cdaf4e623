/*
 * A module load exception that carries a second, nested exception besides the usual inner
 * exception. It keeps the nested exception through serialization and in its text form. ToString
 * fills a fixed template with the type name, message, inner exception and nested exception.
 */
namespace CrtImplementationDetails {
    [System.Serializable]
    internal class ModuleLoadExceptionHandlerException : global::CrtImplementationDetails.ModuleLoadException
{
/// <summary>
/// Placeholders: {0} is the type, {1} the message, {2} the inner exception text and {3} the nested
/// exception text, each wrapped in start and end markers.
/// </summary>
private const string formatString = "\n" + "{0}: {1}" + "\n" + "--- Start of primary exception ---" + "\n" + "{2}" + "\n" + "--- End of primary exception ---" + "\n" + "\n" + "--- Start of nested exception ---" + "\n" + "{3}" + "\n" + "--- End of nested exception ---" + "\n";
System.Exception m_nestedException = default;
/// <summary>
/// 初始化 ModuleLoadExceptionHandlerException 类的新实例。
/// </summary>
protected ModuleLoadExceptionHandlerException ( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base ( info, context )
{
// The "NestedException" key must match the one written in GetObjectData, or the value cannot be
// read back.
this.NestedException = ( ( System.Exception ) ( info.GetValue ( "NestedException", typeof(System.Exception) ) ) );
System.GC.KeepAlive ( this );
}
public ModuleLoadExceptionHandlerException ( string message, System.Exception innerException, System.Exception nestedException ) : base ( message, innerException )
{
NestedException = nestedException;
}
/// <summary>获取或设置此容器异常的抛出和调用序列中的嵌套异常。</summary>
public System.Exception NestedException
{
get
{
return this.m_nestedException;
}
set
{
this.m_nestedException = value;
}
}
public override string ToString ( )
{
string inner;

string nested;

// A null inner exception, nested exception or message leaves its section empty rather than
// breaking the format.
if ( null != ( this.InnerException ) )
{
inner = ( ( this.InnerException.ToString ( ) ) );
}
else
{
inner = string.Empty;
}
if ( null != ( this.NestedException ) )
{

nested = this.NestedException.ToString ( );
}
else
{
nested = string.Empty;
}
var type = this.GetType ( );
string message;
if ( null != ( this.Message ) )
{

message = this.Message;
}
else
{
message = string.Empty;
}
string innerText;
if ( null != ( inner ) )
{

innerText = inner;
}
else
{
innerText = string.Empty;
}
string nestedText;
if ( null != ( nested ) )
{

nestedText = nested;
}
else
{
nestedText = string.Empty;
}
string result = string.Format ( formatString, type, message, innerText, nestedText );
System.GC.KeepAlive ( this );
return result;
}
[System.Security.SecurityCritical]
public override void GetObjectData ( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
{
base.GetObjectData ( info, context );
// Stored as System.Exception so the serialization constructor can read it back by the same key and
// type.
info.AddValue ( "NestedException", this.NestedException, typeof(System.Exception) );
System.GC.KeepAlive ( this );
}
}
}

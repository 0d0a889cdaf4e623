/*
 * Keeps a process-wide stack of EventHandler callbacks and runs them when the current AppDomain
 * unloads or the process exits. The static constructor creates the lock and the single instance,
 * and that instance's constructor subscribes SingletonDomainUnload to both events. AddHandler
 * pushes under the same lock, so registering and running the handlers cannot interleave.
 */
using AddInJournalEngine;

namespace CrtImplementationDetails {
    internal class ModuleUninitializer : System.Collections.Stack
{
static object @lock;
internal static ModuleUninitializer _ModuleUninitializer;
[System.Security.SecuritySafeCritical]
internal void AddHandler ( System.EventHandler handler )
{
bool lockTaken = false;
System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions ( );
try
{
System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions ( );
System.Threading.Monitor.Enter ( ( @lock ), ref lockTaken );
// The handler is prepared before it is pushed, so it is ready to run during unload.
System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate ( ( handler ) );
Push ( handler );
}
finally
{
if ( lockTaken )
{
System.Threading.Monitor.Exit ( ( @lock ) );
}
}
}
[System.Security.SecurityCritical]
static ModuleUninitializer ( )
{
@lock = ( new object() );
_ModuleUninitializer = ( new ModuleUninitializer() );
}
[System.Security.SecuritySafeCritical]
private ModuleUninitializer ( )
{
System.EventHandler handler = SingletonDomainUnload;
System.AppDomain.CurrentDomain.DomainUnload += handler;
System.AppDomain.CurrentDomain.ProcessExit += handler;
}
[System.Runtime.ConstrainedExecution.PrePrepareMethod]
[System.Security.SecurityCritical]
private void SingletonDomainUnload ( object source, System.EventArgs arguments )
{
System.Collections.IEnumerator enumerator;
bool lockTaken = false;
System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions ( );
try
{
System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions ( );
System.Threading.Monitor.Enter ( ( @lock ), ref lockTaken );
enumerator = GetEnumerator ( );
try
{
// A Stack enumerates the most recently pushed item first, so handlers run in reverse order of
// registration. An exception from one handler stops the rest, and the finally blocks still release
// the lock.
while ( enumerator.MoveNext ( ) )
{
( ( System.EventHandler )( enumerator.Current)).Invoke ( source, arguments );
}
}
finally
{
var disposable = enumerator as System.IDisposable;
if ( ! ( disposable == null ) )
{
disposable.Dispose ( );
}
}
}
finally
{
if ( lockTaken )
{
System.Threading.Monitor.Exit ( ( @lock ) );
}
}
}
}
}

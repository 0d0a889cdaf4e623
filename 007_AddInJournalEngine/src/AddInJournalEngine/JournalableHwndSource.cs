/*
 * An HwndSource that records itself in a static name-to-instance table under its window name.
 * Other code can then look it up with Find until it is disposed.
 */
using System.Windows.Interop;

namespace AddInJournalEngine {
    public class JournalableHwndSource : HwndSource
{
string m_name = default;
private static System.Collections.Generic.Dictionary<string, JournalableHwndSource> s_registeredSources = new();
public string Name
{
get
{
return m_name;
}
}
public JournalableHwndSource ( System.Windows.Interop.HwndSourceParameters parameters ) : base ( parameters )
{
bool registered = default;

try
{
var name = parameters.WindowName;
m_name = name;
// A later source with the same name replaces the earlier entry. If anything here throws, the
// finally block disposes the half-built source.
s_registeredSources [ name ] = this;
Disposed += new System.EventHandler ( OnDisposed );
registered = true;
}
finally
{
if ( ! ( registered ) )
{
Dispose ( );
}
}
return;
}
public unsafe static JournalableHwndSource Find ( string name )
{
if ( s_registeredSources.ContainsKey ( ((name)) ) )
{
var source = s_registeredSources [ name ];
// An entry that is null or already disposed is reported as not found, and null is returned.
if ( ! ( s_registeredSources [name] == null ) && ! ( source.IsDisposed ) )
{

return source;
}
}
return null;
}
private void OnDisposed ( object sender, System.EventArgs e )
{
// Removes the entry only while it still refers to this source, so a newer source registered under
// the same name stays registered.
if ( s_registeredSources.TryGetValue ( m_name, out var current ) && ReferenceEquals ( current, this ) )
{
s_registeredSources.Remove ( m_name );
}
System.GC.KeepAlive ( this );
}
}
}

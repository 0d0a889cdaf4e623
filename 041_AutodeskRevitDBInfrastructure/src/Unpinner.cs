using System;

namespace Autodesk.Revit.DB.Infrastructure;

/// <summary>
/// A class for temporarily unpinning an element in Revit.
/// Inherits the <code>IDisposable</code> interface,
/// for use in a <code>using</code> context:
/// </summary>
/// <example>
/// using (new Unpinner(element))
/// {
///   // do something with the element
/// }
/// </example>
internal class Unpinner : IDisposable
{
    /// <summary>
    /// The earlier state is stored so that Dispose restores it instead of always re-pinning; an
    /// element that was unpinned stays unpinned.
    /// </summary>
    private readonly bool m_oldValue;
    private readonly Element m_element;

    /// <summary>
    /// Constructor, records the initial state and unpins the element.
    /// </summary>
    public Unpinner(Element element)
    {
        m_oldValue = element.Pinned;
        m_element = element;
        // Setting Pinned changes the element, so the constructor, and Dispose as well, must run
        // inside an open transaction.
        m_element.Pinned = false;
    }

    /// <summary>
    /// Dispose method, restores the initial pin state of the element.
    /// </summary>
    public void Dispose()
    {
        m_element.Pinned = m_oldValue;
    }
}

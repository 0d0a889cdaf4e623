using System;
using System.Windows;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Revit add-In control base host functionality Interface.
    /// </summary>
    internal interface IControlHost : IDisposable
    {
        /// <summary>
        /// The UIElement attribute of current userControl object
        /// </summary>
        UIElement UIElement { get; }
    }
}

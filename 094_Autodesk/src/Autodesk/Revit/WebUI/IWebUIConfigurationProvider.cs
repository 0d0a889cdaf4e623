/*
 * Abstraction that supplies the base URI for web UI components.
 */
using System.Linq.Expressions;

namespace Autodesk.Revit.WebUI
{
    public interface IWebUIConfigurationProvider
    {
        string GetBaseUri();
    }
}

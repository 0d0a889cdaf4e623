/*
 * Base type for responses. Dispose does nothing unless a subclass overrides it.
 */
namespace PnIDModeler.Web
{
  public abstract class P360Response : System.IDisposable
  {
    public virtual void Dispose()
    {
    }
  }
}

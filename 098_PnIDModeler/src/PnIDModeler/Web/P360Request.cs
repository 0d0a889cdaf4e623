using System.IO;
using System.Net.Http;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace PnIDModeler.Web
{
  /// <summary>
  /// Base for blocking requests to the cloud service; callers use GetResponse, and subclasses
  /// supply GetResponseImpl.
  /// </summary>
  public abstract class P360Request : IDisposable
  {
    /// <summary>
    /// Gets the response for this request.
    /// </summary>
    /// <returns>The response.</returns>
    public abstract P360Response GetResponseImpl();

    protected P360Request()
    {
    }

    public virtual void Dispose()
    {
    }
    /// <summary>
    /// Gets the response for this request.
    /// </summary>
    /// <returns>The response.</returns>
    public P360Response GetResponse()
    {
      // While the host application is closing, no request is made and callers receive null, so
      // they must handle a null response.
      if (ClientApp.HostApp != null && ClientApp.HostApp.IsAppClosing())
      {
        return null;
      }

      return GetResponseImpl();
    }

    internal void EnsureSuccess(HttpResponseMessage message)
    {
      if (!message.IsSuccessStatusCode)
      {
        throw new P360WebResponseException(message);
      }
    }

    public static T GetObjectFromResponse<T>(WebResponse response)
    {
      using (var stream = response.GetResponseStream())
      {
        using (StreamReader reader = new StreamReader(stream))
        {
          string str = reader.ReadToEnd().TrimEnd();
          return GetObjectFromString<T>(str);
        }
      }
    }

    /// <summary>
    /// Converts a JSON string into an object.
    /// </summary>
    /// <typeparam name="T">The type of the object to deserialize to.</typeparam>
    /// <param name="str">The string to be converted.</param>
    /// <returns></returns>
    public static T GetObjectFromString<T>(string str)
    {
      // == Skip deserializing errors.
      JsonSerializerSettings setting = new JsonSerializerSettings();
      // Every deserialization error is marked handled, so bad members are skipped and a partly
      // filled object, or default(T), is returned instead of an exception.
      setting.Error = (object o, Newtonsoft.Json.Serialization.ErrorEventArgs arg) =>
      {
        arg.ErrorContext.Handled = true;
      };
      return JsonConvert.DeserializeObject<T>(str, setting);
    }
  }
}

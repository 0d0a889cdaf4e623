using System;
using System.Text;
using ATFRevitGrpcInterface;

namespace ATFRevitBroker
{
  /// <summary>
  /// Implements the interface in ATFRevitGrpcInterface
  /// </summary>
  public class RceHostMessaging : IRceHostToBroker
  {
    #region IRceHostToBroker Implementation
    /// <inheritdoc/>>
    public void ReportProgress(string message, ProgressStyle progressStyle)
    {
      using (TextColor.Yellow)
      {
        Report(message, progressStyle, Console.Out);
      }
    }
    /// <inheritdoc/>>
    public void ReportError(string message, ProgressStyle progressStyle)
    {
      using (TextColor.Red)
      {
        Report(message, progressStyle, Console.Error);
      }
    }
    #endregion

    private static void Report(string message, ProgressStyle progressStyle, System.IO.TextWriter writer)
    {
      // Quiet sends nothing. Base64 encodes the UTF-8 bytes, so "é" becomes "w6k=". Any other value
      // prints plain text.
      switch (progressStyle)
      {
        case ProgressStyle.Quiet:
          return;
        case ProgressStyle.Base64:
          var bytes = Encoding.UTF8.GetBytes(message);
          message = Convert.ToBase64String(bytes);
          break;
        default: // ProgressStyle.UTF8
          break;
      }
      // The console is set to UTF-8 before each write, so non-ASCII text comes out correctly.
      Console.OutputEncoding = Encoding.UTF8;
      writer.WriteLine(message);
    }
  }
}

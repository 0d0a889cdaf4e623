/*
 * Wraps a gRPC client for the RCE host behind plain synchronous methods, so callers pass strings,
 * flags and Guids instead of building request messages. The constructor builds one channel whose
 * HTTP connections run over a local named pipe rather than TCP, because a SocketsHttpHandler
 * connect callback opens the pipe for each connection the channel needs. Every public method packs
 * its arguments into the matching request message, makes a blocking call on the one shared client,
 * and returns either nothing or the reply's value. Errors from the host or the transport reach the
 * caller as the exceptions Grpc.Core raises.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using ATFRevitGrpcInterface;
using Grpc.Core;
using Grpc.Net.Client;
using GrpcConnectors.Generated;

namespace ATFRevitBroker
{
  /// <summary>
  /// This class "hides" the grpc aspect to the command handlers.
  /// </summary>
  internal sealed class RceConnectorProxy
  {
    internal RceConnectorProxy()
    {
      // Building the channel does not open the pipe; the first call on the client triggers the
      // connect callback.
      var channel = CreateChannel();
      Channel = new GrpcRceConnector.GrpcRceConnectorClient(channel);
    }

    /// <summary>
    /// Encapsulates grpc communications with the RceHost
    /// </summary>
    private sealed class NamedPipesConnectionFactory
    {
      private readonly string _pipeName;

      /// <param name="pipeName">The name of the pipe to connect, see Channels.Common.Pipe </param>
      public NamedPipesConnectionFactory(string pipeName)
      {
        _pipeName = pipeName;
      }

      /// <summary>
      /// Serves as the handler's ConnectCallback, so it runs for each new HTTP/2 connection; the
      /// context argument is ignored because the target is always the configured pipe.
      /// </summary>
      public async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext _,
        CancellationToken cancellationToken = default)
      {
        // "." means the local machine. Anonymous impersonation means the host does not get the
        // broker's identity.
        // Outside Windows a pipe is a Unix socket file, whose name can't hold the pipe name's '/'.
        var pipeName = OperatingSystem.IsWindows() ? _pipeName : _pipeName.Replace('/', '_');
        var clientStream = new NamedPipeClientStream(".", pipeName,
          PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous,
          TokenImpersonationLevel.Anonymous);
        try
        {
          // The handler's cancellation token stops the wait for the pipe server to accept.
          await clientStream.ConnectAsync(cancellationToken).ConfigureAwait(false);
          return clientStream;
        }
        catch
        {
          // A failed or cancelled connect disposes the pipe client before rethrowing, so no
          // unconnected stream is left open.
          await clientStream.DisposeAsync();
          throw;
        }
      }
    }

    private GrpcChannel CreateChannel()
    {
      var connectionFactory = new NamedPipesConnectionFactory(Common.Pipe);
      // The connect callback replaces the socket connection, so requests reach the host through
      // the pipe whatever host name the address holds.
      var socketsHttpHandler = new SocketsHttpHandler
      {
        ConnectCallback = connectionFactory.ConnectAsync,
        // Disable system proxy and use direct connection
        UseProxy = false
      };
      var options = new GrpcChannelOptions
      {
        HttpHandler = socketsHttpHandler,
      };

      // The address still sets the scheme and request URIs for HTTP/2, while the bytes travel over
      // the stream the callback returns.
      return GrpcChannel.ForAddress(Common.Address, options);
    }

    /// <summary>
    /// One client for the proxy's lifetime; every method below shares it and its channel.
    /// </summary>
    private GrpcRceConnector.GrpcRceConnectorClient Channel { get; }

    //
    // Methods that map (in a generic kind of way) to what's defined in ATFRevitRCEHost.
    // Most names are the same, but can be different when it simplifies things
    // 
    public HostBrokerReply Ping()
    {
      // The deadline is 2000 seconds from now; if the host has not replied by then, the call fails
      // with a deadline-exceeded RpcException. The null sends no extra headers.
      return Channel.Ping(new VoidArg(), null, DateTime.UtcNow.AddSeconds(2000));
    }

    public void SetBrokerProcessId(int pid)
    {
      Channel.SetBrokerProcessId(new IntArg { Value = pid });
    }

    /// <summary>
    /// Blocks until the host replies and returns the string carried in the reply.
    /// </summary>
    public string GetHostVersion() => Channel.GetHostVersion(new VoidArg()).Value;

    public void GetRevitVersions(string xmlFileName)
    {
      Channel.GetRevitVersions(new StringArg { Value = xmlFileName });
    }

    public ProgressStyle SetProgress(ProgressStyle progressStyle)
    {
      // Returns the progress style carried in the host's reply, not the one passed in.
      return Channel.SetProgress(new ProgressStyleInOut { Value = progressStyle }).Value;
    }

    public void OpenRevitFile(string fileName)
    {
      Channel.OpenRevitFile(new StringArg { Value = fileName });
    }

    public void SaveRevitFile(string fileName, string savedFileName)
    {
      Channel.SaveRevitFile(new StringStringArg { Value1 = fileName, Value2 = savedFileName });
    }

    public void Available3DViews(string revitFileName, string xmlFileName)
    {
      Channel.Available3DViews(new StringStringArg { Value1 = revitFileName, Value2 = xmlFileName });
    }

    public void SetExcludedCategories(string revitFileName, string excludedCategoriesFileName, string viewId)
    {
      Channel.SetExcludedCategories(new StringStringStringArg
      {
        Value1 = revitFileName,
        Value2 = excludedCategoriesFileName,
        Value3 = viewId
      });
    }

    public void Create3DView(string revitFileName, string viewName)
    {
      Channel.Create3DView(new StringStringArg { Value1 = revitFileName, Value2 = viewName });
    }

    public void CreateImage(string revitFileName, string jpgName, string viewId)
    {
      Channel.CreateImage(new StringStringStringArg
      {
        Value1 = revitFileName,
        Value2 = jpgName,
        Value3 = viewId
      });
    }

    public bool Translate(string revitFileName, string outputFileName, string viewId, string atfMajorVersion)
    {
      // The returned bool is the host's reply value; a failed call throws instead of returning
      // false.
      return Channel.Translate(new FourStringArg
      {
        Value1 = revitFileName,
        Value2 = outputFileName,
        // A message's string is never null: no view is an empty id.
        Value3 = viewId ?? string.Empty,
        Value4 = atfMajorVersion
      }).Value;
    }
    public bool IncrementalTranslate(string revitFileName, string outputFileName, string viewId, string snapshotStreamFileName, string serializedServiceSettingsFileName, string atfMajorVersion)
    {
      // Same null handling for viewId as in Translate, for the same reason.
      return Channel.IncrementalTranslate(new SixStringArg
      {
        Value1 = revitFileName,
        Value2 = outputFileName,
        Value3 = viewId ?? string.Empty,
        Value4 = snapshotStreamFileName,
        Value5 = serializedServiceSettingsFileName,
        Value6 = atfMajorVersion
      }).Value;
    }
    public void CloseRevitFile(string fileName)
    {
      Channel.CloseRevitFile(new StringArg { Value = fileName });
    }

    public void CreateRvtFile(string revitFileName, string atfzFileName, string templateFileName, bool useMetricUnits, DirectShapeCreationMode directShapeCreationMode, Guid markerGuid)
    {
      // The marker Guid goes as text in "B" format: 32 hex digits in hyphenated groups within
      // braces, 38 characters in all.
      Channel.CreateRvtFile(new CreateRvtFileArg
      {
        RevitFileName = revitFileName,
        AtfzFileName = atfzFileName,
        TemplateFileName = templateFileName,
        UseMetricUnits = useMetricUnits,
        DirectShapeCreationMode = directShapeCreationMode,
        MarkerGuid = markerGuid.ToString("B"),
      });
    }

    public void UpdateRvtFile(string revitFileName, string atfzFileName, DirectShapeCreationMode directShapeCreationMode, Guid markerGuid)
    {
      // Sends the marker Guid in the same braced "B" text format as CreateRvtFile.
      Channel.UpdateRvtFile(new UpdateRvtFileArg
      {
        RevitFileName = revitFileName,
        AtfzFileName = atfzFileName,
        DirectShapeCreationMode = directShapeCreationMode,
        MarkerGuid = markerGuid.ToString("B"),
      });
    }

    public void CreateRfaFile(string outputFileName, string cadFileName, string optionsFileName, bool metricUnits)
    {
      Channel.CreateRfaFile(new CreateRfaFileArg
      {
        OutputFileName = outputFileName,
        CadFileName = cadFileName,
        OptionsFileName = optionsFileName,
        MetricUnits = metricUnits
      });
    }

    public void ExtractTranslationInfo(string revitFileName, string xmlOutputFile, bool needsExpansion)
    {
      Channel.ExtractTranslationInfo(new StringStringBoolArg
      {
        Value1 = revitFileName,
        Value2 = xmlOutputFile,
        Value3 = needsExpansion
      });
    }

    public void CaptureInfo(string fileName, string xmlOutputFileName)
    {
      Channel.CaptureInfo(new StringStringArg { Value1 = fileName, Value2 = xmlOutputFileName });
    }

    public void CaptureViewInfo(string fileName, string xmlFileName, string viewId)
    {
      Channel.CaptureViewInfo(new StringStringStringArg { Value1 = fileName, Value2 = xmlFileName, Value3 = viewId });
    }

    public void CaptureProjectFileInfo(string revitFileName, string xmlFileName)
    {
      Channel.CaptureProjectFileInfo(new StringStringArg { Value1 = revitFileName, Value2 = xmlFileName });
    }

    public void GetCoordinates(string revitFileName, string xmlFileName)
    {
      Channel.GetCoordinates(new StringStringArg { Value1 = revitFileName, Value2 = xmlFileName });
    }

    public void GetParameters(string revitFileName, string xmlFileName)
    {
      Channel.GetParameters(new StringStringArg { Value1 = revitFileName, Value2 = xmlFileName });
    }

    public void CreateIfcFile(string revitFileName, string ifcFileName, string ifcVersion)
    {
      Channel.CreateIfcFile(new StringStringStringArg { Value1 = revitFileName, Value2 = ifcFileName, Value3 = ifcVersion });
    }

    /// <summary>
    /// Shutdown has a 5 second deadline, so a host that stops without replying makes the call throw
    /// after about that long instead of blocking. default(Metadata) sends no extra headers.
    /// </summary>
    public void Shutdown() => Channel.Shutdown(new VoidArg(), default(Metadata), DateTime.UtcNow.AddSeconds(5));
  }
}

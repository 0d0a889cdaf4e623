/*
 * Keeps the host connection active while a long command runs. The constructor starts a worker
 * that, every PingInterval, calls RceConnectorProxy.Ping and prints each returned StrOut line as
 * progress and each StrErr line as an error, through RceHostMessaging in the given ProgressStyle.
 * Dispose requests cancellation. The loop checks for cancellation only between pings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GrpcConnectors.Generated;
using ATFRevitGrpcInterface;

namespace ATFRevitBroker
{
  /// <summary>
  /// A simple async task that pings the Host while a "long" operation is happening
  /// </summary>
  internal sealed class BackgroundPing : IDisposable
  {
    readonly CancellationTokenSource _cancellationTokenSource;
    readonly Task _backgroundTask;
    readonly RceConnectorProxy _rceConnectorProxy;
    readonly RceHostMessaging _printer;
    readonly ProgressStyle _progressStyle;

    public BackgroundPing(RceConnectorProxy rceConnectorProxy, ProgressStyle progressStyle)
    {
      _rceConnectorProxy = rceConnectorProxy;
      _cancellationTokenSource = new CancellationTokenSource();
      _backgroundTask = Task.Run(BackGroundTask);
      _progressStyle = progressStyle;
      _printer = new RceHostMessaging();
    }

    private void BackGroundTask()
    {
      while (!_cancellationTokenSource.IsCancellationRequested)
      {
        Thread.Sleep(PingInterval);
        var reply = _rceConnectorProxy.Ping();
        // A null reply prints nothing, and the loop goes back to sleep for the next interval.
        if (reply is null)
          continue;
        if (HasStrings(reply.StrOut))
          foreach (var s in reply.StrOut)
            _printer.ReportProgress(s, _progressStyle);
        if (HasStrings(reply.StrErr))
          foreach (var s in reply.StrErr)
            _printer.ReportError(s, _progressStyle);
      }
    }

    /// <summary>
    /// Null and empty lists are treated alike, so a reply with no lines of a kind prints nothing
    /// for it.
    /// </summary>
    private static bool HasStrings(IReadOnlyCollection<string> strings) => strings is not null && strings.Count > 0;

    public void Dispose()
    {
      try
      {
        // Token is a struct, so with ?. it is null only when the source itself is null. In that
        // case this returns early, and the finally still runs but has nothing to dispose.
        if (_cancellationTokenSource?.Token is null)
          return;
        _cancellationTokenSource?.Cancel();
        _backgroundTask?.WaitAsync(_cancellationTokenSource.Token);
      }
      finally
      {
        _cancellationTokenSource?.Dispose();
      }
    }

    // Ping the Host every three seconds
    private static readonly TimeSpan PingInterval = TimeSpan.FromSeconds(3);
  }
}

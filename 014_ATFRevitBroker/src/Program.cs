/*
 * Runs one broker command per process. It parses the arguments, builds the command, applies its
 * cancellability setting, runs it and returns 0. Any failure is printed in red to standard error,
 * and the exception's HResult becomes the exit code.
 */
using System;
using System.ServiceModel;
using ATFRevitBroker.Commands;
using ATFRevitGrpcInterface;
using Grpc.Core;

namespace ATFRevitBroker
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      try
      {
        var process = new CommandLineProcessor(args);
        var command = process.Process();
        command.SetCancellability();
        command.ExecuteCommand();
        return 0;
      }
      catch (FaultException<RceProcessingFault> fault)
      {
        // Both FaultException handlers must come before the CommunicationException handler,
        // because that type is a base class of both.
        using (TextColor.Red)
          Console.Error.WriteLine(fault.Message);
        return fault.HResult;
      }
      catch (FaultException<ExceptionDetail> fault)
      {
        using (TextColor.Red)
          Console.Error.WriteLine($"{fault.Reason}");
        return fault.HResult;
      }
#pragma warning disable CA1508
      catch (CommunicationException exception)
      {
        using (TextColor.Red)
          Console.Error.WriteLine(exception.GetType().Name);
        return exception.HResult;
      }
      catch (TimeoutException exception)
      {
        // This prints the default TimeoutException message instead of the caught exception's text,
        // but it still returns the caught exception's HResult.
        using (TextColor.Red)
          Console.Error.WriteLine(new TimeoutException().Message);
        return exception.HResult;
      }
      catch (RpcException exception)
      {
        using (TextColor.Red)
          Console.Error.WriteLine($"0x{exception.HResult:x}: {exception.StatusCode}: {exception.Status.Detail}");
        return exception.HResult;
      }
      catch (Exception exception)
      {
        using (TextColor.Red)
        {
          // A wrapped exception is reported only by the type name of its inner exception.
          // Otherwise the hex format prints the two's complement, so an HResult of -2146233088
          // shows as 0x80131500, followed by the message.
          if (exception.InnerException is not null)
            Console.Error.WriteLine(exception.InnerException.GetType().Name);
          else
            Console.Error.WriteLine($"0x{exception.HResult:x}: {exception.Message}");
        }
        return exception.HResult;
      }
#pragma warning restore CA1508
    }
  }
}

using System;
using System.Collections.Generic;

using grpc = global::Grpc.Core;

namespace ATFRevitBroker.Commands
{
    // Broker "shutdown" command implementation. Shuts down the RCE host, if it is running.
    //
    [HostNotRequired]
    internal sealed class ShutdownHostCommand : HostCommand
    {
        #region class methods & properties
        /// <summary>
        /// Takes no arguments and does no validation, so shutdown works even when the host is down.
        /// </summary>
        public ShutdownHostCommand(List<string> args) : base(args) { }

        public override void ExecuteCommand()
        {
            Console.WriteLine("Terminating RCE...");

            try
            {
                // A missing or failed host counts as already shut down, so both exception types
                // are swallowed.
                RceProxy.Shutdown();
            }
            catch (System.ServiceModel.EndpointNotFoundException) { } // ok
            catch (grpc.RpcException) { } // ok
        }
        #endregion
    }
}

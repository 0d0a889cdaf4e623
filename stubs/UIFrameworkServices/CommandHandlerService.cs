// Stand-in for the host's UI framework services: runs a host command by its id, as its ribbon button would.
using System;

namespace UIFrameworkServices
{
    public static class CommandHandlerService
    {
        /// <summary>Stand-in plumbing: how the host runs a command and tells whether it may run; the host start sets both.</summary>
        public static Action<string> Invoker { get; set; } = id => throw new InvalidOperationException("The host runs no commands.");
        public static Func<string, bool> CanExecuteHandler { get; set; } = id => false;

        public static void invokeCommandHandler(string commandId) => Invoker(commandId);

        public static bool canExecute(string commandId) => CanExecuteHandler(commandId);
    }
}

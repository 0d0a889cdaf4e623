/*
 * Holds the shared machinery for broker commands: subclasses parse and validate positional
 * arguments and "-name=value" or "/name=value" switches in their constructors through the helpers
 * here, and ExecuteCommand then talks to the host through one lazily created connector proxy.
 * SetCancellability pings the host and registers this process id with it, unless the command type
 * carries HostNotRequired. The progress style chosen by ExtractProgress decides whether
 * ConsoleWriteLine prints plain UTF-8 text, Base64 text, or nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text;

using ATFRevitGrpcInterface;

using grpc = global::Grpc.Core;
using StringComparer = System.StringComparer;

namespace ATFRevitBroker.Commands
{
    // Broker host business logic base class.
    // Each per-verb class (CreateRfaHost etc.) must pass command line arguments
    // through class ctor, validate and construct required items in class ctor.
    // It's assumed all execution-time arguments and options are configured (validated) at that phase
    // and not changed afterwards. It is
    //    stored in properties.
    // Implement "ExecuteCommand" method to do main business logic.
    //
    internal abstract class HostCommand
    {
        #region class methods & properties
        protected Process CurrentProcess { get; } = Process.GetCurrentProcess();

        // option arguments with default values
        protected ProgressStyle m_progressStyle { get; private set; } = ProgressStyle.UTF8;

        protected HostCommand(List<string> args) { Args = args; }

        protected List<string> Args { get; } // command line arguments
        #endregion

        #region protected properties 
        protected RceConnectorProxy RceProxy
        {
            // The proxy is created on first use and reused afterwards, so every call from one
            // command goes through the same instance.
            get { return m_rceConnectorProxy ?? (m_rceConnectorProxy = new RceConnectorProxy()); }
        }

        protected string RevitFileName { get; set; }

        protected void ExtractRevitFileName(string fileName)
        {
            RevitFileName = fileName;
            // The file must exist, but its extension is not checked.
            if (false == File.Exists(RevitFileName))
                throw new System.IO.FileNotFoundException("Cannot find file '" + RevitFileName + "'.");
        }

        protected string OutputFileName { get; set; }

        protected void ExtractOutputFileName(string fileName, string desiredExtension)
        {
            OutputFileName = fileName;
            var extension = System.IO.Path.GetExtension(OutputFileName);
            // Compares the whole extension including its dot, ignoring case: "out.XML" passes
            // against ".xml", while a name with no extension yields an empty string and throws.
            if (false == string.Equals(extension, desiredExtension, StringComparison.OrdinalIgnoreCase))
                throw new System.ArgumentOutOfRangeException("extension", "Expected " + desiredExtension + " extension.");
        }

        protected static void ValidateFileNameExtension(string fileName, HashSet<string> supportedExtensions)
        {
            var extension = Path.GetExtension(fileName);

            // Case sensitivity comes from the comparer of the set the caller passes; the callers
            // shown here all build it with OrdinalIgnoreCase.
            if (!supportedExtensions.Contains(extension))
                throw new System.ArgumentOutOfRangeException("extension", "Expected " + string.Join(", ", supportedExtensions) + " extension.");
        }

        protected void ExtractProgress(IDictionary<string, string> optionals)
        {
            if (optionals.TryGetValue("PROGRESS", out string progress))
            {
                // Values are lower-cased first, so "FALSE" and "Base64" match; any other value,
                // such as "true", "1" or the empty value of a bare "-Progress", selects UTF8.
                progress = progress.ToLower();

                switch (progress)
                {
                    case "0":
                    case "false":
                        m_progressStyle = ProgressStyle.Quiet;
                        break;
                    case "base64":
                        m_progressStyle = ProgressStyle.Base64;
                        break;
                    default: // including true and 1
                        m_progressStyle = ProgressStyle.UTF8;
                        break;
                }
            }
            else // there is no overridden value for Progress
            {
                // Without the switch progress is off, not the property's UTF8 default.
                m_progressStyle = ProgressStyle.Quiet;
            }
        }
        public void CheckServerIsAlive()
        {
            try
            {
                // Any gRPC failure of the ping is reported as an endpoint-not-found error, so
                // callers see one exception type for an unreachable host.
                RceProxy.Ping();
            }
            catch (grpc::RpcException)
            {
                throw new System.ServiceModel.EndpointNotFoundException($"gRPC");
            }
        }

        public void SetCancellability()
        {
            bool hostIsRequired = !System.Attribute.IsDefined(GetType(), typeof(HostNotRequiredAttribute));
            if (hostIsRequired)
            {
                // Validate host is functioning
                CheckServerIsAlive();

                bool isCancellable = System.Attribute.IsDefined(GetType(), typeof(CancellableCommandAttribute));
                // A cancellable command registers this process id with the host; otherwise 0 is
                // sent.
                RceProxy.SetBrokerProcessId(isCancellable ? CurrentProcess.Id : 0);
            }
        }
        #endregion

        #region protected static methods
        protected static IDictionary<string, string> ProcessOptionalArguments(IList<string> args, int startingAt)
        {
            // Keys ignore case and a repeated switch overwrites the earlier one, so "-viewid=5
            // -ViewId=7" yields ViewId = "7". Positional arguments must come before startingAt,
            // since every later argument has to be a switch.
            Dictionary<string, string> optionals = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            for (int i = startingAt; i < args.Count; i++)
            {
                string arg = args[i];

                string left, right;
                ExtractSwitch(arg, out left, out right);

                optionals[left] = right; // the latest will be used
            }

            return optionals;
        }

        protected static void ExtractSwitch(string arg, out string left, out string right)
        {
            arg = arg.Trim();
            if (string.IsNullOrWhiteSpace(arg))
                throw new System.ArgumentOutOfRangeException();

            left = right = null; //< typed strings

            switch (arg[0])
            {
                case '-':
                case '/':
                    arg = arg.Substring(1); //< dash is skipped

                    // Splits on '=' after dropping the leading '-' or '/': "-Metric" gives
                    // ("Metric", ""), "/Guid=abc" gives ("Guid", "abc"), and "-a=b=c" has three
                    // parts and throws.
                    var split = arg.Split('=');
                    switch (split.Length)
                    {
                        case 1: // e.g. "-switch"
                            right = string.Empty;
                            break;
                        case 2: // e.g. "-left=right"
                            right = split[1]; //< typed string
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException("arg", "Command switch must contain single '='.");
                    }

                    left = split[0]; //< typed string
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("arg", "Command switch should start from '-' or '/', not '" + arg[0] + "'.");
            }
        }

        protected static string ExtractViewId(string arg)
        {
            // An empty argument means no view and returns an empty string; otherwise it must be a
            // ViewId switch, and its value, possibly empty, is returned.
            if (string.IsNullOrEmpty(arg))
            {
                return string.Empty;
            }

            ExtractSwitch(arg, out string left, out string right);

            if (false == string.Equals(left, "ViewId", StringComparison.OrdinalIgnoreCase))
                throw new System.ArgumentOutOfRangeException("arg", "'ViewId' expected, not '" + left + "'.");

            return right;
        }
        #endregion

        #region internal methods & properties
        public abstract void ExecuteCommand();
        #endregion

        #region private methods & properties

        /// <summary>
        /// With Quiet nothing is written; with Base64 the UTF-8 bytes are encoded so the reader can
        /// decode any characters.
        /// </summary>
        protected void ConsoleWriteLine(string message)
        {
            switch (m_progressStyle)
            {
                case ProgressStyle.Quiet:
                    return;
                case ProgressStyle.Base64:
                    // For example "Hi" is written as "SGk=".
                    var utf8 = Encoding.UTF8.GetBytes(message);
                    message = Convert.ToBase64String(utf8);
                    break;
            }

            // The console output encoding is set to UTF-8 on every call before writing.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Console.WriteLine(message);
        }

        private RceConnectorProxy m_rceConnectorProxy;
        /// <summary>
        /// Set by subclasses that take a view id; it stays null in those that never assign it.
        /// </summary>
        protected string m_ViewId;
        #endregion
    }
}

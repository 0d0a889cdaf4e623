using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Runtime.Serialization;
using System.Globalization;
using System.Threading;

namespace CrtImplementationDetails
{
    #region class ModuleLoadException

    /// <summary>
    /// Represents any exception that occurs during the loading of a C++/CLI module.
    /// </summary>
    [Serializable()]
    class ModuleLoadException : Exception
    {
        /// <summary>
        /// Constant placed at the beginning of the exception's message if a nested exception is present.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// Constructs a new ModuleLoadException derived from SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info"> SerializationInfo for constructing this exception. </param>
        /// <param name="context"> StreamingContext for constructing this exception. </param>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
           : base(info, context)
        { }

        /// <summary>
        /// Constructs a new ModuleLoadException as a result of some module initialization error or exception.
        /// </summary>
        /// <param name="message">
        /// Message reporting the cause of the primary exception.
        /// </param>
        /// <param name="innerException">
        /// Primary exception that caused the C++ module load to fail.
        /// </param>
        public ModuleLoadException(string message, Exception innerException)
           : base(message, innerException)
        {}

        /// <summary>
        /// Constructs a new ModuleLoadException as a result of some module initialization error.
        /// </summary>
        /// <param name="message"> 
        /// Message reporting the cause of the primary exception.
        /// </param>
        public ModuleLoadException(string message)
           : base(message)
        { }
    } // end class ModuleLoadException

    /// <summary>
    /// Represents ModuleLoadException thrown if an exception or error occurs during module initialization.
    /// The exception or error is referred to as the "primary" exception, and exceptions thrown or errors
    /// encountered by the registered exception handler are referred to as "nested" exceptions.
    /// </summary>
    [Serializable()]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        // Used by ToString to describe the primary and nested exceptions (if any).
        private const string formatString =
                "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---" +
                "\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        /// <summary>
        /// Constructs a new ModuleLoadExceptionHandlerException derived from SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info"> SerializationInfo for constructing this exception. </param>
        /// <param name="context"> StreamingContext for constructing this exception. </param>
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
           : base(info, context)
        {
            // Must read the same key that GetObjectData writes, or deserialization fails.
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Constructs a new ModuleLoadException as a result of some module initialization error or exception.
        /// </summary>
        /// <param name="message">
        /// Message reporting the cause of the primary exception.
        /// </param>
        /// <param name="innerException">
        /// Primary exception that caused the C++/CLI module load to fail.
        /// </param>
        /// <param name="nestedException">
        /// Exception caught when the primary exception is caught.
        /// </param>
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        /// <summary>
        /// Nested exception (or null if no nested exception).
        /// </summary>
        public Exception NestedException { get; set; }

        /// <summary>
        /// Generate a printable report of exception information, including the primary and nested exceptions if any.
        /// </summary>
        /// <returns>
        /// Returns a string containing exception names and messages and stack traces of primary and nested
        /// exceptions if any.
        /// </returns>
        public override string ToString()
        {
            // The inner exception is the primary failure, and the nested exception comes from the
            // handler. Either one may be missing and then prints as an empty string.
            string primaryString = (InnerException != null) ? InnerException.ToString() : String.Empty;
            string nestedString = (NestedException != null) ? NestedException.ToString() : String.Empty;
            // Argument order must match formatString placeholders: {0} is the type, {1} the
            // message, {2} the primary exception and {3} the nested one.
            string s = String.Format(CultureInfo.CurrentCulture, ModuleLoadExceptionHandlerException.formatString,
                                    GetType(), Message != null ? Message : String.Empty,
                                    primaryString != null ? primaryString : String.Empty,
                                    nestedString != null ? nestedString : String.Empty);
            GC.KeepAlive(this);
            return s;
        }

        /// <summary>
        /// Populate SerializationInfo with state of exception; called by Framework when serializing object.
        /// </summary>
        /// <param name="info"> SerializationInfo for exchanging information. </param>
        /// <param name="context"> StreamingContext struct containing additional context
        /// information for this serialization operation.</param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(Exception));
            GC.KeepAlive(this);
        }
    } // end class ModuleLoadExceptionHandlerException
    #endregion class ModuleLoadException

    #region class ModuleUninitializer
    /// <summary>
    /// Uninitializes C++/CLI modules when the application domain unloads or the process exits.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        // Singleton instance for ModuleUninitializer
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        // Lock object
        private static object @lock = new Object();

        /// <summary>
        /// Add an EventHandler delegate to the stack of initializers to be called
        /// when the current application domain exits.
        /// </summary>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            Boolean lockTaken = false;

            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                // Passing lockTaken by ref lets the finally block release the lock only if it was
                // actually acquired, even when an exception interrupts Enter.
                Monitor.Enter(@lock, ref lockTaken);

                // Prepares the handler ahead of time, so shutdown does not need to compile it.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                // Release the lock.
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        /// <summary>
        /// Default constructor hooks event handler to DomainUnload and ProcessExit.
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate is attached to both DomainUnload and ProcessExit, so every pushed
            // handler can run once per event that fires.
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        /// <summary>
        /// Invoke all pushed event handlers in reverse order (opposite of the order in which
        /// they were added) when the application domain begins to exit.
        /// </summary>
        [SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            Boolean lockTaken = false;

            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Take the lock
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);

                // Invoke all handlers in the event stack
                foreach (EventHandler eventHandler in this)
                    eventHandler(source, arguments);
            }
            finally
            {
                // Release the lock
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }
    } // end class ModuleUninitializer

    #endregion class ModuleUninitializer
}

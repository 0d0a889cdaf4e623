using global::System.Threading;
using global::System;
using global::System.Windows.Input;
using global::System.Runtime.CompilerServices;
using global::System.Collections.Generic;
using global::System.Windows.Interop;

namespace AddInJournalEngine
{
    /// <summary>
    /// Holds no state and defines no members beyond a public parameterless constructor.
    /// </summary>
    public class AddInJournalWriter
    {
        public AddInJournalWriter()
        {
        }
    }
}

using System.Collections.Generic;
using Autodesk.UI.Windows.WebOnDesktop.Controls;

namespace UserInterfaceUtility.Framework.ADP
{
    /// <summary>
    /// Turns what an embedded web browser reports into the attributes of an analytics record, so
    /// every add-in that hosts a page reports its browser's start the same way.
    /// </summary>
    public static class AdpUtility
    {
        private const string att_browserInitialized = "Rvt.Attr.BrowserInitialized";
        private const string att_browserInitializationError = "Rvt.Attr.BrowserInitializationError";

        public static IDictionary<string, string> ToAdpDataset(IsBrowerInitializedChangedEventArgs args)
        {
            return new Dictionary<string, string>
            {
                { att_browserInitialized, args.IsBrowserInitialized.ToString() },
            };
        }

        /// <summary>
        /// A failed start reports no initialization and why it failed; an unknown cause is sent
        /// as an empty error.
        /// </summary>
        public static IDictionary<string, string> ToAdpDataset(BrowserInitializationFailedArgs args)
        {
            return new Dictionary<string, string>
            {
                { att_browserInitialized, false.ToString() },
                { att_browserInitializationError, args.Exception?.Message ?? string.Empty },
            };
        }
    }
}

/*
 * Wraps a callback object and hands both the capability check and the invocation to
 * JavaScriptCallbackHelper, passing the same stored object on every call.
 */
using System;
using ModelBrowser.WebView2;

namespace ModelBrowser.Adapters
{
    internal interface IJavaScriptCallbackAdpater
    {
        bool CanExecute { get; }
        void ExecuteAsync(params object[] args);
    }
    internal class Webview2JavaScriptCallbackAdapter : IJavaScriptCallbackAdpater
    {
        private readonly object callback;
        internal Webview2JavaScriptCallbackAdapter(object callback) 
        { 
            // Rejecting null here means CanExecute and ExecuteAsync always pass a non-null
            // callback to the helper.
            this.callback = callback ?? throw new ArgumentNullException();
        }

        #region Public

        public bool CanExecute => JavaScriptCallbackHelper.ImplementsIDispatch(this.callback);
        public void ExecuteAsync(params object[] args) => JavaScriptCallbackHelper.Invoke(this.callback, args);

        #endregion
    }
}

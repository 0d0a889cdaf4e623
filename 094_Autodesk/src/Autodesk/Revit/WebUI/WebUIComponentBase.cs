using System;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.WebUI
{
    /// <summary>
    /// An abstract class that no logic implements that provider common properties 
    /// for the WebUI component instance
    /// </summary>
    public abstract class WebUIComponentBase
    {

        /// <summary>
        /// Gets the friendly name of the WebUI instance.
        /// Usually without any whitespace
        /// </summary>
        public abstract string Name { get; }
        /// <summary>
        /// Gets the string of the WebUI SDK version.
        /// </summary>
        public virtual string Version { get; } = "v1";

        /// <summary>
        /// Gets the file name of the start page file.
        /// Or the name of the file that will be loaded by browser at begining
        /// </summary>
        public virtual string StartPage { get; } = "index.html";

        #region Object Model
        /// <summary>
        /// Always assigned in a constructor before BaseUri is read.
        /// </summary>
        private IWebUIConfigurationProvider ConfigurationProvider { get; set; }

        /// <summary>
        /// Gets or sets the base uri that are going to prepend to the URI provider properties
        /// </summary>
        public virtual string BaseUri { get; set; }
        private void InitBaseUri()
        {
            BaseUri = ConfigurationProvider.GetBaseUri();
        }

        #endregion
        public WebUIComponentBase()
        {
            ConfigurationProvider = new RevitWebUIConfigurationProvider();
            InitBaseUri();
        }

        /// <summary>
        /// A null provider makes InitBaseUri throw, so one must be supplied.
        /// </summary>
        public WebUIComponentBase(IWebUIConfigurationProvider configHelper)
        {
            ConfigurationProvider = configHelper;
            InitBaseUri();
        }

        /// <summary>
        /// Gets the complete URL string of the start page.
        /// This URL contains the base URI, the instance name, 
        /// the string of SDK version and the start page file name.
        /// </summary>
        public virtual string GetUri()
        {
            var uri = String.Empty;
            
            // Returns an empty string when BaseUri is null or not parseable, or when neither file
            // nor web-server handling applies.
            if (Uri.TryCreate(BaseUri, UriKind.RelativeOrAbsolute, out Uri baseUri))
            {
                // determine case 1: if the baseUri is a local file and path
                // determine case 2: if is it a separate functional web pages
                // determine case 3: if is a regular web service, csv-viewer, for example
                bool isLocalFile = false;
                bool isFile = false;
                var notWebServer = false;
                try
                {
                    isLocalFile = baseUri.IsFile;
                    // Segments throws InvalidOperationException for a relative Uri, which is what
                    // marks the not-a-web-server case.
                    var lastSegString = baseUri.Segments.LastOrDefault();
                    if (lastSegString != null)
                    {
                        // if the url end in a HTML or HTM file, treat as case 2
                        if (lastSegString.ToLower().EndsWith(".html") || lastSegString.ToLower().EndsWith(".htm"))
                            isFile = true;
                    }
                }
                // if the Url doesn't match any file or folder pattern
                catch (InvalidOperationException ex)
                {
                    notWebServer = true;
                }

                // case 2
                if (isFile)
                {
                    // Checked before the local-file case, so a file URI ending in .html is used as
                    // given.
                    uri = baseUri.AbsoluteUri;
                }
                // case 1
                else if (isLocalFile)
                {
                    // A path equal to its own directory name, such as a drive root, already ends
                    // with a separator, so StartPage is appended directly.
                    if (String.Compare(Path.GetDirectoryName(BaseUri), BaseUri, true) == 0)
                    {
                        uri = new Uri(baseUri, StartPage).AbsoluteUri;
                    }
                    // if BaseUri is not the root folder
                    else
                    {
                        // A trailing backslash makes the folder the base, so StartPage resolves
                        // inside it rather than replacing the last segment.
                        uri = new Uri(new Uri(string.Format("{0}\\", BaseUri)), StartPage).AbsoluteUri;
                    }
                }

                // case 3
                else if (!notWebServer) 
                {
                    uri = new Uri(baseUri, string.Format("{0}/{1}/{2}", Name, Version, StartPage)).AbsoluteUri;
                }

            }
            return uri;
        }
    }
}

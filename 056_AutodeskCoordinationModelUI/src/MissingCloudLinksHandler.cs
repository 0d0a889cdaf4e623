/*
 * Reloads cloud links that the BIM 360 server reports as missing, then asks for the elements that
 * use them to be redrawn. RequestReload saves the missing sources in a list, and a later TryReload
 * forces each one to reload. TryReload then goes through every document in the set and requests a
 * graphical update for the external data types whose source was reloaded. The list is cleared
 * after each attempt, even when an exception is thrown, so each saved source is tried only once. A
 * static Instance holds one shared handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.CoordinationModelDB;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelUI
{
    internal class MissingCloudLinksHandler
    {
        IList<string> _sources = new List<string>();

        void RefreshGraphicsForLinks(Autodesk.Revit.DB.Document doc, IList<string> links)
        {
            var edts = ExternalDataTypeManager.GetExternalDataTypes(doc, BIM360ExternalDataTypeServer.Id);
            // Keeps the keys of external data types whose DataSource matches a reloaded link; for
            // a document with none, an empty set is passed on.
            var elements =
                edts.Where(e => { return links.Contains(e.Value.DataSource); }).Select(e => { return e.Key; });

            LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(doc, elements.ToHashSet());
        }

        public void RequestReload()
        {
            _sources = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetMissingCloudLinks().ToList();
        }

        public int TryReload(Autodesk.Revit.DB.DocumentSet docs)
        {
            IList<string> completedSources = new List<string>();
            try
            {
                foreach (var s in _sources)
                {
                    var reloaded = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().ForceReloadCloudLink(s);
                    if(reloaded)
                    {
                        completedSources.Add(s);
                    }
                }
                if (completedSources.Count() > 0)
                {
                    using (DocumentSetIteratorForward forwardIterator = new DocumentSetIteratorForward(docs))
                    {
                        while (forwardIterator.MoveNext())
                        {
                            Autodesk.Revit.DB.Document doc = (forwardIterator.Current) as Autodesk.Revit.DB.Document;
                            RefreshGraphicsForLinks(doc, completedSources);                                                       
                        }
                    }
                }

            }
            finally { _sources.Clear(); }

            // Number of sources that reloaded; zero if RequestReload was not called first or
            // nothing reloaded.
            return completedSources.Count();
        }

        public static MissingCloudLinksHandler Instance { get; } = new MissingCloudLinksHandler();
    }
}

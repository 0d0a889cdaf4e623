/*
 * Keeps two separate change-review contexts for each open Revit document: one that mirrors what
 * the web page has selected, and one used by commands that highlight elements. Every read and
 * write of the page map happens under a private lock, while the highlight map is accessed
 * directly. Setting model versions rebuilds the page context, and keeps the added/modified/deleted
 * filter only when the same data source is still selected. Removing a document clears both maps.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Autodesk.LightboxUI.ChangesReview
{
    // Could be used in the future to store different contexts required by implemented commands
    internal class ChangeReviewContexts
    {
        /// <summary>
        /// Guards every access to the page-context map. It is a private object, so code outside
        /// this class cannot take the same lock.
        /// </summary>
        private object lockPageContext = new object();

        // Stores the ChangesContext from a web page for a Revit document
        private Dictionary<Document, ChangesContext> Doc2PageContext { get; } = new Dictionary<Document, ChangesContext>();

        // Stores the ChangesContext used by some Revit commands for a Revit document
        private Dictionary<Document, ChangesContext> Doc2HighlightContext { get; } = new Dictionary<Document, ChangesContext>();

        /// <summary>
        /// Replaces the page context for doc with a new one built from modelVersions, or drops the
        /// entry when modelVersions is null. A null doc does nothing.
        /// </summary>
        internal void SetModelVersionsPageContext(Document doc, JSModelVersions modelVersions)
        {
            lock (lockPageContext)
            {
                if (doc != null)
                {
                    if (modelVersions != null)
                    {
                        JSModelChangesBetweenVersions modelChanges = new JSModelChangesBetweenVersions()
                        {
                            DataSource = modelVersions.DataSource,
                            ReferenceVersion = modelVersions.ReferenceVersion,
                            PreviousVersion = modelVersions.PreviousVersion,
                        };
                        ChangesContext? context = null;
                        // Starts from a filter with all flags false, which is used when there is
                        // no earlier context or the earlier one referred to another data source.
                        ChangesContext.Filter page_filter = new ChangesContext.Filter();
                        // Example: the stored context has data source A. Selecting A again with
                        // other versions keeps its filter, while switching to data source B resets
                        // it.
                        if (Doc2PageContext.TryGetValue(doc, out context))
                        {
                            if (context.ChangesBetweenVersions != null &&
                                context.ChangesBetweenVersions.DataSource == modelChanges.DataSource)
                            {
                                // same file is open in the Changes Review dialog
                                page_filter = context.ChangesFilter;
                            }
                        }
                        // A new context is always created instead of editing the old one, so the
                        // previous selected item and selected objects are reset to their defaults
                        // and its highlight data is not carried over.
                        context = new ChangesContext()
                        {
                            ChangesBetweenVersions = modelChanges,
                            ChangesFilter = page_filter,
                            SelectedModelVersions = modelVersions
                        };
                        Doc2PageContext[doc] = context;
                    }
                    else
                    {
                        Doc2PageContext.Remove(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null doc, or for a document that has no stored page context.
        /// </summary>
        internal ChangesContext? GetPageContext(Document doc)
        {
            if (doc == null)
                return null;

            lock (lockPageContext)
            {
                ChangesContext? pageContext = null;
                if (Doc2PageContext != null)
                {
                    Doc2PageContext.TryGetValue(doc, out pageContext);
                }
                return pageContext;
            }
        }

        internal void SetPageContext(Document doc, ChangesContext context)
        {
            if (doc != null && context != null)
            {
                lock (lockPageContext)
                {
                    Doc2PageContext[doc] = context;
                }
            }
        }

        internal void RemovePageContext(Document doc)
        {
            if(doc != null)
            {
                lock(lockPageContext)
                {
                    Doc2PageContext.Remove(doc);
                }
            }
        }

        /// <summary>
        /// Highlight contexts live in their own map, so setting or removing one leaves the same
        /// document's page context unchanged.
        /// </summary>
        internal void SetHighlightContext(Document doc, ChangesContext context)
        {
            if (doc != null && context != null)
            {
                Doc2HighlightContext[doc] = context;
            }
        }

        internal void RemoveHighlightContext(Document doc)
        {
            if (doc != null)
            {
                Doc2HighlightContext.Remove(doc);
            }
        }

        internal ChangesContext? GetHighlightContext(Document doc)
        {
            ChangesContext? re = null;
            if (doc != null && Doc2HighlightContext != null)
            {
                Doc2HighlightContext.TryGetValue(doc, out re);
            }
            return re;
        }

        /// <summary>
        /// Clears both contexts for the document. The page map is cleared under its lock, like
        /// every other page-map access.
        /// </summary>
        internal void RemoveDocContexts(Document doc)
        {
            if (doc != null)
            {
                Doc2HighlightContext.Remove(doc);

                lock (lockPageContext)
                {
                    Doc2PageContext.Remove(doc);
                }
            }
        }
    }
}

// Stand-in for the host's API: raised as the Transfer Project Standards dialog opens; an add-in offers its own items to transfer.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class TransferringProjectStandardsEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        private readonly Dictionary<Guid, string> m_externalItems = new Dictionary<Guid, string>();

        public TransferringProjectStandardsEventArgs(Document sourceDocument, Document targetDocument)
        {
            SourceDocument = sourceDocument;
            TargetDocument = targetDocument;
        }

        public Document SourceDocument { get; }
        public Document TargetDocument { get; }

        public void SetExternalItems(IDictionary<Guid, string> externalItems)
        {
            foreach (var item in externalItems)
            {
                m_externalItems[item.Key] = item.Value;
            }
        }

        /// <summary>Stand-in plumbing: the items the add-ins offered.</summary>
        public IDictionary<Guid, string> GetExternalItems() => m_externalItems;
    }
}

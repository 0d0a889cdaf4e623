/*
 * Carries an ActiveElement together with two extensions, the GUID of its creation episode and an
 * original element id, and builds one from any ActiveElement, copied field by field.
 */
using System;
using Autodesk.C4R.Model.Client.DataContracts;
using Newtonsoft.Json;
using  Autodesk.C4R.Model.Client;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts
{
    public  class ExtActiveElement : ActiveElement
    {
        /// <summary>
        /// Creates an ExtActiveElement, initializing empty CreationEpisodeGuid 
        /// </summary>
        public ExtActiveElement()
        {
        }
        /// <summary>
        /// Creates an ExtActiveElement, initializing all fields from supplied ActiveElement 
        /// </summary>
        public ExtActiveElement(ActiveElement ae) 
        {
            ElementId = ae.ElementId;
            WorksetId = ae.WorksetId;
            ModificationUserId = ae.ModificationUserId;
            ModifiedAtEpisodeId = ae.ModifiedAtEpisodeId;
            ModelVersion = ae.ModelVersion;
          
            // An extended source hands over its extension fields too; a plain ActiveElement gets
            // Guid.Empty and -1 instead, so IsExtended is false for it.
            ExtActiveElement eae = ae as ExtActiveElement;
            if (eae != null)
            {
                CreationEpisodeGuid = eae.CreationEpisodeGuid;
                OriginalElementId = eae.OriginalElementId;
            }
            else
            {
                CreationEpisodeGuid = Guid.Empty;
                OriginalElementId = -1;
            }

        }

        public Guid CreationEpisodeGuid { get; set; }


        public long OriginalElementId { get; set; } 

        /// <summary>
        /// Determines whether instance contains extensions to ActiveElement
        /// </summary>
        [JsonIgnore]
        public bool IsExtended
        {
            // Only CreationEpisodeGuid decides this; OriginalElementId plays no part, and
            // JsonIgnore keeps the property out of serialized JSON.
            get { return (CreationEpisodeGuid != Guid.Empty); }
        }
    }
}

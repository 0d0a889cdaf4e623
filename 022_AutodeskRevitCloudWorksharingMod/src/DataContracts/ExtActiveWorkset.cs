using System;
using Autodesk.C4R.Model.Client.DataContracts;
using Newtonsoft.Json;
using  Autodesk.C4R.Model.Client;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts
{
    public  class ExtActiveWorkset : ActiveWorkset
    {
        /// <summary>
        /// Creates an ExtActiveWorkset, initializing empty WorksetGuid 
        /// </summary>
        public ExtActiveWorkset()
        {
        }
        /// <summary>
        /// Creates an ExtActiveWorkset, initializing all fields from supplied ActiveWorkset
        /// </summary>
        public ExtActiveWorkset(ActiveWorkset aw) 
        {
            WorksetId = aw.WorksetId;
            IsDeleted = aw.IsDeleted;
            ModifiedAtEpisodeId = aw.ModifiedAtEpisodeId;

            // Unlike ExtActiveElement, the GUID is always reset here, even when the source is
            // already an ExtActiveWorkset, so its WorksetGuid is lost.
            WorksetGuid = Guid.Empty;
        }

        public Guid WorksetGuid { get; set; }


        /// <summary>
        /// Determines whether instance contains extensions to ActiveWorkset
        /// </summary>
        [JsonIgnore]
        public bool IsExtended
        {
            // Kept out of JSON because it is derived from WorksetGuid and carries no data of its
            // own.
            get { return (WorksetGuid != Guid.Empty); }
        }
    }
}

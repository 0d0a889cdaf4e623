// Stand-in for the cloud model service client: a cloud model, the folder and item it is published as, and its users.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class Model
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string LogicalPath { get; set; }
        /// <summary>The URN of the item the model was first published as.</summary>
        public string LineageURN { get; set; }
        /// <summary>The URN of the folder the model is published in.</summary>
        public string ParentURN { get; set; }
        public string[] Users { get; set; } = new string[0];
        /// <summary>When the model was last synchronized, and by whom.</summary>
        public DateTime LastTimeModified { get; set; }
        public string LastUserEdited { get; set; }
    }
}

/*
 * Wraps a C4RModelItem as a folder content node. Its name is the tip version's name, or the
 * display name when the tip has no version, and it always ends in .rvt.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public sealed class ModelResource : FolderContentResource
    {
        #region Properties

        public C4RModelItem Model { get; }

        #endregion

        #region Fields

        /// <summary>
        /// The extension that the helpers below check for and append.
        /// </summary>
        private const string _RevitFileExtension = ".rvt";

        #endregion

        #region Constructors
        public ModelResource(CloudResource parent, C4RModelItem model) : base(parent)
        {
            Model = model;
        }
        #endregion

        #region Methods
        public override string GetId()
        {
            return Model.Id;
        }

        public override string GetName()
        {
            return AppendFileExtensionToModelName(Model.Tip.Version?.Name ?? Model.DisplayName);
        }

        private static bool ModelNameHasFileExtension(string modelName)
        {
            return modelName.EndsWith(_RevitFileExtension, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends .rvt only when it is missing, ignoring case: Tower becomes Tower.rvt, while
        /// Tower.RVT stays as it is.
        /// </summary>
        private static string AppendFileExtensionToModelName(string modelName)
        {
            if (ModelNameHasFileExtension(modelName))
                return modelName;

            return modelName + _RevitFileExtension;
        }
        #endregion
    }
}

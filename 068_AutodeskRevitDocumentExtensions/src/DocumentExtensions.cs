using Autodesk.Revit.DB;

using System;

namespace Autodesk.Revit.DocumentExtensions
{
  public static class DocumentExtensions
  {
    /// <summary>
    /// Classifies by the worksharing central path: no central path means Local, a cloud path Cloud,
    /// a server path SingleUser, and any other central path (such as a file path) falls back to
    /// Local.
    /// </summary>
    public static ModelType GetModelType(this Document document)
    {
      var modelPath = document.GetWorksharingCentralModelPath();
      if (modelPath.Empty)
      {
        return ModelType.Local;
      }

      if (modelPath.CloudPath)
      {
        return ModelType.Cloud;
      }

      if (modelPath.ServerPath)
      {
        return ModelType.SingleUser;
      }

      return ModelType.Local;
    }

    /// <summary>
    /// A document service, as the host's extended API resolves it; null when no add-in registered one.
    /// </summary>
    public static T GetService<T>(this Document document) where T : class
    {
      return document.Application.GetExtendedApiService<T>();
    }

    public static Guid GetProjectGuid(this Document document)
    {
      // Only cloud models carry a project identifier; every other model type yields Guid.Empty.
      var modelType = document.GetModelType();
      switch (modelType)
      {
        case ModelType.Cloud:
          {
            var modelPath = document.GetCloudModelPath();
            return modelPath.GetProjectGUID();
          }
        default:
          return Guid.Empty;
      }
    }

    public static Guid GetModelGuid(this Document document)
    {
      // Local models fall back to the document's CreationGUID, so every document still gets a key
      // for per-model data.
      var modelType = document.GetModelType();
      switch (modelType)
      {
        case ModelType.Cloud:
          {
            var modelPath = document.GetCloudModelPath();
            return modelPath.GetModelGUID();
          }
        case ModelType.SingleUser:
          {
            var modelPath = document.GetWorksharingCentralModelPath();
            return modelPath.GetModelGUID();
          }
        default:
          return document.CreationGUID;
      }
    }
  }
}

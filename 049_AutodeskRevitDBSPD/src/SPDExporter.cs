// The host's scene (SPD) exporter: writes the chosen 3D views of a document, its model elements and its appearance assets (with
// their RPC content, read through RevitAPIInternalAcess) to one scene file that the render service reads. The file is plain JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.Visual;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.SPD
{
    public enum SPDExportStatus
    {
        Succeeded = 0,
        NotInitialized = 1,
        NoView = 2,
    }

    public static class SPDExporter
    {
        private static Document s_document;
        private static string s_version;

        /// <summary>Names the document that the next exports read, and the product version written in the scene.</summary>
        public static void Initialize(Document document, string versionNumber)
        {
            s_document = document;
            s_version = versionNumber;
        }

        /// <summary>
        /// Writes the views to the file. A texture file that an asset names and that is missing is listed in notExportedTexture,
        /// and then every exported view is named in errorViews, one a line: the views render without it.
        /// </summary>
        public static SPDExportStatus Export3dViews(string path, IList<ElementId> viewIds, ref List<string> notExportedTexture, ref string errorViews)
        {
            if (s_document == null)
            {
                return SPDExportStatus.NotInitialized;
            }
            var views = viewIds.Select(s_document.GetElement).OfType<View>().Where(v => v.ViewType == ViewType.ThreeD).ToList();
            if (views.Count == 0 || views.Count != viewIds.Count)
            {
                return SPDExportStatus.NoView;
            }
            var assets = new JArray();
            foreach (var element in s_document.AllElements.OfType<AppearanceAssetElement>())
            {
                var asset = element.GetRenderingAsset();
                var entry = new JObject { ["name"] = asset.Name };
                IntPtr blob = RevitAPIInternalAcess.GetPropertyBlobBuffer(asset, out int size);
                if (blob != IntPtr.Zero)
                {
                    var bytes = new byte[size];
                    Marshal.Copy(blob, bytes, 0, size);
                    Marshal.FreeHGlobal(blob);
                    entry["rpc"] = Convert.ToBase64String(bytes);
                }
                if (element.TexturePath != null)
                {
                    if (File.Exists(element.TexturePath))
                    {
                        entry["texture"] = Convert.ToBase64String(File.ReadAllBytes(element.TexturePath));
                    }
                    else
                    {
                        notExportedTexture.Add(element.TexturePath);
                    }
                }
                assets.Add(entry);
            }
            if (notExportedTexture.Count > 0)
            {
                errorViews = string.Join(Environment.NewLine, views.Select(v => v.Name));
            }
            var scene = new JObject
            {
                ["product"] = s_version,
                ["document"] = s_document.Title,
                ["views"] = new JArray(views.Select(v => new JObject
                {
                    ["name"] = v.Name,
                    ["direction"] = $"{v.ViewDirection.X},{v.ViewDirection.Y},{v.ViewDirection.Z}",
                })),
                ["elements"] = new JArray(s_document.AllElements.Where(e => e.Category != null && !(e is View) && !(e is AppearanceAssetElement))
                    .Select(e => new JObject { ["id"] = e.Id.Value, ["category"] = e.Category.Name, ["name"] = e.Name })),
                ["assets"] = assets,
            };
            File.WriteAllText(path, scene.ToString());
            return SPDExportStatus.Succeeded;
        }
    }
}

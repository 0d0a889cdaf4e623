/*
 * Turns a model-derivative manifest into a flat list of files to fetch, each pairing a cloud urn
 * with a path relative to the manifest's base urn. FindRelevantResources walks each derivative
 * whose output type contains "svf". Its helper collects plain resources, graphics children and
 * graphics items of geometry children, and adds five property-database files beside each plain
 * resource. The folder of those files then becomes a common prefix, which is stripped from every
 * local name of that derivative when all of them contain it. The other public methods look up a
 * model view by name and return its geometry guid or its graphics urn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LightboxCore.Derivatives;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public class DerivativeManifestsUtils
    {
        /// <summary>
        /// Builds the list derivative by derivative, so shortening is decided per derivative: one
        /// derivative's names can be shortened while another's stay full.
        /// </summary>
        public static List<DerivativeResourceInfo> FindRelevantResources(Manifest manifest)
        {
            List<DerivativeResourceInfo> derivatives = new List<DerivativeResourceInfo>();
            // A null manifest or a null derivative list gives an empty list, not null.
            if (manifest?.Derivatives != null)
            {
                // Base urn against which ExtractLocalPath cuts each resource urn into a local
                // path.
                string strProjectBaseUrn = manifest.Urn;

                foreach (Derivative der in manifest.Derivatives)
                {
                    // Receives the folder of the last plain resource seen in this derivative, or
                    // stays null when there was none.
                    string strCommonPath2 = null;
                    // this will give the local path to figure out the real path of every fetched file
                    List<DerivativeResourceInfo> processResult = new List<DerivativeResourceInfo>();
                    FindRelevantResourcesInDerivative(der, strProjectBaseUrn, processResult, out strCommonPath2);

                    // see if paths can be simplified
                    if (processResult.Any() && !string.IsNullOrEmpty(strCommonPath2))
                    {
                        bool bChangeProcessResult = true;
                        int commonPathLen = strCommonPath2.Length;
                        // Shortened entries go into a separate list, so the originals can still be
                        // used whole if any entry fails the check.
                        List<DerivativeResourceInfo> processResultCopy = new List<DerivativeResourceInfo>();
                        foreach (DerivativeResourceInfo derRes in processResult)
                        {
                            // Cuts at the first occurrence anywhere in the name, not only at the
                            // start. Example: common path "/out/0/" and name "/out/0/0.svf" give
                            // pos 0 and keep "0.svf"; "/out/0/objects_ids.json.gz" keeps
                            // "objects_ids.json.gz".
                            int pos = derRes.LocalFileName.IndexOf(strCommonPath2);
                            if (pos > -1)
                            {
                                string localFileName = derRes.LocalFileName.Substring(pos + commonPathLen);
                                processResultCopy.Add(new DerivativeResourceInfo()
                                {
                                    Urn = derRes.Urn,
                                    LocalFileName = localFileName,
                                    ViewableName = derRes.ViewableName
                                });
                            }
                            else
                            {
                                // A single name without the common path, such as a graphics file
                                // under "/out/1/", cancels shortening for the whole derivative, so
                                // names within one derivative stay consistent.
                                bChangeProcessResult = false;
                                break;
                            }
                        }

                        // Either the whole shortened copy or the whole original list is added,
                        // never a mix.
                        if (bChangeProcessResult)
                        {
                            derivatives.AddRange(processResultCopy);
                        }
                        else
                        {
                            derivatives.AddRange(processResult);
                        }
                    }
                    else
                    {
                        derivatives.AddRange(processResult);
                    }
                }
            }

            return derivatives;
        }

        /// <summary>
        /// Appends to results instead of returning a list; the caller passes a fresh list for each
        /// derivative. Children of other roles are ignored. A derivative whose output type lacks
        /// "svf" (case-sensitive) adds nothing and leaves strCommonPath null.
        /// </summary>
        private static void FindRelevantResourcesInDerivative(Derivative der, string strProjectBaseUrn,
            List<DerivativeResourceInfo> results, out string strCommonPath)
        {
            strCommonPath = null;
            if (der.OutputType.Contains("svf") && (der.Children != null))
            {
                foreach (var child in der.Children)
                {
                    switch (child.Role)
                    {
                        case DerivativeItem.DerivativeItemRole.DerivativeResource:
                        {
                            DerivativeResource dr = child as DerivativeResource;
                            if (dr != null)
                            {
                                string localPath = ExtractLocalPath(dr.Urn, strProjectBaseUrn);
                                // A resource whose urn is null yields a null path and is skipped,
                                // along with its property files.
                                if (!string.IsNullOrEmpty(localPath))
                                {
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = dr.Urn,
                                        LocalFileName = localPath
                                    });

                                    // database files are not explicitly added to resource list, but we need them if the resource is an SVF (propDB path is known after scanning for geometry items)
                                    // propertydb entry is a "folder" type entry
                                    string propDBPath = strCommonPath = GetFixedDataFilesPath(localPath);
                                    // The assignment just before also sets strCommonPath to this
                                    // folder, so each plain resource overwrites it and the last
                                    // one wins. The urn prefix is cut the same way from the urn
                                    // itself: for a resource urn ending in "/out/0/0.svf", the
                                    // five property files are fetched from the same urn folder and
                                    // saved under the matching local folder.
                                    string propDBPrefixUrn = GetFixedDataFilesPrefixUrn(dr.Urn);
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = $@"{propDBPrefixUrn}objects_attrs.json.gz",
                                        LocalFileName = $@"{propDBPath}objects_attrs.json.gz"
                                    });
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = $@"{propDBPrefixUrn}objects_vals.json.gz",
                                        LocalFileName = $@"{propDBPath}objects_vals.json.gz"
                                    });
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = $@"{propDBPrefixUrn}objects_avs.json.gz",
                                        LocalFileName = $@"{propDBPath}objects_avs.json.gz"
                                    });
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = $@"{propDBPrefixUrn}objects_offs.json.gz",
                                        LocalFileName = $@"{propDBPath}objects_offs.json.gz"
                                    });
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = $@"{propDBPrefixUrn}objects_ids.json.gz",
                                        LocalFileName = $@"{propDBPath}objects_ids.json.gz"
                                    });
                                }
                            }
                        }
                            break;
                        // Graphics children are added as they are, with no property files and no
                        // viewable name.
                        case DerivativeItem.DerivativeItemRole.Graphics:
                        {
                            var res = child as DerivativeResource;
                            if (res != null)
                            {
                                string localPath = ExtractLocalPath(res.Urn, strProjectBaseUrn);
                                if (!string.IsNullOrEmpty(localPath))
                                {
                                    results.Add(new DerivativeResourceInfo()
                                    {
                                        Urn = res.Urn,
                                        LocalFileName = localPath
                                    });
                                }
                            }
                        }
                            break;
                        // Geometry children hold their own items; only their graphics items are
                        // added, tagged with the geometry's name.
                        case DerivativeItem.DerivativeItemRole.Geometry:
                        {
                            var dg = child as DerivativeGeometry;
                            if (dg != null)
                            {
                                FindRelevantResourcesInDerivativeGeometry(dg, strProjectBaseUrn, results);
                            }
                        }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns everything after the first occurrence of the base urn in urn, or null for a null
        /// urn. Example: base "urn:b" and urn "urn:b/out/0/0.svf" give pos 0 and length 5, so the
        /// result is "/out/0/0.svf". Callers treat a null or empty result as nothing to fetch, and
        /// an empty result comes back when urn ends with the base.
        /// </summary>
        public static string ExtractLocalPath(string urn, string strProjectBaseUrn)
        {
            string tgtLocalPath = null;

            if (urn != null)
            {
                // urn is the entire path from the project base down to the requested file
                // Project base urn is of the form: 'urn:<namespace>:fs.file:vf.<id>?version=1'.
                // The  same applies to each components under 'derivative->children->outputType->properties->name'.
                // The file we want to fetch in the cloud (Viewable Resource) is composed of base urn plus offset.
                // The strProjectBaseUrn is used to help identify where the offset for the Viewable resource actually starts.
                // Everything after the base urn is all that needs to be relative in the local storage data.
                int fileUrnPos = strProjectBaseUrn.Length;
                int posBaseUrn = urn.IndexOf(strProjectBaseUrn);
                tgtLocalPath = urn.Substring(posBaseUrn + fileUrnPos);
            }

            return tgtLocalPath;
        }

        /// <summary>
        /// Keeps the text up to and including the last '/', so "/out/0/0.svf" becomes "/out/0/". A
        /// path without '/' gives an empty string; the property files then keep bare names, and
        /// FindRelevantResources skips shortening because the common path is empty.
        /// </summary>
        private static string GetFixedDataFilesPath(string strPropDBPath)
        {
            string strPropDB = ""; // also useful in DB url scheme
            int posDBPath = strPropDBPath.LastIndexOf('/');
            if (posDBPath > -1)
            {
                // folder name data files path includes final /
                strPropDB = strPropDBPath.Substring(0, (posDBPath + 1));
            }
            return strPropDB;
        }

        /// <summary>
        /// Same cut as GetFixedDataFilesPath, applied to the resource urn, giving the prefix to
        /// which the property file names are appended.
        /// </summary>
        private static string GetFixedDataFilesPrefixUrn(string strPropDBPath)
        {
            string strPropDB = ""; // also useful in DB url scheme
            int posDBPath = strPropDBPath.LastIndexOf('/');
            if (posDBPath > -1)
            {
                // folder name data files path includes final /
                strPropDB = strPropDBPath.Substring(0, (posDBPath + 1));
            }
            return strPropDB;
        }

        /// <summary>
        /// The item role is compared ignoring case, so "Graphics" and "graphics" both count. Items
        /// of other roles, and items whose path comes out null or empty, are skipped.
        /// </summary>
        private static void FindRelevantResourcesInDerivativeGeometry(DerivativeGeometry dg, string strProjectBaseUrn,
            List<DerivativeResourceInfo> results)
        {
            if (dg.Children != null)
            {
                foreach (DerivativeGeometryItem child in dg.Children)
                {
                    if (string.Compare(child.Role, "graphics", true) == 0)
                    {
                        string localPath = ExtractLocalPath(child.Urn, strProjectBaseUrn);
                        if (!string.IsNullOrEmpty(localPath))
                        {
                            results.Add(new DerivativeResourceInfo()
                            {
                                Urn = child.Urn,
                                LocalFileName = localPath,
                                ViewableName = dg.Name
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The name match is exact and case-sensitive. The break leaves only the inner loop, so
        /// later svf derivatives are still searched and a match there replaces an earlier one. The
        /// result is null when no geometry has the name.
        /// </summary>
        public static string GetModelViewGuid(Manifest manifest, string modelViewName)
        {   // get entity GUID, given name of ModelView (DerivativeGeometry in manifest)
            string guid = null;
            if (manifest?.Derivatives != null)
            {
                foreach (var manifestDerivative in manifest.Derivatives)
                {
                    if (manifestDerivative.OutputType.Contains("svf") && manifestDerivative.Children != null)
                    {
                        foreach (var child in manifestDerivative.Children)
                        {
                            if (DerivativeItem.DerivativeItemRole.Geometry == child.Role)
                            {
                                DerivativeGeometry geom = child as DerivativeGeometry;
                                if ((null != geom) && String.Equals(geom.Name, modelViewName))
                                {
                                    guid = geom.Guid;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return guid;
        }

        /// <summary>
        /// Finds the geometry the same way as GetModelViewGuid, then takes the urn of its first
        /// item whose role is exactly "graphics"; unlike FindRelevantResourcesInDerivativeGeometry,
        /// case matters here. If the matched geometry has no such item, the value found so far, or
        /// null, is kept.
        /// </summary>
        public static string GetModelViewSVFUrn(Manifest manifest, string modelViewName)
        {   // get graphics urn, given name of ModelView (DerivativeGeometry in manifest)
            string svfUrn = null;
            if (manifest?.Derivatives != null)
            {
                foreach (var manifestDerivative in manifest.Derivatives)
                {
                    if (manifestDerivative.OutputType.Contains("svf") && manifestDerivative.Children != null)
                    {
                        foreach (var child in manifestDerivative.Children)
                        {
                            if (DerivativeItem.DerivativeItemRole.Geometry == child.Role)
                            {
                                DerivativeGeometry geom = child as DerivativeGeometry;
                                if ((null != geom) && String.Equals(geom.Name, modelViewName))
                                {
                                    DerivativeGeometry derGeom = child as DerivativeGeometry;
                                    foreach (DerivativeGeometryItem sub in derGeom.Children)
                                    {
                                        if (sub.Role == "graphics")
                                        {
                                            svfUrn = sub.Urn;
                                            break;
                                        }
                                    }

                                    // Stops scanning this derivative's children after the first
                                    // geometry with the name, but later derivatives are still
                                    // searched.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return svfUrn;
        }
    }
}

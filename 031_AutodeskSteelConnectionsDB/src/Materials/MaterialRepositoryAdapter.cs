/*
 * Exposes the materials of the Revit project attached to the current Advance Steel CAD database as
 * a read-only repository of Advance Steel Material objects. Read calls first run
 * LoadAllRevitMaterialsFromCurrentProject, which fills the _materials cache once, keyed by
 * Material.Key. Each Revit material is converted by GetASMaterial from its structural asset. A key
 * lookup that misses the cache falls back to FillASMaterialData, which asks Revit for the material
 * mapped to that key. Every write-style member only raises an assertion and leaves the cache
 * untouched.
 */
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.Revit.DB;
using ASDataObjects.AstorBase;
using ASRepository;
using ASRepository.Criteria;
using System.Collections.Generic;
using System.Linq;
using static ASDataObjects.AstorBase.Material;
using Material = ASDataObjects.AstorBase.Material;
using Mat = Autodesk.Revit.DB.Material;
using Document = Autodesk.Revit.DB.Document;
using CADLDatabase = Autodesk.AdvanceSteel.CADLink.Database.Database;


namespace Autodesk.SteelConnectionsDB.Materials
{
    class MaterialRepositoryAdapter : IRepository<Material>
    {
        /// <summary>
        /// Cache keyed by Material.Key and filled only by LoadAllRevitMaterialsFromCurrentProject.
        /// Once it holds any entry it is not rebuilt, and nothing in this class removes entries.
        /// </summary>
        Dictionary<string, Material> _materials = new Dictionary<string, Material>();
        /// <summary>
        /// Asserts on access and always yields null.
        /// </summary>
        public IRepositoryContext Context { get { SCAssert.Assert(false, "who wants this?"); return null; } }

        /// <summary>
        /// Add, AddRange, Remove and RemoveRange assert and return, so the repository contents
        /// depend solely on the attached Revit project.
        /// </summary>
        public void Add(Material entity)
        {
            SCAssert.Assert(false, "we should not add materials through here");
            return;
        }
        public void AddRange(IEnumerable<Material> entity)
        {
            SCAssert.Assert(false, "we should not add materials through here");
            return;
        }
        public void Dispose()
        {
            return;
        }
        public void Remove(Material entity)
        {
            SCAssert.Assert(false, "we should not remove materials through here");
            return;
        }
        public void RemoveRange(IEnumerable<Material> entities)
        {
            SCAssert.Assert(false, "we should not remove materials through here");
            return;
        }
        /// <summary>
        /// Nothing is ever written back, because cached materials are built from Revit data on
        /// read.
        /// </summary>
        public void SaveChanges()
        {
            SCAssert.Assert(false, "there should be nothing to save about this repository ever");
            return;
        }
        /// <summary>
        /// Accepts only a SingleSelByPropValue with a string value naming the Key property. Any
        /// other criteria, or a null value, asserts and returns null.
        /// </summary>
        public Material Select(ISingleSelectCriteria<Material> criteria)
        {
            Material result = null;
            if (criteria is SingleSelByPropValue<Material, string>)
            {
                SingleSelByPropValue<Material, string> pv = criteria as SingleSelByPropValue<Material, string>;
                SCAssert.Assert("Key" == pv.PropName as string, "what are we looking after?");
                if (null != pv.Value)
                {
                    string matKey = pv.Value;
                    // The cache must be loaded before the lookup, otherwise the first call would
                    // always take the slower fallback path.
                    LoadAllRevitMaterialsFromCurrentProject();
                    if (_materials.ContainsKey(matKey))
                    {
                        result = _materials[matKey];
                    }
                    if (null == result)
                    {
                        // The fallback result is not stored in _materials, so repeated misses for
                        // the same key query Revit each time.
                        result = FillASMaterialData(matKey);
                    }
                }
                else
                {
                    SCAssert.Assert(false, "what are we looking after?");
                }
            }
            else
            {
                SCAssert.Assert(false, "complex criteria handling is not impelmented here yet - but is it realy required?");
            }

            return result;
        }
        /// <summary>
        /// A string Key criterion yields at most one material. An int Group criterion yields every
        /// cached material in that group, and SelectAll yields the whole cache. Any other criteria
        /// returns an empty queryable without asserting.
        /// </summary>
        public IQueryable<Material> Select(ICriteria<Material> criteria)
        {
            List<Material> materials = new List<Material>();
            if (criteria is SelByPropValue<Material, string>)
            {
                SelByPropValue<Material, string> pv = criteria as SelByPropValue<Material, string>;
                SCAssert.Assert("Key" == pv.PropName, "what are we looking after?");
                string matKey = pv.Value;
                Material matASrough = null;
                LoadAllRevitMaterialsFromCurrentProject();

                if (_materials.ContainsKey(matKey))
                {
                    matASrough = _materials[matKey];
                }
                if (null == matASrough)
                {
                    matASrough = FillASMaterialData(matKey);
                }
                if (null != matASrough)
                {
                    materials.Add(matASrough);
                }

            }
            else if (criteria is SelByPropValue<Material, int>)
            {
                SelByPropValue<Material, int> pi = criteria as SelByPropValue<Material, int>;
                // Groups come from GetASMaterial: 1 for metal structural assets and 2 for all
                // others.
                SCAssert.Assert("Group" == pi.PropName, "what are we looking after?");
                int propval = pi.Value;
                LoadAllRevitMaterialsFromCurrentProject();
                foreach(Material m in _materials.Values)
                {
                    if(propval == m.Group)
                    {
                        materials.Add(m);
                    }
                }
            }
            else if (criteria is SelectAll<Material>)
            {
                LoadAllRevitMaterialsFromCurrentProject();
                // ToList copies the cache's values, so reordering or trimming the returned list
                // leaves the cache intact, though the Material objects themselves are shared.
                materials = _materials.Values.ToList();
            }
            return materials.AsQueryable<Material>();
        }

        /// <summary>
        /// Resolves a key through Revit's steel mapping to a Revit material element and converts
        /// it. It returns null when there is no current document, the CAD database has no attached
        /// Revit document, or the element is not a Revit Material. The Advance Steel document
        /// handle is disposed on exit.
        /// </summary>
        private Material FillASMaterialData(string matKey)
        {
            Material mat = null;

            using (Autodesk.AdvanceSteel.DocumentManagement.Document ascaddoc = DocumentManager.GetCurrentDocument())
            {
                if (null != ascaddoc)
                {
                    CADLDatabase cadDb = ascaddoc.CurrentCADDatabase as CADLDatabase;
                    SteelAttDocument attrvt = SteelModelManager.Instance.GetAttachments(cadDb);
                    if (attrvt is SteelAttDocument && null != attrvt.RvtDoc)
                    {

                        ElementId matRvtId = Autodesk.Revit.DB.Steel.SteelElementProperties.GetRevitMaterialId(attrvt.RvtDoc, matKey);
                        Element revistMaterialElement = attrvt.RvtDoc.GetElement(matRvtId);
                        if (null == revistMaterialElement)
                        {
                            // When the key maps to no element, the default beam material is used
                            // instead. The returned Material then carries that material's own Key,
                            // which can differ from the requested key.
                            revistMaterialElement = attrvt.RvtDoc.GetElement(attrvt.DefProvider.GetDefaultMaterialId(Autodesk.Revit.DB.Steel.GeomObjectType.beam));
                        }
                        SCAssert.Assert(null != revistMaterialElement, "Coresponding Revit material to AS one could not be found!");

                        if (null != revistMaterialElement && revistMaterialElement is Mat)
                        {
                            mat = GetASMaterial(attrvt.RvtDoc, revistMaterialElement as Mat);
                        }
                    }
                    else
                    {
                        SCAssert.Assert(false, "we are not attached to the cad current database? who asks about material then?");
                    }

                }
            }
            return mat;
        }

        /// <summary>
        /// Returns the cached values when the cache is non-empty. Otherwise it scans every Revit
        /// material id that the default provider lists and returns only the materials it added. If
        /// no Revit document is attached, the cache stays empty, and the next call scans again.
        /// </summary>
        private List<Material> LoadAllRevitMaterialsFromCurrentProject()
        {
            if (_materials.Count > 0)
            {
                return _materials.Values.ToList<Material>();
            }
            List<Material> newmaterials = new List<Material>();
            using (Autodesk.AdvanceSteel.DocumentManagement.Document ascaddoc = DocumentManager.GetCurrentDocument())
            {
                if (null != ascaddoc)
                {
                    CADLDatabase cadDb = ascaddoc.CurrentCADDatabase as CADLDatabase;
                    SteelAttDocument attrvt = SteelModelManager.Instance.GetAttachments(cadDb);
                    if (attrvt is SteelAttDocument && null != attrvt.RvtDoc)
                    {
                        ICollection<ElementId> matids = attrvt.DefProvider.GetAllRevitMaterialIds();
                        foreach (ElementId matid in matids)
                        {
                            // Ids that resolve to something other than a Revit Material are
                            // skipped.
                            Mat m = attrvt.RvtDoc.GetElement(matid) as Mat;
                            if (null != m)
                            {
                                Material mat = GetASMaterial(attrvt.RvtDoc, m);
                                if (null != mat)
                                {
                                    // When several materials share a Key, the first one found is
                                    // kept and the later ones are skipped.
                                    if (!_materials.ContainsKey(mat.Key))
                                    {
                                        _materials.Add(mat.Key, mat);
                                        newmaterials.Add(mat);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return newmaterials;
        }

        /// <summary>
        /// Builds a Material from a Revit material's structural asset. It returns null when the
        /// document, the material, its asset id, the property set element or the asset is missing.
        /// </summary>
        private Material GetASMaterial(Document doc, Mat material)
        {
            if (null == doc || null == material || material.StructuralAssetId == ElementId.InvalidElementId)
            {
                return null;
            }

            PropertySetElement pse = doc.GetElement(material.StructuralAssetId) as PropertySetElement;
            if (null == pse)
            {
                return null;
            }

            StructuralAsset sa = pse.GetStructuralAsset();
            if (null == sa)
            {
                return null;
            }

            Material mat = new Material();
            mat.Group = sa.StructuralAssetClass == Autodesk.Revit.DB.StructuralAssetClass.Metal ? 1 : 2;
            string astorMatKey = Autodesk.Revit.DB.Steel.SteelElementProperties.GetExternalMaterial(doc, material.Id);
            // Without an external Advance Steel key, the Revit element id text serves as the key.
            // For example, an element id of 12345 gives Key "12345".
            if (string.IsNullOrEmpty(astorMatKey))
            {
                mat.Key = material.Id.ToString();
            }
            else
            {
                mat.Key = astorMatKey;
            }

            mat.RunName = material.Name;
            // Revit stores stresses in internal units, so Fu, Fy and E are converted to N/mm².
            mat.Fu = UnitUtils.ConvertFromInternalUnits(sa.MinimumTensileStrength, UnitTypeId.NewtonsPerSquareMillimeter);
            mat.Fy = UnitUtils.ConvertFromInternalUnits(sa.MinimumYieldStress, UnitTypeId.NewtonsPerSquareMillimeter);
            // Only the X component of YoungModulus is taken, so a single modulus is assumed for
            // all directions.
            mat.E = UnitUtils.ConvertFromInternalUnits(sa.YoungModulus.X, UnitTypeId.NewtonsPerSquareMillimeter);
            // Density is first converted to kg/m³. Multiplying by 1E-09 then gives kg/mm³, for
            // example 7850 kg/m³ becomes 7.85E-06.
            mat.weight = UnitUtils.ConvertFromInternalUnits(sa.Density, UnitTypeId.KilogramsPerCubicMeter) * 1E-09;
            mat.HatchPattern = string.Empty;

            return mat;
        }
    }
}

/*
 * Builds FMEElements from Revit objects and tracks which IDs have been produced, so each object
 * yields at most one FMEElement until ElementIDs is cleared. The general overload creates an
 * element and fills it through FMEElement.setFMEElementProps, which calls back into the other
 * overloads for categories, parameter sets and material sets. It returns the element's
 * sub-elements followed by the element. The schema set held here is filled by the caller during
 * the schema pass and read during the data pass.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FMERevitExporter
{

    class FMEElementCreator
    {
        public enum CreatorType
        {
            SchemaType,
            DataType
        };

        private Document document_;
        /// <summary>
        /// Shared by all overloads and nested calls. Dumper clears it between its two passes.
        /// </summary>
        private HashSet<string> elementIDs_;
        private FMEElementSet schemas_;

        public Document CreatorDocument
        {
            set { document_ = value; }
            get { return document_; }
        }

        public HashSet<string> ElementIDs
        {
            set { elementIDs_ = value; }
            get { return elementIDs_; }
        }

        public FMEElementSet Schemas
        {
            set { schemas_ = value; }
            get { return schemas_; }
        }

        public FMEElementCreator(Document document, FMEElementSet schemas = null)
        {
            document_ = document;
            // Without a given set, a fresh one is created, so Schemas starts out non-null.
            if (schemas == null)
            {
                schemas_ = new FMEElementSet();
            }
            else
            {
                schemas_ = schemas;
            }
            elementIDs_ = new HashSet<string>();
        }

        public IEnumerable<FMEElement> createFMEElements(Category category, CreatorType creatorType)
        {
            try
            {
                object cat = category;
                // Categories go through the general overload, so a category already seen is not
                // emitted again.
                return createFMEElements(ref cat, creatorType);
            }
            catch (System.Exception e)
            {
                LogFile.logMessage("Exception from createFMEElements() - Category");
                throw e;
            }
        }

        public IEnumerable<FMEElement> createFMEElements(ParameterSet parameters, CreatorType creatorType)
        {
            try
            {
                List<FMEElement> list = new List<FMEElement>();
                ParameterSetIterator it = parameters.ForwardIterator();
                // Parameters already emitted are skipped by the ID check in the general overload.
                while (it.MoveNext())
                {
                    object param = it.Current;
                    list.AddRange(createFMEElements(ref param, creatorType));
                }
                return list;
            }
            catch (System.Exception e)
            {
                LogFile.logMessage("Exception from createFMEElements() - ParameterSet");
                throw e;
            }
        }

        public IEnumerable<FMEElement> createFMEElements(MaterialSet materials, string materialOwnerType, string materialOwnerID)
        {
            try
            {
                List<FMEElement> list = new List<FMEElement>();
                string materialOwnerPropName = "MaterialId";

                foreach (object material in materials)
                {
                    object o = material;

                    // The key joins the material's ID and the owner's ID. If Utils.getElementID
                    // gives "123" and the owner Id is "456", the key is "123:456", so the same
                    // material on another owner yields a new link.
                    string id = Utils.getElementID(ref o) + ":" + materialOwnerID;

                    if (!elementIDs_.Contains(id))
                    {
                        FMEElement e = new FMEElement();
                        // The type name is "Material." followed by the owner's CLR type name, so
                        // each owner type gets its own CSV.
                        e.FMEElementType = "Material." + materialOwnerType;
                        e.FMEElementID = id;
                        // Each link row carries the owner's Id under a name derived from the owner
                        // type, and the material's Id under MaterialId.
                        e.addProperty(materialOwnerType + "Id", materialOwnerID);

                        object elementId = Utils.getElementPropValue("Id", typeof(ElementId), ref o);
                        e.addProperty(materialOwnerPropName, elementId);

                        elementIDs_.Add(id);

                        list.Add(e);
                    }
                }
                return list;
            }
            catch (System.Exception e)
            {
                LogFile.logMessage("Exception from createFMEElements() - MaterialSet");
                throw e;
            }
        }

        public IEnumerable<FMEElement> createFMEElements(ref object element, CreatorType creatorType)
        {
            try
            {
                List<FMEElement> list = new List<FMEElement>();
                string id = Utils.getElementID(ref element);

                if (!elementIDs_.Contains(id))
                {
                    // The ID is recorded before the properties are filled, so nested calls that
                    // reach the same object again stop here instead of recursing.
                    elementIDs_.Add(id);

                    FMEElement e = new FMEElement();
                    e.FMEElementType = Utils.getFMEElementType(ref element);
                    e.FMEElementID = id;
                    e.setFMEElementProps(element, this, creatorType);

                    // Sub-elements are listed before their owner. In the schema pass, each is
                    // added to the schema set in this order.
                    list.AddRange(e.SubFMEElements);
                    list.Add(e);
                }
                return list;
            }
            catch (System.Exception e)
            {
                LogFile.logMessage("Exception from createFMEElements() - Object");
                throw e;
            }
        }
    }
}

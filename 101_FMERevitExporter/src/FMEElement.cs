/*
 * Holds the property bag of one exported item, filled by reflection over a Revit API object.
 * setFMEElementProps reads each public property of that object. It stores simple values directly
 * and replaces referenced elements and categories by their IDs. Parameter sets, categories and
 * materials become separate sub-elements through the FMEElementCreator, and other nested objects
 * are flattened into prefixed properties by recursion. In schema mode every property name seen is
 * recorded; in data mode the schema for the element's type is consulted and names it lacks are
 * skipped. For a Parameter the stored value is also read according to its storage type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace FMERevitExporter
{
    class FMEElement
    {
        private string fmeElementType_;

        /// <summary>
        /// Keys are property names, possibly prefixed by an enclosing property's name. A stored
        /// null is reported as "&lt;null&gt;" by getProperty.
        /// </summary>
        private Dictionary<string, object> fmeElementProps_;
        private List<FMEElement> subFMEElements_; // Associated sub FMEElements
        
        private string fmeElementID_;

        public string FMEElementType
        {
            get { return fmeElementType_; }
            set { fmeElementType_ = value; }
        }

        public List<FMEElement> SubFMEElements
        {
            get { return subFMEElements_; }
            set { subFMEElements_ = value; }
        }

        public string FMEElementID
        {
            get { return fmeElementID_; }
            set { fmeElementID_ = value; }
        }

        public FMEElement()
        {
            fmeElementProps_ = new Dictionary<string, object>();
            subFMEElements_ = new List<FMEElement>();
            fmeElementType_ = "";
            fmeElementID_ = "";
        }

        /// <summary>
        /// Copies each property of the other element into this one, overwriting entries with the
        /// same name. Values are read through getProperty, so copied nulls arrive as
        /// "&lt;null&gt;".
        /// </summary>
        public void appendFMEElement(ref FMEElement element)
        {
            // Grab all property names of the input element
            IEnumerable<string> propNames = element.getAllPropertyNames();

            // Merge with this FMEElement
            foreach (string propName in propNames)
            {
                fmeElementProps_[propName] = element.getProperty(propName);
            }
        }

        public void addProperty(string name, object prop)
        {
            fmeElementProps_[name] = prop;
        }

        /// <summary>
        /// Three outcomes: null when the name is absent, the string &lt;null&gt; when it is present
        /// with a null value, and otherwise the stored value. Writers rely on the null case to spot
        /// properties an element lacks.
        /// </summary>
        public object getProperty(string name)
        {
            if (fmeElementProps_.ContainsKey(name))
            {
                object o = fmeElementProps_[name];
                if (o == null)
                    return "<null>";
                return fmeElementProps_[name];
            }
            return null;
        }

        public IEnumerable<string> getAllPropertyNames()
        {
            // A live view of the dictionary keys in no guaranteed order; callers sort before using
            // them as columns.
            return fmeElementProps_.Keys.AsEnumerable();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void setFMEElementProps(object element, FMEElementCreator creator, FMEElementCreator.CreatorType creatorType, string propertyPrefix = "")
        {
            StorageType paramStorageType = StorageType.None;
            bool paramHasValue = false;

            // Get Element public members
            System.Type eType = element.GetType();

            // Set only in DataType mode. In schema mode it stays null, and every readable property
            // is taken.
            FMEElement schema = null;
            if (creatorType == FMEElementCreator.CreatorType.DataType)
            {
                schema = creator.Schemas.getSchemaOfFMEElementType(fmeElementType_);
            }

            foreach (var prop in eType.GetProperties())
            {
                string propName = "<unknown name>";
                object propValue = null;
                try
                {
                    // Nested calls pass the outer property's name as prefix with no separator, so
                    // a property Bar found inside property Foo is stored as FooBar.
                    propName = propertyPrefix + prop.Name;

                    // Filter out hypothetical exceptions 
                    ParameterInfo[] index = prop.GetIndexParameters();

                    // In data mode, a name missing from the schema gets an empty value, which the
                    // check further down drops. Parameters, Materials and Definition are exempt
                    // because they feed sub-elements or merged properties rather than columns.
                    if (schema != null && schema.getProperty(propName) == null && propName != "Parameters" &&
                        propName != "Materials" && propName != "Definition")
                    {
                        propValue = "";
                    }
                    else if (prop.CanRead && index.Length == 0)
                    {
                        // Only readable properties without index parameters are fetched. Indexed
                        // or write-only ones are stored as the text <unknown>.
                        propValue = prop.GetValue(element, null);
                    }
                    else
                    {
                        propValue = "<unknown>";
                    }

                }
                catch (System.Reflection.TargetInvocationException)
                {
                    // throws an TargetInvocationException if the item is not present; happened with the new beta
                    propValue = "";
                }

                if (propValue != null)
                {
                    System.Type propType = propValue.GetType();
                    // Booleans become 1 or 0 here. The HasValue check below unboxes to int and
                    // depends on this conversion.
                    if(propValue is bool)
                    {
                        if((bool)propValue == true)
                        {
                            propValue = 1;
                        }
                        else
                        {
                            propValue = 0;
                        }
                    }

                    // Only reference-type objects other than IDs, strings and the Document reach
                    // the branches below; enums, primitives and structs are stored as they are.
                    if (!propType.IsEnum && !propType.IsPrimitive && !propType.IsValueType &&
                        !(propValue is ElementId) && !(propValue is string) && !(propValue is Document))
                        // Fail safes to avoid recursive loops
                    {
                        // A property whose value has the element's own type is dropped, which
                        // stops endless recursion through self-references.
                        if (propType == eType)
                        {
                            propValue = "";
                        }
                        else if (propValue is Category)
                        {
                            // The category's own properties go into separate sub-elements, while
                            // this column keeps only the category's Id.
                            subFMEElements_.AddRange(creator.createFMEElements(propValue as Category, creatorType));

                            // Subelement extraction for category Ids; handled differently via createFMEElements(category parameter) and extracts category Id value as is
                            // and not the Id of the category Id
                            propValue = Utils.getElementPropValue("Id", typeof(ElementId), ref propValue);
                        }
                        else if (propValue is ParameterSet)
                        {
                            // Each parameter becomes its own sub-element. The empty value keeps
                            // Parameters out of the columns.
                            subFMEElements_.AddRange(creator.createFMEElements(propValue as ParameterSet, creatorType));
                            propValue = "";
                        }
                        else if (propValue is MaterialSet)
                        {
                            // An empty material set yields no sub-elements, and the property is
                            // blanked either way.
                            if (!(propValue as MaterialSet).IsEmpty)
                            {
                                // Generate the materials props and subelements.
                                string materialOwnerType = eType.ToString();
                                // Material links carry the owner's full CLR type name and its Id,
                                // so the creator makes one link row per material and owner.
                                string materialOwnerID = Utils.getElementPropValue("Id", typeof(ElementId), ref element).ToString();
                                subFMEElements_.AddRange(creator.createFMEElements(propValue as MaterialSet, materialOwnerType, materialOwnerID));
                            }
                            propValue = "";
                        }
                        else if (propValue is Definition)
                        {
                            // Extract definition
                            // Extract only stuff that is relevant - Don't need prefixes for now.
                            try
                            {
                                // The Definition's properties are merged into this element without
                                // a prefix, so its names sit beside the owner's own.
                                setFMEElementProps(propValue, creator, creatorType);
                                propValue = "";
                            }
                            catch (System.Exception e)
                            {
                                LogFile.logMessage("Exception came from Definiton setFMEElementProps()");
                                throw e;
                            }
                        }
                        else if (propValue is Element)
                        {
                            // Any other Element referenced by a property is stored as its Id
                            // rather than expanded.
                            propValue = Utils.getElementPropValue("Id", typeof(ElementId), ref propValue);
                        }
                        else  // If reaches this, assume a recursive loop for sub- element extraction
                        {
                            // Special setFMEElementProps
                            try
                            {
                                // Remaining objects are flattened into this element, with the
                                // outer property's name as prefix.
                                setFMEElementProps(propValue, creator, creatorType, propName);
                                if (creatorType == FMEElementCreator.CreatorType.SchemaType)
                                {
                                    propValue = "@###!!!###@"; // Marks a schema property that only holds sub-properties
                                }
                                else
                                {
                                    // In data mode the empty value means nothing is stored under
                                    // the outer name, while its prefixed sub-properties are kept.
                                    propValue = "";
                                }
                            }
                            catch (System.Exception e)
                            {
                                LogFile.logMessage("Exception came from sub setFMEElementProps()");
                                throw e;
                            }
                        }
                    }
                }

                // If the element type is a parameter, the 'HasValue' and 'StorageType' must
                // be extracted for later use of casting.
                if (propValue == null || propValue.ToString().Length > 0)
                {
                    // Null values are stored but empty strings are not; this is how the branches
                    // above exclude a property.
                    addProperty(propName, propValue);
                    if (element is Parameter)
                    {
                        if (propName == "HasValue")
                        {
                            // HasValue arrives as the boxed int from the bool conversion, and
                            // StorageType as the enum needed for the value extraction after the
                            // loop.
                            paramHasValue = ((int)propValue == 1);
                        }
                        else if (propName == "StorageType")
                        {
                            paramStorageType = (StorageType)propValue;
                        }
                    }
                }
            }

            // Further extraction of parameter value based on Storage Type known after first pass of processing on
            // all Parameter public members; only extracts value when its present i.e. HasValue == true
            if (element is Parameter)
            {
                Parameter e = element as Parameter;
                if (e != null)
                {
                    string valueStringName = "AsValueString";
                    string valueName = "Value";
                    string valueElementTypeName = "ValueElementType";

                    // Values are read only when HasValue was captured as 1. In data mode that
                    // requires HasValue to be part of the parameter's schema.
                    if (paramHasValue)
                    {
                        // Note: It is very likely that the values will all be nonsensicle if the storage
                        // type is not consistent with the conversion methods and thus the null reference 
                        // handling
                            try
                            {
                                // AsValueString gives the display form, while Value below holds
                                // the raw typed value.
                                addProperty(valueStringName, e.AsValueString());
                            }
                            catch (System.NullReferenceException)
                            {
                                LogFile.logMessage("NullReferenceException getting " + valueStringName + " for " + e.ToString() + ". " + valueStringName + " will be skipped.");
                            }
                            try
                            {
                                object paramValue = null;
                                // Only the four listed storage types yield a Value. For any other
                                // type paramValue stays null, and no Value property is added.
                                if (paramStorageType == StorageType.Double)
                                {
                                    paramValue = e.AsDouble();
                                }
                                else if (paramStorageType == StorageType.ElementId)
                                {
                                    paramValue = e.AsElementId();
                                    // For an ElementId value, the referenced element, if the
                                    // document has it, contributes its CLR type under
                                    // ValueElementType.
                                    Element paramEv = creator.CreatorDocument.GetElement(e.AsElementId());
                                    if (paramEv != null)
                                    {
                                        addProperty(valueElementTypeName, paramEv.GetType());
                                    }
                                }
                                else if (paramStorageType == StorageType.Integer)
                                {
                                    paramValue = e.AsInteger();
                                }
                                else if (paramStorageType == StorageType.String)
                                {
                                    paramValue = e.AsString();
                                }

                                if (paramValue != null)
                                {
                                    addProperty(valueName, paramValue);
                                }
                            }
                            catch (System.NullReferenceException)
                            {
                                LogFile.logMessage("NullReferenceException getting " + valueName + " for " + e.ToString() + ". " + valueName + " will be skipped.");
                        }
                    }
                }
            }
        }
    }
}

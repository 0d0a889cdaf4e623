/*
 * Builds the view model behind a dialog for editing the holes of a bolt pattern. The constructor
 * gathers the pattern's connected elements and numbers them in enumeration order. It then wraps
 * each hole of the bolt in a PartData that carries that element's index, the element's name and an
 * editable HoleData. DoChanges walks Parts, copies each part's HoleData into the bolt's hole
 * definition at that index, writes the definition back, marks the bolt as changed in the document
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UserInterfaceUtility.MVVM;

using Autodesk.AdvanceSteel.DotNetRoots.Units;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Connection;

using UserInterfaceUtility.Framework.Processes;

namespace Autodesk.SteelConnectionsUI
{
    public partial class HoleDefinitionDataUI : ObservableObject
    {
        public String HelpURL { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance, and each new dialog overwrites it with its
        /// own units set.
        /// </summary>
        public static UnitsSet unitsSet;
        private ScrewBoltPattern mBolt;

        /// <summary>
        /// Maps each hole-type enum value, as an int, to its display name; filled by getHoleTypes.
        /// </summary>
        public Dictionary<int, String> HoleTypes { get; private set; }

        private List<PartData> mParts;
        public List<PartData> Parts
        {
            get
            {
                return mParts;
            }
            set { SetProperty(ref mParts, value); }
        }

        private PartData mSelectedPart;
        public PartData SelectedPart
        {
            get
            {
                return mSelectedPart;
            }
            set { SetProperty(ref mSelectedPart, value); }
        }

        private Document mDoc;

        public ICommand CancelCommand { get; private set; }
        public ICommand DoChangesCommand { get; private set; }
        public ICommand HelpCommand { get; private set; }

        public HoleDefinitionDataUI(Document doc, UnitsSet pUnitsSet, BoltPattern pBolt, Autodesk.Revit.ApplicationServices.LanguageType language)
        {
            mDoc = doc;
            unitsSet = pUnitsSet;

            // get hole types
            getHoleTypes();

            if (pBolt is ScrewBoltPattern)
                mBolt = pBolt as ScrewBoltPattern;

            // get connected elements
            Dictionary<int, ObjectId> elements = new Dictionary<int, ObjectId>();
            // Element positions start at 0 in enumeration order, so a part's index is its position
            // among the bolt's connected elements.
            IEnumerable<ObjectId> parts = null;
            pBolt.GetConnectedElements(out parts);
            if (parts != null)
            {
                int i = 0;
                foreach (var part in parts)
                {
                    elements.Add(i, part);
                    i++;
                }
            }

            // get holes per bolt
            ConnectionHoleFeature[] holes;
            mBolt.GetHoles(out holes);
            if (holes != null)
            {
                List<PartData> parts1 = new List<PartData>();
                foreach (var hole in holes)
                {
                    var elem = getElement(hole);
                    string partName = elem?.GetName();
                    // If no connected element matches, FirstOrDefault returns a default pair whose
                    // Key is 0, so that hole is given index 0.
                    var index = elements.FirstOrDefault(xx => xx.Value == elem.GetObjectId()).Key;
                    var partData = new PartData(hole, mBolt, index, partName);
                    parts1.Add(partData);
                }
                Parts = parts1;
            }

            // When the bolt reports no holes, Parts stays null; the null-conditional comparison is
            // then false and nothing is selected.
            if (Parts?.Count > 0)
            {
                SelectedPart = Parts[0];
            }

            // Falls back to the English_USA suffix when the language has no entry in the map.
            if (Autodesk.SteelConnectionsDB.ExtensionMethods.HelpURLMap.ContainsKey(language))
            {
                HelpURL = "http://help.example/rvt-steel-hole-definition-2020-" + SteelConnectionsDB.ExtensionMethods.HelpURLMap[language];
            }
            else
            {
                HelpURL = "http://help.example/rvt-steel-hole-definition-2020-" + SteelConnectionsDB.ExtensionMethods.HelpURLMap[Autodesk.Revit.ApplicationServices.LanguageType.English_USA];
            }

            CancelCommand = new RelayCommand<object>(this.CloseDialog);
            DoChangesCommand = new RelayCommand<object>(this.DoChanges);
            HelpCommand = new RelayCommand<object>(this.Help);
        }

        /// <summary>
        /// Reads one display name per hole-type value from an offset plus the enum value; any
        /// exception is swallowed, which leaves only the entries added before the failure.
        /// </summary>
        private void getHoleTypes()
        {
            try
            {
                HoleTypes = new Dictionary<int, string>();
                var holeTypes = Enum.GetValues(typeof(Autodesk.AdvanceSteel.Contours.Hole.eHoleType));
                foreach (Autodesk.AdvanceSteel.Contours.Hole.eHoleType type in holeTypes)
                {
                    var name = Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess.AstCrtlDb.Instance.readUPS_PRP(13620 + (int)type);
                    HoleTypes.Add((int)type, name);
                }
            }
            catch (Exception)
            {
            }
        }

        public void CloseDialog(object dialog)
        {
            if (dialog is Window)
            {
                (dialog as Window).Close();
            }
        }

        /// <summary>
        /// Does nothing to the model when there is no document, but still closes the window;
        /// otherwise each part's edits are written to the bolt's hole definition at part.Index.
        /// </summary>
        public void DoChanges(object window)
        {
            if (mDoc != null)
            {
                foreach (var part in Parts)
                {
                    var holeDef = mBolt.GetHoleDefinition(part.Index);
                    if (holeDef != null)
                    {
                        holeDef.ChangedByUser = 3;
                        holeDef.HoleType = (Hole.eHoleType)part.HoleData.HoleType;
                        holeDef.HoleDiameter = part.HoleData.HoleDiameter;
                        holeDef.HoleTolerance = part.HoleData.HoleTolerance;

                        // Slotted holes also get slot length and orientation (Direction true means
                        // horizontal). Headed, tapped, extended and angled holes get sink depth,
                        // tapping as 1 or 0, head diameter and angle. Other types keep only the
                        // common fields set above.
                        switch ((Hole.eHoleType)part.HoleData.HoleType)
                        {
                            case Hole.eHoleType.slotted:
                                holeDef.SlotLength = part.HoleData.SlotLength;
                                holeDef.Direction = part.HoleData.Direction ? Hole.eSlottedHoleOrientation.horizontal : Hole.eSlottedHoleOrientation.vertical;
                                break;
                            case Hole.eHoleType.headed:
                            case Hole.eHoleType.tapped:
                            case Hole.eHoleType.extended:
                            case Hole.eHoleType.angled:
                                holeDef.SunkDepth = part.HoleData.SunkDepth;
                                holeDef.Tapping = part.HoleData.Tapping == true ? 1 : 0;
                                holeDef.HeadDiameter = part.HoleData.HeadDiameter;
                                holeDef.Alpha_e = part.HoleData.Alpha_e;
                                break;
                            default:
                                break;
                        }

                        // The modified definition must be written back with SetHoleDefinition,
                        // because editing holeDef alone does not change the bolt.
                        mBolt.SetHoleDefinition(part.Index, holeDef);

                        // Runs once for each part that has a definition, so the same bolt can be
                        // reported as changed several times in one call.
                        SteelModelDynamicUpdater.ElementHardChanged(mDoc, mBolt.GetUniqueId());
                    }
                }
            }
            CloseDialog(window);
        }

        /// <summary>
        /// Ignores its argument and opens HelpURL.
        /// </summary>
        public void Help(object url)
        {
            ProcessUtils.ProcessStart(new System.Diagnostics.ProcessStartInfo(HelpURL));
        }


    }


    /// <summary>
    /// One editable row per hole: the index of the connected element, its name and the hole's
    /// values.
    /// </summary>
    public class PartData : ObservableObject
    {
        public int Index { get; set; }

        private String mName;
        public String Name { get { return mName; } set { SetProperty(ref mName, value); } }

        private HoleData mHoleData;
        public HoleData HoleData { get { return mHoleData; } set { SetProperty(ref mHoleData, value); } }

        private double mHoleTolerance = 0;
        private double mBoltDiameter = 0;

        /// <summary>
        /// Reads tolerance and diameter from the bolt, and builds HoleData only when the feature
        /// has a hole. The tolerance is the excess of the hole over the bolt, for example hole 22
        /// and bolt 20 give 2.
        /// </summary>
        public PartData(ConnectionHoleFeature pHoleFeature, ScrewBoltPattern pBolt, int pIndex, String pName)
        {
            mHoleTolerance = pBolt.HoleTolerance;
            mBoltDiameter = pBolt.ScrewDiameter;
            this.Index = pIndex;
            this.Name = pName;

            if (pHoleFeature.Hole != null)
            {
                // The flag passed to HoleData says whether the bolt is an anchor pattern.
                this.HoleData = new HoleData(pBolt is AnchorPattern)
                {
                    HoleType = (int)pHoleFeature.Hole.Type,
                    BoltDiameter = mBoltDiameter,
                    HoleTolerance = pHoleFeature.Hole.Diameter - mBoltDiameter
                };

                var slottedHole = pHoleFeature.Hole as Autodesk.AdvanceSteel.Contours.SlottedHole;
                if (slottedHole != null)
                {
                    // True means horizontal, matching how DoChanges maps Direction back to an
                    // orientation.
                    this.HoleData.Direction = slottedHole.SlotDirection == SlottedHole.eDirection.horizontal;
                    this.HoleData.SlotLength = slottedHole.SlotLength;
                    this.HoleData.Offset = 0;
                }

                var extendedHole = pHoleFeature.Hole as Autodesk.AdvanceSteel.Contours.ExtendedHole;

                if (extendedHole != null)
                {
                    // A negative sink depth is clamped to 0, so the default further down replaces
                    // it.
                    this.HoleData.SunkDepth = extendedHole.SunkDepth < 0 ? 0 : extendedHole.SunkDepth;
                    this.HoleData.Alpha_e = extendedHole.Alpha_e;
                    this.HoleData.HeadDiameter = extendedHole.HeadDiameter;
                    this.HoleData.Tapping = extendedHole.IsTappingRight;
                }

                if (this.HoleData.HoleType == (int)Hole.eHoleType.angled)
                {
                    //the hole type is selected based on angle value
                    AngleData ag = this.HoleData.getAngleByValue(HoleData.Alpha_e);
                    if (ag != null)
                    {
                        //if the angle read from file is equal to one in the ComboBox we select this angle as current one
                        //else we have the original values read from file
                        this.HoleData.SelectedAngle = ag;
                    }
                }

                // Missing head diameters are derived from the hole diameter. A 22 hole gives 39.6
                // for angled holes (×1.8) and 17.6 for extended holes (×0.8).
                if (this.HoleData.HeadDiameter <= 0 && (this.HoleData.HoleType == (int)Hole.eHoleType.angled))
                    this.HoleData.HeadDiameter = this.HoleData.HoleDiameter * 1.8;
                if (this.HoleData.HeadDiameter <= 0 && (this.HoleData.HoleType == (int)Hole.eHoleType.extended))
                    this.HoleData.HeadDiameter = this.HoleData.HoleDiameter * 0.8;


                // Applies to every hole type: a depth of 0 or less becomes half the feature depth,
                // for example 12 gives 6.
                if (this.HoleData.SunkDepth <= 0)
                    this.HoleData.SunkDepth = pHoleFeature.Depth / 2;
                // Keeps the slot length at least as large as the hole diameter, including for
                // holes that are not slotted.
                if (this.HoleData.SlotLength < this.HoleData.HoleDiameter)
                    this.HoleData.SlotLength = this.HoleData.HoleDiameter;
            }
        }
    }

}

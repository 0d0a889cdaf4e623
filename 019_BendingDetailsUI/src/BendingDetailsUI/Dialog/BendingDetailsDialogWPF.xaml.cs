/*
 * Shows a child window, parented to Revit's main window, for editing bending detail settings. The
 * constructor fills combo boxes, check boxes and offset text boxes from a
 * BendingDetailCustomFieldProperties object and from the document's line styles and dimension
 * types. saveProperties later reads the controls back into a new properties object held in the
 * static m_editedProperties, which callers fetch through getEditedProperties. On load, choices are
 * mapped to combo positions; on save, they are decoded by comparing the selected text with
 * resource strings, while dimension types and line styles are matched by name. Check box handlers
 * enable or disable each dimension group, and the parameter representation choice collapses the
 * by-value-only controls and shifts the layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.UI.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using BendingDetails;
using BendingDetailsUI.Properties;
using ReinforcementUtilities;

namespace BendingDetailsUI.Dialog
{
  /// <summary>
  /// Interaction logic for BendingDetailOptions.xaml
  /// </summary>
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "ToDo")]
  public partial class BendDetailsWPF : ChildWindow
  {
    /// <summary>
    /// Result of the last save. Because it is static, it is shared by every instance of this dialog
    /// and keeps its value after a window closes. It stays null until saveProperties first runs,
    /// and Cancel or Escape leave it as it was.
    /// </summary>
    public static BendingDetailCustomFieldProperties m_editedProperties;

    /// <summary>
    /// Document whose units, line categories and dimension types feed every lookup, format and
    /// parse call in the dialog.
    /// </summary>
    private Document m_doc;
    /// <summary>
    /// Count of live binding validation errors, raised and lowered by Validation_Error;
    /// Confirm_CanExecute allows confirmation only while it is zero.
    /// </summary>
    private int m_errors;
    /// <summary>
    /// Binding source for the main grid, built from the two offset strings; the constructor creates
    /// it and Confirm_Executed replaces it.
    /// </summary>
    private OffsetValidationClass m_offsetValid;

    /// <summary>
    /// While true, adjustControlsPropertiesBasedOnParamsRepresentation skips its growing steps
    /// (margin and height increases) but still performs its shrinking ones, so the layout the
    /// dialog starts with is treated as the expanded one.
    /// </summary>
    private bool m_isInitializingControls = false;

    public BendDetailsWPF(BendingDetailCustomFieldProperties properties, Document document)
    {
      // Must run first so the named controls exist before any init method touches them.
      this.InitializeComponent();

      this.m_doc = document;

      var app = new Autodesk.Revit.UI.UIApplication(m_doc.Application);
      
      // Passes Revit's main window handle to the base ChildWindow as its parent.
      SetParent(app.MainWindowHandle); 

      m_isInitializingControls = true;      

      // Representation settings are filled first because the angular and radial init methods call
      // areParamsShownByValue, which reads the parameters representation combo whose selection is
      // set here.
      initRepresentationProperties(properties);

      initSegLengthDimProperties(properties);

      initAngularDimProperties(properties);

      initRadialDiameterDimProperties(properties);

      m_isInitializingControls = false;

      // Built only after the offset text boxes are filled, since it takes their formatted text;
      // assigning it as the grid's DataContext gives bindings under the grid this object as their
      // source.
      m_offsetValid = new OffsetValidationClass(m_doc, this.textBoxDimOffset.Text, this.textBoxAngularDimOffset.Text);
      this.grid_BendingDetailOption.DataContext = m_offsetValid;

      //Catch "Enter" and "Esc" keypress.
      PreviewKeyDown += new KeyEventHandler(HandleEsc);
    }

    public BendingDetailCustomFieldProperties getEditedProperties()
    {
      // Returns the shared static result, so after a cancelled dialog it holds what an earlier
      // save produced, or null if no save ever ran.
      return m_editedProperties;
    }

    private void initRepresentationProperties(BendingDetailCustomFieldProperties properties)
    {
      // Line styles are matched to the stored Id by name; see fillComboWithLineTypes.
      fillComboWithLineTypes(properties, m_doc);

      //Representation mode of parameters
      this.comboBoxParametersRepresetation.Items.Add(Properties.Resources.string_paramters_values);
      this.comboBoxParametersRepresetation.Items.Add(Properties.Resources.string_parameters_name);
      // Index 0 is the values entry, so DisplayValue maps to 0 and any other option to 1;
      // saveProperties reverses this by comparing the selected text with the same resource string.
      this.comboBoxParametersRepresetation.SelectedIndex =
          properties.ParametersDisplayOption ==
          BendingDetailDisplayParametersOptions.DisplayValue ? 0 : 1;

      //Representation of segments
      this.comboBoxSegmentRepresentaiton.Items.Add(Properties.Resources.StringRepresentationStandard);
      this.comboBoxSegmentRepresentaiton.Items.Add(Properties.Resources.StringRepresentationUnfold);
      this.comboBoxSegmentRepresentaiton.Items.Add(Properties.Resources.StringRepresentationOffset);

      // Standard maps to 0 and Unfolded to 1, and every other value falls to 2, the Offset entry,
      // matching the order in which the three items were added above.
      if (properties.SegmentsRepresentation ==
          BendingDetailSegmentsRepresentation.Standard)
      {
        this.comboBoxSegmentRepresentaiton.SelectedIndex = 0;
      }
      else if (properties.SegmentsRepresentation ==
               BendingDetailSegmentsRepresentation.Unfolded)
      {
        this.comboBoxSegmentRepresentaiton.SelectedIndex = 1;
      }
      else
      {
        this.comboBoxSegmentRepresentaiton.SelectedIndex = 2;
      }

      //Representation for 3D shapes
      this.comboBox3dShapesRepresentation.Items.Add(Properties.Resources.string_3dbars_isometric);
      this.comboBox3dShapesRepresentation.Items.Add(Properties.Resources.string_3dbars_plan);
      // Isometric selects index 0; any other value selects the plan entry at 1.
      this.comboBox3dShapesRepresentation.SelectedIndex =
          properties.RepresentaionOf3DShapes ==
          BendingDetailFor3DShapesOptions.Isometric ? 0 : 1;

      //Indication for varying dimensions
      this.comboBoxVaryingRebarDimension.Items.Add(Properties.Resources.string_multiple_values_indication);
      this.comboBoxVaryingRebarDimension.Items.Add(Properties.Resources.string_calculate_min_max);
      // Indicate maps to 0; any other option selects the min/max entry at 1.
      this.comboBoxVaryingRebarDimension.SelectedIndex =
          properties.MultipleValuesIndicatorOption ==
          BendingDetailCustomFieldMultipleValuesIndicatorOptions.Indicate ? 0 : 1;
    }

    private void initSegLengthDimProperties(BendingDetailCustomFieldProperties properties)
    {
      //SegmentLengthDimension DimensionType
      fillComboWithDimensionTypes(DimensionStyleType.Linear,
                                  properties.SegmentLengthDimensionTypeId);

      // One flag sets the checked state of checkBoxLengths and the enabled state of the thirteen
      // segment length controls below, the same set that checkBoxLengths_CheckedChanged toggles
      // later.
      bool segDimEnabled = properties.SegmentLengthDimensionsEnabled;

      this.checkBoxLengths.IsChecked = segDimEnabled;

      //Linear dim settings
      this.labelLinearDimStyle.IsEnabled = segDimEnabled;
      this.comboBoxLinearDimStyle.IsEnabled = segDimEnabled;

      this.labelShowLengthsAs.IsEnabled = segDimEnabled;
      this.comboBoxShowLengthsAs.IsEnabled = segDimEnabled;

      //Linear
      this.comboBoxShowLengthsAs.Items.Add(Properties.Resources.string_text);
      this.comboBoxShowLengthsAs.Items.Add(Properties.Resources.string_dimension);
      // Here text comes first and dimension second, so Dimension maps to 1 and any other option to
      // 0; the arc combo below uses the same order.
      this.comboBoxShowLengthsAs.SelectedIndex =
          properties.SegmentLengthsDisplayOption ==
          BendingDetailSegmentLengthsDisplayOptions.Dimension ? 1 : 0;

      //Circular
      this.labelShowArcLengthsAs.IsEnabled = segDimEnabled;
      this.comboBoxShowArcLengthsAs.IsEnabled = segDimEnabled;

      this.comboBoxShowArcLengthsAs.Items.Add(Properties.Resources.string_text);
      this.comboBoxShowArcLengthsAs.Items.Add(Properties.Resources.string_dimension);
      this.comboBoxShowArcLengthsAs.SelectedIndex =
          properties.SegmentLengthsForArcsDisplayOption ==
          BendingDetailSegmentLengthsDisplayOptions.Dimension ? 1 : 0;

      //Offset
      this.labelDimOffset.IsEnabled = segDimEnabled;
      this.textBoxDimOffset.IsEnabled = segDimEnabled;

      // Shows the stored offset, kept in Revit internal length units, formatted in the document's
      // length display units; saveProperties parses the text back with the same units.
      this.textBoxDimOffset.Text =
      UnitFormatUtils.Format(
          m_doc.GetUnits(),
          SpecTypeId.Length,
          properties.SegmentLengthDimensionsOffset,
          false);

      //DimPosition
      this.labelDimensionTextPosition.IsEnabled = segDimEnabled;
      this.comboBoxDimensionTextPosition.IsEnabled = segDimEnabled;

      this.comboBoxDimensionTextPosition.Items.Add(Properties.Resources.String_Dim_Text_Pos_Outside);
      this.comboBoxDimensionTextPosition.Items.Add(Properties.Resources.String_Dim_Text_Pos_Default);
      // The Outside entry is added first, so BeyondDimension maps to 0 and any other position to
      // the default entry at 1.
      this.comboBoxDimensionTextPosition.SelectedIndex =
          properties.SegmentLengthDimensionTextPosition ==
          BendingDetailDimensionTextPosition.BeyondDimension ? 0 : 1;

      //"Dimensions also show"
      this.labelSegmentsAlsoShow.IsEnabled = segDimEnabled;

      //HooksLengthDimension
      this.checkBoxHookLengths.IsEnabled = segDimEnabled;
      // The hook and overall check boxes keep their stored checked state even while the group flag
      // disables them, so re-enabling the group restores them as saved.
      this.checkBoxHookLengths.IsChecked =
          properties.SegmentLengthDimensionsForHooksEnabled;
      //OverralDimension
      this.checkBoxOtherDim.IsEnabled = segDimEnabled;
      this.checkBoxOtherDim.IsChecked =
          properties.OrthogonalAndOverallDimesionsEnabled;
    }

    private void initAngularDimProperties(BendingDetailCustomFieldProperties properties)
    {
      //Angle DimensionType
      fillComboWithDimensionTypes(DimensionStyleType.Angular,
                                  properties.AngularDimensionTypeId);

      // Flag for the angular group: it sets checkBoxAngles and enables or disables each angular
      // control filled below.
      bool angleDimEnabled = properties.AngularDimensionsEnabled;

      this.checkBoxAngles.IsChecked = angleDimEnabled; //Show Angles

      //Angular Dim Style
      this.labelAngularDimStyle.IsEnabled = angleDimEnabled;
      this.comboBoxAngularDimStyle.IsEnabled = angleDimEnabled;

      this.labelShowForAngles.IsEnabled = angleDimEnabled;
      this.comboBoxShowFor.IsEnabled = angleDimEnabled;

      //Angular Dim Options
      this.comboBoxShowFor.Items.Add(Properties.Resources.string_angles_dif90degres);
      this.comboBoxShowFor.Items.Add(Properties.Resources.string_all_angles);
      // AnglesOtherDifferent selects index 0; every other option selects the all-angles entry.
      this.comboBoxShowFor.SelectedIndex =
          properties.AngularDimensionsDisplayOption ==
          BendingDetailAngularDimensionsDisplayOptions.AnglesOtherDifferent ?
          0 : 1;

      //Offset
      this.labelAngularDimOffset.IsEnabled = angleDimEnabled;
      this.textBoxAngularDimOffset.IsEnabled = angleDimEnabled;

      this.textBoxAngularDimOffset.Text =
      UnitFormatUtils.Format(
          m_doc.GetUnits(),
          SpecTypeId.Length,
          properties.AngularDimensionsOffset,
          false);

      //HooksAngularDim
      this.checkBoxHookAngles.IsEnabled = angleDimEnabled;
      this.checkBoxHookAngles.IsChecked = properties.AngularDimensionsForHooksEnabled;

      //CrankAngle
      this.checkBoxCrankAngles.IsEnabled = angleDimEnabled;
      this.checkBoxCrankAngles.IsChecked = properties.AngularDimensionsForCranksEnabled;
      
      //Angular measurement
      this.labelAngleMeasurement.IsEnabled = angleDimEnabled;
      this.comboBoxAngleMeasurement.IsEnabled = angleDimEnabled;

      
      this.comboBoxAngleMeasurement.Items.Add(
                          Properties.Resources.StringAngleMeasurementInside);

      this.comboBoxAngleMeasurement.Items.Add(
                          Properties.Resources.StringAngleMeasurementOutside);

      // Inside maps to 0 and any other option to the Outside entry at 1.
      this.comboBoxAngleMeasurement.SelectedIndex =
                              properties.AngularDimensionsMeasurementOptions ==
                              BendingDetailAngularDimensionsMeasurementOptions.Inside ? 0 : 1;

      //Visibility of outside and 'show for angles' Ccntrols
      var visibility =
                   areParamsShownByValue()
                   ?
                   Visibility.Visible
                   :
                   Visibility.Collapsed;

      // Measurement, show-for, hook and crank controls apply only when parameters are shown by
      // value, so they are collapsed otherwise.
      this.labelAngleMeasurement.Visibility = visibility;
      this.comboBoxAngleMeasurement.Visibility = visibility;

      this.labelShowForAngles.Visibility = visibility;
      this.comboBoxShowFor.Visibility = visibility;

      this.checkBoxHookAngles.Visibility = visibility;
      this.checkBoxCrankAngles.Visibility = visibility;
      
      //AngleDimensionTextPosition
      this.labelAngleTextPosition.IsEnabled = angleDimEnabled;
      this.comboBoxAngleTextPosition.IsEnabled = angleDimEnabled;

      this.comboBoxAngleTextPosition.Items.Add(Properties.Resources.String_Dim_Text_Pos_Outside);
      this.comboBoxAngleTextPosition.Items.Add(Properties.Resources.String_Dim_Text_Pos_Default);
      // Same mapping as the segment text position: BeyondDimension selects the Outside entry at 0,
      // anything else the default at 1.
      this.comboBoxAngleTextPosition.SelectedIndex =
          properties.AngularDimensionTextPosition ==
          BendingDetailDimensionTextPosition.BeyondDimension ? 0 : 1;
    }

    private void initRadialDiameterDimProperties(BendingDetailCustomFieldProperties properties)
    {
      //RadialDim DimestionType
      fillComboWithDimensionTypes(DimensionStyleType.Radial,
                                  properties.RadialDimensionTypeId);

      // Both the radial and the diameter style lists are filled whatever dimension type is stored,
      // since each has its own combo.
      fillComboWithDimensionTypes(DimensionStyleType.Diameter,
                                  properties.DiameterDimensionTypeId);

      // Flag for the bend diameter group: it enables the same nine controls that
      // checkBoxDiameterRadius_CheckedChannged toggles.
      bool diamDimEnabled = properties.BendDiameterDimensionsEnabled;

      this.checkBoxDiameterRadius.IsChecked = diamDimEnabled;

      this.labelDiametreDimStyle.IsEnabled = diamDimEnabled;
      this.comboBoxDiameterDimStyle.IsEnabled = diamDimEnabled;

      this.labelRadialDimStyle.IsEnabled = diamDimEnabled;
      this.comboBoxRadialDimStyle.IsEnabled = diamDimEnabled;

      this.labelDimType.IsEnabled = diamDimEnabled;
      this.comboBoxDinmensionType.IsEnabled = diamDimEnabled;

      this.comboBoxDinmensionType.Items.Add(Properties.Resources.string_radial_dim);
      this.comboBoxDinmensionType.Items.Add(Properties.Resources.string_diameter_dimension);
      // Radial maps to 0 and any other type to the diameter entry at 1.
      this.comboBoxDinmensionType.SelectedIndex =
          properties.BendDiameterDimensionType ==
          BendingDetailBendDiameterDimensionType.Radial ? 0 : 1;

      //Show diam dim also for hooks/segments
      this.checkBoxSegmentBends.IsEnabled = diamDimEnabled;
      this.checkBoxSegmentBends.IsChecked =
          properties.BendDiameterDimensionsForSegmentsEnabled;

      this.checkBoxHooksBends.IsEnabled = diamDimEnabled;
      this.checkBoxHooksBends.IsChecked = properties.BendDiameterDimensionsForHooksEnabled;

      this.labelBendAlsoShow.IsEnabled = diamDimEnabled;

      //Visibility 
      var visibility =
                   areParamsShownByValue()
                   ?
                   Visibility.Visible
                   :
                   Visibility.Collapsed;

      // Dimension type and the bend "also show" options are shown only when parameters are
      // displayed by value.
      this.labelDimType.Visibility = visibility;
      this.comboBoxDinmensionType.Visibility = visibility;

      this.checkBoxSegmentBends.Visibility = visibility;
      this.checkBoxHooksBends.Visibility = visibility;
      this.labelBendAlsoShow.Visibility = visibility;
    }

    /// <summary>
    /// Lists the Lines category and each of its subcategories as line styles, sorted by name. The
    /// parameter named m_doc hides the field of the same name inside this method.
    /// </summary>
    private void fillComboWithLineTypes(BendingDetailCustomFieldProperties properties, Document m_doc)
    {
      // Name of the style whose Id equals properties.LineStyleId. The selection is found by name
      // after sorting, because sorting loses each entry's original position.
      string curSelLineStyleName = "";

      List<string> lineStyleList = new List<string>();

      Category lineStylesCategory = Category.GetCategory(m_doc, BuiltInCategory.OST_Lines);

      //Add main category (Should be first always)
      lineStyleList.Add(lineStylesCategory.Name);
      // The parent Lines category is itself a selectable style, so its Id is checked as well as
      // the subcategory Ids.
      if (properties.LineStyleId == lineStylesCategory.Id)
      {
        curSelLineStyleName = lineStylesCategory.Name;
      }

      //Add subcategories
      var iter = lineStylesCategory.SubCategories.ForwardIterator();
      while (iter.MoveNext())
      {
        // Each subcategory name is listed whether or not its Id matches.
        Category ctgr = iter.Current as Category;
        lineStyleList.Add(ctgr.Name);

        if (properties.LineStyleId == ctgr.Id)
        {
          curSelLineStyleName = ctgr.Name;
        }
      }

      //Sort by names
      lineStyleList.Sort();

      // SelectedIndex is set to the entry just added when its name matches, so with duplicate
      // names the later one in sorted order stays selected. Example: with names B, A, C and the
      // current style C, the sorted list is A, B, C and index 2 is selected.
      foreach (string name in lineStyleList)
      {
        comboBoxLineStyle.Items.Add(name);
        if (name.CompareTo(curSelLineStyleName) == 0)
        {
          comboBoxLineStyle.SelectedIndex = comboBoxLineStyle.Items.Count - 1;
        }
      }
    }

    /// <summary>
    /// Fills the combo for dimStyleType with the names of the dimension types that
    /// BendingDetailPropertiesWrapper reports as available, sorted, and selects the entry named
    /// like the element behind dimTypeSelectedId.
    /// </summary>
    private void fillComboWithDimensionTypes(DimensionStyleType dimStyleType, ElementId dimTypeSelectedId)
    {
      ICollection<ElementId> availableDimTypes = BendingDetailPropertiesWrapper.GetAvailableDiemsnionTypes(
                                                      m_doc, dimStyleType);

      // A null collection returns early, leaving the combo empty and without a selection.
      if (availableDimTypes == null) return;

      List<string> availableDimTypeNames = new List<string>();

      foreach (ElementId typeId in availableDimTypes)
      {
        DimensionType dimType = m_doc.GetElement(typeId) as DimensionType;
        // Ids that do not resolve to a DimensionType are skipped, so the list can be shorter than
        // the collection.
        if (dimType != null)
        {
          availableDimTypeNames.Add(dimType.Name);
        }
      }

      availableDimTypeNames.Sort();

      //Selected dim style Id

      string curSelDimName = "";

      // An Id that does not resolve to a DimensionType leaves no stored name to match.
      DimensionType curSelDimType = m_doc.GetElement(dimTypeSelectedId) as DimensionType;
      if (curSelDimType != null)
      {
        curSelDimName = curSelDimType.Name;
      }

      ComboBox comboBox = null;

      // Only the four handled style types have a combo; any other type returns here after the
      // lookups above and adds nothing.
      switch (dimStyleType)
      {
        case DimensionStyleType.Linear:
          comboBox = comboBoxLinearDimStyle;
          break;
        case DimensionStyleType.Angular:
          comboBox = comboBoxAngularDimStyle;
          break;
        case DimensionStyleType.Radial:
          comboBox = comboBoxRadialDimStyle;
          break;
        case DimensionStyleType.Diameter:
          comboBox = comboBoxDiameterDimStyle;
          break;
        default:
          return;
      }

      // Names are compared whole, so duplicates behave as in the line style list: the last
      // matching entry ends up selected.
      foreach (string dimTypeName in availableDimTypeNames)
      {
        comboBox.Items.Add(dimTypeName);

        if (dimTypeName.CompareTo(curSelDimName) == 0)
        {
          comboBox.SelectedIndex = comboBox.Items.Count - 1;
        }
      }
    }

    //+++----Save info to structure-----
    private void saveProperties()
    {
      // Starts from a fresh properties object from the wrapper and overwrites its fields from the
      // controls. A field whose name lookup below finds no match keeps the value this call gave
      // it.
      m_editedProperties =
          BendingDetailPropertiesWrapper.CreateBBDProperties(m_doc, false);
      
      //Params DisplayParametersOption
      m_editedProperties.ParametersDisplayOption =
          this.comboBoxParametersRepresetation.SelectedItem as string ==
          Properties.Resources.string_paramters_values
          ?
          BendingDetailDisplayParametersOptions.DisplayValue
          :
          BendingDetailDisplayParametersOptions.DisplayName;

      //3Dshapes
      m_editedProperties.RepresentaionOf3DShapes =
          this.comboBox3dShapesRepresentation.SelectedItem as string ==
          Properties.Resources.string_3dbars_isometric
          ?
          BendingDetailFor3DShapesOptions.Isometric
          :
          BendingDetailFor3DShapesOptions.Plan;

      //Multiple values
      m_editedProperties.MultipleValuesIndicatorOption =
          this.comboBoxVaryingRebarDimension.SelectedItem as string ==
          Properties.Resources.string_multiple_values_indication
          ?
          BendingDetailCustomFieldMultipleValuesIndicatorOptions.Indicate
          :
          BendingDetailCustomFieldMultipleValuesIndicatorOptions.CalculateMinMax;

      //Segments representation
      if (this.comboBoxSegmentRepresentaiton.SelectedItem as string ==
          Properties.Resources.StringRepresentationStandard)
      {
        // Choices are decoded by text: the Standard and Unfold resource strings pick their values,
        // and anything else, including no selection, becomes Offset.
        m_editedProperties.SegmentsRepresentation =
                          BendingDetailSegmentsRepresentation.Standard;
      }
      else if (this.comboBoxSegmentRepresentaiton.SelectedItem as string ==
               Properties.Resources.StringRepresentationUnfold)
      {
        m_editedProperties.SegmentsRepresentation =
                          BendingDetailSegmentsRepresentation.Unfolded;
      }
      else
      {
        m_editedProperties.SegmentsRepresentation =
                          BendingDetailSegmentsRepresentation.Offset;
      }

      //LineType:
      //Make sure when we have a line style selected, we save the ID into the bending detail properties.

      comboBoxLineStyle.Items.Add(Category.GetCategory(m_doc, BuiltInCategory.OST_Lines).Name);
      // The selected name is matched first against the Lines category and then against its
      // subcategories; with no match, LineStyleId keeps the wrapper's value.
      if (comboBoxLineStyle.SelectedItem as string ==
          Category.GetCategory(m_doc, BuiltInCategory.OST_Lines).Name)
      {
        m_editedProperties.LineStyleId =
            Category.GetCategory(m_doc, BuiltInCategory.OST_Lines).Id;
      }
      else
      {
        // This loop has no break, so if several subcategories share the selected name, the last
        // one in iteration order sets the Id.
        var iter = Category.GetCategory(m_doc, BuiltInCategory.OST_Lines).SubCategories.ForwardIterator();
        while (iter.MoveNext())
        {
          Category ctgr = iter.Current as Category;
          if (comboBoxLineStyle.SelectedItem as string == ctgr.Name)
          {
            m_editedProperties.LineStyleId = ctgr.Id;
          }
        }
      }

      //Segment length dims

      FilteredElementCollector dimTypeCollectorSegDimLength =
        new FilteredElementCollector(m_doc).OfClass(typeof(Autodesk.Revit.DB.DimensionType));
      // The linear type is found by scanning every DimensionType in the document for the first
      // Linear one whose name equals the selection; break keeps that first match.
      System.Collections.Generic.IList<Autodesk.Revit.DB.Element> dimElementsSegDimLength = dimTypeCollectorSegDimLength.ToElements();
      foreach (var item in dimElementsSegDimLength)
      {
        Autodesk.Revit.DB.DimensionType element = item as Autodesk.Revit.DB.DimensionType;
        if ((element.StyleType == Autodesk.Revit.DB.DimensionStyleType.Linear)
            &&
            (comboBoxLinearDimStyle.SelectedItem as string == element.Name))
        {
          m_editedProperties.SegmentLengthDimensionTypeId = element.Id;
          break;
        }
      }

      // GetValueOrDefault turns an indeterminate check box (null) into false, here and in every
      // check box read below.
      m_editedProperties.SegmentLengthDimensionsEnabled =
          this.checkBoxLengths.IsChecked.GetValueOrDefault();

      // Only the dimension text selects Dimension; the text entry or no selection gives Text.
      m_editedProperties.SegmentLengthsDisplayOption =
          this.comboBoxShowLengthsAs.SelectedItem as string ==
          Properties.Resources.string_dimension
          ?
          BendingDetailSegmentLengthsDisplayOptions.Dimension
          : BendingDetailSegmentLengthsDisplayOptions.Text;
      
      m_editedProperties.SegmentLengthsForArcsDisplayOption =
          this.comboBoxShowArcLengthsAs.SelectedItem as string ==
          Properties.Resources.string_dimension
          ?
          BendingDetailSegmentLengthsDisplayOptions.Dimension
          : BendingDetailSegmentLengthsDisplayOptions.Text;

      m_editedProperties.SegmentLengthDimensionsForHooksEnabled =
          this.checkBoxHookLengths.IsChecked.GetValueOrDefault();

      m_editedProperties.OrthogonalAndOverallDimesionsEnabled =
          this.checkBoxOtherDim.IsChecked.GetValueOrDefault();

      // Only the Outside text gives BeyondDimension; any other selection, or none, gives Default.
      m_editedProperties.SegmentLengthDimensionTextPosition =
          this.comboBoxDimensionTextPosition.SelectedItem as string ==
          Properties.Resources.String_Dim_Text_Pos_Outside
          ?
          BendingDetailDimensionTextPosition.BeyondDimension
          :
          BendingDetailDimensionTextPosition.Default;

      double result = 0.0;
      // The offset text is parsed in the document's length units, giving internal units. If it
      // does not parse, the string from DebugUtils.GetDefaultArcDimRadius is parsed instead and
      // that value is stored.
      if (!UnitFormatUtils.TryParse(m_doc.GetUnits(),SpecTypeId.Length, this.textBoxDimOffset.Text, out result))
      {
        UnitFormatUtils.TryParse(
                              m_doc.GetUnits(),
                              SpecTypeId.Length,
                              DebugUtils.GetDefaultArcDimRadius(),
                              out result);
      }
      m_editedProperties.SegmentLengthDimensionsOffset = result;

      //AngularDimension

      FilteredElementCollector dimTypeCollectorAngularDim =
        new FilteredElementCollector(m_doc).OfClass(typeof(Autodesk.Revit.DB.DimensionType));
      System.Collections.Generic.IList<Autodesk.Revit.DB.Element> dimElementsAngularDim = dimTypeCollectorAngularDim.ToElements();
      // The angular type is resolved the same way as the linear one, restricted to the Angular
      // style type.
      foreach (var item in dimElementsAngularDim)
      {
        Autodesk.Revit.DB.DimensionType element = item as Autodesk.Revit.DB.DimensionType;
        if ((element.StyleType == Autodesk.Revit.DB.DimensionStyleType.Angular)
            &&
            (comboBoxAngularDimStyle.SelectedItem as string == element.Name))
        {
          m_editedProperties.AngularDimensionTypeId = element.Id;
          break;
        }
      }

      m_editedProperties.AngularDimensionsEnabled =
          this.checkBoxAngles.IsChecked.GetValueOrDefault();

      // Only the "angles other than 90" text gives AnglesOtherDifferent; everything else gives
      // AllAngles.
      m_editedProperties.AngularDimensionsDisplayOption =
          this.comboBoxShowFor.SelectedItem as string == Properties.Resources.string_angles_dif90degres
          ?
          BendingDetailAngularDimensionsDisplayOptions.AnglesOtherDifferent
          :
          BendingDetailAngularDimensionsDisplayOptions.AllAngles;

      m_editedProperties.AngularDimensionsForHooksEnabled =
          this.checkBoxHookAngles.IsChecked.GetValueOrDefault();

      m_editedProperties.AngularDimensionsForCranksEnabled =
          this.checkBoxCrankAngles.IsChecked.GetValueOrDefault();

      m_editedProperties.AngularDimensionsMeasurementOptions =
          this.comboBoxAngleMeasurement.SelectedItem as string ==
          Properties.Resources.StringAngleMeasurementInside
          ?
          BendingDetailAngularDimensionsMeasurementOptions.Inside
          :
          BendingDetailAngularDimensionsMeasurementOptions.Outside;

      m_editedProperties.AngularDimensionTextPosition =
          this.comboBoxAngleTextPosition.SelectedItem as string ==
          Properties.Resources.String_Dim_Text_Pos_Outside
          ?
          BendingDetailDimensionTextPosition.BeyondDimension
          :
          BendingDetailDimensionTextPosition.Default;

      result = 0.0;
      // Same parse-with-fallback rule as the segment offset, applied to the angular offset text.
      if (!UnitFormatUtils.TryParse(m_doc.GetUnits(), SpecTypeId.Length, this.textBoxAngularDimOffset.Text, out result))
      {
        UnitFormatUtils.TryParse(
                              m_doc.GetUnits(),
                              SpecTypeId.Length,
                              DebugUtils.GetDefaultArcDimRadius(),
                              out result);
      }
      m_editedProperties.AngularDimensionsOffset = result;

      //Radial dimension
      var availRadialDimTypes = BendingDetailPropertiesWrapper.GetAvailableDiemsnionTypes(
                                                                   m_doc,
                                                                   DimensionStyleType.Radial);
      // Radial and diameter Ids are searched among the wrapper's available types, the same source
      // that filled their combos, and the first name match wins.
      foreach (var item in availRadialDimTypes)
      {
        DimensionType element = m_doc.GetElement(item) as DimensionType;
        if (comboBoxRadialDimStyle.SelectedItem as string == element.Name)
        {
          m_editedProperties.RadialDimensionTypeId = element.Id;
          break;
        }
      }

      // Only the radial text gives Radial; any other selection, or none, gives Diameter.
      m_editedProperties.BendDiameterDimensionType =
          this.comboBoxDinmensionType.SelectedItem as string == Properties.Resources.string_radial_dim
          ?
          BendingDetailBendDiameterDimensionType.Radial
          : BendingDetailBendDiameterDimensionType.Diameter;

      var availDiameterDimTypes = BendingDetailPropertiesWrapper.GetAvailableDiemsnionTypes(
                                                                   m_doc,
                                                                   DimensionStyleType.Diameter);
      foreach (var item in availDiameterDimTypes)
      {
        DimensionType element = m_doc.GetElement(item) as DimensionType;
        if (comboBoxDiameterDimStyle.SelectedItem as string == element.Name)
        {
          m_editedProperties.DiameterDimensionTypeId = element.Id;
          break;
        }
      }

      // These flags are read even if their controls are disabled, so a disabled group saves its
      // last checked states.
      m_editedProperties.BendDiameterDimensionsEnabled =
          this.checkBoxDiameterRadius.IsChecked.GetValueOrDefault();

      m_editedProperties.BendDiameterDimensionsForHooksEnabled =
          this.checkBoxHooksBends.IsChecked.GetValueOrDefault();

      m_editedProperties.BendDiameterDimensionsForSegmentsEnabled =
          this.checkBoxSegmentBends.IsChecked.GetValueOrDefault();
    }

    /// <summary>
    /// True when the selected text equals the first item, the values entry added in
    /// initRepresentationProperties. It reads SelectedItem directly, so it expects a selection to
    /// exist.
    /// </summary>
    private bool areParamsShownByValue()
    {
      return this.comboBoxParametersRepresetation.SelectedItem.ToString()
              ==
      this.comboBoxParametersRepresetation.Items[0].ToString();
    }

    private void comboBoxParametersRepresetation_SelectionChanged(
        object sender,
        SelectionChangedEventArgs e)
    {
      // Re-lays out the dialog each time the representation choice changes.
      adjustControlsPropertiesBasedOnParamsRepresentation();
    }

    /// <summary>
    /// Shows or collapses the by-value-only controls and moves the controls under them: the angular
    /// group shifts by 56, the bend group by 84, and the dialog height and minimum height by 140,
    /// which is 56 plus 84.
    /// </summary>
    private void adjustControlsPropertiesBasedOnParamsRepresentation()
    {
      var visibility =
          areParamsShownByValue()
          ?
          Visibility.Visible
          :
          Visibility.Collapsed;

      this.labelAngleMeasurement.Visibility = visibility;
      this.comboBoxAngleMeasurement.Visibility = visibility;

      this.labelShowForAngles.Visibility = visibility;
      this.comboBoxShowFor.Visibility = visibility;
      this.labelAngularAlsoShow.Visibility = visibility;

      this.checkBoxHookAngles.Visibility = visibility;
      this.checkBoxCrankAngles.Visibility = visibility;

      this.labelDimType.Visibility = visibility;
      this.comboBoxDinmensionType.Visibility = visibility;

      this.checkBoxSegmentBends.Visibility = visibility;
      this.checkBoxHooksBends.Visibility = visibility;
      this.labelBendAlsoShow.Visibility = visibility;

      // Seven controls are shifted by 56 when the by-value rows of the angular group appear or
      // vanish.
      List<FrameworkElement> elementsToShift = new List<FrameworkElement>{
          this.labelAngleTextPosition,
          this.comboBoxAngleTextPosition,
          this.labelAngularDimOffset,
          this.textBoxAngularDimOffset,

          this.labelAngularAlsoShow,
          this.checkBoxCrankAngles,
          this.checkBoxHookAngles,
      };

      // Eight controls of the bend group are shifted by 84, since rows above them in both groups
      // change.
      List<FrameworkElement> elementsToShift2 = new List<FrameworkElement>{
          this.labelBendDiameterOffset,
          this.checkBoxDiameterRadius,

          this.labelRadialDimStyle,
          this.comboBoxRadialDimStyle,

          this.labelDiametreDimStyle,
          this.comboBoxDiameterDimStyle,

          this.labelDimType,
          this.comboBoxDinmensionType,
      };

      // Example: a control with Top 300 moves to 244 on collapse and back to 300 when shown again
      // outside initialization. The shifts are relative, so margins stay consistent only while
      // calls alternate between Visible and Collapsed.
      foreach (var el in elementsToShift)
      {
        var margin = el.Margin;
        if (visibility == Visibility.Visible)
        {
          if (!m_isInitializingControls)
          {
            margin.Top += 56;
          }
        }
        else
        {
          margin.Top -= 56;
        }

        el.Margin = margin;
      }

      foreach (var el in elementsToShift2)
      {
        var margin = el.Margin;
        if (visibility == Visibility.Visible)
        {
          if (!m_isInitializingControls)
          {
            margin.Top += 84;
          }
        }
        else
        {
          margin.Top -= 84;
        }

        el.Margin = margin;
      }

      // Growing raises the height before the minimum, and shrinking lowers the minimum before the
      // height. If the height starts at or above the minimum, it never falls below the minimum
      // between the two steps.
      if (visibility == Visibility.Visible)
      {
        if (!m_isInitializingControls)
        {
          this.mainBendingDetailDialog.Height += 140;
          this.mainBendingDetailDialog.MinHeight += 140;
        }
      }
      else
      {
        this.mainBendingDetailDialog.MinHeight -= 140;
        this.mainBendingDetailDialog.Height -= 140;
      }
    }

    //Enable/disable needed controls by checkboxes
    private void checkBoxAngles_CheckedChanged(object sender, RoutedEventArgs e)
    {
      // Enables or disables every angular control, including the "also show" label, to match the
      // check box.
      bool en = this.checkBoxAngles.IsChecked.GetValueOrDefault();
      this.labelAngularDimStyle.IsEnabled = en;
      this.comboBoxAngularDimStyle.IsEnabled = en;

      this.labelAngleMeasurement.IsEnabled = en;
      this.comboBoxAngleMeasurement.IsEnabled = en;

      this.labelShowForAngles.IsEnabled = en;
      this.comboBoxShowFor.IsEnabled = en;

      this.labelAngularDimOffset.IsEnabled = en;
      this.textBoxAngularDimOffset.IsEnabled = en;

      this.checkBoxHookAngles.IsEnabled = en;
      this.checkBoxCrankAngles.IsEnabled = en;
      this.labelAngularAlsoShow.IsEnabled = en;

      this.labelAngleTextPosition.IsEnabled = en;
      this.comboBoxAngleTextPosition.IsEnabled = en;
    }

    private void checkBoxLengths_CheckedChanged(object sender, RoutedEventArgs e)
    {
      // Enables or disables the same thirteen segment length controls that
      // initSegLengthDimProperties set.
      bool en = this.checkBoxLengths.IsChecked.GetValueOrDefault();
      this.labelLinearDimStyle.IsEnabled = en;
      this.comboBoxLinearDimStyle.IsEnabled = en;

      this.labelShowLengthsAs.IsEnabled = en;
      this.comboBoxShowLengthsAs.IsEnabled = en;

      this.labelShowArcLengthsAs.IsEnabled = en;
      this.comboBoxShowArcLengthsAs.IsEnabled = en;

      this.labelDimOffset.IsEnabled = en;
      this.textBoxDimOffset.IsEnabled = en;

      this.checkBoxHookLengths.IsEnabled = en;
      this.checkBoxOtherDim.IsEnabled = en;

      this.labelDimensionTextPosition.IsEnabled = en;
      this.comboBoxDimensionTextPosition.IsEnabled = en;

      this.labelSegmentsAlsoShow.IsEnabled = en;
    }

    private void checkBoxDiameterRadius_CheckedChannged(object sender, RoutedEventArgs e)
    {
      // Enables or disables the nine bend diameter controls to match the check box.
      bool en = this.checkBoxDiameterRadius.IsChecked.GetValueOrDefault();

      this.labelDiametreDimStyle.IsEnabled = en;
      this.comboBoxDiameterDimStyle.IsEnabled = en;

      this.labelRadialDimStyle.IsEnabled = en;
      this.comboBoxRadialDimStyle.IsEnabled = en;

      this.labelDimType.IsEnabled = en;
      this.comboBoxDinmensionType.IsEnabled = en;

      this.checkBoxSegmentBends.IsEnabled = en;
      this.checkBoxHooksBends.IsEnabled = en;
      this.labelBendAlsoShow.IsEnabled = en;
    }

    private void HandleEsc(object sender, KeyEventArgs e)
    {
      // Escape closes without saving. Enter writes the controls into m_editedProperties but leaves
      // the window open. Because the handler is attached to PreviewKeyDown, it sees keys before
      // the focused control does.
      if (e.Key == Key.Escape)
      {
        Close();
      }
      else if (e.Key == Key.Enter)
      {
        saveProperties();
      }
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      // Closes without saving, so m_editedProperties keeps whatever an earlier save left there.
      Close();
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
      // The controls are read before Close so that their values are captured into the static
      // result.
      this.saveProperties();
      Close();
    }

    private void Confirm_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // The command is available only while no counted validation errors remain; Handled stops the
      // query from being routed further.
      e.CanExecute = m_errors == 0;
      e.Handled = true;
    }

    private void Confirm_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Rebuilds the validation source from the current offset texts and rebinds it, so the grid's
      // bindings use the new values.
      m_offsetValid = new OffsetValidationClass(m_doc, this.textBoxDimOffset.Text, this.textBoxAngularDimOffset.Text);
      this.grid_BendingDetailOption.DataContext = m_offsetValid;
      e.Handled = true;
    }

    private void Validation_Error(object sender, ValidationErrorEventArgs e)
    {
      // Added raises the count, and any other action lowers it, so the count matches the live
      // errors only while each Added event is paired with one Removed event.
      if (e.Action == ValidationErrorEventAction.Added)
      {
        m_errors++;
      }
      else
      {
        m_errors--;
      }
    }

    protected override bool OnContextHelp()
    {
      // Opens the contextual help topic for the settings dialog, keyed by this context id string.
      ContextualHelp ch = new ContextualHelp(ContextualHelpType.ContextId, "HBendingDetailsUI_Settings_Dialog");
      ch.Launch();

      return true;
    }
  }
}

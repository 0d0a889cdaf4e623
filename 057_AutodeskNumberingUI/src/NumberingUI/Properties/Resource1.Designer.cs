using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace NumberingUI.Properties;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
public class Resource1
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				ResourceManager resourceManager = new ResourceManager("NumberingUI.Properties.Resource1", typeof(Resource1).Assembly);
				resourceMan = resourceManager;
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	public static string Analytical => ResourceManager.GetString("Analytical", resourceCulture);

	public static string CommonToAllTargetCategories => ResourceManager.GetString("CommonToAllTargetCategories", resourceCulture);

	public static string ElementMatchingRulesTitle => ResourceManager.GetString("ElementMatchingRulesTitle", resourceCulture);

	public static string FromAllCategories => ResourceManager.GetString("FromAllCategories", resourceCulture);

	public static string FromRoom => ResourceManager.GetString("FromRoom", resourceCulture);

	public static string GapsInNumberingSequenceText => ResourceManager.GetString("GapsInNumberingSequenceText", resourceCulture);

	public static string MatchingRules => ResourceManager.GetString("MatchingRules", resourceCulture);

	public static string MemberForces => ResourceManager.GetString("MemberForces", resourceCulture);

	public static string NumberingParameterType_Analytical => ResourceManager.GetString("NumberingParameterType_Analytical", resourceCulture);

	public static string NumberingParameterType_FromRoom => ResourceManager.GetString("NumberingParameterType_FromRoom", resourceCulture);

	public static string NumberingParameterType_MemberForces => ResourceManager.GetString("NumberingParameterType_MemberForces", resourceCulture);

	public static string NumberingParameterType_Native => ResourceManager.GetString("NumberingParameterType_Native", resourceCulture);

	public static string NumberingParameterType_Physical => ResourceManager.GetString("NumberingParameterType_Physical", resourceCulture);

	public static string NumberingParameterType_Room => ResourceManager.GetString("NumberingParameterType_Room", resourceCulture);

	public static string NumberingParameterType_StructuralMaterial => ResourceManager.GetString("NumberingParameterType_StructuralMaterial", resourceCulture);

	public static string NumberingParameterType_StructuralSection => ResourceManager.GetString("NumberingParameterType_StructuralSection", resourceCulture);

	public static string NumberingParameterType_ToRoom => ResourceManager.GetString("NumberingParameterType_ToRoom", resourceCulture);

	public static string NumberParameter => ResourceManager.GetString("NumberParameter", resourceCulture);

	public static string NumberSequenceTitle => ResourceManager.GetString("NumberSequenceTitle", resourceCulture);

	public static string PartitioningRulesTitle => ResourceManager.GetString("PartitioningRulesTitle", resourceCulture);

	public static string PartitionMPP_Edit => ResourceManager.GetString("PartitionMPP_Edit", resourceCulture);

	public static string PartitionMPP_Edit_Multi => ResourceManager.GetString("PartitionMPP_Edit_Multi", resourceCulture);

	public static string PartitionMPP_NumberingSequence => ResourceManager.GetString("PartitionMPP_NumberingSequence", resourceCulture);

	public static string PartitionMPP_NumberingSequence_Multi => ResourceManager.GetString("PartitionMPP_NumberingSequence_Multi", resourceCulture);

	public static string PartitionMPP_Ok => ResourceManager.GetString("PartitionMPP_Ok", resourceCulture);

	public static string PartitionMPP_Parameter => ResourceManager.GetString("PartitionMPP_Parameter", resourceCulture);

	public static string PartitionMPP_Parition => ResourceManager.GetString("PartitionMPP_Parition", resourceCulture);

	public static string PartitionMPP_Parition_Multi => ResourceManager.GetString("PartitionMPP_Parition_Multi", resourceCulture);

	public static string PartitionMPP_Template => ResourceManager.GetString("PartitionMPP_Template", resourceCulture);

	public static string PartitionMPP_Template_Multi => ResourceManager.GetString("PartitionMPP_Template_Multi", resourceCulture);

	public static string PartitionMPP_Title => ResourceManager.GetString("PartitionMPP_Title", resourceCulture);

	public static string PartitionMPP_Unassigned => ResourceManager.GetString("PartitionMPP_Unassigned", resourceCulture);

	public static string Physical => ResourceManager.GetString("Physical", resourceCulture);

	public static string RemoveGapsTransaction => ResourceManager.GetString("RemoveGapsTransaction", resourceCulture);

	public static string Room => ResourceManager.GetString("Room", resourceCulture);

	public static string ShiftNumbersTransaction => ResourceManager.GetString("ShiftNumbersTransaction", resourceCulture);

	public static string String_CircularDependencyErrorMessage => ResourceManager.GetString("String_CircularDependencyErrorMessage", resourceCulture);

	public static string String_ElementMatchingRulesDescription => ResourceManager.GetString("String_ElementMatchingRulesDescription", resourceCulture);

	public static string String_ErrorChangeSequenceName => ResourceManager.GetString("String_ErrorChangeSequenceName", resourceCulture);

	public static string String_ErrorOpeningDialog => ResourceManager.GetString("String_ErrorOpeningDialog", resourceCulture);

	public static string String_ErrorRemovingGaps => ResourceManager.GetString("String_ErrorRemovingGaps", resourceCulture);

	public static string String_ErrorShiftNumbers => ResourceManager.GetString("String_ErrorShiftNumbers", resourceCulture);

	public static string String_FormattingDialogDataGridColumnParamName => ResourceManager.GetString("String_FormattingDialogDataGridColumnParamName", resourceCulture);

	public static string String_FormattingDialogDataGridColumnPrefix => ResourceManager.GetString("String_FormattingDialogDataGridColumnPrefix", resourceCulture);

	public static string String_FormattingDialogDataGridColumnSampleValue => ResourceManager.GetString("String_FormattingDialogDataGridColumnSampleValue", resourceCulture);

	public static string String_FormattingDialogDataGridColumnSeparator => ResourceManager.GetString("String_FormattingDialogDataGridColumnSeparator", resourceCulture);

	public static string String_FormattingDialogDataGridColumnSuffix => ResourceManager.GetString("String_FormattingDialogDataGridColumnSuffix", resourceCulture);

	public static string String_FormattingDialogDefaultSampleLower => ResourceManager.GetString("String_FormattingDialogDefaultSampleLower", resourceCulture);

	public static string String_FormattingDialogDefaultSampleUpper => ResourceManager.GetString("String_FormattingDialogDefaultSampleUpper", resourceCulture);

	public static string String_FormattingDialogDescription => ResourceManager.GetString("String_FormattingDialogDescription", resourceCulture);

	public static string String_FormattingDialogFormattingFirstNumInSeq => ResourceManager.GetString("String_FormattingDialogFormattingFirstNumInSeq", resourceCulture);

	public static string String_FormattingDialogFormattingFirstNumInSeqItem1 => ResourceManager.GetString("String_FormattingDialogFormattingFirstNumInSeqItem1", resourceCulture);

	public static string String_FormattingDialogFormattingFirstNumInSeqItem2 => ResourceManager.GetString("String_FormattingDialogFormattingFirstNumInSeqItem2", resourceCulture);

	public static string String_FormattingDialogFormattingFirstNumInSeqItem3 => ResourceManager.GetString("String_FormattingDialogFormattingFirstNumInSeqItem3", resourceCulture);

	public static string String_FormattingDialogFormattingGBNumberingFormatting => ResourceManager.GetString("String_FormattingDialogFormattingGBNumberingFormatting", resourceCulture);

	public static string String_FormattingDialogFormattingGBNumberingSequence => ResourceManager.GetString("String_FormattingDialogFormattingGBNumberingSequence", resourceCulture);

	public static string String_FormattingDialogFormattingLabelDescription => ResourceManager.GetString("String_FormattingDialogFormattingLabelDescription", resourceCulture);

	public static string String_FormattingDialogFormattingMinNumberOfDigits => ResourceManager.GetString("String_FormattingDialogFormattingMinNumberOfDigits", resourceCulture);

	public static string String_FormattingDialogFormattingShowNumberAs => ResourceManager.GetString("String_FormattingDialogFormattingShowNumberAs", resourceCulture);

	public static string String_FormattingDialogFormattingShowNumberAsItem1Nr => ResourceManager.GetString("String_FormattingDialogFormattingShowNumberAsItem1Nr", resourceCulture);

	public static string String_FormattingDialogFormattingShowNumberAsItem2Upper => ResourceManager.GetString("String_FormattingDialogFormattingShowNumberAsItem2Upper", resourceCulture);

	public static string String_FormattingDialogFormattingShowNumberAsItem3Lower => ResourceManager.GetString("String_FormattingDialogFormattingShowNumberAsItem3Lower", resourceCulture);

	public static string String_FormattingDialogPreviewLabel => ResourceManager.GetString("String_FormattingDialogPreviewLabel", resourceCulture);

	public static string String_FormattingDialogTitle => ResourceManager.GetString("String_FormattingDialogTitle", resourceCulture);

	public static string String_GenericApply => ResourceManager.GetString("String_GenericApply", resourceCulture);

	public static string String_GenericAsChars => ResourceManager.GetString("String_GenericAsChars", resourceCulture);

	public static string String_GenericAsNumbers => ResourceManager.GetString("String_GenericAsNumbers", resourceCulture);

	public static string String_GenericAvailableParamsListBox => ResourceManager.GetString("String_GenericAvailableParamsListBox", resourceCulture);

	public static string String_GenericCancel => ResourceManager.GetString("String_GenericCancel", resourceCulture);

	public static string String_GenericError => ResourceManager.GetString("String_GenericError", resourceCulture);

	public static string String_GenericIn => ResourceManager.GetString("String_GenericIn", resourceCulture);

	public static string String_GenericInstance => ResourceManager.GetString("String_GenericInstance", resourceCulture);

	public static string String_GenericInvalid => ResourceManager.GetString("String_GenericInvalid", resourceCulture);

	public static string String_GenericMatching => ResourceManager.GetString("String_GenericMatching", resourceCulture);

	public static string String_GenericNumberLabelPlaceholder => ResourceManager.GetString("String_GenericNumberLabelPlaceholder", resourceCulture);

	public static string String_GenericOff => ResourceManager.GetString("String_GenericOff", resourceCulture);

	public static string String_GenericOK => ResourceManager.GetString("String_GenericOK", resourceCulture);

	public static string String_GenericPartition => ResourceManager.GetString("String_GenericPartition", resourceCulture);

	public static string String_GenericPartitioning => ResourceManager.GetString("String_GenericPartitioning", resourceCulture);

	public static string String_GenericPartitions => ResourceManager.GetString("String_GenericPartitions", resourceCulture);

	public static string String_GenericSearch => ResourceManager.GetString("String_GenericSearch", resourceCulture);

	public static string String_GenericSelectParameterFrom => ResourceManager.GetString("String_GenericSelectParameterFrom", resourceCulture);

	public static string String_GenericType => ResourceManager.GetString("String_GenericType", resourceCulture);

	public static string String_GenericWarning => ResourceManager.GetString("String_GenericWarning", resourceCulture);

	public static string String_MatchingDefaultMatchingCouplerCheckBox => ResourceManager.GetString("String_MatchingDefaultMatchingCouplerCheckBox", resourceCulture);

	public static string String_MatchingDefaultMatchingFabricSheetCheckBox => ResourceManager.GetString("String_MatchingDefaultMatchingFabricSheetCheckBox", resourceCulture);

	public static string String_MatchingDefaultMatchingRebarCheckBox => ResourceManager.GetString("String_MatchingDefaultMatchingRebarCheckBox", resourceCulture);

	public static string String_MatchingDefaultMatchingRebarHelpText => ResourceManager.GetString("String_MatchingDefaultMatchingRebarHelpText", resourceCulture);

	public static string String_MatchingExpanderHeader => ResourceManager.GetString("String_MatchingExpanderHeader", resourceCulture);

	public static string String_MatchingMatchByGeometryCheckBox => ResourceManager.GetString("String_MatchingMatchByGeometryCheckBox", resourceCulture);

	public static string String_MatchingRebarNumberingSuffx => ResourceManager.GetString("String_MatchingRebarNumberingSuffx", resourceCulture);

	public static string String_MatchingVaryingSetNumMethodLabel => ResourceManager.GetString("String_MatchingVaryingSetNumMethodLabel", resourceCulture);

	public static string String_NamingDialogDuplicatedErrorMC => ResourceManager.GetString("String_NamingDialogDuplicatedErrorMC", resourceCulture);

	public static string String_NamingDialogDuplicatedErrorMI => ResourceManager.GetString("String_NamingDialogDuplicatedErrorMI", resourceCulture);

	public static string String_NamingDialogErrorLengthTooLongMC => ResourceManager.GetString("String_NamingDialogErrorLengthTooLongMC", resourceCulture);

	public static string String_NamingDialogErrorLengthTooLongMI => ResourceManager.GetString("String_NamingDialogErrorLengthTooLongMI", resourceCulture);

	public static string String_NamingDialogInvalidCharactersInNameMC => ResourceManager.GetString("String_NamingDialogInvalidCharactersInNameMC", resourceCulture);

	public static string String_NamingDialogInvalidCharactersInNameMI => ResourceManager.GetString("String_NamingDialogInvalidCharactersInNameMI", resourceCulture);

	public static string String_NamingDialogLengthTooLongErrorMI => ResourceManager.GetString("String_NamingDialogLengthTooLongErrorMI", resourceCulture);

	public static string String_NamingDialogLengthZeroErrorMC => ResourceManager.GetString("String_NamingDialogLengthZeroErrorMC", resourceCulture);

	public static string String_NamingDialogLengthZeroErrorMI => ResourceManager.GetString("String_NamingDialogLengthZeroErrorMI", resourceCulture);

	public static string String_NamingDialogNewLabel => ResourceManager.GetString("String_NamingDialogNewLabel", resourceCulture);

	public static string String_NamingDialogPreviousLabel => ResourceManager.GetString("String_NamingDialogPreviousLabel", resourceCulture);

	public static string String_NamingDialogTitleCopy => ResourceManager.GetString("String_NamingDialogTitleCopy", resourceCulture);

	public static string String_NamingDialogTitleNew => ResourceManager.GetString("String_NamingDialogTitleNew", resourceCulture);

	public static string String_NamingDialogTitleRename => ResourceManager.GetString("String_NamingDialogTitleRename", resourceCulture);

	public static string String_NumberingDialogCategories => ResourceManager.GetString("String_NumberingDialogCategories", resourceCulture);

	public static string String_NumberingDialogClearValues => ResourceManager.GetString("String_NumberingDialogClearValues", resourceCulture);

	public static string String_NumberingDialogDataGridEnable => ResourceManager.GetString("String_NumberingDialogDataGridEnable", resourceCulture);

	public static string String_NumberingDialogDataGridTemplates => ResourceManager.GetString("String_NumberingDialogDataGridTemplates", resourceCulture);

	public static string String_NumberingDialogElementMaching => ResourceManager.GetString("String_NumberingDialogElementMaching", resourceCulture);

	public static string String_NumberingDialogElements => ResourceManager.GetString("String_NumberingDialogElements", resourceCulture);

	public static string String_NumberingDialogEmptyTemplatesSubtitle => ResourceManager.GetString("String_NumberingDialogEmptyTemplatesSubtitle", resourceCulture);

	public static string String_NumberingDialogEmptyTemplatesTitle => ResourceManager.GetString("String_NumberingDialogEmptyTemplatesTitle", resourceCulture);

	public static string String_NumberingDialogFormatting => ResourceManager.GetString("String_NumberingDialogFormatting", resourceCulture);

	public static string String_NumberingDialogHelp => ResourceManager.GetString("String_NumberingDialogHelp", resourceCulture);

	public static string String_NumberingDialogInvalidOutputParamMC => ResourceManager.GetString("String_NumberingDialogInvalidOutputParamMC", resourceCulture);

	public static string String_NumberingDialogInvalidOutputParamMI => ResourceManager.GetString("String_NumberingDialogInvalidOutputParamMI", resourceCulture);

	public static string String_NumberingDialogNumberElements => ResourceManager.GetString("String_NumberingDialogNumberElements", resourceCulture);

	public static string String_NumberingDialogNumberParameter => ResourceManager.GetString("String_NumberingDialogNumberParameter", resourceCulture);

	public static string String_NumberingDialogNumberSequence => ResourceManager.GetString("String_NumberingDialogNumberSequence", resourceCulture);

	public static string String_NumberingDialogNumberSequenceToolTip => ResourceManager.GetString("String_NumberingDialogNumberSequenceToolTip", resourceCulture);

	public static string String_NumberingDialogOption => ResourceManager.GetString("String_NumberingDialogOption", resourceCulture);

	public static string String_NumberingDialogScope => ResourceManager.GetString("String_NumberingDialogScope", resourceCulture);

	public static string String_NumberingDialogScopeEditButton => ResourceManager.GetString("String_NumberingDialogScopeEditButton", resourceCulture);

	public static string String_NumberingDialogSortingOrder => ResourceManager.GetString("String_NumberingDialogSortingOrder", resourceCulture);

	public static string String_NumberingDialogStatus => ResourceManager.GetString("String_NumberingDialogStatus", resourceCulture);

	public static string String_NumberingDialogStatusToolTip => ResourceManager.GetString("String_NumberingDialogStatusToolTip", resourceCulture);

	public static string String_NumberingDialogTargetMatching => ResourceManager.GetString("String_NumberingDialogTargetMatching", resourceCulture);

	public static string String_NumberingDialogTargetMatchingPartitioning => ResourceManager.GetString("String_NumberingDialogTargetMatchingPartitioning", resourceCulture);

	public static string String_NumberingDialogTargetPartitioning => ResourceManager.GetString("String_NumberingDialogTargetPartitioning", resourceCulture);

	public static string String_NumberingDialogTemplateSettings => ResourceManager.GetString("String_NumberingDialogTemplateSettings", resourceCulture);

	public static string String_NumberingDialogTemplateStatusDisabled => ResourceManager.GetString("String_NumberingDialogTemplateStatusDisabled", resourceCulture);

	public static string String_NumberingDialogTemplateStatusEnabled => ResourceManager.GetString("String_NumberingDialogTemplateStatusEnabled", resourceCulture);

	public static string String_NumberingDialogTemplateStatusEnabledNA => ResourceManager.GetString("String_NumberingDialogTemplateStatusEnabledNA", resourceCulture);

	public static string String_NumberingDialogTitle => ResourceManager.GetString("String_NumberingDialogTitle", resourceCulture);

	public static string String_NumberingDialogValue => ResourceManager.GetString("String_NumberingDialogValue", resourceCulture);

	public static string String_NumberingDialogWarningMC => ResourceManager.GetString("String_NumberingDialogWarningMC", resourceCulture);

	public static string String_NumberingDialogWarningMI => ResourceManager.GetString("String_NumberingDialogWarningMI", resourceCulture);

	public static string String_NumberingDiaogNoneDisplay => ResourceManager.GetString("String_NumberingDiaogNoneDisplay", resourceCulture);

	public static string String_NumberingDiaogTemplateCopy => ResourceManager.GetString("String_NumberingDiaogTemplateCopy", resourceCulture);

	public static string String_NumberingSequenceDialogDataGridColCount => ResourceManager.GetString("String_NumberingSequenceDialogDataGridColCount", resourceCulture);

	public static string String_NumberingSequenceDialogDataGridColIncrement => ResourceManager.GetString("String_NumberingSequenceDialogDataGridColIncrement", resourceCulture);

	public static string String_NumberingSequenceDialogDataGridColInUse => ResourceManager.GetString("String_NumberingSequenceDialogDataGridColInUse", resourceCulture);

	public static string String_NumberingSequenceDialogDataGridColPartition => ResourceManager.GetString("String_NumberingSequenceDialogDataGridColPartition", resourceCulture);

	public static string String_NumberingSequenceDialogDataGridColStartingValue => ResourceManager.GetString("String_NumberingSequenceDialogDataGridColStartingValue", resourceCulture);

	public static string String_NumberingSequenceDialogEditTemplateButton => ResourceManager.GetString("String_NumberingSequenceDialogEditTemplateButton", resourceCulture);

	public static string String_NumberingSequenceDialogRemoveGapsButton => ResourceManager.GetString("String_NumberingSequenceDialogRemoveGapsButton", resourceCulture);

	public static string String_ParametricRuleDataTypeCB => ResourceManager.GetString("String_ParametricRuleDataTypeCB", resourceCulture);

	public static string String_ParametricRuleParamCheckBox => ResourceManager.GetString("String_ParametricRuleParamCheckBox", resourceCulture);

	public static string String_ParametricRuleParamTypeCB => ResourceManager.GetString("String_ParametricRuleParamTypeCB", resourceCulture);

	public static string String_ParametricRuleSearchParam => ResourceManager.GetString("String_ParametricRuleSearchParam", resourceCulture);

	public static string String_PartitioningRulesDescription => ResourceManager.GetString("String_PartitioningRulesDescription", resourceCulture);

	public static string String_Revit => ResourceManager.GetString("String_Revit", resourceCulture);

	public static string String_ScopeDialogAddNew => ResourceManager.GetString("String_ScopeDialogAddNew", resourceCulture);

	public static string String_ScopeDialogErrorCategoryMC => ResourceManager.GetString("String_ScopeDialogErrorCategoryMC", resourceCulture);

	public static string String_ScopeDialogErrorCategoryMI => ResourceManager.GetString("String_ScopeDialogErrorCategoryMI", resourceCulture);

	public static string String_ScopeDialogErrorOutputParamMC => ResourceManager.GetString("String_ScopeDialogErrorOutputParamMC", resourceCulture);

	public static string String_ScopeDialogErrorOutputParamMI => ResourceManager.GetString("String_ScopeDialogErrorOutputParamMI", resourceCulture);

	public static string String_ScopeDialogFilterList => ResourceManager.GetString("String_ScopeDialogFilterList", resourceCulture);

	public static string String_ScopeDialogHelp => ResourceManager.GetString("String_ScopeDialogHelp", resourceCulture);

	public static string String_ScopeDialogHideUnchecked => ResourceManager.GetString("String_ScopeDialogHideUnchecked", resourceCulture);

	public static string String_ScopeDialogInformation => ResourceManager.GetString("String_ScopeDialogInformation", resourceCulture);

	public static string String_ScopeDialogNumberParameter => ResourceManager.GetString("String_ScopeDialogNumberParameter", resourceCulture);

	public static string String_ScopeDialogTitle => ResourceManager.GetString("String_ScopeDialogTitle", resourceCulture);

	public static string StructuralMaterial => ResourceManager.GetString("StructuralMaterial", resourceCulture);

	public static string StructuralSection => ResourceManager.GetString("StructuralSection", resourceCulture);

	public static string ToRoom => ResourceManager.GetString("ToRoom", resourceCulture);

	public static string Unassigned_PartitionUIName => ResourceManager.GetString("Unassigned_PartitionUIName", resourceCulture);

	public static string UpdateTemplateTransaction => ResourceManager.GetString("UpdateTemplateTransaction", resourceCulture);

	internal Resource1()
	{
	}
}

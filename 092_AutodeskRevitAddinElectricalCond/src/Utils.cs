/*
 * Provides static helpers for the settings grids and for conductor property lookups. Column
 * definitions are built with default widths that initColumnWidth then overrides for each column.
 * Row ids are cut down to their last separator segment, and text is checked against the prohibited
 * characters. Conductor properties are mapped between ElementId, display name and lists of
 * ConductorPropertyData, always against ServerApp.Instance.ActiveDocument, so a document must be
 * open. Core types are also mapped to and from their resource strings.
 */
namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using ExternalDataMgrUI;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.Addin.ElectricalConductorCableUI.Model;
    using System;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.ApplicationServices;
    internal static class Utils
    {
        /// <summary>
        /// Sets defaults of 130 width, 100 minimum and 300 maximum, then the first matching rule
        /// overrides them and returns. For example, the name column of the conductor property table
        /// ends at 250 width, 100 minimum and 500 maximum.
        /// </summary>
        private static void initColumnWidth(ref ColumnDefinition columnSchema, string tableId, string columnId)
        {
            columnSchema.width = 130;
            columnSchema.minWidth = 100;
            columnSchema.maxWidth = 300;

            // The four conductor-count columns keep the 300 maximum and only get narrower.
            if (columnId == CableSizeData.NumberOfHotConductorsColumnId ||
                columnId == CableSizeData.NumberOfNeutralConductorsColumnId ||
                columnId == CableSizeData.NumberOfGroundConductorsColumnId ||
                columnId == CableSizeData.NumberOfOtherConductorsColumnId)
            {
                columnSchema.width = 80;
                columnSchema.minWidth = 50;
                return;
            }

            // A name column in any table other than these two keeps all three defaults, because
            // the return skips the later rules.
            if (columnId == Constants.NameColumnId)
            {
                if (tableId == Constants.ConductorPropertyTableId)
                {
                    columnSchema.width = 250;
                    columnSchema.maxWidth = 500;
                    return;
                }

                if (tableId == Constants.CableTypeSidePanelTableId)
                {
                    columnSchema.width = 175;
                    columnSchema.maxWidth = 180;
                }
                return;
            }

            if (columnId == CableSizeUsableData.CableSizeUsableColumnId)
            {
                columnSchema.width = 65;
                columnSchema.maxWidth = 70;
                columnSchema.minWidth = 60;
                return;
            }

            // The comments columns keep the default 300 maximum, so they can still widen.
            if (columnId == CableSizeData.CommentsColumnId || columnId == CableTypeData.CommentsColumnId)
            {
                columnSchema.width = 80;
                columnSchema.minWidth = 34;
            }
        }

        /// <summary>
        /// Handles x =&gt; x.Field directly. A value-type member is wrapped in a Convert node to
        /// fit Func&lt;T, object&gt;, so its name is read from the operand. Any other body, such as
        /// a method call, gives "".
        /// </summary>
        public static string GetFieldName<T>(Expression<Func<T, object>> expression)
        {
            if (expression.Body is MemberExpression memberExpression)
            {
                return memberExpression.Member.Name;
            }
            else if (expression.Body is UnaryExpression unaryExpression && unaryExpression.Operand is MemberExpression operandMemberExpression)
            {
                return operandMemberExpression.Member.Name;
            }

            return "";
        }

        public static ColumnDefinition createColumnSchema(
            string tableId,
            string columnId,
            string columnName,
            BrowserDataType type)
        {

            // Every column gets sorting and tooltips. Its widths are then set by initColumnWidth.
            var columnSchema = new ColumnDefinition(columnId, columnName);
            columnSchema.sortable = true;
            columnSchema.dataType = type;
            columnSchema.enableTooltip = true;

            initColumnWidth(ref columnSchema, tableId, columnId);

            // Integer columns are left at the ColumnDefinition default for isEditor; every other
            // data type is marked as an editor.
            if (BrowserDataType.Integer != type)
            {
                columnSchema.isEditor = true;
            }
            
            return columnSchema;
        }

        /// <summary>
        /// Get raw id from the id of IDataNode.
        /// </summary>
        /// <param name="rowId">The id of IDataNode.</param>
        /// <returns>The raw rowId.</returns>
        public static string getRawRowId(string rowId)
        {
            // For example, "a|b|c" gives "c", a string with no separator comes back whole, and ""
            // gives "". A null rowId throws.
            var splits = rowId.Split(new[] { Constants.SeparatorStr }, StringSplitOptions.None);
            return splits.Length > 0 ? splits.Last() : "";
        }

        /// <summary>
        /// Check whether the value has string which the UI cannot not accept.
        /// </summary>
        /// <param name="value">input string that will be validated</param>
        /// <returns>true if has invalid string; false if is valid.</returns>
        public static bool isStringInValid(string value)
        {
            // An empty string returns false, and a null value throws.
            return value.Any(c => Constants.ProhibitedChars.Contains(c));
        }

        public static string getConductorPropertyName(ElementId conductorPropertyId)
        {
            // An invalid id, or an id whose element no longer exists, shows as the localized
            // "None" text instead of failing.
            if (ElementId.InvalidElementId == conductorPropertyId)
            {
                return Properties.Resources.String_None;
            }

            var prop = ServerApp.Instance.ActiveDocument.GetElement(conductorPropertyId);
            if (prop == null)
            {
                return Properties.Resources.String_None;
            }
            return prop.Name;
        }

        public static ElementId getConductorPropertyIdByName(ConductorPropertyType type, string name)
        {
            ElementId conductorPropertyId = ElementId.InvalidElementId;

            // This check runs before the switch, so a "None" name returns InvalidElementId even
            // for ConductorPropertyType.Invalid. This makes it the inverse of
            // getConductorPropertyName's "None" case.
            if (name.Equals(Properties.Resources.String_None))
            {
                return conductorPropertyId;
            }

            // Each lookup does an exact string match on the name in the active document.
            switch (type)
            {
                case ConductorPropertyType.Material:
                    conductorPropertyId = ConductorMaterial.GetConductorMaterialIdByName(ServerApp.Instance.ActiveDocument, name);
                    break;

                case ConductorPropertyType.TemperatureRating:
                    conductorPropertyId = TemperatureRating.GetTemperatureRatingIdByName(ServerApp.Instance.ActiveDocument, name);
                    break;

                case ConductorPropertyType.InsulationMaterial:
                    conductorPropertyId = InsulationMaterial.GetInsulationMaterialIdByName(ServerApp.Instance.ActiveDocument, name);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }

            return conductorPropertyId;
        }

        /// <summary>
        /// Returns one entry for each element of the requested kind, with only name set and in the
        /// order the API enumerates them. The list is empty if the document has none.
        /// </summary>
        public static IList<ConductorPropertyData> getConductorPropertyDatas(ConductorPropertyType type)
        {
            IList<ConductorPropertyData> results = new List<ConductorPropertyData>();
            switch (type)
            {
                case ConductorPropertyType.Material:
                    foreach (var material in ConductorMaterial.GetConductorMaterials(ServerApp.Instance.ActiveDocument))
                    {
                        ConductorPropertyData data = new ConductorPropertyData();
                        data.name = material.Name;
                        results.Add(data);
                    }
                    break;
                case ConductorPropertyType.TemperatureRating:
                    foreach (var temperatureRating in TemperatureRating.GetTemperatureRatings(ServerApp.Instance.ActiveDocument))
                    {
                        ConductorPropertyData data = new ConductorPropertyData();
                        data.name = temperatureRating.Name;
                        results.Add(data);
                    }
                    break;
                case ConductorPropertyType.InsulationMaterial:
                    foreach (var material in InsulationMaterial.GetInsulationMaterials(ServerApp.Instance.ActiveDocument))
                    {
                        ConductorPropertyData data = new ConductorPropertyData();
                        data.name = material.Name;
                        results.Add(data);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
            return results;
        }

        public static void showInUseDialog()
        {
            // TitleAutoPrefix is off, so the title appears as given, and Close is the only button.
            TaskDialog dialog = new TaskDialog(Properties.Resources.String_InUseDialogTitle)
            {
                Id = "Cable Settings In Use",
                TitleAutoPrefix = false,
                MainInstruction = Properties.Resources.String_InUseDialogMainInstruction,
                MainContent = Properties.Resources.String_InUseDialogMainContent,
                CommonButtons = TaskDialogCommonButtons.Close
            };

            // The result of Show is discarded, because the dialog only informs the user.
            dialog.Show();
        }

        /// <summary>
        /// An unsupported core type posts a debug warning and falls back to the single-core text,
        /// so callers always get a displayable string.
        /// </summary>
        public static string ToResourceString(this CoreType coreType)
        {
            switch (coreType)
            {
                case CoreType.SingleCore:
                    return Properties.Resources.String_Single_Core;
                case CoreType.MultiCore:
                    return Properties.Resources.String_Multi_Core;
                default:
                    Application.PostInHouseDbgWarn("We don't support core type other than SingleCore and MultiCore right now.", "Sam Example", "11/14/2024");
                    return Properties.Resources.String_Single_Core;
            }
        }

        /// <summary>
        /// Compares against the same resource strings that ToResourceString returns, so the two
        /// supported types convert both ways. Any other text posts a debug warning and becomes
        /// SingleCore.
        /// </summary>
        public static CoreType ToCoreType(this string resource)
        {
            if (resource == Properties.Resources.String_Single_Core)
            {
                return CoreType.SingleCore;
            }
            else if (resource == Properties.Resources.String_Multi_Core)
            {
                return CoreType.MultiCore;
            }
            else
            {
                Application.PostInHouseDbgWarn("The string is not 'Single-core' or 'Multi-core'.", "Sam Example", "11/14/2024");
                return CoreType.SingleCore;
            }
        }
    }
}

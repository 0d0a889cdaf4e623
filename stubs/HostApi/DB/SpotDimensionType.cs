// Stand-in for the host's API: a type of spot dimensions (spot elevations, coordinates, slopes, alignment station labels). Like the
// host's, every spot type carries the alignment station style parameters, off until a caller sets them.
namespace Autodesk.Revit.DB
{
    public class SpotDimensionType : DimensionType
    {
        public SpotDimensionType(Document document) : base(document)
        {
            foreach (var parameter in new[]
            {
                BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_AS_PLUS_SIGN, BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HUNDREDS,
                BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_LEADING_ZERO, BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_THOUSANDS,
                BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_SHOW_INDICATION, BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_HIDE_WHEN_NO_VALUE,
                BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_ABOVE, BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_AS_BELOW,
                BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_IF_APPLICABLE_ADD_STATION_EQU_TOKEN, BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_SIGNIFICANT_FIGURES,
                BuiltInParameter.SPOT_ELEV_STYLE_THICK_LINE_WEIGHT, BuiltInParameter.SPOT_ELEV_STYLE_USE_HEAVYEND_TICK, BuiltInParameter.SPOT_ELEV_STYLE_TEXT_BOX,
            })
            {
                ParameterStore[parameter.ToString()] = 0;
            }
            ParameterStore[BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_STATION_INDICATION_TEXT.ToString()] = string.Empty;
            ParameterStore[BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HEAVYEND_TICK_ARROWHEAD_TYPE.ToString()] = ElementId.InvalidElementId;
        }
    }
}

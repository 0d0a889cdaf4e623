// Stand-in for the host's API: the host's own parameters (the names that parts ask for).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ELEM_CATEGORY_PARAM = -1000100,
        ALL_MODEL_MARK,
        ALL_MODEL_INSTANCE_COMMENTS,
        REBAR_SPLICE_LENGTH_MULT,
        REBAR_SPLICE_STAGGER_MULT,
        // The numbering schemas' own parameters: the number an element has, its number type, and a schema's name and id in a label.
        STRUCTURAL_NUMBERING_PARAM_ID = -1002060,
        STRUCTURAL_NUMBERTYPE_PARAM_ID,
        NumberingTemplateName = -1002050,
        NumberingTemplateId = -1002051,
        HVAC_LOAD_EQUIPMENT_SCHEDULE,
        HVAC_LOAD_LIGHT_SCHEDULE,
        HVAC_LOAD_PEOPLE_SCHEDULE,
        RBS_GBXML_CONSTRUCTION_NAME,
        RBS_INTERNAL_LIGHTING_QUANTITY,
        RBS_INTERNAL_MISC_QUANTITY,
        RBS_INTERNAL_PEOPLE_QUANTITY,
        SPACE_ASSOCIATED_ZONE_ID,
        SPACE_EQUIPMENT_SCHEDULE_PARAM,
        SPACE_LIGHTING_SCHEDULE_PARAM,
        SPACE_OCCUPANCY_SCHEDULE_PARAM,
    }
}

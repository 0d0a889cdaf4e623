// Stand-in for the cloud management service's REST client library: the release a project was made for. Each
// release has a code name and a year name; the year names stand for the same values.
namespace Autodesk.Management.Client.Entities.Projects
{
    public enum ProjectVersion
    {
        GenericAC = 0,
        Factory = 1,
        Clockwork = 2,
        Clockwork2 = 3,
        Flex = 4,
        Flex2 = 5,
        Value1 = 6,
        Value2 = 7,
        Value3 = 8,
        Value4 = 9,
        Value5 = 10,
        Value11 = 16,
        Value12 = 17,
        Value13 = 18,
        Value14 = 19,
        Value15 = 20,
        Revit = GenericAC,
        Revit2016 = Factory,
        Revit2017 = Clockwork,
        Revit2018 = Clockwork2,
        Revit2019 = Flex,
        Revit2020 = Flex2,
        Revit2021 = Value1,
        Revit2022 = Value2,
        Revit2023 = Value3,
        Revit2024 = Value4,
        Revit2025 = Value5,
        Revit2026 = Value11,
        Revit2027 = Value12,
        Revit2028 = Value13,
        Revit2029 = Value14,
        Revit2030 = Value15,
    }
}

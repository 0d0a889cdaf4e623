namespace SiteLinker
{
    /// <summary>
    /// The length unit of a site file; the names are those of the exchange XML's linearUnit.
    /// </summary>
    public enum LinearUnit
    {
        Foot,
        USSurveyFoot,
        Inch,
        Mile,
        Yard,
        Millimeter,
        Centimeter,
        Meter,
        Kilometer,
    }
}

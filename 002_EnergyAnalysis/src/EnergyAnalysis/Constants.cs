/*
 * Holds shared constants for the Insight service and its run types.
 */
namespace EnergyAnalysis
{
  public class Constants
  {
    public Constants(){
    }

    public static readonly string InsightForgeServiceProxyId = "insight-upload";
    public static readonly string InsightApiRunSimUrl = "/api/analysis/run";

    public enum InsightRunType
    {
      Annual = 0,
      Sizing = 1 << 1,
      Hvac = 1,
      /// <summary>
      /// Combines both bit flags, so 1 | 2 gives 3.
      /// </summary>
      AllFactors = Hvac | Sizing,
    }
  }
}

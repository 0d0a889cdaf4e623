namespace BIM.Numbering.UI.Partitioning
{
  /// <summary>
  /// One numbering partition of reinforcement, as the partitions screen lists it and its serializer stores it.
  /// </summary>
  public class ReinforcementPartition
  {
  }
}

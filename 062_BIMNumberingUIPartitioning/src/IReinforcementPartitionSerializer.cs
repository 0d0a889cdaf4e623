/*
 * Contract for storing reinforcement partitions and reading them back.
 */
using System.Collections.Generic;

namespace BIM.Numbering.UI.Partitioning
{
  public interface IReinforcementPartitionSerializer
  {
    void SerializePartitions(IEnumerable<ReinforcementPartition> partitions);
    IEnumerable<ReinforcementPartition> DeserializePartitions();
  }
}

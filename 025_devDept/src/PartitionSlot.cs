/// <summary>
/// One slot of the first array of a PartitionSet; PartitionSet only creates and hands it out.
/// </summary>
internal sealed class PartitionSlot
{
}

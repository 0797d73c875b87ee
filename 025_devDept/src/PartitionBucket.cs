/// <summary>
/// One bucket of the second array of a PartitionSet; PartitionSet only creates and hands it out.
/// </summary>
internal sealed class PartitionBucket
{
}

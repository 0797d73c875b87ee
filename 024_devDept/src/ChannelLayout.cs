/// <summary>
/// Lists the channel layouts, with None = 0 and the others numbered upward from 1 in the order
/// declared.
/// </summary>
internal enum ChannelLayout
{
	None,
	Layout1B,
	Layout1A,
	Layout2B,
	Layout2A,
	Layout3B,
	Layout3A
}

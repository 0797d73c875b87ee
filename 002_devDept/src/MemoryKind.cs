/// <summary>
/// Classifies memory as physical, virtual or hyper-virtual, with unknown and error states.
/// </summary>
internal enum MemoryKind
{
	Unknown = 0,
	Error = 1,
	Physical = 2,
	Virtual = 3,
	HyperVirtual = 4
}

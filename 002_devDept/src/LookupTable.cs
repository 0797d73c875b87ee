/// <summary>
/// Holds one shared table of sixteen fixed integer codes paired with StringTable strings. The
/// private constructor runs once, when the static instance is created, and adds each pair to the
/// ErrorCodeTable2 base with the code converted by CodeLookup.ToKey. entries is declared before
/// instance, so it is already filled when that constructor reads it. GetInstance2 returns that
/// single instance.
/// </summary>
internal sealed class SharedCodeNameTable : ErrorCodeTable2
{
	private static readonly (int, string)[] entries = new (int, string)[16]
	{
		(255, StringTable.plg(-908893903)),
		(260, StringTable.plg(-908893920)),
		(262, StringTable.plg(-908893929)),
		(263, StringTable.plg(-908893945)),
		(266, StringTable.plg(-908893838)),
		(267, StringTable.plg(-908893860)),
		(270, StringTable.plg(-908932399)),
		(271, StringTable.plg(-908893876)),
		(272, StringTable.plg(-908893883)),
		(275, StringTable.plg(-908893772)),
		(303, StringTable.plg(-908893784)),
		(305, StringTable.plg(-908893794)),
		(306, StringTable.plg(-908893816)),
		(327, StringTable.plg(-908893700)),
		(333, StringTable.plg(-908893710)),
		(360, StringTable.plg(-908893723))
	};

	private static readonly SharedCodeNameTable instance = new SharedCodeNameTable();

	private SharedCodeNameTable()
	{
		(int, string)[] array = entries;
		for (int i = 0; i < array.Length; i++)
		{
			(int, string) entry = array[i];
			Add(CodeLookup.ToKey(entry.Item1), entry.Item2);
		}
	}

	public static SharedCodeNameTable GetInstance2()
	{
		return instance;
	}
}

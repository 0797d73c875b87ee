/*
 * Keeps a two-way mapping between integer ids and names, which subclasses fill through Add and
 * callers read through read-only views. NameOf falls back to a fixed StringTable entry when an id
 * is absent. TryCreate checks a PdfName with sme against four PdfName fields and returns the
 * matching shared table, or false for null or unmatched input.
 */
using System.Collections.Generic;

abstract class NameTableBase
{
	public abstract string Describe();

    protected readonly Dictionary<int, string> IdToName = new Dictionary<int, string>(250);

    protected readonly Dictionary<string, int> NameToId = new Dictionary<string, int>(250);

	public IReadOnlyDictionary<int, string> GetIdToNameMap() => IdToName;

    public IReadOnlyDictionary<string, int> GetNameToIdMap() => NameToId;

    public bool ContainsName(string constantKey) => NameToId.ContainsKey(constantKey);

    public bool ContainsId(int constantEnum) => IdToName.ContainsKey(constantEnum);

    public virtual string NameOf(int constantKey) => IdToName.TryGetValue(constantKey, out string value) ? value : StringTable.plg(-908918652);

	protected void Add(int constantIndex, string constantName)
	{
        // A later Add with the same id overwrites its name, but the reverse map keeps the first id
        // registered for a name, so duplicate names map back to the earliest id.
        IdToName[constantIndex] = constantName;

        if (!NameToId.ContainsKey(constantName))
            NameToId[constantName] = constantIndex;
    }

	public static bool TryCreate(PdfName law, out NameTableBase constraint)
	{
        constraint = null;
		if (law == null)
			return false;

		if (law.sme(PdfName.sim))
		{
			constraint = Factory.aajv();
			return true;
		}

		if (law.sme(PdfName.slr))
		{
			constraint = StatusCodeMap.GetInstance();
			return true;
		}

		if (law.sme(PdfName.sda))
		{
			constraint = ErrorCodeTable.GetInstance();
			return true;
		}

		if (law.sme(PdfName.sdb))
		{
			constraint = ErrorCodeTable2.GetInstance();
			return true;
		}

		return false;
	}
}

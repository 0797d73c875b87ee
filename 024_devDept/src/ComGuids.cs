/*
 * Holds four GUIDs that are each parsed once, when the class is first used, from strings fetched
 * out of StringTable by number.
 */
using System;

internal static class ComGuids
{
	public static readonly Guid FirstGuid = new Guid(StringTable.GetString(873903014));
	public static readonly Guid SecondGuid = new Guid(StringTable.GetString(873902989));
	public static readonly Guid ThirdGuid = new Guid(StringTable.GetString(873903064));
	public static readonly Guid FourthGuid = new Guid(StringTable.GetString(873902119));
}

/// <summary>
/// A table of 26 fixed ErrorDescriptor instances. Each pairs a distinct numeric code, cast to
/// ResourceOwner, with three strings looked up from ResourceStrings and a null final argument. The
/// first string id, 984711241, is the same for every entry, while the other two ids differ per
/// entry. The names run Error01 to Error26 in declaration order, but the codes are not sorted: they
/// range from -2005270527 to -2005270480 in mixed order. Other code compares results against these
/// entries, as ComItemList does with Error12.
/// </summary>
sealed class ErrorDescriptors
{
	/// <summary>
	/// Static initializers run once, in declaration order, the first time the class is used. All 78
	/// ResourceStrings lookups therefore happen at that moment, not when a single entry is read.
	/// </summary>
	public static readonly ErrorDescriptor Error01 = new ErrorDescriptor((ResourceOwner)(-2005270486), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711290), ResourceStrings.GetString(984711186), null);
	public static readonly ErrorDescriptor Error02 = new ErrorDescriptor((ResourceOwner)(-2005270490), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711223), ResourceStrings.GetString(984711386), null);
	public static readonly ErrorDescriptor Error03 = new ErrorDescriptor((ResourceOwner)(-2005270489), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711365), ResourceStrings.GetString(984711403), null);
	public static readonly ErrorDescriptor Error04 = new ErrorDescriptor((ResourceOwner)(-2005270517), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711317), ResourceStrings.GetString(984711342), null);
	public static readonly ErrorDescriptor Error05 = new ErrorDescriptor((ResourceOwner)(-2005270488), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711500), ResourceStrings.GetString(984711530), null);
	public static readonly ErrorDescriptor Error06 = new ErrorDescriptor((ResourceOwner)(-2005270480), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711436), ResourceStrings.GetString(984711457), null);
	public static readonly ErrorDescriptor Error07 = new ErrorDescriptor((ResourceOwner)(-2005270482), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711623), ResourceStrings.GetString(984711658), null);
	public static readonly ErrorDescriptor Error08 = new ErrorDescriptor((ResourceOwner)(-2005270487), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711573), ResourceStrings.GetString(984711599), null);
	public static readonly ErrorDescriptor Error09 = new ErrorDescriptor((ResourceOwner)(-2005270521), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711763), ResourceStrings.GetString(984711793), null);
	public static readonly ErrorDescriptor Error10 = new ErrorDescriptor((ResourceOwner)(-2005270496), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711779), ResourceStrings.GetString(984711736), null);
	public static readonly ErrorDescriptor Error11 = new ErrorDescriptor((ResourceOwner)(-2005270527), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711714), ResourceStrings.GetString(984711872), null);
	/// <summary>
	/// ComItemList converts this entry to ResourceOwner and compares each GetItem result with it to
	/// decide where its index probing stops. Changing this code changes where those loops end.
	/// </summary>
	public static readonly ErrorDescriptor Error12 = new ErrorDescriptor((ResourceOwner)(-2005270526), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711922), ResourceStrings.GetString(984711831), null);
	public static readonly ErrorDescriptor Error13 = new ErrorDescriptor((ResourceOwner)(-2005270518), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711812), ResourceStrings.GetString(984711841), null);
	public static readonly ErrorDescriptor Error14 = new ErrorDescriptor((ResourceOwner)(-2005270484), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712015), ResourceStrings.GetString(984712042), null);
	public static readonly ErrorDescriptor Error15 = new ErrorDescriptor((ResourceOwner)(-2005270524), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711954), ResourceStrings.GetString(984711985), null);
	public static readonly ErrorDescriptor Error16 = new ErrorDescriptor((ResourceOwner)(-2005270493), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984711971), ResourceStrings.GetString(984712183), null);
	public static readonly ErrorDescriptor Error17 = new ErrorDescriptor((ResourceOwner)(-2005270523), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712084), ResourceStrings.GetString(984712116), null);
	public static readonly ErrorDescriptor Error18 = new ErrorDescriptor((ResourceOwner)(-2005270522), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712096), ResourceStrings.GetString(984712263), null);
	public static readonly ErrorDescriptor Error19 = new ErrorDescriptor((ResourceOwner)(-2005270483), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712310), ResourceStrings.GetString(984712207), null);
	public static readonly ErrorDescriptor Error20 = new ErrorDescriptor((ResourceOwner)(-2005270485), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712241), ResourceStrings.GetString(984712406), null);
	public static readonly ErrorDescriptor Error21 = new ErrorDescriptor((ResourceOwner)(-2005270492), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712387), ResourceStrings.GetString(984712351), null);
	public static readonly ErrorDescriptor Error22 = new ErrorDescriptor((ResourceOwner)(-2005270525), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712327), ResourceStrings.GetString(984712360), null);
	public static readonly ErrorDescriptor Error23 = new ErrorDescriptor((ResourceOwner)(-2005270491), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712537), ResourceStrings.GetString(984712560), null);
	public static readonly ErrorDescriptor Error24 = new ErrorDescriptor((ResourceOwner)(-2005270495), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712469), ResourceStrings.GetString(984712507), null);
	public static readonly ErrorDescriptor Error25 = new ErrorDescriptor((ResourceOwner)(-2005270516), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712484), ResourceStrings.GetString(984712698), null);
	/// <summary>
	/// None of the 26 codes repeat, and nothing in this table enforces that. A new entry needs a
	/// code that is not already used here.
	/// </summary>
	public static readonly ErrorDescriptor Error26 = new ErrorDescriptor((ResourceOwner)(-2005270494), ResourceStrings.GetString(984711241), ResourceStrings.GetString(984712603), ResourceStrings.GetString(984712626), null);
}

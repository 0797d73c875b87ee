internal sealed partial class LookupTables
{
	/// <summary>
	/// Because it is static with no initializer, it starts at 0 and holds one value shared by every
	/// user of the class. Nothing in these declarations links it to the length of Labels or of any
	/// row array.
	/// </summary>
	public static int RowCount;

	/// <summary>
	/// Like RowCount, it starts at 0 and is one shared static value that any code can overwrite.
	/// </summary>
	public static int Version;

	/// <summary>
	/// Since it is private, only code inside LookupTables can read or set it. It stays null until
	/// assigned, so check it before indexing.
	/// </summary>
	private static string[] extraLabels;

	/// <summary>
	/// Any code can read or replace it. It is null until assigned, so indexing it earlier throws
	/// NullReferenceException.
	/// </summary>
	public static string[] Labels;

	/// <summary>
	/// RowSet01 through RowSet43 are separate public static TableRow arrays, and each starts null.
	/// A caller can replace a whole array, but code that kept the old reference still sees the old
	/// array.
	/// </summary>
	public static LookupTables.TableRow[] RowSet01;

	public static LookupTables.TableRow[] RowSet02;

	public static LookupTables.TableRow[] RowSet03;

	public static LookupTables.TableRow[] RowSet04;

	public static LookupTables.TableRow[] RowSet05;

	public static LookupTables.TableRow[] RowSet06;

	public static LookupTables.TableRow[] RowSet07;

	public static LookupTables.TableRow[] RowSet08;

	public static LookupTables.TableRow[] RowSet09;

	public static LookupTables.TableRow[] RowSet10;

	public static LookupTables.TableRow[] RowSet11;

	public static LookupTables.TableRow[] RowSet12;

	public static LookupTables.TableRow[] RowSet13;

	public static LookupTables.TableRow[] RowSet14;

	public static LookupTables.TableRow[] RowSet15;

	public static LookupTables.TableRow[] RowSet16;

	public static LookupTables.TableRow[] RowSet17;

	public static LookupTables.TableRow[] RowSet18;

	public static LookupTables.TableRow[] RowSet19;

	public static LookupTables.TableRow[] RowSet20;

	public static LookupTables.TableRow[] RowSet21;

	public static LookupTables.TableRow[] RowSet22;

	public static LookupTables.TableRow[] RowSet23;

	public static LookupTables.TableRow[] RowSet24;

	public static LookupTables.TableRow[] RowSet25;

	public static LookupTables.TableRow[] RowSet26;

	public static LookupTables.TableRow[] RowSet27;

	public static LookupTables.TableRow[] RowSet28;

	public static LookupTables.TableRow[] RowSet29;

	public static LookupTables.TableRow[] RowSet30;

	public static LookupTables.TableRow[] RowSet31;

	public static LookupTables.TableRow[] RowSet32;

	public static LookupTables.TableRow[] RowSet33;

	public static LookupTables.TableRow[] RowSet34;

	public static LookupTables.TableRow[] RowSet35;

	public static LookupTables.TableRow[] RowSet36;

	public static LookupTables.TableRow[] RowSet37;

	public static LookupTables.TableRow[] RowSet38;

	public static LookupTables.TableRow[] RowSet39;

	public static LookupTables.TableRow[] RowSet40;

	public static LookupTables.TableRow[] RowSet41;

	public static LookupTables.TableRow[] RowSet42;

	public static LookupTables.TableRow[] RowSet43;

	/// <summary>
	/// These are private TableRow arrays, reachable only inside LookupTables, and each starts null.
	/// </summary>
	private static LookupTables.TableRow[] extraRows1;

	private static LookupTables.TableRow[] extraRows2;

	private static LookupTables.TableRow[] extraRows3;

	private static LookupTables.TableRow[] extraRows4;

	private static LookupTables.TableRow[] extraRows5;

	private static LookupTables.TableRow[] extraRows6;

	private static LookupTables.TableRow[] extraRows7;

	private static LookupTables.TableRow[] extraRows8;

	/// <summary>
	/// This array of the nested TableIndex type is null until something assigns it.
	/// </summary>
	public static LookupTables.TableIndex[] Indexes;

	/// <summary>
	/// Like Indexes, this is one shared array that any code can write, and it starts null.
	/// </summary>
	public static LookupTables.TableColumn[] Columns;
}

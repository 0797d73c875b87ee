/*
 * Wraps a LineJoin2 value limited to 0 through 2, and writes it through a Visitor, to a stream as
 * a named decimal, or as text.
 */
using System;
using System.IO;

internal sealed class ModeValue:ExportBase {
	public const string Symbol = "j";
	private readonly LineJoin2 mode;
	public LineJoin2 GetMode() {
		return mode;
	}
	public ModeValue(int a):this( (LineJoin2)a ) {
	}
	public ModeValue(LineJoin2 a) {
		// The int constructor casts first and lands here, so out-of-range ints are rejected by
		// this same check.
		if ((int)a < 0 ||(int)a > 2)
			throw new ArgumentException( ResourceStrings.GetString( 984699114 ) + a );
		mode = a;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public string GetLabel() {
		return ResourceStrings.GetString( 984692591 );
	}
	public void WriteTo(Visitor a) {
		a.Visit( GetMode() );
	}
	public void WriteToStream(Stream a) {
		StreamWriterExtensions.WriteDecimalNamed( a, (decimal)GetMode(), ResourceStrings.GetString( 984692591 ) );
	}
	public override string ToString() {
		return string.Format( ResourceStrings.GetString( 984722613 ), (int)GetMode(), ResourceStrings.GetString( 984692591 ) );
	}
}

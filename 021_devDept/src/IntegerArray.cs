internal sealed class IntegerArray : EntityBase {
	public int Count;
	public int[] Values;
	private int reserved;
	public IntegerArray( int mirrOption, int[] entities, bool isVisible, string layer, System.Drawing.Color color ) : base( StringResolver.Lookup( 966157161 ), isVisible, layer, color ) {
		this.Count = mirrOption;
		this.Values = entities;
		this.fdd = 143;
		this.fde = StringResolver.Lookup( 965886528 );
	}
	public IntegerArray( int code, int textCount, int linesPerText, int septetsPerText, bool hasZValues, bool hasPlane, int n32 ) : base( code, textCount, linesPerText, septetsPerText, hasZValues, hasPlane, n32 ) {
	}
	public override void __naa05eddb6fd2209db336fa15( System.Collections.Generic.Dictionary<string, int> dictionary ) {
		base.__naa05eddb6fd2209db336fa15( dictionary );
		// A leading 0 is written first, and Load reads it back into reserved at index 1. Count
		// follows, then the number of values, then the values.
		this.fer( 0, ',' );
		this.fer( this.Count, ',' );
		int num = this.Values.Length;
		this.fer( num, ',' );
		for( int i = 0; i < num; i++ ) {
			if( i == num - 1 ) {
				this.fer( this.Values[ i ], ';' );
			} else {
				this.fer( this.Values[ i ], ',' );
			}
		}
	}
	public override void Load( string line, System.Collections.Generic.List<EntityBase> mirroredEntities ) {
		string[] array = EntityBase.few( line );
		this.reserved = StringUtility.ParseCount( array[ 1 ] );
		this.Count = StringUtility.ParseCount( array[ 2 ] );
		base.fdv( this.Count, mirroredEntities );
		// The number of values comes from index 3, and the values themselves start at index 4.
		this.Values = new int[ StringUtility.ParseCount( array[ 3 ] ) ];
		if( this.Values.Length != 0 ) {
			for( int i = 0; i < this.Values.Length; i++ ) {
				this.Values[ i ] = StringUtility.ParseCount( array[ 4 + i ] );
				base.fdv( this.Values[ i ], mirroredEntities );
			}
		}
	}
}

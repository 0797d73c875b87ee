internal sealed class PointSet : ProfileBase {
	public System.Collections.Generic.List<LabelInfo> Points = default( System.Collections.Generic.List<LabelInfo> );
	public PointSet( string text, double width, double textHeight, double[,] plane, bool isVisible, string layer, System.Drawing.Color color ) : base( plane, isVisible, layer, color ) {
		// StringSplitOptions.None keeps empty lines, so a blank line still produces its own label.
		string[] array = text.Split( new string[]{ System.Environment.NewLine }, System.StringSplitOptions.None );
		this.Points = new System.Collections.Generic.List<LabelInfo>();
		for( int i = 0; i < array.Length; i++ ) {
			string text2 = array[ i ];
			this.Points.Add( new LabelInfo( text2, width, textHeight ) );
		}
		this.fdd = 212;
		this.fde = StringResolver.Lookup( 966132267 );
	}
	public PointSet( int code, int textCount, int linesPerText, int septetsPerText, bool hasZValues, bool hasPlane, int n32 ) : base( code, textCount, linesPerText, septetsPerText, hasZValues, hasPlane, n32 ) {
	}
	public override void __naa05eddb6fd2209db336fa15( System.Collections.Generic.Dictionary<string, int> dictionary ) {
		base.__naa05eddb6fd2209db336fa15( dictionary );
		int count = this.Points.Count;
		this.fer( count, ',' );
		for( int i = 0; i < count; i++ ) {
			LabelInfo _text = this.Points[ i ];
			// The field order here must match the 12-field layout that Load indexes. Text goes
			// last, after its length.
			this.fer( _text.text.Length, ',' );
			this.fet( _text.width, ',' );
			this.fet( _text.height, ',' );
			this.fer( _text.lineCount, ',' );
			this.fet( _text.angle, ',' );
			this.fet( _text.offset, ',' );
			this.fer( _text.horizontalAlign, ',' );
			this.fer( _text.verticalAlign, ',' );
			this.fet( _text.origin.X, ',' );
			this.fet( _text.origin.Y, ',' );
			this.fet( _text.origin.Z, ',' );
			// Only the final label's text is terminated with ';'. Every other field ends with ','.
			// A reader relies on the ';' to find the end of the record.
			if( i == count - 1 ) {
				this.feu( _text.text, ';' );
			} else {
				this.feu( _text.text, ',' );
			}
		}
	}
	public override void Load( string line, System.Collections.Generic.List<EntityBase> mirroredEntities ) {
		string[] array = EntityBase.few( line );
		// Index 1 holds the label count written first by the serializer. It also sets the list
		// capacity.
		int num = StringUtility.ParseCount( array[ 1 ] );
		this.Points = new System.Collections.Generic.List<LabelInfo>( num );
		try {
			for( int i = 0; i < num; i++ ) {
				// Each label takes 12 consecutive fields starting at index 2, in the order the
				// writer emits them. For label i=1 the fields run from index 14 to 25, with the
				// text at 13 + 12 = 25.
				string s = array[ 5 + i * 12 ];
				string s2 = array[ 6 + i * 12 ];
				string s3 = array[ 7 + i * 12 ];
				string s4 = array[ 8 + i * 12 ];
				// The five optional fields may be empty and then fall back to 0. The other seven
				// fields are parsed without that guard.
				string s5 = array[ 9 + i * 12 ];
				LabelInfo item = new LabelInfo {
					textLength = StringUtility.ParseCount( array[ 2 + i * 12 ] ),
					width = devDept.Geometry.Utility.DoubleParse( array[ 3 + i * 12 ] ),
					height = devDept.Geometry.Utility.DoubleParse( array[ 4 + i * 12 ] ),
					lineCount = ( string.IsNullOrEmpty( s ) ? 0 : StringUtility.ParseCount( s ) ),
					angle = ( string.IsNullOrEmpty( s2 ) ? 0.0 : devDept.Geometry.Utility.DoubleParse( s2 ) ),
					offset = ( string.IsNullOrEmpty( s3 ) ? 0.0 : devDept.Geometry.Utility.DoubleParse( s3 ) ),
					horizontalAlign = ( string.IsNullOrEmpty( s4 ) ? 0 : StringUtility.ParseCount( s4 ) ),
					verticalAlign = ( string.IsNullOrEmpty( s5 ) ? 0 : StringUtility.ParseCount( s5 ) ),
					origin = new devDept.Geometry.Point3D( devDept.Geometry.Utility.DoubleParse( array[ 10 + i * 12 ] ), devDept.Geometry.Utility.DoubleParse( array[ 11 + i * 12 ] ), devDept.Geometry.Utility.DoubleParse( array[ 12 + i * 12 ] ) ),
					text = array[ 13 + i * 12 ]
				};
				this.Points.Add( item );
			}
		} catch( System.Exception ) {
		}
	}
	public override void WriteTo( System.IO.TextWriter fileStr, ref int nLines ) {
		int num = 0;
		if( this.flh != null ) {
			if( this.fdk ) {
				num = this.fdh[ 1 ].fdx();
			} else {
				num = this.fdh[ 0 ].fdx();
			}
		}
		this.feo( fileStr, this.fdf, 0, 0, 0, num, 0, nLines, 0, 0 );
		// The caller's line counter is advanced by two for this entity.
		nLines += 2;
	}
}

internal sealed class ItemShape : Element2 {
	internal double X;
	internal double Y;
	internal double Z;
	internal ItemShape( ConfigRecord _model, System.Collections.Hashtable drawingParams ) : base( _model.ffa, _model.fez, string.Empty, drawingParams ) {
		// The position is taken from row 0 of the record, with columns 0, 1 and 2 giving X, Y and
		// Z.
		lpu = _model.ffo( 0 );
		X = _model.ffq( 0, 0 );
		Y = _model.ffq( 0, 1 );
		Z = _model.ffq( 0, 2 );
	}
}

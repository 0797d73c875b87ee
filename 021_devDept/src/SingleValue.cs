internal sealed class SingleValue {
	public SingleValue( int x ) {
	}
	public static SingleValue Read( EntitySnapshot reader ) {
		return new SingleValue( reader.GetSource().ReadUShortCount() );
	}
}

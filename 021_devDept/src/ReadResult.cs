internal sealed class ReadResult {
	public ReadResult( int x, int y ) {
	}
	public static ReadResult Read( EntitySnapshot reader ) {
		ByteBuffer buffer = reader.GetSource();
		int num = buffer.ReadUShortCount();
		// Only counts 1 and 2 are accepted. Any other value throws, with the value appended to the
		// message.
		if( num != 1 && num != 2 ) {
			throw new System.ArgumentException( StringResolver.Lookup( 966225575 ) + num );
		}
		int x = buffer.ReadCount();
		return new ReadResult( num, x );
	}
}

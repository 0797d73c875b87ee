/// <summary>
/// Line segment between two Coord3 points that its constructors fill through CopyFrom. Length
/// returns Length2D of End minus Start, and PointAt maps t=0 to Start, t=1 to End and 0.5 to the
/// midpoint. Project drops p onto the unbounded line through the segment, since t is never clamped.
/// </summary>
internal sealed class Segment {
	public Coord3 Start = new Coord3();
	public Coord3 End = new Coord3();
	public Segment() {
	}
	public Segment( Coord3 start, Coord3 end ) {
		this.Start.CopyFrom( start );
		this.End.CopyFrom( end );
	}
	public Segment( Segment segment ) {
		this.Start.CopyFrom( segment.Start );
		this.End.CopyFrom( segment.End );
	}
	public double Length() {
		return ( this.End - this.Start ).Length2D();
	}
	public Coord3 PointAt( double t ) {
		return ( this.End - this.Start ) * t + this.Start;
	}
	public Coord3 Project( Coord3 p ) {
		Coord3 vector = this.End - this.Start;
		vector.Normalize();
		double t = ( p - this.Start ).Dot( vector );
		return this.Start + vector * t;
	}
}

internal sealed class TrapezoidProfile : TriangleHitTester {
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	protected double Offset;
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	protected double Radius2;
	public TrapezoidProfile() {
	}
	/// <summary>
	/// With chain 10 and height 2, this gives Tolerance2 = 5, Offset = 3 and Span = 5 + 0.25 =
	/// 5.25.
	/// </summary>
	public TrapezoidProfile( double chain, double height, double bottomChainsHeight ) {
		this.MinBound = chain;
		this.Tolerance2 = chain / 2.0;
		this.Offset = chain / 2.0 - height;
		this.Radius2 = height;
		this.Radius3 = bottomChainsHeight;
		this.Slope = this.Offset;
		this.Intercept = this.Radius2;
		this.Clearance = this.Radius2;
		this.Span = this.Tolerance2 + this.Tolerance2 / 20.0;
	}
	public override TriangleHitTester CreateVariant( double add ) {
		// The chain grows by 2*add, so the half-width grows by add, and the height also grows by
		// add. Offset = chain/2 - height therefore stays unchanged. For example, chain 10 and
		// height 2 give Offset 3; with add=1, chain 12 and height 3 still give Offset 3.
		return new TrapezoidProfile( this.MinBound + 2.0 * add, this.Radius2 + add, this.Radius3 + add );
	}
	public override string ToString() {
		string result = 
			StringResolver.Lookup( 965905364 ) + this.MinBound.ToString() + 
			StringResolver.Lookup( 965905336 ) + this.Offset.ToString() + 
			StringResolver.Lookup( 965905332 ) + this.Radius2.ToString() + 
			StringResolver.Lookup( 965905400 ) + this.Radius3.ToString() + StringResolver.Lookup( 966134232 );
		return result;
	}
	protected override bool CheckShaft( SegmentSet tangentPoint, Boundary screenLine, Coord3 p1, Coord3 p2 ) {
		Coord3 vector = p2 - p1;
		bool result = false;
		SilhouetteFinder finder = default( SilhouetteFinder );
		double planLength = new Coord3( vector ).Length2D();
		// Both guards are needed because the later steps divide by the plan length (planLength) and by
		// vector.Z.
		if( NumericHelpers.IsNearZero( planLength ) )
		{
			return false;
		}
		if( NumericHelpers.IsNearZero( p2.Z - p1.Z ) )
		{
			return false;
		}
		// This is the parameter along p1→p2 at which the segment reaches Radius2 above the tangent
		// segment's start height.
		double baseParameter = ( tangentPoint.Start.Z + this.Radius2 - p1.Z ) / vector.Z;
		Coord3 basePoint = p1 + baseParameter * vector;
		Coord3 direction = new Coord3( vector );
		direction.Z = 0.0;
		direction.Normalize2D();
		Coord3 normal = direction.Perpendicular();
		double elevation = System.Math.Atan( vector.Z / planLength );
		// The radius is stretched by 1/|sin| of the segment's elevation angle. A shallower segment
		// gives a longer cross-section.
		double stretchedRadius = System.Math.Abs( this.Radius2 / System.Math.Sin( elevation ) );
		double crossRadius = this.Radius2;
		finder = new SilhouetteFinder( basePoint, stretchedRadius, crossRadius, this.Offset, direction, normal );
		if( finder.ClipSegment( tangentPoint ) )
		{
			Coord3 tangentPoint2 = finder.GetCurrentPosition();
			Coord3 tangentPoint3 = finder.GetAlternatePosition();
			ColoredPoint3D _LeftLineData = new ColoredPoint3D( tangentPoint2.ProjectOntoLine( p1, vector ) );
			ColoredPoint3D _rightLineData = new ColoredPoint3D( tangentPoint3.ProjectOntoLine( p1, vector ) );
			_LeftLineData.Style = TopologyKind.EDGE_POS;
			_rightLineData.Style = TopologyKind.EDGE_POS;
			// Surface points are lowered by Clearance before being mapped to parameters on the
			// tangent segment.
			Coord3 p3 = finder.GetCurrentSurfacePoint() - new Coord3( 0.0, 0.0, this.Clearance );
			Coord3 p4 = finder.GetAlternateSurfacePoint() - new Coord3( 0.0, 0.0, this.Clearance );
			double minimumDistanceTS_ = tangentPoint.ComputeParameter( p3 );
			double minimumDistanceTS_2 = tangentPoint.ComputeParameter( p4 );
			// Both sides are tested even if the first already hits, so screenLine receives both
			// contacts.
			if( screenLine.TryExtendOnEdge( minimumDistanceTS_, _LeftLineData, p1, vector, true ) )
			{
				result = true;
			}
			if( screenLine.TryExtendOnEdge( minimumDistanceTS_2, _rightLineData, p1, vector, true ) )
			{
				result = true;
			}
		}
		return result;
	}
	protected override System.Tuple<double, double> ComputeClipRange( Coord3 p1, Coord3 p2 )
	{
		System.Tuple<double, double> result;
		// When the segment is level, the range comes directly from the profile height at p1.Y.
		if( NumericHelpers.IsNearZero( p1.Z - p2.Z ) )
		{
			result = new System.Tuple<double, double>( 0.0, p1.Z - this.GetHeightOffset( p1.Y ) );
		}
		else
		{
			Coord3 vector = p2 - p1;
			double r = this.Radius2;
			double num = System.Math.Atan( vector.Z / vector.X );
			double height = System.Math.Abs( this.Radius2 / System.Math.Sin( num ) );
			Coord3 origin = new Coord3( 0.0, p1.Y, 0.0 );
			EllipsePhaseSolver solver = new EllipsePhaseSolver( origin, height, r, this.Offset );
			solver.Solve();
			solver.UpdateBracket( p1, vector );
			Coord3 internalTangent = solver.GetBracketPosition();
			Coord3 projected = internalTangent.ProjectOntoLine( p1, vector );
			result = new System.Tuple<double, double>( projected.X, solver.GetOriginX() - this.Radius2 );
		}
		return result;
	}
	/// <summary>
	/// Height of the profile at lateral distance y. It is 0 on the flat part (y &lt;= Offset),
	/// follows a circular arc of radius Radius2 up to Tolerance2, and returns -1 beyond that as an
	/// outside marker. For example, with Offset 3 and Radius2 2, y=4 gives 2 - sqrt(3) ≈ 0.268, and
	/// y=5 gives 2.
	/// </summary>
	public override double GetHeightOffset( double y ) {
		double result;
		if( y <= this.Offset ) {
			result = 0.0;
		} else if( y <= this.Tolerance2 ) {
			result = this.Radius2 - System.Math.Sqrt( NumericHelpers.Square( this.Radius2 ) - NumericHelpers.Square( y - this.Offset ) );
		} else {
			result = -1.0;
		}
		return result;
	}
	/// <summary>
	/// Inverse of the height function: it gives the half-width at height x. x=0 gives Offset, and
	/// any x &gt;= Radius2 gives the full Tolerance2. For example, with Offset 3 and Radius2 2, x=1
	/// gives 3 + sqrt(3) ≈ 4.732.
	/// </summary>
	public override double GetEdgeHalfWidth( double x ) {
		return ( x >= this.Radius2 ) ? this.Tolerance2 : ( this.Offset + System.Math.Sqrt( NumericHelpers.Square( this.Radius2 ) - NumericHelpers.Square( this.Radius2 - x ) ) );
	}
}

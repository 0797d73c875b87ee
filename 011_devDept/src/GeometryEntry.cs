/*
 * Holds one edge-like entry: two HomogeneousPoint ends, a Target element and an EdgeKind3 tag
 * recording which concrete record Target is. The constructors classify a source element through a
 * chain of type tests, set the matching kind and copy the source's IsLoaded into IsForward. Each
 * Set method builds a new record, stores it as Target and sets the matching kind. The TryGet
 * methods read that data back, some gated on kind and some on Target's runtime type. The Write
 * methods export to a StepExporter: WriteTarget writes Target by kind and returns its entity id,
 * which the entry line then references together with the end point ids. Kind and Target must stay
 * in step, because WriteTarget and several getters cast Target according to kind.
 */
using System;
using System.Collections.Generic;

internal sealed class GeometryEntry : Element2
{
	internal bool IsSelected;

	public bool IsReversed;

	/// <summary>
	/// Holds -1 when the entry has no source record index; the ElementShape, four-argument and
	/// offset getters fill it with a real id.
	/// </summary>
	private int sourceIndex;

	private string label;

	/// <summary>
	/// StartIndex and EndIndex are -1 after the parameterless constructor and are filled only by
	/// the four-argument constructor.
	/// </summary>
	internal int StartIndex;

	internal int EndIndex;

	private HomogeneousPoint startData;

	private HomogeneousPoint endData;

	/// <summary>
	/// Tag that WriteTarget, GetDirection and the kind-gated getters switch on; it must describe
	/// Target's runtime type or those casts fail.
	/// </summary>
	private EdgeKind3 kind;

	/// <summary>
	/// The record the entry wraps; null when a classifying constructor finds no known type, except
	/// in the ElementShape constructor, which stores it anyway.
	/// </summary>
	public Element2 Target;

	/// <summary>
	/// Copied from the source record's IsLoaded during classification; false when the kind is None.
	/// </summary>
	public bool IsForward;

	public List<int> Indices;

	/// <summary>
	/// Leaves both end points null, so SetStartData and SetEndData or SetLine must run before
	/// GetEndpoints, TryGetLineEndpoints or WriteDescription, which read them.
	/// </summary>
	public GeometryEntry()
	{
		this.SetSourceIndex(-1);
		this.SetStartData(null);
		this.SetEndData(null);
		this.SetKind(EdgeKind3.None);
		this.Target = null;
		this.Indices = new List<int>();
		this.StartIndex = -1;
		this.EndIndex = -1;
	}

	/// <summary>
	/// Only the source index is set here; Indices stays null and StartIndex and EndIndex stay 0
	/// rather than -1, because the parameterless constructor is not chained.
	/// </summary>
	internal GeometryEntry(CartesianPointData point)
	{
		if (point != null)
		{
			this.SetSourceIndex(point.Id);
		}
	}

	/// <summary>
	/// Builds a full entry from a shape: id, tag, both end references turned into homogeneous
	/// points that keep their point ids, the reversal flag, and the kind of the shape's third
	/// reference.
	/// </summary>
	internal GeometryEntry(ElementShape shape)
	{
		if (shape != null)
		{
			this.SetSourceIndex(shape.Id);
			this.SetLabel(shape.Tag);
			this.Indices = new List<int>();
			this.SetStartData(new HomogeneousPoint(shape.firstRef.Target));
			this.SetEndData(new HomogeneousPoint(shape.secondRef.Target));
			this.GetStartData().SetPointIndex(shape.firstRef.Id);
			this.GetEndData().SetPointIndex(shape.secondRef.Id);
			// The third reference decides kind and IsForward; the first matching type test wins,
			// so the order of the tests matters if the types share a hierarchy.
			Element2 source = shape.thirdRef;
			this.IsReversed = shape.isFlagged;
			// This chain has no IndexListEntry or ReferenceLink3 test, so those sources fall to
			// the final else and become None.
			if (source is FunctionCell functionCell)
			{
				this.SetKind(EdgeKind3.Function);
				this.IsForward = functionCell.IsLoaded;
			}
			else if (source is DimensionRecord dimensionRecord)
			{
				this.SetKind(EdgeKind3.Dimension);
				this.IsForward = dimensionRecord.IsLoaded;
			}
			else if (source is DirectionEntity directionEntity)
			{
				this.SetKind(EdgeKind3.Direction);
				this.IsForward = directionEntity.IsLoaded;
			}
			else if (source is SpectralSeries spectralSeries)
			{
				this.SetKind(EdgeKind3.Spectral);
				this.IsForward = spectralSeries.IsLoaded;
			}
			else if (source is CurveRecord curveRecord)
			{
				this.SetKind(EdgeKind3.Curve);
				this.IsForward = curveRecord.IsLoaded;
			}
			else if (source is EntityLoop entityLoop)
			{
				this.SetKind(EdgeKind3.Loop);
				this.IsForward = entityLoop.IsLoaded;
			}
			else if (source is ArrayCell arrayCell)
			{
				this.SetKind(EdgeKind3.Array);
				this.IsForward = arrayCell.IsLoaded;
			}
			else if (source is NestedElement nestedElement)
			{
				// Unwraps one level only; the inner element is classified with its own chain,
				// which includes IndexListEntry, and a NestedElement inside is not unwrapped
				// again.
				source = nestedElement.Inner;
				// If the inner element matches none of these tests, neither kind nor IsForward is
				// assigned here, so both keep their field defaults.
				if (source is FunctionCell innerFunctionCell)
				{
					this.SetKind(EdgeKind3.Function);
					this.IsForward = innerFunctionCell.IsLoaded;
				}
				else if (source is IndexListEntry innerIndexList)
				{
					this.SetKind(EdgeKind3.IndexList);
					this.IsForward = innerIndexList.IsLoaded;
				}
				else if (source is DimensionRecord innerDimensionRecord)
				{
					this.SetKind(EdgeKind3.Dimension);
					this.IsForward = innerDimensionRecord.IsLoaded;
				}
				else if (source is DirectionEntity innerDirectionEntity)
				{
					this.SetKind(EdgeKind3.Direction);
					this.IsForward = innerDirectionEntity.IsLoaded;
				}
				else if (source is SpectralSeries innerSpectralSeries)
				{
					this.SetKind(EdgeKind3.Spectral);
					this.IsForward = innerSpectralSeries.IsLoaded;
				}
				else if (source is CurveRecord innerCurveRecord)
				{
					this.SetKind(EdgeKind3.Curve);
					this.IsForward = innerCurveRecord.IsLoaded;
				}
				else if (source is EntityLoop innerEntityLoop)
				{
					this.SetKind(EdgeKind3.Loop);
					this.IsForward = innerEntityLoop.IsLoaded;
				}
				else if (source is ArrayCell innerArrayCell)
				{
					this.SetKind(EdgeKind3.Array);
					this.IsForward = innerArrayCell.IsLoaded;
				}
			}
			else if (source is WrappedEntry wrappedEntry)
			{
				this.SetKind(EdgeKind3.Wrapped);
				this.IsForward = wrappedEntry.IsLoaded;
			}
			else if (source is FunctionCall functionCall)
			{
				this.SetKind(EdgeKind3.Call);
				this.IsForward = functionCall.IsLoaded;
			}
			else if (source is ReportingLink reportingLink)
			{
				this.SetKind(EdgeKind3.Reporting);
				this.IsForward = reportingLink.IsLoaded;
			}
			else if (source is GeometryRecord geometryRecord)
			{
				this.SetKind(EdgeKind3.Geometry);
				this.IsForward = geometryRecord.IsLoaded;
			}
			else if (source is FaceEntity faceEntity)
			{
				this.SetKind(EdgeKind3.Face);
				this.IsForward = faceEntity.IsLoaded;
			}
			else
			{
				this.SetKind(EdgeKind3.None);
				this.IsForward = false;
			}
			// Target receives the unwrapped inner element for nested sources, and it is stored
			// even when the kind is None, unlike the Element2 constructor.
			this.Target = source;
		}
	}

	/// <summary>
	/// Classifies a bare element and copies its Id; unlike the shape constructor it tests
	/// ReferenceLink3 and IndexListEntry but not NestedElement, WrappedEntry or FunctionCall, which
	/// therefore end as None.
	/// </summary>
	public GeometryEntry(Element2 source)
	{
		if (source != null)
		{
			this.SetSourceIndex(-1);
			// Id is copied from the source; the shape and four-argument constructors do not copy
			// it.
			this.Id = source.Id;
			if (source is FunctionCell functionCell)
			{
				this.SetKind(EdgeKind3.Function);
				this.IsForward = functionCell.IsLoaded;
			}
			else if (source is IndexListEntry indexList)
			{
				this.SetKind(EdgeKind3.IndexList);
				this.IsForward = indexList.IsLoaded;
			}
			else if (source is DimensionRecord dimensionRecord)
			{
				this.SetKind(EdgeKind3.Dimension);
				this.IsForward = dimensionRecord.IsLoaded;
			}
			else if (source is DirectionEntity directionEntity)
			{
				this.SetKind(EdgeKind3.Direction);
				this.IsForward = directionEntity.IsLoaded;
			}
			else if (source is SpectralSeries spectralSeries)
			{
				this.SetKind(EdgeKind3.Spectral);
				this.IsForward = spectralSeries.IsLoaded;
			}
			else if (source is CurveRecord curveRecord)
			{
				this.SetKind(EdgeKind3.Curve);
				this.IsForward = curveRecord.IsLoaded;
			}
			else if (source is ReferenceLink3 referenceLink)
			{
				this.SetKind(EdgeKind3.Reference);
				this.IsForward = referenceLink.IsLoaded;
			}
			else if (source is EntityLoop entityLoop)
			{
				this.SetKind(EdgeKind3.Loop);
				this.IsForward = entityLoop.IsLoaded;
			}
			else if (source is ArrayCell arrayCell)
			{
				this.SetKind(EdgeKind3.Array);
				this.IsForward = arrayCell.IsLoaded;
			}
			else if (source is GeometryRecord geometryRecord)
			{
				this.SetKind(EdgeKind3.Geometry);
				this.IsForward = geometryRecord.IsLoaded;
			}
			else if (source is FaceEntity faceEntity)
			{
				this.SetKind(EdgeKind3.Face);
				this.IsForward = faceEntity.IsLoaded;
			}
			else if (source is ReportingLink reportingLink)
			{
				this.SetKind(EdgeKind3.Reporting);
				this.IsForward = reportingLink.IsLoaded;
			}
			else
			{
				this.SetKind(EdgeKind3.None);
				this.IsForward = false;
			}
			// Target is kept only for a recognised kind, so a None entry holds null and
			// WriteTarget returns 0 for it.
			if (this.GetKind() != EdgeKind3.None)
			{
				this.Target = source;
				return;
			}
			this.Target = null;
		}
	}

	/// <summary>
	/// Same classification as the Element2 constructor minus the ReferenceLink3 test, then stores
	/// the three index arguments; nothing is assigned when source is null.
	/// </summary>
	public GeometryEntry(Element2 source, int sourceIndex, int startIndex, int endIndex)
	{
		// An exception thrown during classification is caught here, and the object is returned
		// with only the fields set before it; in that case the index arguments may not have been
		// stored.
		try
		{
			if (source != null)
			{
				this.SetSourceIndex(-1);
				if (source is FunctionCell functionCell)
				{
					this.SetKind(EdgeKind3.Function);
					this.IsForward = functionCell.IsLoaded;
				}
				else if (source is IndexListEntry indexList)
				{
					this.SetKind(EdgeKind3.IndexList);
					this.IsForward = indexList.IsLoaded;
				}
				else if (source is DimensionRecord dimensionRecord)
				{
					this.SetKind(EdgeKind3.Dimension);
					this.IsForward = dimensionRecord.IsLoaded;
				}
				else if (source is DirectionEntity directionEntity)
				{
					this.SetKind(EdgeKind3.Direction);
					this.IsForward = directionEntity.IsLoaded;
				}
				else if (source is SpectralSeries spectralSeries)
				{
					this.SetKind(EdgeKind3.Spectral);
					this.IsForward = spectralSeries.IsLoaded;
				}
				else if (source is CurveRecord curveRecord)
				{
					this.SetKind(EdgeKind3.Curve);
					this.IsForward = curveRecord.IsLoaded;
				}
				else if (source is EntityLoop entityLoop)
				{
					this.SetKind(EdgeKind3.Loop);
					this.IsForward = entityLoop.IsLoaded;
				}
				else if (source is ArrayCell arrayCell)
				{
					this.SetKind(EdgeKind3.Array);
					this.IsForward = arrayCell.IsLoaded;
				}
				else if (source is GeometryRecord geometryRecord)
				{
					this.SetKind(EdgeKind3.Geometry);
					this.IsForward = geometryRecord.IsLoaded;
				}
				else if (source is FaceEntity faceEntity)
				{
					this.SetKind(EdgeKind3.Face);
					this.IsForward = faceEntity.IsLoaded;
				}
				else if (source is ReportingLink reportingLink)
				{
					this.SetKind(EdgeKind3.Reporting);
					this.IsForward = reportingLink.IsLoaded;
				}
				else
				{
					this.SetKind(EdgeKind3.None);
					this.IsForward = false;
				}
				if (this.GetKind() != EdgeKind3.None)
				{
					this.Target = source;
				}
				else
				{
					this.Target = null;
				}
				// Overwrites the -1 set at the start of classification, so the caller's value is
				// what remains.
				this.SetSourceIndex(sourceIndex);
				this.StartIndex = startIndex;
				this.EndIndex = endIndex;
			}
		}
		catch (Exception)
		{
		}
	}

	public int GetSourceIndex()
	{
		return this.sourceIndex;
	}

	public void SetSourceIndex(int value)
	{
		this.sourceIndex = value;
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string value)
	{
		this.label = value;
	}

	public HomogeneousPoint GetStartData()
	{
		return this.startData;
	}

	public void SetStartData(HomogeneousPoint value)
	{
		this.startData = value;
	}

	public HomogeneousPoint GetEndData()
	{
		return this.endData;
	}

	public void SetEndData(HomogeneousPoint value)
	{
		this.endData = value;
	}

	public EdgeKind3 GetKind()
	{
		return this.kind;
	}

	public void SetKind(EdgeKind3 value)
	{
		this.kind = value;
	}

	/// <summary>
	/// Returns the coordinate arrays the two end points expose; both end points must already be
	/// set.
	/// </summary>
	public void GetEndpoints(ref double[] start, ref double[] end)
	{
		start = this.GetStartData().GetCoordinates();
		end = this.GetEndData().GetCoordinates();
	}

	/// <summary>
	/// Works only for the Function kind: center comes from the cell's left node, radius from the
	/// magnitude of its right node and normal from that node's direction components.
	/// </summary>
	public bool TryGetArcData(ref double[] center, ref double radius, ref double[] normal)
	{
		if (this.GetKind() != EdgeKind3.Function)
		{
			return false;
		}
		FunctionCell cell = this.Target as FunctionCell;
		center = cell.leftNode.GetPoint();
		radius = cell.rightNode.Magnitude;
		normal = cell.rightNode.Direction.components;
		return true;
	}

	/// <summary>
	/// Gated on the Function kind like TryGetArcData, but reads the stored end points, not the
	/// FunctionCell.
	/// </summary>
	public bool TryGetLineEndpoints(ref double[] start, ref double[] end)
	{
		if (this.GetKind() != EdgeKind3.Function)
		{
			return false;
		}
		start = this.GetStartData().GetCoordinates();
		end = this.GetEndData().GetCoordinates();
		return true;
	}

	/// <summary>
	/// Returns the IndexListEntry's own items list as held by the entry.
	/// </summary>
	public bool TryGetPointList(ref List<CartesianPointData> points)
	{
		if (this.GetKind() != EdgeKind3.IndexList)
		{
			return false;
		}
		IndexListEntry entry = this.Target as IndexListEntry;
		points = entry.items;
		return true;
	}

	/// <summary>
	/// Replaces Target with an arc cell; the end points are left as they were.
	/// </summary>
	public void SetArc(double[] center, double radius, double[] normal)
	{
		this.SetKind(EdgeKind3.Function);
		FunctionCell cell = new FunctionCell(center, radius, normal);
		this.Target = cell;
	}

	public void SetArcWithIndex(double[] center, double radius, double[] normal, int index)
	{
		this.SetKind(EdgeKind3.Function);
		FunctionCell cell = new FunctionCell(center, radius, normal);
		this.Target = cell;
	}

	/// <summary>
	/// Besides the line cell, it rebuilds both end points from the same arrays, so
	/// TryGetLineEndpoints and WriteDescription see the new ends.
	/// </summary>
	public void SetLine(double[] start, double[] end)
	{
		this.SetKind(EdgeKind3.Function);
		FunctionCell cell = new FunctionCell(start, end);
		this.Target = cell;
		this.SetStartData(new HomogeneousPoint(new CartesianPointData(start)));
		this.SetEndData(new HomogeneousPoint(new CartesianPointData(end)));
	}

	public void SetPointList(List<CartesianPointData> points)
	{
		this.SetKind(EdgeKind3.IndexList);
		IndexListEntry entry = new IndexListEntry(points);
		this.Target = entry;
	}

	/// <summary>
	/// Gated on Target's runtime type, not on kind; basis is built by the Element2 constructor from
	/// the call's target, and members receives the call's own argument list, not a copy.
	/// </summary>
	public bool TryGetGroupParts(ref GeometryEntry basis, ref List<Element2> members)
	{
		FunctionCall call = this.Target as FunctionCall;
		if (call != null)
		{
			basis = new GeometryEntry(call.target);
			members = call.arguments;
			call = new FunctionCall(basis, call.arguments);
			if (call != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the Call kind, which WriteTarget exports through EvaluateAndLog.
	/// </summary>
	public void SetGroup(GeometryEntry basis, List<Element2> members)
	{
		this.SetKind(EdgeKind3.Call);
		FunctionCall call = new FunctionCall(basis, members);
		this.Target = call;
	}

	/// <summary>
	/// No kind check: Target must be a GeometryRecord. origin is overwritten only when the segment
	/// has a location, and yAxis is filled in place, so the caller must pass an array of at least
	/// three elements.
	/// </summary>
	public bool TryGetPlaneFrame(ref double[] origin, ref double[] xAxis, ref double[] yAxis, ref double weight)
	{
		double[] refDirection, axis;
		GeometryRecord record = this.Target as GeometryRecord;
		CartesianPointData location = record.Segment.Location;
		if (location != null)
		{
			origin = location.GetPoint();
		}
		weight = record.Weight;
		Vector3Record refDirectionRecord = record.Segment.RefDirection;
		Vector3Record axisRecord = record.Segment.Axis;
		refDirection = refDirectionRecord.components;
		axis = axisRecord.components;
		// xAxis is the reference direction's component array itself, not a copy.
		xAxis = refDirection;
		// yAxis = axis × refDirection; example: axis (0,0,1) and refDirection (1,0,0) give yAxis
		// (0·0−1·0, 1·1−0·0, 0·0−0·1) = (0,1,0).
		yAxis[0] = axis[1] * refDirection[2] - axis[2] * refDirection[1];
		yAxis[1] = axis[2] * refDirection[0] - axis[0] * refDirection[2];
		yAxis[2] = axis[0] * refDirection[1] - axis[1] * refDirection[0];
		return true;
	}

	/// <summary>
	/// No kind check: Target must be a FaceEntity. Reads the frame like TryGetPlaneFrame, but
	/// returns both in-plane axes negated, plus scale and offset.
	/// </summary>
	public bool TryGetNegatedFrame(ref double[] origin, ref double[] xAxis, ref double[] yAxis, ref double scale, ref double offset)
	{
		FaceEntity face = this.Target as FaceEntity;
		CartesianPointData location = face.body.Location;
		if (location != null)
		{
			origin = location.GetPoint();
		}
		scale = face.scale;
		offset = face.offset;
		Vector3Record axisRecord = face.body.Axis;
		double[] refDirection = face.body.RefDirection.components;
		double[] axis = axisRecord.components;
		// A new array is built for the negated reference direction; example: refDirection (1,0,0)
		// gives xAxis (-1,0,0).
		xAxis = new double[] { -refDirection[0], -refDirection[1], -refDirection[2] };
		// Negated axis × refDirection; with axis (0,0,1) and refDirection (1,0,0) this yields
		// (0,-1,0).
		yAxis[0] = -(axis[1] * refDirection[2] - axis[2] * refDirection[1]);
		yAxis[1] = -(axis[2] * refDirection[0] - axis[0] * refDirection[2]);
		yAxis[2] = -(axis[0] * refDirection[1] - axis[1] * refDirection[0]);
		return true;
	}

	/// <summary>
	/// Sets the Geometry kind, which TryGetPlaneFrame and WriteTarget read back as a
	/// GeometryRecord.
	/// </summary>
	public void SetFrame(double[] origin, double[] xAxis, double[] yAxis, double weight)
	{
		this.SetKind(EdgeKind3.Geometry);
		GeometryRecord record = new GeometryRecord(origin, xAxis, yAxis, weight);
		this.Target = record;
	}

	/// <summary>
	/// Sets the Face kind, which TryGetNegatedFrame and WriteTarget read back as a FaceEntity.
	/// </summary>
	public void SetFrameWithRadius(double[] origin, double[] xAxis, double[] yAxis, double scale, double offset)
	{
		this.SetKind(EdgeKind3.Face);
		FaceEntity face = new FaceEntity(origin, xAxis, yAxis, scale, offset);
		this.Target = face;
	}

	/// <summary>
	/// Dimension kind only; yAxis is derived as axis × refDirection into the caller's array, while
	/// xAxis and zAxis are the stored component arrays themselves.
	/// </summary>
	public bool TryGetPlaneData(ref double[] origin, ref double scale, ref double[] xAxis, ref double[] yAxis, ref double[] zAxis)
	{
		if (this.GetKind() != EdgeKind3.Dimension)
		{
			return false;
		}
		DimensionRecord record = this.Target as DimensionRecord;
		CartesianPointData location = record.Plane.Location;
		if (location != null)
		{
			origin = location.GetPoint();
		}
		scale = record.Scale;
		Vector3Record axisRecord = record.Plane.Axis;
		double[] refDirection = record.Plane.RefDirection.components;
		double[] axis = axisRecord.components;
		xAxis = refDirection;
		yAxis[0] = axis[1] * refDirection[2] - axis[2] * refDirection[1];
		yAxis[1] = axis[2] * refDirection[0] - axis[0] * refDirection[2];
		yAxis[2] = axis[0] * refDirection[1] - axis[1] * refDirection[0];
		zAxis = axis;
		return true;
	}

	/// <summary>
	/// Takes no y axis; TryGetPlaneData derives it from the z and x axes.
	/// </summary>
	public void SetPlane(double[] origin, double scale, double[] xAxis, double[] zAxis)
	{
		this.SetKind(EdgeKind3.Dimension);
		DimensionRecord record = new DimensionRecord(origin, scale, xAxis, zAxis);
		this.Target = record;
	}

	/// <summary>
	/// The scalar offsets form is read back by TryGetOffsetSegment, which answers only when the
	/// cell's GetMultiPoint is false.
	/// </summary>
	public void SetOffsetCurve(GeometryEntry basis, double startOffset, double endOffset, bool capped)
	{
		this.SetKind(EdgeKind3.Array);
		ArrayCell cell = new ArrayCell(basis, startOffset, endOffset, capped);
		this.Target = cell;
	}

	/// <summary>
	/// The vector form is read back by TryGetOffsetVectors, which answers only when GetMultiPoint
	/// is true, so at most one of the two getters succeeds for a given cell.
	/// </summary>
	public void SetOffsetCurveVectors(GeometryEntry basis, double[] startVector, double[] endVector, bool capped)
	{
		this.SetKind(EdgeKind3.Array);
		ArrayCell cell = new ArrayCell(basis, startVector, endVector, capped);
		this.Target = cell;
	}

	/// <summary>
	/// Direction kind only; returns the frame like TryGetPlaneData, plus the entity's OriginX and
	/// OriginY values.
	/// </summary>
	public bool TryGetSpiralData(ref double[] origin, ref double originX, ref double originY, ref double[] xAxis, ref double[] yAxis, ref double[] zAxis)
	{
		if (this.GetKind() != EdgeKind3.Direction)
		{
			return false;
		}
		DirectionEntity entity = this.Target as DirectionEntity;
		CartesianPointData location = entity.Frame.Location;
		if (location != null)
		{
			origin = location.GetPoint();
		}
		originX = entity.OriginX;
		originY = entity.OriginY;
		Vector3Record axisRecord = entity.Frame.Axis;
		double[] refDirection = entity.Frame.RefDirection.components;
		double[] axis = axisRecord.components;
		xAxis = refDirection;
		yAxis[0] = axis[1] * refDirection[2] - axis[2] * refDirection[1];
		yAxis[1] = axis[2] * refDirection[0] - axis[0] * refDirection[2];
		yAxis[2] = axis[0] * refDirection[1] - axis[1] * refDirection[0];
		zAxis = axis;
		return true;
	}

	public void SetSpiral(double[] origin, double originX, double originY, double[] xAxis, double[] zAxis)
	{
		this.SetKind(EdgeKind3.Direction);
		DirectionEntity entity = new DirectionEntity(origin, originX, originY, xAxis, zAxis);
		this.Target = entity;
	}

	/// <summary>
	/// Tests Target's runtime type, SpectralSeries first and then CurveRecord, regardless of kind;
	/// points are appended, so the caller's list must be non-null and its earlier contents are
	/// kept.
	/// </summary>
	public bool TryGetBoundaryData(ref int degree, ref List<double> knots, ref List<HomogeneousPoint> points)
	{
		SpectralSeries series = this.Target as SpectralSeries;
		if (series != null)
		{
			degree = series.GetOrdinal();
			knots = series.ExpandValues();
			foreach (CartesianPointData child in series.GetChildren())
			{
				HomogeneousPoint point = new HomogeneousPoint(child);
				points.Add(point);
			}
			return true;
		}
		if (this.Target is CurveRecord)
		{
			CurveRecord curve = this.Target as CurveRecord;
			if (curve != null)
			{
				degree = curve.GetDeclaredCount();
				// Knots are replaced only when the curve carries them; otherwise the caller's
				// knots argument is left unchanged.
				if (curve.GetStateKind() == StateKind.WithKnots)
				{
					knots = curve.ExpandKnots();
				}
				int count = curve.GetPoints().Count;
				for (int i = 0; i < count; i++)
				{
					HomogeneousPoint point = new HomogeneousPoint(curve.GetPoints()[i]);
					// Writes the matching weight into the fourth coordinate, so each point's
					// coordinate array needs at least four entries and weights must hold one value
					// per point.
					point.GetCoordinates()[3] = curve.weights[i];
					points.Add(point);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends one homogeneous point per loop segment to the caller's list and returns the loop's
	/// sequence number; false when Target is not an EntityLoop.
	/// </summary>
	public bool TryGetPointsData(ref int sequence, ref List<HomogeneousPoint> points)
	{
		EntityLoop loop = this.Target as EntityLoop;
		if (loop != null)
		{
			sequence = loop.GetSequenceNumber();
			foreach (CartesianPointData segment in loop.GetSegments())
			{
				HomogeneousPoint point = new HomogeneousPoint(segment);
				points.Add(point);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The inner element is classified by the Element2 constructor, so a further NestedElement
	/// inside becomes a None entry.
	/// </summary>
	public bool TryGetInner(ref GeometryEntry inner)
	{
		NestedElement nested = this.Target as NestedElement;
		if (nested != null)
		{
			inner = new GeometryEntry(nested.Inner);
			if (inner != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// False for any Target that is not an ArrayCell.
	/// </summary>
	public bool IsCapped()
	{
		ArrayCell cell = this.Target as ArrayCell;
		return cell != null && cell.GetMultiPoint();
	}

	/// <summary>
	/// capped is reported whenever Target is an ArrayCell, even when the method then returns false
	/// because the cell holds vectors.
	/// </summary>
	public bool TryGetOffsetSegment(ref GeometryEntry basis, ref double startOffset, ref double endOffset, ref bool capped)
	{
		ArrayCell cell = this.Target as ArrayCell;
		if (cell != null)
		{
			capped = cell.GetMultiPoint();
			if (!cell.GetMultiPoint())
			{
				basis = new GeometryEntry(cell.target);
				// The basis takes the cell's Id as its source index and the cell's isAligned flag
				// as its reversal.
				basis.SetSourceIndex(cell.Id);
				basis.IsReversed = cell.isAligned;
				startOffset = cell.GetOriginX();
				endOffset = cell.GetOriginY();
				return true;
			}
		}
		return false;
	}

	public bool TryGetOffsetVectors(ref GeometryEntry basis, ref double[] startVector, ref double[] endVector, ref bool capped)
	{
		ArrayCell cell = this.Target as ArrayCell;
		if (cell != null)
		{
			capped = cell.GetMultiPoint();
			if (cell.GetMultiPoint())
			{
				basis = new GeometryEntry(cell.target);
				basis.SetSourceIndex(cell.Id);
				basis.IsReversed = cell.isAligned;
				// The start and end vectors are read from the cell's first two points, so the cell
				// must hold at least two.
				startVector = cell.GetPoints()[0].GetPoint();
				endVector = cell.GetPoints()[1].GetPoint();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each homogeneous point is turned into a CartesianPointData from its full coordinate array
	/// before the Spectral series is built.
	/// </summary>
	public void SetPolygon(int degree, List<double> knots, List<HomogeneousPoint> points)
	{
		this.SetKind(EdgeKind3.Spectral);
		List<CartesianPointData> children = new List<CartesianPointData>();
		foreach (HomogeneousPoint point in points)
		{
			children.Add(new CartesianPointData(point.GetCoordinates()));
		}
		SpectralSeries series = new SpectralSeries(degree, knots, children);
		this.Target = series;
	}

	/// <summary>
	/// Unlike SetPolygon, the homogeneous points are handed to the CurveRecord directly, and the
	/// kind is Curve.
	/// </summary>
	public void SetMesh(int degree, List<double> knots, List<HomogeneousPoint> points)
	{
		this.SetKind(EdgeKind3.Curve);
		CurveRecord curve = new CurveRecord(degree, knots, points);
		this.Target = curve;
	}

	/// <summary>
	/// Tested by runtime type; the basis takes the wrapped basis's Id as its source index, and
	/// members receives the wrapped entry's own list.
	/// </summary>
	public bool TryGetWrapped(ref GeometryEntry basis, ref List<Element2> members)
	{
		WrappedEntry wrapped = this.Target as WrappedEntry;
		if (wrapped != null)
		{
			basis = new GeometryEntry(wrapped.Basis);
			basis.SetSourceIndex(wrapped.Basis.Id);
			members = wrapped.Members;
			wrapped = new WrappedEntry(basis, wrapped.Members);
			if (wrapped != null)
			{
				return true;
			}
		}
		return false;
	}

	internal bool TryGetRelation(ref ModelWrapper model, ref LinkedSegmentItem item)
	{
		if (this.GetKind() != EdgeKind3.Reporting)
		{
			return false;
		}
		if (new ReportingLink(model, item) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets the Wrapped kind, which WriteTarget exports through the WrappedEntry.
	/// </summary>
	public void SetWrapped(GeometryEntry basis, List<Element2> members)
	{
		this.SetKind(EdgeKind3.Wrapped);
		WrappedEntry wrapped = new WrappedEntry(basis, members);
		this.Target = wrapped;
	}

	/// <summary>
	/// Sets the Reporting kind, which WriteTarget exports through WriteCountReport.
	/// </summary>
	internal void SetRelation(ModelWrapper model, LinkedSegmentItem item)
	{
		this.SetKind(EdgeKind3.Reporting);
		ReportingLink link = new ReportingLink(model, item);
		this.Target = link;
	}

	/// <summary>
	/// Writes the start point, the end point and Target before the entry itself, because the entry
	/// line refers to their ids; example: ids 10, 11 and 12 are formatted with the flag into the
	/// values of the entry's line.
	/// </summary>
	internal int WriteDescription(StepExporter exporter)
	{
		int entityId = -1;
		int startId = this.GetStartData().WriteDescription(exporter);
		int endId = this.GetEndData().WriteDescription(exporter);
		int targetId = this.WriteTarget(exporter);
		string flag = StringResources.GetString(923167562);
		string line = string.Empty;
		// A null label becomes an empty name inside the entity text.
		string name = string.IsNullOrEmpty(this.GetLabel()) ? string.Empty : this.GetLabel();
		// WriteEntity returns this entry's id and fills line with its prefix; the values are
		// appended and the whole line is written once.
		entityId = exporter.WriteEntity(StringResources.GetString(923145599) + name + StringResources.GetString(923147986), ref line);
		string values = string.Format(StringResources.GetString(923145580), new object[] { startId, endId, targetId, flag });
		line += values;
		exporter.GetWriter().WriteLine(line);
		return entityId;
	}

	/// <summary>
	/// Uses end point ids supplied by the caller instead of writing the end points, so points
	/// already exported are referenced again without new lines.
	/// </summary>
	internal int WriteDescriptionWithIndex(int startId, int endId, StepExporter exporter)
	{
		int entityId = -1;
		int targetId = this.WriteTarget(exporter);
		string flag = StringResources.GetString(923167562);
		string line = string.Empty;
		string name = string.IsNullOrEmpty(this.GetLabel()) ? string.Empty : this.GetLabel();
		entityId = exporter.WriteEntity(StringResources.GetString(923145599) + name + StringResources.GetString(923147986), ref line);
		string values = string.Format(StringResources.GetString(923145580), new object[] { startId, endId, targetId, flag });
		line += values;
		exporter.GetWriter().WriteLine(line);
		return entityId;
	}

	/// <summary>
	/// Same as WriteDescription, except the orientation flag comes from the forward argument
	/// instead of always using the first flag.
	/// </summary>
	internal int WriteDescriptionFlagged(bool forward, StepExporter exporter)
	{
		string flag;
		int entityId = -1;
		int startId = this.GetStartData().WriteDescription(exporter);
		int endId = this.GetEndData().WriteDescription(exporter);
		int targetId = this.WriteTarget(exporter);
		if (forward)
		{
			flag = StringResources.GetString(923167562);
		}
		else
		{
			flag = StringResources.GetString(923168351);
		}
		string line = string.Empty;
		string name = string.IsNullOrEmpty(this.GetLabel()) ? string.Empty : this.GetLabel();
		entityId = exporter.WriteEntity(StringResources.GetString(923145599) + name + StringResources.GetString(923147986), ref line);
		string values = string.Format(StringResources.GetString(923145580), new object[] { startId, endId, targetId, flag });
		line += values;
		exporter.GetWriter().WriteLine(line);
		return entityId;
	}

	/// <summary>
	/// Copies the first three Coordinates and the Label from Target for five kinds; for any other
	/// kind, or when Coordinates is null, direction and unit are left unchanged, and direction must
	/// have at least three elements.
	/// </summary>
	public void GetDirection(ref double[] direction, ref string unit)
	{
		if (this.GetKind() == EdgeKind3.Function)
		{
			FunctionCell cell = this.Target as FunctionCell;
			if (cell.Coordinates != null)
			{
				direction[0] = cell.Coordinates[0];
				direction[1] = cell.Coordinates[1];
				direction[2] = cell.Coordinates[2];
				unit = cell.Label;
				return;
			}
		}
		else if (this.GetKind() == EdgeKind3.Curve)
		{
			CurveRecord curve = this.Target as CurveRecord;
			if (curve.Coordinates != null)
			{
				direction[0] = curve.Coordinates[0];
				direction[1] = curve.Coordinates[1];
				direction[2] = curve.Coordinates[2];
				unit = curve.Label;
				return;
			}
		}
		else if (this.GetKind() == EdgeKind3.Dimension)
		{
			DimensionRecord record = this.Target as DimensionRecord;
			if (record.Coordinates != null)
			{
				direction[0] = record.Coordinates[0];
				direction[1] = record.Coordinates[1];
				direction[2] = record.Coordinates[2];
				unit = record.Label;
				return;
			}
		}
		else if (this.GetKind() == EdgeKind3.Direction)
		{
			DirectionEntity entity = this.Target as DirectionEntity;
			if (entity.Coordinates != null)
			{
				direction[0] = entity.Coordinates[0];
				direction[1] = entity.Coordinates[1];
				direction[2] = entity.Coordinates[2];
				unit = entity.Label;
				return;
			}
		}
		else if (this.GetKind() == EdgeKind3.Spectral)
		{
			SpectralSeries series = this.Target as SpectralSeries;
			if (series.Coordinates != null)
			{
				direction[0] = series.Coordinates[0];
				direction[1] = series.Coordinates[1];
				direction[2] = series.Coordinates[2];
				unit = series.Label;
			}
		}
	}

	/// <summary>
	/// Returns 0 for the None kind, for kinds with no case such as IndexList and Reference, and
	/// when a null-checked cast yields null; the Wrapped, Function, Dimension, Direction and Call
	/// cases use the cast result directly, so Target must match kind.
	/// </summary>
	internal int WriteTarget(StepExporter exporter)
	{
		int targetId = 0;
		switch (this.GetKind())
		{
			case EdgeKind3.Wrapped:
				targetId = (this.Target as WrappedEntry).WriteEntry(exporter);
				break;
			case EdgeKind3.Function:
				targetId = (this.Target as FunctionCell).Export(exporter, false);
				break;
			case EdgeKind3.Dimension:
				targetId = (this.Target as DimensionRecord).Report(exporter);
				break;
			case EdgeKind3.Direction:
				targetId = (this.Target as DirectionEntity).WriteEntry(exporter);
				break;
			case EdgeKind3.Spectral:
				{
					SpectralSeries series = this.Target as SpectralSeries;
					if (series != null)
					{
						targetId = series.WriteEntry(exporter);
					}
					break;
				}
			case EdgeKind3.Curve:
				{
					CurveRecord curve = this.Target as CurveRecord;
					if (curve != null)
					{
						targetId = curve.WriteRecord(exporter);
					}
					break;
				}
			case EdgeKind3.Loop:
				{
					EntityLoop loop = this.Target as EntityLoop;
					if (loop != null)
					{
						targetId = loop.WriteEntry(exporter);
					}
					break;
				}
			case EdgeKind3.Array:
				{
					ArrayCell cell = this.Target as ArrayCell;
					if (cell != null)
					{
						targetId = cell.WriteDimension(exporter);
					}
					break;
				}
			case EdgeKind3.Geometry:
				{
					GeometryRecord record = this.Target as GeometryRecord;
					if (record != null)
					{
						targetId = record.WriteRecord(exporter);
					}
					break;
				}
			case EdgeKind3.Face:
				{
					FaceEntity face = this.Target as FaceEntity;
					if (face != null)
					{
						targetId = face.WriteEntry(exporter);
					}
					break;
				}
			case EdgeKind3.Reporting:
				{
					ReportingLink link = this.Target as ReportingLink;
					if (link != null)
					{
						targetId = link.WriteCountReport(exporter);
					}
					break;
				}
			case EdgeKind3.Call:
				targetId = (this.Target as FunctionCall).EvaluateAndLog(exporter);
				break;
			case EdgeKind3.None:
				break;
		}
		return targetId;
	}

	/// <summary>
	/// The entry's id is taken from WriteEntity before the target is written, but its line is
	/// written only after WriteTarget returns, with the target id formatted into it.
	/// </summary>
	internal int WriteDimension(StepExporter exporter)
	{
		string line = string.Empty;
		int entityId = exporter.WriteEntity(StringResources.GetString(923145553), ref line);
		int targetId = this.WriteTarget(exporter);
		string values = string.Format(StringResources.GetString(923145522), (object)targetId);
		line += values;
		exporter.GetWriter().WriteLine(line);
		return entityId;
	}

	/// <summary>
	/// Sets the Spectral kind whatever the source's type; WriteTarget writes nothing for a source
	/// that is not a SpectralSeries.
	/// </summary>
	internal void SetSource(Element2 source)
	{
		this.Target = source;
		this.SetKind(EdgeKind3.Spectral);
	}

	/// <summary>
	/// Reads the entry's own inherited Coordinates and Label, not Target's as GetDirection does;
	/// key must have at least three elements.
	/// </summary>
	public void GetKeyAndUnit(ref double[] key, ref string unit)
	{
		key[0] = this.Coordinates[0];
		key[1] = this.Coordinates[1];
		key[2] = this.Coordinates[2];
		unit = this.Label;
	}
}

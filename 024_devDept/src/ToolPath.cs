/*
 * Turns a polyline into points carrying cumulative length and keeps a cursor (currentIndex,
 * currentLength) along it. SeekTo, EnumeratePoints, TryMovePrevious and SeekEnd move the cursor.
 * GetCurrentPoint reads the cursor's position, interpolating within the current segment when
 * asked.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal class ToolPath
{
	internal PointCL[] Points;
	double totalLength;
	public double Speed=1;
	internal double currentLength;
	int currentIndex;
	readonly double stepLength;

	/// <summary>
	/// points must be non-empty and every element must be a PointCL, or the casts fail.
	/// </summary>
	public ToolPath(Point3D[] points,double one_mm=1) {
		CreateLineEntities(points);
		
		stepLength=one_mm;
		SeekTo(0);
	}

	public int GetCurrentIndex() {
		return currentIndex;
	}

	void CreateLineEntities(Point3D[] points) {
		// lengthUpTo is the running distance: (0,0,0), (3,4,0), (3,4,12) give 0, 5 and 17.
		Points=new PointCL[points.Length]; 
		PointCL start=(PointCL)points[0];
		Points[0]=new PointCL(start.X,start.Y,start.Z,0) { Tool=start.Tool, Speed=start.Speed, Feed=start.Feed, Code=start.Code, MotionIndex=start.MotionIndex };

		for(int i=0;i<points.Length - 1;i++) {
			PointCL s=(PointCL)points[i];
			PointCL e=(PointCL)points[i + 1];
			totalLength+=new Vector3D(s,e).Length;
			Points[i + 1]=new PointCL(e.X,e.Y,e.Z,totalLength) { Tool=e.Tool, Speed=e.Speed, Feed=e.Feed, Code=e.Code, MotionIndex=e.MotionIndex};
		}
	}

	public PointCL SeekTo(int steps) {
		// Distance is steps*stepLength*Speed, so 3 steps with step 1 and speed 2 seek to 6.
		return SeekTo(steps*stepLength*Speed);
	}

	public PointCL SeekTo(double value) {
		if(value<0) {
			throw new Exception(StringTable.lha(873817314));
		}
		currentLength=value;

		// The loop below uses a strict less-than test, so the exact end is handled here; anything
		// longer throws.
		if(currentLength==totalLength) {
			return SeekEnd();
		}

		for(int i=1;i<Points.Length;i++) {
			// With lengths 0, 5, 17, seeking 6 stops at i=2 and sets the index to 1.
			if(currentLength<Points[i].lengthUpTo) {
				currentIndex=i - 1;
				return Points[currentIndex];
			}
		}

		throw new Exception(StringTable.lha(873817281));
	}

	public bool HasNext() {
		return currentIndex<Points.Length - 1;
	}

	protected virtual double GetStepLength() {
		return stepLength;
	}

	public IEnumerable<PointCL> EnumeratePoints(bool interpolate) {
		if(interpolate==false) {
			currentIndex++;
			currentLength=Points[currentIndex].lengthUpTo;
			yield return Points[currentIndex];
			yield break;
		}

		// Vertices passed on the way are yielded before the final interpolated point.
		currentLength+=GetStepLength()*Speed;
		for(int i=currentIndex + 1;i<Points.Length;i++) {
			if(currentLength<Points[i].lengthUpTo) {
				currentIndex=i - 1;
				PointCL p1=Points[i - 1];
				PointCL p2=Points[i];
				double perc=(currentLength-p1.lengthUpTo)/(p2.lengthUpTo - p1.lengthUpTo);
				yield return new PointCL(p1.X+(p2.X - p1.X)*perc,p1.Y+(p2.Y - p1.Y)*perc,p1.Z+(p2.Z - p1.Z)*perc,currentLength);
				yield break;
			}
			currentIndex=i;
			yield return Points[i];
			// Landing exactly on a vertex ends the step without interpolating.
			if(currentLength==Points[i].lengthUpTo)
				yield break;
		}
	}

	public bool TryMovePrevious(out PointCL values) {
		values=null;
		// On a vertex, it steps back one; mid-segment, it snaps back to the start of the current
		// segment.
		if(Points[currentIndex].lengthUpTo==currentLength) {
			if(currentIndex<=0)
				return false;
			currentIndex--;
		}
		currentLength=Points[currentIndex].lengthUpTo;
		values=Points[currentIndex];
		return true;
	}

	public PointCL SeekEnd() {
		currentIndex=Points.Length - 1;
		currentLength=totalLength;
		return Points[currentIndex];
	}

	public PointCL GetCurrentPoint(bool isPointInterpolar) {
		// The last vertex has no next point to interpolate toward.
		if(isPointInterpolar==false || currentIndex==Points.Length-1) return Points[currentIndex];
		PointCL p1=Points[currentIndex];
		PointCL p2=Points[currentIndex + 1];
		double perc = (currentLength - p1.lengthUpTo)/(p2.lengthUpTo - p1.lengthUpTo);
		// Copying p1 keeps its other properties, then the position is overwritten.
		PointCL p =new PointCL(p1); p.lengthUpTo = currentLength;
		p.X = p1.X + (p2.X - p1.X)*perc;
		p.Y = p1.Y + (p2.Y - p1.Y)*perc;
		p.Z = p1.Z + (p2.Z - p1.Z)*perc;
		return p;
	}
}

/*
 * Walks a polyline of PointCL points by travelled distance and adds two rendering helpers.
 * PointCLSequence stores each vertex with its cumulative length and tracks a current distance and
 * current segment. PointAt, Enumerate, TryMoveBack and GetEndPoint move that cursor, while
 * InterpolatePoint and HasNext read it. MultisampleRenderTarget builds an OpenGL multisample
 * framebuffer and then restores the earlier binding. CachedBuffer is a Direct3D vertex batch that
 * empties itself after each draw.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using OpenGL;
using SharpDX.Direct3D;
using Device = SharpDX.Direct3D11.Device;

#region PER-CLASS
/// <summary>
/// Provides an object which returns the point given a lengthUpTo attributes.
/// </summary>
internal class PointCLSequence
{
	/// <summary>
	/// These are copies of the input with lengthUpTo set to the distance from the first vertex, so
	/// the values never decrease along the array.
	/// </summary>
	internal PointCL[] points;
	private double curLengthUpTo;
	internal double position;
	/// <summary>
	/// This is the index of the vertex that starts the segment holding position.
	/// </summary>
	private int curSegment;
	private readonly double frequency;
	public double scale = 1;
	/// <summary>
	/// At least one point is needed, and each must be a PointCL, because points[0] and the casts
	/// throw otherwise. PointAt(0) places the cursor at the start.
	/// </summary>
	public PointCLSequence(Point3D[] points, double frequency = 1)
	{
		InitializePoints(points);
		this.frequency = frequency;
		PointAt(0);
	}

	public int GetSegmentIndex()
	{
		return curSegment;
	}

	void InitializePoints(Point3D[] points)
	{
		this.points = new PointCL[points.Length];
		var p0 = (PointCL)points[0];
		this.points[0] = new PointCL(p0.X, p0.Y, p0.Z, 0){Tool = p0.Tool, Speed = p0.Speed , Feed = p0.Feed, Code = p0.Code, MotionIndex = p0.MotionIndex};
		for (int i = 0; i < points.Length - 1; i++)
		{
			var p1 = (PointCL)points[i];
			var p2 = (PointCL)points[i + 1];
			// This is a running total. For example, (0,0,0), (3,4,0), (3,4,2) gives lengthUpTo 0,
			// 5 and 7, and curLengthUpTo ends at 7.
			curLengthUpTo += new Vector3D(p1, p2).Length;

			this.points[i + 1] = new PointCL(p2.X, p2.Y, p2.Z, curLengthUpTo) {Tool = p2.Tool, Speed = p2.Speed, Feed = p2.Feed, Code = p2.Code, MotionIndex = p2.MotionIndex};
		}
	}

	public PointCL PointAt(int index)
	{
		// The index becomes a distance: with frequency 2 and scale 1, index 3 maps to distance 6.
		return PointAt(index * frequency * scale);
	}

	public PointCL PointAt(double lengthUpTo)
	{
		if (this.position < 0)
		{
			throw new Exception(ResourceStrings.GetString(-586326));
		}

		this.position = lengthUpTo;
		// The full length has no vertex beyond it, so the loop would miss it; the last vertex is
		// returned instead.
		if (this.position == curLengthUpTo)
			return GetEndPoint();

		// Returns the start of the containing segment, not a blended point. With lengths 0, 5, 7,
		// distance 6 stops at i = 2 and returns points[1].
		for (int i = 0; i < points.Length; i++)
		{
			if (this.position < points[i].lengthUpTo)
			{
				curSegment = i - 1;
				return points[curSegment];
			}
		}

		throw new Exception(ResourceStrings.GetString(-586289));
	}

	public bool HasNext()
	{
		return curSegment < (points.Length - 1);
	}

	protected virtual double GetStepLength()
	{
		return frequency;
	}

	public IEnumerable<PointCL> Enumerate(bool interpolate)
	{
		if (!interpolate)
		{
			// Without interpolation, the cursor jumps to the next vertex and only that vertex is
			// yielded.
			curSegment++;
			position = points[curSegment].lengthUpTo;
			yield return points[curSegment];
			yield break;
		}

		// Each vertex passed is yielded before the blended point. From distance 4 with step 2 over
		// lengths 0, 5, 7, this yields points[1] and then (3,4,1).
		position += GetStepLength() * scale;

		for (int i = curSegment + 1; i < points.Length; i++)
		{
			if (position < points[i].lengthUpTo)
			{
				curSegment = i - 1;
				var p1 = points[i - 1];
				var p2 = points[i];
				double ratio = (position - p1.lengthUpTo) / (p2.lengthUpTo - p1.lengthUpTo);
				// The blended point carries only coordinates and distance, not the Tool, Speed,
				// Feed, Code or MotionIndex copied in InitializePoints.
				yield return new PointCL(
					p1.X + (p2.X - p1.X) * ratio,
					p1.Y + (p2.Y - p1.Y) * ratio,
					p1.Z + (p2.Z - p1.Z) * ratio,
					position);
				yield break;
			}

			curSegment = i;

			yield return points[i];
			if (position == points[i].lengthUpTo)
			{
				yield break;
			}
		}
	}

	public bool TryMoveBack(out PointCL point)
	{
		point = null;
		// On a vertex, the cursor steps back one vertex; between vertices, it snaps to the current
		// segment's start. At the first vertex it returns false and leaves the state unchanged.
		if (points[curSegment].lengthUpTo == position)
		{
			if (curSegment <= 0)
			{
				return false;
			}
			curSegment--;
		}

		position = points[curSegment].lengthUpTo;
		point = points[curSegment];
		return true;
	}

	public PointCL GetEndPoint()
	{
		curSegment = points.Length - 1;
		position = curLengthUpTo;
		return points[curSegment];
	}

	public PointCL InterpolatePoint(bool interpolate)
	{
		// At the last vertex there is no next point to blend toward, so the vertex itself is
		// returned.
		if (!interpolate || curSegment == points.Length - 1)
		{
			return points[curSegment];
		}

		var p1 = points[curSegment];
		var p2 = points[curSegment + 1];
		double ratio = (position - p1.lengthUpTo) / (p2.lengthUpTo - p1.lengthUpTo);
		// For example, distance 6 between lengths 5 and 7 gives a ratio of 0.5, halfway along the
		// segment.
		var result = new PointCL(p1) {
			lengthUpTo = position,
			X = p1.X + (p2.X - p1.X) * ratio,
			Y = p1.Y + (p2.Y - p1.Y) * ratio,
			Z = p1.Z + (p2.Z - p1.Z) * ratio
		};
		return result;
	}
}

#endregion
#region Per-Context

internal sealed class MultisampleRenderTarget : RenderTarget
{
	public MultisampleRenderTarget(RenderContextBase context, int width, int height, int samples) : base(width, height)
	{
		CreateBuffers(context, samples);
	}

	private int CreateBuffers(RenderContextBase context, int samples)
	{
		OglRenderContext oglContext = (OglRenderContext)context;
		// The current target is saved because Bind below changes the bound framebuffer. It is
		// rebound at the end, or the default is bound if there was none.
		RenderTarget previous = oglContext.CurrentRenderTarget;

		colorRenderbuffer = gl.GenRenderbuffersEXT();
		gl.BindRenderbufferEXT(GL.RENDERBUFFER_EXT, colorRenderbuffer);
		gl.RenderbufferStorageMultisampleEXT(GL.RENDERBUFFER_EXT, samples, GL.RGBA, GetWidth(), GetHeight());

		depthRenderbuffer = gl.GenRenderbuffersEXT();
		gl.BindRenderbufferEXT(GL.RENDERBUFFER_EXT, depthRenderbuffer);

		bool packedDepthStencil = false;
		// With packed depth-stencil support, one renderbuffer holds both and is attached as
		// stencil too; otherwise it holds depth only.
		if (oglContext.gl.EXT_packed_depth_stencil)
		{
			packedDepthStencil = true;
			gl.RenderbufferStorageMultisampleEXT(GL.RENDERBUFFER_EXT, samples, GL.DEPTH_STENCIL_EXT, GetWidth(), GetHeight());
		}
		else
		{
			gl.RenderbufferStorageMultisampleEXT(GL.RENDERBUFFER_EXT, samples, GL.DEPTH_COMPONENT, GetWidth(), GetHeight());
		}

		framebufferId = gl.GenFramebuffersEXT();
		Bind(context);

		gl.FramebufferRenderbufferEXT(GL.FRAMEBUFFER_EXT, GL.COLOR_ATTACHMENT0_EXT, GL.RENDERBUFFER_EXT, colorRenderbuffer);
		gl.FramebufferRenderbufferEXT(GL.FRAMEBUFFER_EXT, GL.DEPTH_ATTACHMENT_EXT, GL.RENDERBUFFER_EXT, depthRenderbuffer);
		if (packedDepthStencil)
		{
			gl.FramebufferRenderbufferEXT(GL.FRAMEBUFFER_EXT, GL.STENCIL_ATTACHMENT_EXT, GL.RENDERBUFFER_EXT, depthRenderbuffer);
		}

		Status = gl.CheckFramebufferStatusEXT(GL.FRAMEBUFFER_EXT);
		ValidateFramebuffer(GetFramebufferId());

		if (previous != null)
		{
			previous.Bind(context);
		}
		else
		{
			BindDefault(context);
		}
		return GetFramebufferId();
	}
}

#region Buffers
internal sealed class CachedBuffer : ChunkedVertexBatch
{
	public CachedBuffer(Device device, int vertexCount, int indexCount) : base(device, vertexCount, indexCount)
	{
	}

	public CachedBuffer(Device device, float[] vertices, int[] indices, PrimitiveTopology topology, int stride) : base(device, vertices, indices, topology, stride)
	{
	}

	public override void Render2(D3DRenderContext context, int pass, uint? drawSelectedNumber = null, uint? currentToDraw = null)
	{
		base.Render2(context, pass, drawSelectedNumber, currentToDraw);
		// The vertex data and pending entries are discarded after drawing, so the batch must be
		// refilled before it renders again.
		ClearData();
		pendingEntries.Clear();
	}
}
#endregion
#endregion

/*
 * Holds dense-matrix helpers: a block update of a flat column-major target through a triangular
 * factor and a reflector block; coefficients and 3x3 matrices derived from one rotation vector;
 * pooled reuse of position, edge and face objects; a comparer that ranks points by a reference
 * score; and static routines that append, gather, copy and multiply-accumulate matrices.
 * SO3Jacobians squares its skew matrix through MatrixOps.MultiplyAdd, where the 3x3 shape needs 27
 * products and so falls under the 32 limit for the dense loop. BlockUpdater keeps its kernels and
 * scratch helper for reuse across calls. PooledEntityFactory keeps its objects across Reset calls,
 * so later Create calls reuse them in order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;

/// <summary>
/// Applies a block of reflectors to part of a target matrix held column-major in a flat array,
/// addressed by 1-based row and column indices plus per-array strides.
/// </summary>
internal sealed class BlockUpdater
{
	private FirstLetterComparer comparer;

	private WorkspaceBuffer scratch;

	private MatrixProductKernel multiplier;

	private TriangularKernel triangular;

	private ErrorSink errors;

	/// <summary>
	/// Takes its collaborators from the caller, so several updaters can share one comparer, buffer
	/// and error sink.
	/// </summary>
	public BlockUpdater(FirstLetterComparer comparer, WorkspaceBuffer scratch, MatrixProductKernel multiplier, TriangularKernel triangular, ErrorSink errors)
	{
		this.comparer = comparer;
		this.scratch = scratch;
		this.multiplier = multiplier;
		this.triangular = triangular;
		this.errors = errors;
	}

	/// <summary>
	/// Both kernels are constructed with the same comparer and error sink instances that this
	/// updater keeps.
	/// </summary>
	public BlockUpdater()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		ErrorSink errors = new ErrorSink();
		MatrixProductKernel multiplier = new MatrixProductKernel(comparer, errors);
		TriangularKernel triangular = new TriangularKernel(comparer, errors);
		this.comparer = comparer;
		this.scratch = scratch;
		this.multiplier = multiplier;
		this.triangular = triangular;
		this.errors = errors;
	}

	/// <summary>
	/// rows and cols size the target block; count is how many leading rows (first branch) or
	/// columns (second branch) of target pass through work; tail is how many trailing rows or
	/// columns pair with reflectors. work needs at least cols by count (first branch) or rows by
	/// count (second branch) entries at workStride.
	/// </summary>
	public void ApplyUpdate(string side, string trans, string direct, string storage, int rows, int cols, int count, int tail, double[] reflectors, int reflectorsOffset, int reflectorsStride, double[] factor, int factorOffset, int factorStride, ref double[] target, int targetOffset, int targetStride, ref double[] work, int workOffset, int workStride)
	{
		int col;
		int row;
		int targetShift;
		int info;
		int targetBase;
		int workShift;
		int workBase;
		string transposed = new string(' ', 1);
		row = 0;
		info = 0;
		col = 0;
		targetBase = 0;
		workBase = 0;
		// The shifts turn 1-based (row, col) into flat indices as row + col * stride + shift. For
		// (1, 1) this gives 1 + stride - 1 - stride + offset = offset, so element (1, 1) sits at
		// the caller's offset.
		targetShift = -1 - targetStride + targetOffset;
		workShift = -1 - workStride + workOffset;
		// Later checks compare only the first character. Each option must be at least one
		// character long, because Substring(0, 1) throws on an empty string.
		side = side.Substring(0, 1);
		trans = trans.Substring(0, 1);
		direct = direct.Substring(0, 1);
		storage = storage.Substring(0, 1);
		// An empty block returns before option validation, so a bad direct or storage value is not
		// reported when rows or cols is zero or negative.
		if (rows <= 0 || cols <= 0)
		{
			return;
		}
		info = 0;
		// direct is checked before storage, so when both fail only position 3 is reported. The
		// error sink receives the positive argument position.
		if (!this.comparer.CompareFirstLetter(direct, StringLookup.GetString(1159766071)))
		{
			info = -3;
		}
		else if (!this.comparer.CompareFirstLetter(storage, StringLookup.GetString(1159766127)))
		{
			info = -4;
		}
		if (info != 0)
		{
			this.errors.ReportIllegalValue(StringLookup.GetString(1159773112), -info);
			return;
		}
		// transposed receives the other of the two lookup values compared against trans, giving
		// the opposite option for the first branch's triangular step.
		if (this.comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508)))
		{
			StringBuilderHelper.acge(ref transposed, StringLookup.GetString(1159766264));
		}
		else
		{
			StringBuilderHelper.acge(ref transposed, StringLookup.GetString(1159766508));
		}
		// If side matches neither lookup value, the method returns without changing target or
		// reporting an error.
		if (this.comparer.CompareFirstLetter(side, StringLookup.GetString(1159766484)))
		{
			// First branch: row col of target, read with stride targetStride across cols columns,
			// becomes column col of work, so work starts as the transpose of target's first count
			// rows.
			col = 1;
			while (col <= count)
			{
				this.scratch.CopyVector(cols, target, col + targetStride + targetShift, targetStride, ref work, 1 + col * workStride + workShift, 1);
				col++;
			}
			// The trailing block starts at row rows - tail + 1; for rows = 10 and tail = 4 that is
			// rows 7 to 10. It is combined with reflectors into work before the triangular step,
			// so that step sees the accumulated block.
			if (tail > 0)
			{
				this.multiplier.Multiply(StringLookup.GetString(1159773984), StringLookup.GetString(1159773984), cols, count, tail, 1.0, target, rows - tail + 1 + targetStride + targetShift, targetStride, reflectors, reflectorsOffset, reflectorsStride, 1.0, ref work, workOffset, workStride);
			}
			// Passes transposed rather than trans because work holds target rows laid out as
			// columns.
			this.triangular.rxr(StringLookup.GetString(1159774063), StringLookup.GetString(1159766225), transposed, StringLookup.GetString(1159773969), cols, count, 1.0, factor, factorOffset, factorStride, ref work, workOffset, workStride);
			col = 1;
			// Writes back in transposed layout: target(row, col) decreases by work(col, row) for
			// each of the first count rows.
			while (col <= cols)
			{
				targetBase = col * targetStride + targetShift;
				row = 1;
				while (row <= count)
				{
					target[row + targetBase] -= work[col + row * workStride + workShift];
					row++;
				}
				col++;
			}
			// The trailing rows are updated with scale -1.0 from reflectors and work. Both this
			// update and the leading-row update read work only after the triangular step.
			if (tail > 0)
			{
				this.multiplier.Multiply(StringLookup.GetString(1159773984), StringLookup.GetString(1159773984), tail, cols, count, -1.0, reflectors, reflectorsOffset, reflectorsStride, work, workOffset, workStride, 1.0, ref target, rows - tail + 1 + targetStride + targetShift, targetStride);
			}
		}
		else if (this.comparer.CompareFirstLetter(side, StringLookup.GetString(1159766127)))
		{
			// Second branch: the first count columns of target are copied with stride 1 into work,
			// with no transpose.
			col = 1;
			while (col <= count)
			{
				this.scratch.CopyVector(rows, target, 1 + col * targetStride + targetShift, 1, ref work, 1 + col * workStride + workShift, 1);
				col++;
			}
			// The trailing columns start at column cols - tail + 1 and are combined with
			// reflectors into work.
			if (tail > 0)
			{
				this.multiplier.Multiply(StringLookup.GetString(1159766185), StringLookup.GetString(1159773984), rows, count, tail, 1.0, target, 1 + (cols - tail + 1) * targetStride + targetShift, targetStride, reflectors, reflectorsOffset, reflectorsStride, 1.0, ref work, workOffset, workStride);
			}
			// Passes trans unchanged here, because work holds target's columns in their own
			// layout.
			this.triangular.rxr(StringLookup.GetString(1159774063), StringLookup.GetString(1159766225), trans, StringLookup.GetString(1159773969), rows, count, 1.0, factor, factorOffset, factorStride, ref work, workOffset, workStride);
			col = 1;
			// Each of the first count columns of target drops by the matching column of work.
			while (col <= count)
			{
				targetBase = col * targetStride + targetShift;
				workBase = col * workStride + workShift;
				row = 1;
				while (row <= rows)
				{
					target[row + targetBase] -= work[row + workBase];
					row++;
				}
				col++;
			}
			// The trailing columns receive the -1.0 scaled combination of work and reflectors,
			// after work is final.
			if (tail > 0)
			{
				this.multiplier.Multiply(StringLookup.GetString(1159766185), StringLookup.GetString(1159766185), rows, tail, count, -1.0, work, workOffset, workStride, reflectors, reflectorsOffset, reflectorsStride, 1.0, ref target, 1 + (cols - tail + 1) * targetStride + targetShift, targetStride);
			}
		}
	}
}

/// <summary>
/// Holds the scalar coefficients and 3x3 matrices derived from one rotation vector.
/// ComputeFromVector recomputes them in place, so an instance can be reused.
/// </summary>
internal sealed class SO3Jacobians
{
	public double alpha;

	public double beta;

	public double gamma;

	public double delta;

	public double epsilon;

	public double zeta;

	public double eta;

	public double theta;

	/// <summary>
	/// Copy of the input vector; skewMatrix is filled from it.
	/// </summary>
	public double[] rotationVector = new double[3];

	public Matrix matrixA = new Matrix(3u, 3u);

	public Matrix matrixAWithIdentity = new Matrix(3u, 3u);

	public Matrix matrixB = new Matrix(3u, 3u);

	public Matrix matrixC = new Matrix(3u, 3u);

	public Matrix matrixD = new Matrix(3u, 3u);

	public Matrix skewMatrix = new Matrix(3u, 3u);

	public Matrix skewSquared = new Matrix(3u, 3u);

	/// <summary>
	/// Leaves every coefficient at zero and every matrix as its field initializer created it.
	/// </summary>
	public SO3Jacobians()
	{
		this.alpha = 0.0;
		this.beta = 0.0;
		this.gamma = 0.0;
		this.delta = 0.0;
		this.epsilon = 0.0;
		this.zeta = 0.0;
		this.eta = 0.0;
		this.theta = 0.0;
	}

	/// <summary>
	/// Field initializers run before this body, so the matrices exist when ComputeFromVector writes
	/// into them.
	/// </summary>
	public SO3Jacobians(double[] vector)
	{
		this.ComputeFromVector(vector);
	}

	/// <summary>
	/// Fills this instance's own, already-created arrays and matrices from other through CopyFrom.
	/// </summary>
	public SO3Jacobians(SO3Jacobians other)
	{
		this.CopyFrom(other);
	}

	/// <summary>
	/// With n as the vector norm: alpha = sin(n)/n, beta = (1 - cos n)/n^2, zeta = (1 - alpha)/n^2
	/// and gamma = zeta - beta. delta, eta, epsilon and theta are each an earlier coefficient minus
	/// a multiple of another, divided by n^2.
	/// </summary>
	public void ComputeFromVector(double[] vector)
	{
		double normSquared = ArrayCopier.aavs(vector);
		double norm = System.Math.Sqrt(normSquared);
		ContourOps.lln(vector, this.rotationVector);
		double inverse, inverseSquared, sine;
		// Above a norm of 0.1 the closed forms are used. Below it they would subtract nearly equal
		// values and divide by powers of a small norm, so the else branch evaluates polynomials in
		// normSquared instead.
		if (norm > 0.1)
		{
			inverse = 1.0 / norm;
			inverseSquared = inverse * inverse;
			sine = System.Math.Sin(norm);
			this.alpha = sine * inverse;
			this.beta = (1.0 - System.Math.Cos(norm)) * inverseSquared;
			this.zeta = (1.0 - this.alpha) * inverseSquared;
			this.gamma = this.zeta - this.beta;
			this.delta = (this.alpha - 2.0 * this.beta) * inverseSquared;
			this.eta = (this.beta - 3.0 * this.zeta) * inverseSquared;
			this.epsilon = (this.gamma - 4.0 * this.delta) * inverseSquared;
			this.theta = (this.delta - 5.0 * this.eta) * inverseSquared;
		}
		else
		{
			// Polynomials in normSquared for the same coefficients. At zero they give alpha = 1,
			// beta = 0.5, zeta = 1/6 and gamma = 1/6 - 1/2 = -1/3, which match the limits of the
			// closed forms.
			this.alpha = 1.0 + normSquared * (-0.16666666666666666 + normSquared * (0.008333333333333333 + normSquared * (-0.0001984126984126984 + normSquared * (2.7557319223985893E-06 + normSquared * -2.505210838544172E-08))));
			this.beta = 0.5 + normSquared * (-0.041666666666666664 + normSquared * (0.001388888888888889 + normSquared * (-2.48015873015873E-05 + normSquared * 2.755731922398589E-07)));
			this.gamma = -0.3333333333333333 + normSquared * (0.03333333333333333 + normSquared * (-0.0011904761904761906 + normSquared * (2.2045855379188714E-05 + normSquared * -2.505210838544172E-07)));
			this.zeta = 0.16666666666666666 + normSquared * (-0.008333333333333333 + normSquared * (0.0001984126984126984 + normSquared * (-2.7557319223985893E-06 + normSquared * 2.505210838544172E-08)));
			this.delta = -0.08333333333333333 + normSquared * (0.005555555555555556 + normSquared * (-0.00014880952380952382 + normSquared * (2.204585537918871E-06 + normSquared * -2.08767569878681E-08)));
			this.eta = -0.016666666666666666 + normSquared * (0.0007936507936507937 + normSquared * (-1.6534391534391536E-05 + normSquared * 2.0041686708353376E-07));
			this.epsilon = 0.011111111111111112 + normSquared * (-0.0005952380952380953 + normSquared * (1.3227513227513228E-05 + normSquared * -1.670140559029448E-07));
			this.theta = 0.0015873015873015873 + normSquared * (-6.613756613756614E-05 + normSquared * (1.2025012025012026E-06 + normSquared * -1.2847235069457292E-08));
		}
		// skewSquared is reset with 0.0 because MultiplyAdd adds its product into the result
		// rather than overwriting it. skewMatrix is reset the same way before it is filled.
		BufferPool.adil(this.skewMatrix, 0.0);
		BufferPool.adil(this.skewSquared, 0.0);
		Integrator2.myh(this.rotationVector, this.skewMatrix);
		// 3 x 3 x 3 = 27 products is within MultiplyAdd's limit of 32, so the square takes the
		// full dense loop rather than the row <= col loop.
		MatrixOps.MultiplyAdd(this.skewMatrix, this.skewMatrix, this.skewSquared, 0u, 1);
		// matrixA is built from alpha with skewMatrix and beta with skewSquared.
		// matrixAWithIdentity is a copy of it with 1.0 added to each diagonal entry.
		ContourOps.llm(this.alpha, this.skewMatrix, this.matrixA);
		ContourOps.lma(this.beta, 0u, this.skewSquared, 0u, this.matrixA);
		ContourOps.lln(this.matrixA, this.matrixAWithIdentity);
		var diagonal0 = this.matrixAWithIdentity.owf(0u, 0u);
		this.matrixAWithIdentity.owg(0u, 0u, diagonal0 + 1.0);
		var diagonal1 = this.matrixAWithIdentity.owf(1u, 1u);
		this.matrixAWithIdentity.owg(1u, 1u, diagonal1 + 1.0);
		var diagonal2 = this.matrixAWithIdentity.owf(2u, 2u);
		this.matrixAWithIdentity.owg(2u, 2u, diagonal2 + 1.0);
		// matrixB uses beta and zeta and gets 1.0 added to its diagonal in place. matrixC (delta,
		// eta) and matrixD (epsilon, theta) get no identity term.
		ContourOps.llm(this.beta, this.skewMatrix, this.matrixB);
		ContourOps.lma(this.zeta, 0u, this.skewSquared, 0u, this.matrixB);
		var diagonalB0 = this.matrixB.owf(0u, 0u);
		this.matrixB.owg(0u, 0u, diagonalB0 + 1.0);
		var diagonalB1 = this.matrixB.owf(1u, 1u);
		this.matrixB.owg(1u, 1u, diagonalB1 + 1.0);
		var diagonalB2 = this.matrixB.owf(2u, 2u);
		this.matrixB.owg(2u, 2u, diagonalB2 + 1.0);
		ContourOps.llm(this.delta, this.skewMatrix, this.matrixC);
		ContourOps.lma(this.eta, 0u, this.skewSquared, 0u, this.matrixC);
		ContourOps.llm(this.epsilon, this.skewMatrix, this.matrixD);
		ContourOps.lma(this.theta, 0u, this.skewSquared, 0u, this.matrixD);
	}

	/// <summary>
	/// Copies every coefficient and matrix from other and returns this, so the call can be chained.
	/// </summary>
	public SO3Jacobians CopyFrom(SO3Jacobians other)
	{
		this.alpha = other.alpha;
		this.beta = other.beta;
		this.gamma = other.gamma;
		this.zeta = other.zeta;
		this.delta = other.delta;
		this.eta = other.eta;
		this.epsilon = other.epsilon;
		this.theta = other.theta;
		ContourOps.lln(other.rotationVector, this.rotationVector);
		ContourOps.lln(other.matrixA, this.matrixA);
		ContourOps.lln(other.matrixAWithIdentity, this.matrixAWithIdentity);
		ContourOps.lln(other.matrixB, this.matrixB);
		ContourOps.lln(other.matrixC, this.matrixC);
		ContourOps.lln(other.matrixD, this.matrixD);
		ContourOps.lln(other.skewMatrix, this.skewMatrix);
		ContourOps.lln(other.skewSquared, this.skewSquared);
		return this;
	}
}

/// <summary>
/// Hands out positions, edges and faces from one pool per type and reinitializes recycled objects.
/// Reset makes all stored objects available again without dropping them.
/// </summary>
internal sealed class PooledEntityFactory : IGeometryKernel
{
	private PooledEntityFactory.ObjectPool<Point2D3> positionPool;

	private PooledEntityFactory.ObjectPool<Edge3> edgePool;

	private PooledEntityFactory.ObjectPool<Face2> facePool;

	public PooledEntityFactory()
	{
		this.positionPool = new PooledEntityFactory.ObjectPool<Point2D3>(3);
		this.edgePool = new PooledEntityFactory.ObjectPool<Edge3>(3);
		this.facePool = new PooledEntityFactory.ObjectPool<Face2>(3);
	}

	/// <summary>
	/// Fills each pool up to the requested count with blank objects and keeps any already stored.
	/// The final Reset is needed because Add marks each new object as already handed out.
	/// </summary>
	public void Preallocate(int positionCount, int edgeCount, int faceCount)
	{
		this.positionPool.EnsureCapacity(positionCount);
		this.edgePool.EnsureCapacity(edgeCount);
		this.facePool.EnsureCapacity(faceCount);
		for (int i = this.positionPool.GetUsedCount(); i < positionCount; i++)
		{
			this.positionPool.Add(new Point2D3(0.0, 0.0));
		}
		for (int i = this.edgePool.GetUsedCount(); i < edgeCount; i++)
		{
			this.edgePool.Add(new Edge3((Point2D3)null));
		}
		for (int i = this.facePool.GetUsedCount(); i < faceCount; i++)
		{
			this.facePool.Add(new Face2((NodeBase)null));
		}
		this.Reset();
	}

	public void Reset()
	{
		this.positionPool.Reset();
		this.edgePool.Reset();
		this.facePool.Reset();
	}

	/// <summary>
	/// Reuses the next free pooled position, overwriting its coordinates and clearing aars.
	/// Otherwise it creates a new one and stores it, so the next Reset makes it reusable.
	/// </summary>
	public Point2D3 CreatePosition(double x, double y)
	{
		Point2D3 position;
		if (this.positionPool.TryTake(out position))
		{
			position.xpe = x;
			position.xpf = y;
			position.aars = null;
			return position;
		}
		position = new Point2D3(x, y);
		this.positionPool.Add(position);
		return position;
	}

	/// <summary>
	/// A recycled edge keeps only the new origin and face, and its other two links are cleared. If
	/// face has no ykh edge yet, this edge is recorded there.
	/// </summary>
	public Edge3 CreateEdge(Point2D3 origin, Face2 face)
	{
		Edge3 edge;
		if (this.edgePool.TryTake(out edge))
		{
			edge.uxn = origin;
			edge.uxo = face;
			edge.uxq = null;
			edge.uxp = null;
			if (face != null && face.ykh == null)
			{
				face.ykh = edge;
			}
			return edge;
		}
		edge = new Edge3(origin, face);
		this.edgePool.Add(edge);
		return edge;
	}

	/// <summary>
	/// A recycled face takes yke from the element's xpc and ykg from the element. Its ykh is
	/// cleared, so the next CreateEdge for this face can claim it.
	/// </summary>
	public Face2 GetFace(Element3 element)
	{
		Face2 face;
		if (this.facePool.TryTake(out face))
		{
			face.yke = element.xpc;
			face.ykg = element;
			face.ykh = null;
			return face;
		}
		face = new Face2((NodeBase)element);
		this.facePool.Add(face);
		return face;
	}

	/// <summary>
	/// items[0..count) are the stored objects. nextIndex counts how many have been handed out since
	/// the last Reset and stays at or below count.
	/// </summary>
	private sealed class ObjectPool<T> where T : class
	{
		private int nextIndex;

		private int count;

		private T[] items;

		public ObjectPool(int capacity = 3)
		{
			this.nextIndex = 0;
			this.count = 0;
			this.items = new T[capacity];
		}

		public ObjectPool(T[] items)
		{
			this.nextIndex = 0;
			this.count = 0;
			this.items = items;
		}

		public int GetUsedCount()
		{
			return this.count;
		}

		public int GetCapacity()
		{
			return this.items.Length;
		}

		public void EnsureCapacity(int capacity)
		{
			this.Grow(capacity);
		}

		/// <summary>
		/// Hands out stored objects in array order. Once nextIndex reaches count it yields null and
		/// false, so the caller creates a new object.
		/// </summary>
		public bool TryTake(out T item)
		{
			if (this.nextIndex < this.count)
			{
				item = this.items[this.nextIndex++];
				return true;
			}
			item = default(T);
			return false;
		}

		/// <summary>
		/// A full array doubles, for example from 3 to 6. Advancing nextIndex together with count
		/// keeps the new object from being handed out again before Reset.
		/// </summary>
		public void Add(T item)
		{
			int capacity = this.items.Length;
			if (capacity <= this.count)
			{
				this.Grow(2 * capacity);
			}
			this.items[this.count++] = item;
			this.nextIndex++;
		}

		/// <summary>
		/// The objects stay stored; only the hand-out position rewinds.
		/// </summary>
		public void Reset()
		{
			this.nextIndex = 0;
		}

		/// <summary>
		/// Resizes to exactly capacity whenever that exceeds the stored count, keeping the first
		/// count objects.
		/// </summary>
		private void Grow(int capacity)
		{
			if (capacity > this.count)
			{
				System.Array.Resize(ref this.items, capacity);
			}
		}
	}
}

/// <summary>
/// Orders control points by ascending reference.uop score.
/// </summary>
internal sealed class ScoreComparer : System.Collections.Generic.IComparer<ControlPoint>
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ControlPoint reference;

	public ScoreComparer(ControlPoint reference)
	{
		this.reference = reference;
	}

	/// <summary>
	/// uop can be called up to four times per comparison. If neither score is greater or smaller,
	/// as with a NaN score, the two points compare equal.
	/// </summary>
	public int Compare(ControlPoint first, ControlPoint second)
	{
		if (this.reference.uop(first) > this.reference.uop(second))
		{
			return 1;
		}
		if (this.reference.uop(first) < this.reference.uop(second))
		{
			return -1;
		}
		return 0;
	}
}

/// <summary>
/// Append, gather, copy and multiply-accumulate routines, most given in a Context2 form and a
/// DenseMatrix form with the same logic.
/// </summary>
internal static class MatrixOps
{
	/// <summary>
	/// Appends all source rows after target's existing rows at the wider of the two widths. Returns
	/// false if target cannot be resized.
	/// </summary>
	public static bool Blit(Context2 source, Context2 target)
	{
		uint width;
		uint sourceCount = source.aenp();
		uint targetCount = target.aenp();
		bool ok;
		uint sourceIndex, targetStride, targetIndex, index;
		uint sourceStride = source.aenq();
		uint sourceWidth = source.aeno();
		uint targetWidth = target.aeno();
		width = System.Math.Max(sourceWidth, targetWidth);
		sourceIndex = source.zuw();
		targetStride = 0u;
		ok = true;
		// When capacity is short, the requested row count is targetCount + max(sourceCount,
		// targetCount). For 4 target rows and 3 source rows that is 8, so repeated appends grow
		// geometrically.
		if (targetCount + sourceCount > target.aenr())
		{
			ok = target.aenu(width, targetCount + System.Math.Max(sourceCount, targetCount), 1u);
		}
		// Uses & rather than &&, so aenv still runs after a failed reserve; ok stays false in that
		// case.
		ok = ok & target.aenv(width, targetCount + sourceCount);
		if (ok)
		{
			// The stride is read only after resizing, since resizing may change it.
			targetStride = target.aenq();
			targetIndex = target.zuw() + targetStride * targetCount;
			// When both strides equal the width, the rows lie back to back and one copy of width *
			// sourceCount elements covers them. Otherwise each row is copied separately, and each
			// side advances by its own stride.
			if (sourceStride == width && targetStride == width)
			{
				ContourOps.llb(sourceIndex, source, targetIndex, target, width * sourceCount);
			}
			else
			{
				for (index = 0u; index < sourceCount; index++)
				{
					ContourOps.llb(sourceIndex, source, targetIndex, target, System.Convert.ToUInt32(width));
					sourceIndex += sourceStride;
					targetIndex += targetStride;
				}
			}
		}
		return ok;
	}

	/// <summary>
	/// Same append as the Context2 overload, using the DenseMatrix accessors.
	/// </summary>
	public static bool Blit(DenseMatrix source, DenseMatrix target)
	{
		uint width;
		uint sourceCount = source.hpj();
		uint targetCount = target.hpj();
		bool ok;
		uint sourceIndex, targetStride, targetIndex, index;
		uint sourceStride = source.hpk();
		uint sourceWidth = source.hpi();
		uint targetWidth = target.hpi();
		width = System.Math.Max(sourceWidth, targetWidth);
		sourceIndex = source.GetStartIndex();
		targetStride = 0u;
		ok = true;
		if (targetCount + sourceCount > target.hpl())
		{
			ok = target.hpo(width, targetCount + System.Math.Max(sourceCount, targetCount), 1u);
		}
		ok = ok & target.hpp(width, targetCount + sourceCount);
		if (ok)
		{
			targetStride = target.hpk();
			targetIndex = target.GetStartIndex() + targetStride * targetCount;
			if (sourceStride == width && targetStride == width)
			{
				ContourOps.llb(sourceIndex, source, targetIndex, target, width * sourceCount);
			}
			else
			{
				for (index = 0u; index < sourceCount; index++)
				{
					ContourOps.llb(sourceIndex, source, targetIndex, target, System.Convert.ToUInt32(width));
					sourceIndex += sourceStride;
					targetIndex += targetStride;
				}
			}
		}
		return ok;
	}

	/// <summary>
	/// Appends the source rows named by indices, in index order, after target's rows; a repeated
	/// index copies that row again. aenl gives the start index of each selected row.
	/// </summary>
	public static bool BlitGather(Context2 source, IndexedSequence indices, Context2 target)
	{
		uint targetCount;
		uint count = indices.Length();
		targetCount = target.aenp();
		uint sourceWidth = source.aeno();
		uint index, width, targetIndex;
		bool ok;
		uint targetStride;
		uint targetWidth = target.aeno();
		width = System.Math.Max(sourceWidth, targetWidth);
		if (targetCount + count > target.aenr())
		{
			target.aenu(width, targetCount + System.Math.Max(count, targetCount), 1u);
		}
		ok = target.aenv(width, targetCount + count);
		if (ok)
		{
			targetStride = target.aenq();
			targetIndex = target.zuw() + targetStride * targetCount;
			for (index = 0u; index < count; index++)
			{
				uint row = indices[index];
				ContourOps.llb(source.aenl(row), source, targetIndex, target, width);
				targetIndex += targetStride;
			}
		}
		return ok;
	}

	/// <summary>
	/// DenseMatrix form of the gather, with hpf locating each selected source row.
	/// </summary>
	public static bool BlitGather(DenseMatrix source, IndexedSequence indices, DenseMatrix target)
	{
		uint targetCount;
		uint count = indices.Length();
		targetCount = target.hpj();
		uint sourceWidth = source.hpi();
		uint index, width, targetIndex;
		bool ok;
		uint targetStride;
		uint targetWidth = target.hpi();
		width = System.Math.Max(sourceWidth, targetWidth);
		if (targetCount + count > target.hpl())
		{
			target.hpo(width, targetCount + System.Math.Max(count, targetCount), 1u);
		}
		ok = target.hpp(width, targetCount + count);
		if (ok)
		{
			targetStride = target.hpk();
			targetIndex = target.GetStartIndex() + targetStride * targetCount;
			for (index = 0u; index < count; index++)
			{
				uint row = indices[index];
				ContourOps.llb(source.hpf(row), source, targetIndex, target, width);
				targetIndex += targetStride;
			}
		}
		return ok;
	}

	/// <summary>
	/// Uses one bulk copy of GetCount elements when both sides report aeny. Otherwise it walks
	/// source's cursor from aeni up to aenj, copying each position into target's cursor and
	/// advancing both together.
	/// </summary>
	public static void CopyFull(Context2 source, Context2 target)
	{
		if (source.aeny() && target.aeny())
		{
			ContourOps.llb((Bounds2)source, (Bounds2)target, source.GetCount());
			return;
		}
		Context2.ColumnCursor end = source.aenj();
		Context2.ColumnCursor current = source.aeni();
		Context2.ColumnCursor destination = target.aeni();
		while (current.aeos(end))
		{
			ContourOps.lln(current, destination);
			current.aeoq();
			destination.aeoq();
		}
	}

	/// <summary>
	/// Same strategy, with hps deciding the bulk case and row cursors used otherwise.
	/// </summary>
	public static void CopyFull(DenseMatrix source, DenseMatrix target)
	{
		if (source.hps() && target.hps())
		{
			ContourOps.llb(source, target, source.GetCount());
			return;
		}
		DenseMatrix.RowCursor end = source.hpd();
		DenseMatrix.RowCursor current = source.hpc();
		DenseMatrix.RowCursor destination = target.hpc();
		while (current.hqm(end))
		{
			ContourOps.lln(current, destination);
			current.hqk();
			destination.hqk();
		}
	}

	public static void CopyAll(Context2 source, Context2 target)
	{
		CopyFull(source, target);
	}

	public static void CopyAll(DenseMatrix source, DenseMatrix target)
	{
		CopyFull(source, target);
	}

	public static void CopyAt(Context2 source, uint position, Context2 target)
	{
		CopyAll(source, target);
	}

	public static void CopyAt(DenseMatrix source, uint position, DenseMatrix target)
	{
		CopyAll(source, target);
	}

	/// <summary>
	/// An empty source leaves target unchanged. Otherwise the call passes through CopyAt and
	/// CopyAll to CopyFull.
	/// </summary>
	public static void CopyNonEmpty(Context2 source, Context2 target)
	{
		if (source.IsEmpty())
		{
			return;
		}
		CopyAt(source, 0u, target);
	}

	public static void CopyNonEmpty(DenseMatrix source, DenseMatrix target)
	{
		if (source.IsEmpty())
		{
			return;
		}
		CopyAt(source, 0u, target);
	}

	/// <summary>
	/// Adds factor times left * right into result, and returns at once for a zero factor or when
	/// right reports owk. Up to 32 scalar products (rows * inner * cols) take the full dense loop.
	/// Larger shapes, such as 4 x 4 x 4 = 64, go to MultiplyAddLower, which changes only entries
	/// with row &lt;= col.
	/// </summary>
	public static void MultiplyAdd(double factor, Matrix left, Matrix right, Matrix result, uint offset, int mode)
	{
		if (factor == 0.0 || right.owk())
		{
			return;
		}
		var rows = left.owb();
		var inner = left.owc();
		var cols = right.owc();
		if (rows * inner * cols <= 32u)
		{
			MultiplyAddDense(factor, left, right, result);
			return;
		}
		MultiplyAddLower(factor, left, right, result);
	}

	/// <summary>
	/// Accumulates with factor 1.0, so result must already hold the intended starting values.
	/// </summary>
	public static void MultiplyAdd(Matrix left, Matrix right, Matrix result, uint offset, int mode)
	{
		MultiplyAdd(1.0, left, right, result, offset, mode);
	}

	/// <summary>
	/// Each result entry gets its own inner-product sum, scaled once by factor and then added to
	/// the existing value, so earlier contents are incremented rather than replaced.
	/// </summary>
	public static void MultiplyAddDense(double factor, Matrix left, Matrix right, Matrix result)
	{
		uint col, row, k;
		double sum;
		uint inner = left.owc();
		uint rows = left.owb();
		{
			uint cols = right.owc();
			for (col = 0u; col < cols; col++)
			{
				for (row = 0u; row < rows; row++)
				{
					sum = 0.0;
					double leftValue, rightValue;
					for (k = 0u; k < inner; k++)
					{
						leftValue = left.owf(row, k);
						rightValue = right.owf(k, col);
						sum += leftValue * rightValue;
					}
					double scale = factor;
					result.owg(row, col, result.owf(row, col) + scale * sum);
				}
			}
		}
	}

	/// <summary>
	/// Same accumulation as MultiplyAddDense, but the row loop stops at col. For a 4 x 4 result, 10
	/// of the 16 entries change and the rest keep their values.
	/// </summary>
	public static void MultiplyAddLower(double factor, Matrix left, Matrix right, Matrix result)
	{
		uint col, row, k;
		double sum;
		uint inner = left.owc();
		{
			uint cols = right.owc();
			for (col = 0u; col < cols; col++)
			{
				for (row = 0u; row <= col; row++)
				{
					sum = 0.0;
					double leftValue, rightValue;
					for (k = 0u; k < inner; k++)
					{
						leftValue = left.owf(row, k);
						rightValue = right.owf(k, col);
						sum += leftValue * rightValue;
					}
					double scale = factor;
					result.owg(row, col, result.owf(row, col) + scale * sum);
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Fem;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// The nodes, elements and plot state of a <see cref="FemMesh"/>, which its ComputePlot and
	/// node lookups read.
	/// </summary>
	public partial class FemMesh
	{
		protected internal Point3D[] _vertices;
		protected internal Element[] elements;

		// Plot state.
		protected plotType plotMode = plotType.None;
		protected bool solved;
		protected bool nodalAverages;
		protected bool contourPlot;
		protected double minValue, maxValue;
		protected int _modeIndex;
		protected TextureBase texture1D;

		// Triangles of the element faces and the smallest of their edges, built on first use
		// after the nodes or elements change.
		private Mesh _skin;
		private double _minEdgeLen;

		// Outcome of the last iterative solution.
		internal bool _converged;
		internal int _iterations;

		private clippingMethodType _prevMethod;
		private Plane _prevPlane;

		/// <summary>
		/// Creates a mesh with room for the given numbers of nodes and elements.
		/// </summary>
		public FemMesh(int numberOfNodes, int numberOfElements) : base(entityNatureType.Mesh)
		{
			_vertices = new Point3D[numberOfNodes];
			elements = new Element[numberOfElements];
		}

		/// <summary>
		/// Creates a mesh of the given nodes and elements.
		/// </summary>
		public FemMesh(IList<Point3D> nodes, IList<Element> elements) : base(entityNatureType.Mesh)
		{
			_vertices = new Point3D[nodes.Count];
			nodes.CopyTo(_vertices, 0);
			this.elements = new Element[elements.Count];
			elements.CopyTo(this.elements, 0);
		}

		protected FemMesh(FemMesh another) : base(another)
		{
			_vertices = new Point3D[another._vertices.Length];
			for (int i = 0; i < _vertices.Length; i++)
				_vertices[i] = (Point3D)another._vertices[i].Clone();
			elements = new Element[another.elements.Length];
			for (int i = 0; i < elements.Length; i++)
				elements[i] = (Element)another.elements[i].Clone();
			plotMode = another.plotMode;
			nodalAverages = another.nodalAverages;
			contourPlot = another.contourPlot;
		}

		public override object Clone()
		{
			return new FemMesh(this);
		}

		/// <summary>
		/// The nodes of the mesh (each one a <see cref="Node"/>).
		/// </summary>
		public Point3D[] Vertices
		{
			get { return _vertices; }
			set { _vertices = value; _skin = null; RegenMode = regenType.RegenAndCompile; }
		}

		/// <summary>
		/// The finite elements of the mesh.
		/// </summary>
		public Element[] Elements
		{
			get { return elements; }
			set { elements = value; _skin = null; RegenMode = regenType.RegenAndCompile; }
		}

		/// <summary>
		/// The result plotted by <see cref="ComputePlot(IWorkspace, ILegend, int)"/>.
		/// </summary>
		public plotType PlotMode
		{
			get { return plotMode; }
			set { plotMode = value; }
		}

		/// <summary>
		/// True to plot results averaged on the nodes, false to plot each element's own values.
		/// </summary>
		public bool NodalAverages
		{
			get { return nodalAverages; }
			set { nodalAverages = value; }
		}

		/// <summary>
		/// True to draw the plot in hard bands of the legend colours.
		/// </summary>
		public bool ContourPlot
		{
			get { return contourPlot; }
			set { contourPlot = value; }
		}

		/// <summary>
		/// The plane that clips the mesh, or null.
		/// </summary>
		public Plane ClippingPlane { get; set; }

		/// <summary>
		/// How <see cref="ClippingPlane"/> cuts the mesh.
		/// </summary>
		public clippingMethodType ClippingMethod { get; set; }

		/// <summary>
		/// Number of dimensions of the elements (2 or 3).
		/// </summary>
		public int NumberOfDimensions
		{
			get { return elements[0].NumberOfDimensions; }
		}

		/// <summary>
		/// Number of degrees of freedom of each node.
		/// </summary>
		public int NumberOfDegreesOfFreedom
		{
			get { return elements[0].NumberOfDofPerNode; }
		}

		public bool IsBeamStudy
		{
			get { return elements != null && elements.Length != 0 && (elements[0] is Beam || elements[0] is Beam2D); }
		}

		public bool IsBeam2DStudy
		{
			get { return elements != null && elements.Length != 0 && elements[0] is Beam2D; }
		}

		public Mesh[] GetTessellation()
		{
			return new Mesh[] { skin };
		}

		public IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
		{
			return skin.FindClosestTriangle(transf, seg);
		}

		/// <summary>
		/// Drops the nodes no element references and renumbers the element connections.
		/// </summary>
		public void DeleteUnusedNodes()
		{
			var map = new int[_vertices.Length];
			for (int i = 0; i < map.Length; i++)
				map[i] = -1;

			var used = new List<Point3D>();
			foreach (Element el in elements)
			{
				var conn = el.Connection;
				for (int j = 0; j < conn.Length; j++)
				{
					if (map[conn[j]] < 0)
					{
						map[conn[j]] = used.Count;
						used.Add(_vertices[conn[j]]);
					}
					conn[j] = map[conn[j]];
				}
			}

			_vertices = used.ToArray();
			_skin = null;
		}

		/// <summary>
		/// Rebuilds the skin and the clipped element set.
		/// </summary>
		private void Regen()
		{
			_skin = null;
			_prevMethod = ClippingMethod;
			_prevPlane = ClippingPlane;
		}

		protected Mesh skin
		{
			get
			{
				if (_skin == null)
					RebuildSkin();
				return _skin;
			}
		}

		protected double minEdgeLen
		{
			get
			{
				if (_skin == null)
					RebuildSkin();
				return _minEdgeLen;
			}
		}

		/// <summary>
		/// Builds the skin (the triangles of the element faces) and the smallest edge length.
		/// </summary>
		private void RebuildSkin()
		{
			var tris = new List<IndexTriangle>();
			for (int i = 0; i < elements.Length; i++)
			{
				if (elements[i] == null)
					continue;
				var elTris = elements[i].GetTriangles(i, _vertices, 0, null);
				if (elTris != null)
					tris.AddRange(elTris);
			}

			_minEdgeLen = double.MaxValue;
			foreach (IndexTriangle t in tris)
			{
				_minEdgeLen = Math.Min(_minEdgeLen, Point3D.Distance(_vertices[t.V1], _vertices[t.V2]));
				_minEdgeLen = Math.Min(_minEdgeLen, Point3D.Distance(_vertices[t.V2], _vertices[t.V3]));
				_minEdgeLen = Math.Min(_minEdgeLen, Point3D.Distance(_vertices[t.V3], _vertices[t.V1]));
			}

			_skin = new Mesh(_vertices, tris);
		}

		/// <summary>
		/// Redoes the clipping by element for the current plane; the legend is given when the
		/// clipped elements show a solved result.
		/// </summary>
		private void HandleClippingFEM(ILegend legend)
		{
			_prevMethod = ClippingMethod;
			_prevPlane = ClippingPlane;
			RegenMode = regenType.CompileOnly;
		}

		// The plot the last ComputePlot finished: its type and whether its values sit on the
		// nodes (true) or on the element nodes (false).
		private plotType _animationPlot = plotType.None;
		private bool _animationByNode;

		/// <summary>
		/// Clears the plot values left by the previous plot.
		/// </summary>
		private void ResetAnimation()
		{
			_animationPlot = plotType.None;
			foreach (Element el in elements)
				el.SetPlotValues(null);
		}

		/// <summary>
		/// Records the plot just computed (by node when <paramref name="byNode"/> is true).
		/// </summary>
		private void FinalizeAnimation(bool byNode, plotType type)
		{
			_animationPlot = type;
			_animationByNode = byNode;
		}

		private void FinalizeAnimation(plotType type)
		{
			FinalizeAnimation(true, type);
		}

		/// <summary>
		/// Widens the plotted range with a value.
		/// </summary>
		private void CalcMinMax(double value)
		{
			if (value < minValue) minValue = value;
			if (value > maxValue) maxValue = value;
		}

		/// <summary>
		/// Widens the plotted range with the value of a node.
		/// </summary>
		private void CalcMinMax(double value, int nodeIndex)
		{
			CalcMinMax(value);
		}

		/// <summary>
		/// Widens the plotted range with the value of an element node.
		/// </summary>
		private void CalcMinMax(double value, Element elem, int elemNodeIndex)
		{
			CalcMinMax(value);
		}

		/// <summary>
		/// Gives the legend the title and range of the plot; an empty range (min above max) is
		/// made zero.
		/// </summary>
		private void CalcMinMax(ILegend legend, string title, ref double min, ref double max)
		{
			if (min > max)
			{
				min = 0;
				max = 0;
			}

			var l = legend as devDept.Eyeshot.Control.Legend;
			if (l != null)
			{
				l.Title = title;
				l.Min = min;
				l.Max = max;
			}
		}

		/// <summary>
		/// Tresca stress of an element node: the largest difference of its principal stresses.
		/// </summary>
		private static double CalcTresca(int node, double[,] principals)
		{
			double p1 = principals[node, 0], p2 = principals[node, 1], p3 = principals[node, 2];
			return Math.Max(Math.Abs(p1 - p2), Math.Max(Math.Abs(p2 - p3), Math.Abs(p3 - p1)));
		}

		/// <summary>
		/// Stores on the beam the plotted displacement (Ux, Uy, Uz or its length) at its
		/// subdivision points, along its deformed shape.
		/// </summary>
		private void AssociateBeamDeformedValues(Beam beam)
		{
			beam.GetLocalAxes(_vertices, out var x, out var v, out var w, out double length);
			int n = beam.SubdivisionNumber;
			var values = new float[n];
			for (int i = 0; i < n; i++)
			{
				double[] d = beam.CalcDisplacementsAlongTheBeam(_vertices, length * i / (n - 1), _modeIndex);
				values[i] = (float)PlotDisplacement(x * d[0] + v * d[1] + w * d[2]);
			}
			beam.SetPlotValues(values);
		}

		private void AssociateBeam2DDeformedValues(Beam2D beam)
		{
			var x = new Vector3D(_vertices[beam.Connection[0]], _vertices[beam.Connection[1]]);
			double length = x.Length;
			x.Normalize();
			var y = new Vector3D(-x.Y, x.X, 0);
			int n = beam.SubdivisionNumber;
			var values = new float[n];
			for (int i = 0; i < n; i++)
			{
				double[] d = beam.CalcDisplacementsAlongTheBeam(_vertices, length * i / (n - 1), _modeIndex);
				values[i] = (float)PlotDisplacement(x * d[0] + y * d[1]);
			}
			beam.SetPlotValues(values);
		}

		private double PlotDisplacement(Vector3D u)
		{
			switch (plotMode)
			{
				case plotType.Ux: return u.X;
				case plotType.Uy: return u.Y;
				case plotType.Uz: return u.Z;
				default: return u.Length;
			}
		}
	}
}

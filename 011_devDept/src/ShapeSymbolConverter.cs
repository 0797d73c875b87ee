using System;

internal sealed class ShapeSymbolConverter {

	public ShapeSymbolConverter() {
	}

	private static readonly System.Double[] RegularLineDx = new System.Double[] {1, 1, 1, 0.5, 0, -0.5, -1, -1, -1, -1, -1, -0.5, 0, 0.5, 1, 1};

	private static readonly System.Double[] RegularLineDy = new System.Double[] {0, 0.5, 1, 1, 1, 1, 1, 0.5, 0, -0.5, -1, -1, -1, -1, -1, -0.5};

	private static readonly System.Double[] OctantDx = new System.Double[] {1, 1, 0, -1, -1, -1, 0, 1};

	private static readonly System.Double[] OctantDy = new System.Double[] {0, 1, 1, 1, 0, -1, -1, -1};

	public static void Build(devDept.Eyeshot.ShapeSymbol a, devDept.Geometry.Point3D b, double c, double d, out System.Collections.Generic.IEnumerable<devDept.Eyeshot.Entities.Entity> e, out double f, out double g, out devDept.Geometry.Point2D h, out devDept.Geometry.Point2D i) {
		double j = b.X;
		double k = b.Y;
		double l, m;
		m = j;
		l = k;
		devDept.Eyeshot.ShapeSymbolComponentWithParams n;
		System.Collections.Generic.List<devDept.Eyeshot.Entities.Entity> q;
		devDept.Geometry.Point2D r, s;
		bool t = true;
		bool u = false;
		i = new devDept.Geometry.Point2D(0, 0);
		h = new devDept.Geometry.Point2D(0, 0);
		System.Collections.Generic.Stack<devDept.Geometry.Point3D> v = new System.Collections.Generic.Stack<devDept.Geometry.Point3D>();
		q = new System.Collections.Generic.List<devDept.Eyeshot.Entities.Entity>();
		double w;
		devDept.Geometry.Point3D x;
		devDept.Geometry.Vector3D y;
		double z;
		devDept.Geometry.Vector3D aa;
		int ab;
		devDept.Eyeshot.ShapeCommand ac;
		int ad;
		double ae;
		devDept.Geometry.Vector3D af;
		devDept.Eyeshot.Entities.Arc ag;
		int ah;
		devDept.Eyeshot.Entities.Arc ai;
		devDept.Eyeshot.Entities.LinearPath aj;
		int ak;
		System.Byte al;
		int am;
		double an;
		devDept.Eyeshot.ShapeSymbolRegularLine ao;
		double ap;
		devDept.Geometry.Vector3D aq;
		devDept.Eyeshot.Entities.Arc ar;
		double at;
		double au;
		int av;
		double aw;
		double ax;
		double ay;
		double az;
		System.Byte ba;
		devDept.Eyeshot.Entities.Arc bb;
		foreach (devDept.Eyeshot.ShapeSymbolComponent bd in a.Items) {
			// A vertical-text-only flag makes the very next component be skipped in full, since
			// this converter lays out horizontal text only.
			if (u) {
				u = false;
			} else {
				n = bd as devDept.Eyeshot.ShapeSymbolComponentWithParams;
				ac = bd.Command;

				switch(ac) {
					case devDept.Eyeshot.ShapeCommand.ProcessNextCommandOnlyIfVerticalText:
						u = true;
						break;
					case devDept.Eyeshot.ShapeCommand.PenDown:
						t = true;
						break;
					case devDept.Eyeshot.ShapeCommand.PenUp:
						t = false;
						break;
					case devDept.Eyeshot.ShapeCommand.PushCurrentLocationOntoStack:
						v.Push(new devDept.Geometry.Point3D(j, k));
						break;
					case devDept.Eyeshot.ShapeCommand.PopCurrentLocationFromStack:
						// Pop throws on an empty stack if the shape pops more often than it
						// pushes.
						devDept.Geometry.Point3D be = v.Pop();
						m = be.X;
						j = m;
						l = be.Y;
						k = l;
						break;
					case devDept.Eyeshot.ShapeCommand.MultiplyVectorLengths:
						// c is the running length scale applied to every later displacement; d is
						// the fixed overall scale.
						c *= n.Params[0];
						break;
					case devDept.Eyeshot.ShapeCommand.DivideVectorLengths:
						c /= n.Params[0];
						break;
					case devDept.Eyeshot.ShapeCommand.XYDisplacement:
						m = j + (n.Params[0] * c * d);
						l = k + (n.Params[1] * c * d);

						if (t) {
							q.Add(new devDept.Eyeshot.Entities.Line(j, k, m, l));
						}

						j = m;
						k = l;
						break;
					case devDept.Eyeshot.ShapeCommand.MultipleXYDisplacements:
						ah = n.Params.Length;

						for (ad = 0; ad < ah; ad += 2) {
							m = j + (n.Params[ad] * c * d);
							l = k + (n.Params[ad + 1] * c * d);

							if (t) {
								q.Add(new devDept.Eyeshot.Entities.Line(j, k, m, l));
							}

							j = m;
							k = l;
						}

						break;
					case devDept.Eyeshot.ShapeCommand.RegularLine:
						ao = (devDept.Eyeshot.ShapeSymbolRegularLine)bd;
						// Direction picks one of 16 compass steps counter-clockwise from +X; odd
						// steps use a 0.5 component, so direction 1 moves (1, 0.5) per unit
						// length.
						m = j + (ao.Length * ShapeSymbolConverter.RegularLineDx[ao.Direction] * c * d);
						l = k + (ao.Length * ShapeSymbolConverter.RegularLineDy[ao.Direction] * c * d);

						if (t) {
							q.Add(new devDept.Eyeshot.Entities.Line(j, k, m, l));
						}

						j = m;
						k = l;
						break;
					case devDept.Eyeshot.ShapeCommand.ArcDefinedByXYDisplacementAndBulge:
						m = j + (n.Params[0] * c * d);
						l = k + (n.Params[1] * c * d);
						// The bulge is a signed byte scaled by 127, so 127 puts the mid point half
						// a chord off the chord (a semicircle) and 0 a straight chord.
						ae = n.Params[2] / 127d;
						y = new devDept.Geometry.Vector3D(m - j, l - k);
						// Chord × Z points to the right of the direction of travel, so a positive
						// bulge shifts the mid point that way.
						af = devDept.Geometry.Vector3D.Cross(y, devDept.Geometry.Vector3D.AxisZ);

						if (t) {
							devDept.Geometry.Point3D bf = new devDept.Geometry.Point3D(j, k);
							ag = new devDept.Eyeshot.Entities.Arc(bf, bf + (y / 2) + (af * ae / 2), new devDept.Geometry.Point3D(m, l), false);
							q.Add(ag);
						}

						j = m;
						k = l;
						break;
					case devDept.Eyeshot.ShapeCommand.MultipleBulgeSpecifiedArcs:
						ah = n.Params.Length;

						for (ad = 0; ad < ah; ad += 3) {
							m = j + (n.Params[ad] * c * d);
							l = k + (n.Params[ad + 1] * c * d);
							z = n.Params[ad + 2] / 127d;
							aa = new devDept.Geometry.Vector3D(m - j, l - k);
							aq = devDept.Geometry.Vector3D.Cross(aa, devDept.Geometry.Vector3D.AxisZ);

							if (t) {
								x = new devDept.Geometry.Point3D(j, k);

								// A bulge of zero gives three collinear points, which the Arc
								// constructor can reject; a two-segment polyline through the same
								// points is drawn instead.
								try {
									ai = new devDept.Eyeshot.Entities.Arc(x, x + (aa / 2) + (aq * z / 2), new devDept.Geometry.Point3D(m, l), false);
									q.Add(ai);
								} catch(System.Exception) {
									aj = new devDept.Eyeshot.Entities.LinearPath(new devDept.Geometry.Point3D[] {x, x + (aa / 2) + (aq * z / 2), new devDept.Geometry.Point3D(m, l)});
									q.Add(aj);
								}
							}

							j = m;
							k = l;
						}

						break;
					case devDept.Eyeshot.ShapeCommand.OctantArc:
						int pc = n.Params[1];
						ak = pc < 0 ? -1 : 1;
						// Same octant encoding as above: bits 4-6 give the start octant and bits
						// 0-3 the span, for example 0x23 starts at 90 degrees and sweeps 135.
						al = (System.Byte)((System.Math.Abs(pc) & 112) >> 4);
						System.Byte pl = (System.Byte)(System.Math.Abs(pc) & 15);
						w = devDept.Geometry.Utility.DegToRad(45 * al);
						am = pl;
						an = devDept.Geometry.Utility.DegToRad(45 * am);

						// A span of zero octants stands for a full circle.
						if (an == 0) {
							an = 2 * System.Math.PI;
						}

						at = w + (an * ak);
						au = n.Params[0] * c * d;
						ar = new devDept.Eyeshot.Entities.Arc(new devDept.Geometry.Point3D(j - System.Math.Cos(w) * au, k - System.Math.Sin(w) * au, 0), au, w, at);

						if (t) {
							q.Add(ar);
						}

						j = ar.EndPoint.X;
						k = ar.EndPoint.Y;
						break;
					case devDept.Eyeshot.ShapeCommand.DrawSubshapeNumberGiven:
						a.Owner.Shapes.TryGetValue((System.Char)n.Params[0], out devDept.Eyeshot.ShapeSymbol bg);

						if (bg != null) {
							// The subshape continues from the current pen and writes its end point
							// back into j and k; its own extents are written into h and i and then
							// recomputed below.
							ShapeSymbolConverter.Build(bg, new devDept.Geometry.Point3D(j, k), c, d, out System.Collections.Generic.IEnumerable<devDept.Eyeshot.Entities.Entity> bh, out j, out k, out h, out i);
							q.AddRange(bh);
						}

						break;
					case devDept.Eyeshot.ShapeCommand.FractionalArc:
						ap = n.Params[0];
						ax = n.Params[1];
						ay = n.Params[2];
						// The radius combines a high byte (Params[2]) and a low byte (Params[3]):
						// high 1, low 10 gives 266 before scaling.
						az = (n.Params[3] + (256 * ay)) * c * d;
						int pt = n.Params[4];
						ab = pt < 0 ? -1 : 1;
						ba = (System.Byte)((System.Math.Abs(pt) & 112) >> 4);
						System.Byte px = (System.Byte)(System.Math.Abs(pt) & 15);
						// Bits 4-6 of the flag byte give the start octant and bits 0-3 the octant
						// count; a negative byte turns the arc clockwise.
						aw = 45d * ba;
						av = px;

						// A nonzero end offset means the last octant is only partly swept, so it
						// is left out of the whole-octant count and added back as a fraction
						// below.
						if (ax != 0) {
							av--;
						}

						at = aw + (ab * av * 45);
						// Offsets are in 256ths of an octant: 45 / 256 = 0.17578125 degrees each,
						// so an offset of 128 adds 22.5 degrees.
						aw = devDept.Geometry.Utility.DegToRad(ap * 0.17578125 + aw);
						at = devDept.Geometry.Utility.DegToRad(ax * 0.17578125 + at);
						// The centre sits one radius back from the pen along the start angle, so
						// the arc starts at the current pen position.
						bb = new devDept.Eyeshot.Entities.Arc(new devDept.Geometry.Point3D(j - System.Math.Cos(aw) * az, k - System.Math.Sin(aw) * az, 0), az, aw, at);

						if (t) {
							q.Add(bb);
						}

						j = bb.EndPoint.X;
						k = bb.EndPoint.Y;
						break;
					default:
						throw new System.NotSupportedException();
				}

			}

		}

		e = q;
		f = m;
		g = l;

		// Extents come from each entity's start and end points only, so an arc bulging past its
		// end points is not fully enclosed.
		if (q.Count > 0) {
			r = ((devDept.Eyeshot.Entities.ICurve)q[0]).StartPoint;
			s = ((devDept.Eyeshot.Entities.ICurve)q[0]).EndPoint;
			h = new devDept.Geometry.Point2D(System.Math.Min(r.X, s.X), System.Math.Min(r.Y, s.Y));
			i = new devDept.Geometry.Point2D(System.Math.Max(r.X, s.X), System.Math.Max(r.Y, s.Y));

			for (int bi = 1; bi < q.Count; bi++) {
				r = ((devDept.Eyeshot.Entities.ICurve)q[bi]).StartPoint;
				s = ((devDept.Eyeshot.Entities.ICurve)q[bi]).EndPoint;

				if (r.X > i.X) {
					i.X = r.X;
				}

				if (r.Y > i.Y) {
					i.Y = r.Y;
				}

				if (r.X < h.X) {
					h.X = r.X;
				}

				if (r.Y < h.Y) {
					h.Y = r.Y;
				}

				if (s.X > i.X) {
					i.X = s.X;
				}

				if (s.Y > i.Y) {
					i.Y = s.Y;
				}

				if (s.X < h.X) {
					h.X = s.X;
				}

				if (s.Y < h.Y) {
					h.Y = s.Y;
				}

			}

		} else {
			// With nothing drawn, the box runs from the origin to the final pen position.
			h = new devDept.Geometry.Point2D(0, 0);
			i = new devDept.Geometry.Point2D(j, k);
		}

	}

}

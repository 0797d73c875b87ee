/*
 * Computes the result field selected by plotMode for a FEM mesh and prepares it for colored
 * display. ComputePlot first rejects result types that do not apply to the kind of study (solid,
 * 3D beam or 2D beam). It then resets the shared minValue/maxValue range and gathers values per
 * node, per element node or per beam station through SetPlotValue. The range goes to UpdateLegend,
 * and the values are stored on nodes or in each element's plotValues. Finally it rebuilds the 1D
 * color texture from the legend and regenerates or recompiles the mesh according to the clipping
 * settings, leaving minValue, maxValue, texture1D and RegenMode set on the entity for later calls.
 */
using devDept.Geometry;
using devDept.Eyeshot.Fem;
using System.Collections.Generic;
using devDept.Graphics;
using System.Linq;
using System.Drawing;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// An <see cref="Entity"/> defining a finite element FEM mesh.
	/// <para><img src="FemMesh.PNG" alt="FemMesh.PNG"/></para>
	/// </summary>
	public partial class FemMesh : Entity, IFace
	{
		#region Methods

		/// <summary>
		/// Fills plot values for the current plotMode, updates the legend range and rebuilds the
		/// texture and the compiled graphics. simulation supplies the render context and compile
		/// settings, and legend supplies the color table and receives the range. When a result type
		/// is rejected by the checks below, the method returns before touching the range, the
		/// texture or the compiled data, so whatever was shown before stays as it is.
		/// </summary>
		public void ComputePlot(Environment simulation, Legend legend)
		{
			// check plot result
			if (!IsBeamStudy)
			{
				// Rotations, beam forces, beam moments and twist are beam results, so for any
				// other study these modes end the call at once.
				if (plotMode == plotType.Rx ||
					plotMode == plotType.Ry ||
					plotMode == plotType.Rz ||
					plotMode == plotType.AxialForce ||
					plotMode == plotType.BeamBendingMomentV ||
					plotMode == plotType.BeamBendingMomentW ||
					plotMode == plotType.TwistAngle ||
					plotMode == plotType.TorsionMoment ||
					plotMode == plotType.ShearForceV ||
					plotMode == plotType.ShearForceW
					)
					return;
			}
			// Conversely, in a beam study the stress components, principal values, von Mises and
			// Tresca are not plotted, so these modes also return early.
			if (IsBeamStudy && (plotMode == plotType.P1 ||
				plotMode == plotType.P2 ||
				plotMode == plotType.P3 ||
				plotMode == plotType.Sx ||
				plotMode == plotType.Sy ||
				plotMode == plotType.Sz ||
				plotMode == plotType.Txy ||
				plotMode == plotType.Txz ||
				plotMode == plotType.Tyz ||
				plotMode == plotType.VonMises ||
				plotMode == plotType.Tresca))
				return;

			// A 2D beam study also rejects Rx, Ry, BeamBendingMomentV, TwistAngle, TorsionMoment
			// and ShearForceW. This leaves Rz, AxialForce, ShearForceV and BeamBendingMomentW as
			// its beam results, besides the displacements.
			if (IsBeam2DStudy)
			{
				if (
					plotMode == plotType.Rx ||
					plotMode == plotType.Ry ||
					plotMode == plotType.BeamBendingMomentV ||
					plotMode == plotType.TwistAngle ||
					plotMode == plotType.TorsionMoment ||
					plotMode == plotType.ShearForceW
					)
					return;
			}

			// Starting the minimum at double.MaxValue and the maximum at double.MinValue, the most
			// negative double, means the first value compared against them replaces both bounds.
			minValue = double.MaxValue;
			maxValue = double.MinValue;

			// Most cases follow the same order: feed every value into the range, call UpdateLegend
			// with a string from StringResolver, store the values used for coloring, then call a
			// finishing routine for that mode.
			switch (plotMode)
			{
				case plotType.Ux:

					// The index overload of SetPlotValue is used here, passing the node's position
					// in Nodes along with its Ux; the Node cast requires every entry of Nodes to
					// be a Node.
					for (int i = 0; i < Nodes.Length; i++)
					{
						var n = (Node)Nodes[i];
						SetPlotValue(n.Ux, i);
					}

					// Fix trusses
					if (IsBeamStudy)
					{
						// In beam studies each element also goes through the element overload of
						// SetPlotValue, cast to Beam2D or Beam according to the study; an element
						// of any other type makes the cast throw InvalidCastException.
						if (IsBeam2DStudy)
						{
							for (int p = 0; p < elements.Length; p++)
							{
								var el = (Beam2D)elements[p];
								SetPlotValue(el);
							}
						}
						else
						{
							for (int p = 0; p < elements.Length; p++)
							{
								var el = (Beam)elements[p];
								SetPlotValue(el);
							}
						}
					}

					// UpdateLegend takes the range by ref, so minValue and maxValue may come back
					// changed from it.
					UpdateLegend(legend, StringResolver.GetString(-436297202), ref minValue, ref maxValue);
					// Each node's plotValue is set only after the legend has its range.
					foreach (Point3D n in Nodes)
						((Node)n).plotValue = ((Node)n).Ux;

					// FinishComputePlot receives the mode so it can complete the displacement
					// plot; the Uy, Uz and U cases close with the same call.
					FinishComputePlot(plotType.Ux);

					break;

				case plotType.Uy:

					// Same sequence as Ux, using the Uy component of each node.
					for (int i = 0; i < Nodes.Length; i++)
					{
						var n = (Node)Nodes[i];
						SetPlotValue(n.Uy, i);
					}

					// Fix trusses
					if (IsBeamStudy)
					{
						// Same element pass as in the Ux case.
						if (IsBeam2DStudy)
						{
							for (int p = 0; p < elements.Length; p++)
							{
								var el = (Beam2D)elements[p];
								SetPlotValue(el);
							}
						}
						else
						{
							for (int p = 0; p < elements.Length; p++)
							{
								var el = (Beam)elements[p];
								SetPlotValue(el);
							}
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436297179), ref minValue, ref maxValue);
					foreach (Point3D n in Nodes)
						((Node)n).plotValue = ((Node)n).Uy;

					FinishComputePlot(plotType.Uy);

					break;

				case plotType.Uz:

					for (int i = 0; i < Nodes.Length; i++)
					{
						var n = (Node)Nodes[i];
						SetPlotValue(n.Uz, i);
					}

					// In a 2D beam study the elements do not go through SetPlotValue; each gets a
					// new plotValues array of SubdivisionNumber entries, which C# fills with
					// zeros.
					if (IsBeamStudy)
					{
						if (IsBeam2DStudy)
						{
							foreach (Beam2D el in elements)
								el.plotValues = new float[el.SubdivisionNumber];
						}
						else
						{
							for (int p = 0; p < elements.Length; p++)
							{
								var el = (Beam)elements[p];
								SetPlotValue(el);
							}
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436297256), ref minValue, ref maxValue);
					foreach (Point3D n in Nodes)
						((Node)n).plotValue = ((Node)n).Uz;

					FinishComputePlot(plotType.Uz);

					break;

				case plotType.U:
					for (int i = 0; i < Nodes.Length; i++)
					{
						var n = (Node)Nodes[i];
						// The range is tracked on the squared magnitude, so no square root is
						// taken per node. Example: Ux = 3, Uy = 4, Uz = 0 feeds 25.
						double u = n.Ux * n.Ux + n.Uy * n.Uy + n.Uz * n.Uz;
						SetPlotValue(u, i);
					}
					// The square root is increasing for non-negative numbers, so taking it of both
					// bounds gives the range of the magnitude itself; in the example above 25
					// becomes 5.
					minValue = System.Math.Sqrt(minValue);
					maxValue = System.Math.Sqrt(maxValue);

					if (IsBeamStudy)
					{
						if (IsBeam2DStudy)
						{
							foreach (Beam2D el in elements)
							{
								SetPlotValue(el);
							}
						}
						else
						{
							foreach (Beam el in elements)
							{
								SetPlotValue(el);
							}
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436297265), ref minValue, ref maxValue);
					// Nodes are colored by their U property.
					foreach (Point3D n in Nodes)
						((Node)n).plotValue = ((Node)n).U;

					FinishComputePlot(plotType.U);

					break;

				case plotType.Rx:

					if (IsBeamStudy)
					{
						if (IsBeam2DStudy)
							foreach (Beam2D fel in elements)
								fel.plotValues = new float[fel.SubdivisionNumber];
						else
						{
							// For each 3D beam both end rotations feed the range. The plot values
							// are then interpolated linearly between them at SubdivisionNumber
							// evenly spaced stations, with both ends included.
							foreach (Beam el in elements)
							{
								NodeBeam n1 = (NodeBeam)Nodes[el.Connection[0]];
								NodeBeam n2 = (NodeBeam)Nodes[el.Connection[1]];
								SetPlotValue(n1.Rx);
								SetPlotValue(n2.Rx);

								int subd = el.SubdivisionNumber;

								// SubdivisionNumber must be at least 2 for delta to be finite.
								// Example: n1.Rx = 0, n2.Rx = 0.4 and subd = 5 give delta 0.1 and
								// plotValues 0, 0.1, 0.2, 0.3, 0.4, so the last entry equals
								// n2.Rx.
								double delta = (n2.Rx - n1.Rx) / (double)(subd - 1);

								el.plotValues = new float[subd];

								for (int i = 0; i < subd; i++)
								{
									el.plotValues[i] = (float)(n1.Rx + delta * i);
								}
							}

							// The legend update and the finishing call sit inside the 3D branch,
							// so they run only for 3D beams.
							UpdateLegend(legend, StringResolver.GetString(-436297238), ref minValue, ref maxValue);
							FinishComputePlot(plotType.Rx);
						}
					}
					break;

				// Same end-to-end interpolation as Rx, using the Ry rotations at the two beam
				// ends.
				case plotType.Ry:

					if (IsBeamStudy)
					{
						if (IsBeam2DStudy)
							foreach (Beam2D fel in elements)
								fel.plotValues = new float[fel.SubdivisionNumber];
						else
						{
							foreach (Beam el in elements)
							{
								NodeBeam n1 = (NodeBeam)Nodes[el.Connection[0]];
								NodeBeam n2 = (NodeBeam)Nodes[el.Connection[1]];
								SetPlotValue(n1.Ry);
								SetPlotValue(n2.Ry);

								int subd = el.SubdivisionNumber;

								double delta = (n2.Ry - n1.Ry) / (double)(subd - 1);

								el.plotValues = new float[subd];

								for (int i = 0; i < subd; i++)
								{
									el.plotValues[i] = (float)(n1.Ry + delta * i);
								}
							}

							UpdateLegend(legend, StringResolver.GetString(-436297315), ref minValue, ref maxValue);
							FinishComputePlot(plotType.Ry);
						}
					}
					break;

				// Rz is the only rotation plotted in both beam studies. Elements are therefore
				// handled through the Element base, and only the subdivision count is read from
				// the concrete Beam2D or Beam type. The two end nodes must be NodeBeam instances
				// or the cast throws.
				case plotType.Rz:
					if (IsBeamStudy)
					{
						foreach (Element el in elements)
						{
							NodeBeam n1 = (NodeBeam)Nodes[el.Connection[0]];
							NodeBeam n2 = (NodeBeam)Nodes[el.Connection[1]];
							SetPlotValue(n1.Rz);
							SetPlotValue(n2.Rz);

							int subd;
							if (IsBeam2DStudy)
								subd = ((Beam2D)el).SubdivisionNumber;
							else
								subd = ((Beam)el).SubdivisionNumber;

							double delta = (n2.Rz - n1.Rz) / (double)(subd - 1);

							el.plotValues = new float[subd];

							for (int i = 0; i < subd; i++)
							{
								el.plotValues[i] = (float)(n1.Rz + delta * i);
							}
						}

						UpdateLegend(legend, StringResolver.GetString(-436297332), ref minValue, ref maxValue);
						FinishComputePlot(plotType.Rz);
					}
					break;

				// With nodalAverages the per-node Sx property is plotted. Otherwise each element's
				// own Stress row for each of its nodes is used, so a node shared by several
				// elements can carry a different value in each of them.
				case plotType.Sx:

					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.Sx, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297281), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Sx;

						StandardComputePlot(true, plotType.Sx);
					}
					else
					{
						// Stress is indexed as [element node, component]. Column 0 is read for Sx,
						// and the cases below read 1 for Sy, 2 for Sz, 3 for Txy, 4 for Tyz and 5
						// for Txz. Joint2D elements are skipped in both passes and get no new
						// plotValues.
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Stress[j, 0], el, j);
						}

						// Both passes walk the same elements with the same Joint2D filter and read
						// the same column, so the stored plotValues are exactly the values that
						// set the range.
						UpdateLegend(legend, StringResolver.GetString(-436297383), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Stress[j, 0];
						}

						// false selects the per-element path of StandardComputePlot, matching the
						// plotValues just filled, while the nodal branch passes true.
						StandardComputePlot(false, plotType.Sx);
					}

					break;

				// Same two paths as Sx, using the node's Sy or Stress column 1.
				case plotType.Sy:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.Sy, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297402), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Sy;

						StandardComputePlot(true, plotType.Sy);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Stress[j, 1], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297376), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Stress[j, 1];
						}

						StandardComputePlot(false, plotType.Sy);
					}

					break;

				// Same two paths, using the node's Sz or Stress column 2.
				case plotType.Sz:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.Sz, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297455), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Sz;

						StandardComputePlot(true, plotType.Sz);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Stress[j, 2], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297461), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Stress[j, 2];
						}

						StandardComputePlot(false, plotType.Sz);
					}

					break;

				// Same two paths, using the node's Txy or Stress column 3.
				case plotType.Txy:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.Txy, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297416), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Txy;

						StandardComputePlot(true, plotType.Txy);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
							{
								double n3D = el.Stress[j, 3];
								SetPlotValue(n3D, el, j);
							}
						}

						UpdateLegend(legend, StringResolver.GetString(-436297518), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Stress[j, 3];
						}

						StandardComputePlot(false, plotType.Txy);
					}

					break;

				// Same two paths, using the node's Tyz or Stress column 4.
				case plotType.Tyz:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.Tyz, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297533), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Tyz;

						StandardComputePlot(true, plotType.Tyz);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Stress[j, 4], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297475), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Stress[j, 4];
						}

						StandardComputePlot(false, plotType.Tyz);
					}

					break;

				// Same two paths, using the node's Txz or Stress column 5.
				case plotType.Txz:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.Txz, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297494), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Txz;

						StandardComputePlot(true, plotType.Txz);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Stress[j, 5], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297596), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Stress[j, 5];
						}

						StandardComputePlot(false, plotType.Txz);
					}

					break;

				// Principal values per element node come from Principals, indexed as [element
				// node, index]; P1, P2 and P3 read columns 0, 1 and 2.
				case plotType.P1:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.P1, i);
						}
						UpdateLegend(legend, StringResolver.GetString(-436297547), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).P1;

						StandardComputePlot(true, plotType.P1);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Principals[j, 0], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297633), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Principals[j, 0];
						}

						StandardComputePlot(false, plotType.P1);
					}

					break;

				// Same as P1, using the node's P2 or Principals column 1.
				case plotType.P2:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.P2, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297604), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).P2;

						StandardComputePlot(true, plotType.P2);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Principals[j, 1], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436297715), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Principals[j, 1];
						}

						StandardComputePlot(false, plotType.P2);
					}

					break;

				// Same as P1, using the node's P3 or Principals column 2.
				case plotType.P3:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.P3, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436295727), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).P3;

						StandardComputePlot(true, plotType.P3);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.Principals[j, 2], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436295685), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.Principals[j, 2];
						}

						StandardComputePlot(false, plotType.P3);
					}

					break;

				// Per element, von Mises is a one-dimensional VonMises array indexed by the
				// element's local node number, not a column of Stress.
				case plotType.VonMises:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var n = (Node)Nodes[i];
							SetPlotValue(n.VonMises, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436295784), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).VonMises;

						StandardComputePlot(true, plotType.VonMises);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
								SetPlotValue(el.VonMises[j], el, j);
						}

						UpdateLegend(legend, StringResolver.GetString(-436295755), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
								el.plotValues[j] = (float)el.VonMises[j];
						}

						StandardComputePlot(false, plotType.VonMises);
					}

					break;

				// Per node, Tresca comes from the node's property. Per element it is computed here
				// as Principals column 2 minus column 0; for example, column 2 = 50 and column 0 =
				// -10 give 60.
				case plotType.Tresca:
					if (nodalAverages)
					{
						for (int i = 0; i < Nodes.Length; i++)
						{
							var t = ((Node)Nodes[i]).Tresca;
							SetPlotValue(t, i);
						}

						UpdateLegend(legend, StringResolver.GetString(-436295771), ref minValue, ref maxValue);
						foreach (Point3D n in Nodes)
							((Node)n).plotValue = ((Node)n).Tresca;

						StandardComputePlot(true, plotType.Tresca);
					}
					else
					{
						for (int i = 0; i < elements.Length; ++i)
						{
							Element el = elements[i];

							if (el is Joint2D)
								continue;

							for (int j = 0; j < el.NumberOfNodes; j++)
							{
								double tresca = el.Principals[j, 2] - el.Principals[j, 0];
								SetPlotValue(tresca, el, j);
							}
						}

						UpdateLegend(legend, StringResolver.GetString(-436295843), ref minValue, ref maxValue);
						foreach (Element el in elements)
						{
							if (el is Joint2D)
								continue;

							el.plotValues = new float[el.NumberOfNodes];

							for (int j = 0; j < el.NumberOfNodes; j++)
							{
								// The difference is computed again in exactly the same way, so the
								// stored value matches the one that set the bounds.
								double tresca = el.Principals[j, 2] - el.Principals[j, 0];
								el.plotValues[j] = (float)tresca;
							}
						}

						StandardComputePlot(false, plotType.Tresca);
					}

					break;

				// Force and moment cases sample each beam at SubdivisionNumber stations along its
				// length and write each sample into plotValues while feeding the range. These
				// cases end after UpdateLegend without a finishing call, and the list also
				// collects each beam's samples.
				case plotType.AxialForce:
					var lForceBeams = new List<double[]>();

					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							int subd = b.SubdivisionNumber;

							var lForceBeam = new double[subd];

							// GetLocalDisplacements returns the beam's displacements in its local
							// frame and gives its length through the out parameter. The powers of
							// length are computed once per beam and passed to every station.
							double[] v = b.GetLocalDisplacements(Nodes, out double length);

							//In order to avoid redundant calculations of the multi-used (n-th) power of the variable 'length', we set the following, multiplication-enhanced variables
							double p2_length = length * length,
									p3_length = p2_length * length;

							//Shortening the material reference in the beam element
							MaterialBeam mtl = (MaterialBeam)b.Material;

							// Stations run from 0 to length inclusive. Example: length 2 and subd
							// 5 give delta 0.5 and positions 0, 0.5, 1, 1.5, 2; at least two
							// subdivisions are needed for delta to be finite.
							double delta = length / (double)(subd - 1);

							b.plotValues = new float[lForceBeam.Length];

							for (int i = 0; i < subd; i++)
							{
								// The axial force at each station takes the material's SectionArea
								// together with the local displacements and the length terms.
								double lForce = b.ComputeAxialForce(v, delta * i, length, p2_length, p3_length, mtl.SectionArea);
								lForceBeam[i] = lForce;
								b.plotValues[i] = (float)lForceBeam[i];

								SetPlotValue(lForceBeam[i]);
							}

							lForceBeams.Add(lForceBeam);
						}
						else if (el is Beam2D)
						{
							// A 2D beam takes its length from the distance between its two
							// connected nodes, and CalcAxialForce evaluates each station directly
							// from the node array.
							var b = (Beam2D)el;

							int subd = b.SubdivisionNumber;

							var lForceBeam = new double[subd];

							double length = Nodes[b.Connection[0]].DistanceTo(Nodes[b.Connection[1]]);

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[lForceBeam.Length];

							for (int i = 0; i < subd; i++)
							{
								double lForce = b.CalcAxialForce(Nodes, delta * i);
								lForceBeam[i] = lForce;
								b.plotValues[i] = (float)lForceBeam[i];

								SetPlotValue(lForceBeam[i]);
							}

							lForceBeams.Add(lForceBeam);
						}
					}


					UpdateLegend(legend, StringResolver.GetString(-436295864), ref minValue, ref maxValue);
					break;

				// ShearForceV takes entry 0 of the ComputeShearForces result for 3D beams and uses
				// CalcShearForce for 2D beams.
				case plotType.ShearForceV:
					var pForceBeams = new List<double[]>();

					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							int subd = b.SubdivisionNumber;

							var pForceBeam = new double[subd];

							double[] v = b.GetLocalDisplacements(Nodes, out double length);

							//In order to avoid redundant calculations of the multi-used (n-th) power of the variable 'length', we set the following, multiplication-enhanced variables
							double p2_length = length * length,
									p3_length = p2_length * length;

							//Shortening the material reference in the beam element
							MaterialBeam mtl = (MaterialBeam)b.Material;
							// Young's modulus times Iv and times Iw are passed to the force
							// routine. The cast requires the beam's material to be a MaterialBeam.
							double p2_Iv = b.Material.Young * mtl.Iv;
							double p2_Iw = b.Material.Young * mtl.Iw;

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[pForceBeam.Length];

							for (int i = 0; i < subd; i++)
							{
								double[] r = b.ComputeShearForces(v, delta * i, length, p2_length, p3_length, p2_Iv, p2_Iw);
								double pForce = r[0];
								pForceBeam[i] = pForce;
								b.plotValues[i] = (float)pForceBeam[i];

								SetPlotValue(pForceBeam[i]);
							}

							pForceBeams.Add(pForceBeam);
						}
						else if (el is Beam2D)
						{
							var b = (Beam2D)el;

							int subd = b.SubdivisionNumber;

							var pForceBeam = new double[subd];

							double length = Nodes[b.Connection[0]].DistanceTo(Nodes[b.Connection[1]]);

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[pForceBeam.Length];

							for (int i = 0; i < subd; i++)
							{
								double pForce = b.CalcShearForce(Nodes, delta * i);
								pForceBeam[i] = pForce;
								b.plotValues[i] = (float)pForceBeam[i];

								SetPlotValue(pForceBeam[i]);
							}

							pForceBeams.Add(pForceBeam);
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436295814), ref minValue, ref maxValue);
					break;

				// ShearForceW takes entry 1 of the same result and has only a 3D branch; 2D beam
				// studies never reach it because of the checks at the top.
				case plotType.ShearForceW:
					var sForceBeams = new List<double[]>();

					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							int subd = b.SubdivisionNumber;

							var sForceBeam = new double[subd];

							double[] v = b.GetLocalDisplacements(Nodes, out double length);

							//In order to avoid redundant calculations of the multi-used (n-th) power of the variable 'length', we set the following, multiplication-enhanced variables
							double p2_length = length * length,
									p3_length = p2_length * length;

							//Shortening the material reference in the beam element
							MaterialBeam mtl = (MaterialBeam)b.Material;
							double p2_Iv = b.Material.Young * mtl.Iv;
							double p2_Iw = b.Material.Young * mtl.Iw;

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[sForceBeam.Length];

							for (int i = 0; i < subd; i++)
							{
								double[] r = b.ComputeShearForces(v, delta * i, length, p2_length, p3_length, p2_Iv, p2_Iw);
								double sForce = r[1];
								sForceBeam[i] = sForce;
								b.plotValues[i] = (float)sForceBeam[i];


								SetPlotValue(sForceBeam[i]);
							}

							sForceBeams.Add(sForceBeam);
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436295826), ref minValue, ref maxValue);
					break;

				// The torsion moment is one value per beam, so every station gets the same value,
				// and it feeds the range once per beam.
				case plotType.TorsionMoment:

					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							b.plotValues = new float[b.SubdivisionNumber];
							for (int k = 0; k < b.SubdivisionNumber; k++)
							{
								b.plotValues[k] = (float)b.TorsionMoment;
							}

							SetPlotValue(b.TorsionMoment);
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436295934), ref minValue, ref maxValue);
					break;

				// The twist angle is interpolated linearly between the two values in TwistAngle,
				// as the end rotations are in Rx; TwistAngle values 0 and 0.02 with subd 3 give
				// stations 0, 0.01, 0.02.
				case plotType.TwistAngle:
					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							int subd = b.SubdivisionNumber;

							b.plotValues = new float[subd];

							double n1 = b.TwistAngle[0];
							double n2 = b.TwistAngle[1];
							SetPlotValue(n1);
							SetPlotValue(n2);

							double delta = (n2 - n1) / (double)(subd - 1);

							for (int i = 0; i < subd; i++)
							{
								b.plotValues[i] = (float)(n1 + delta * i);
							}
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436295879), ref minValue, ref maxValue);
					break;

				// BeamBendingMomentV takes entry 1 of ComputeBendingMoments, while
				// BeamBendingMomentW below takes entry 0. This is the reverse of the index order
				// used by the two shear-force cases.
				case plotType.BeamBendingMomentV:
					var bBendingMoments = new List<double[]>();

					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							int subd = b.SubdivisionNumber;

							var bBendingMoment = new double[subd];

							double[] v = b.GetLocalDisplacements(Nodes, out double length);

							//In order to avoid redundant calculations of the multi-used (n-th) power of the variable 'length', we set the following, multiplication-enhanced variables
							double p2_length = length * length,
									p3_length = p2_length * length;

							//Shortening the material reference in the beam element
							MaterialBeam mtl = (MaterialBeam)b.Material;
							double p2_Iv = b.Material.Young * mtl.Iv;
							double p2_Iw = b.Material.Young * mtl.Iw;

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[bBendingMoment.Length];

							for (int i = 0; i < subd; i++)
							{
								double[] r = b.ComputeBendingMoments(v, delta * i, length, p2_length, p3_length, p2_Iv, p2_Iw);
								double bBMoment = r[1];
								bBendingMoment[i] = bBMoment;
								b.plotValues[i] = (float)bBendingMoment[i];

								SetPlotValue(bBendingMoment[i]);
							}

							bBendingMoments.Add(bBendingMoment);
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436295893), ref minValue, ref maxValue);
					break;

				// BeamBendingMomentW is the bending moment plotted in both beam studies. 3D beams
				// use entry 0 of ComputeBendingMoments, and 2D beams call CalcBendingMoment at
				// each station.
				case plotType.BeamBendingMomentW:
					var bBendingMomentW = new List<double[]>();

					foreach (Element el in elements)
					{
						if (el is Beam)
						{
							var b = (Beam)el;

							int subd = b.SubdivisionNumber;

							var bBendingMoment = new double[subd];

							double[] v = b.GetLocalDisplacements(Nodes, out double length);

							//In order to avoid redundant calculations of the multi-used (n-th) power of the variable 'length', we set the following, multiplication-enhanced variables
							double p2_length = length * length,
									p3_length = p2_length * length;

							//Shortening the material reference in the beam element
							MaterialBeam mtl = (MaterialBeam)b.Material;
							double p2_Iv = b.Material.Young * mtl.Iv;
							double p2_Iw = b.Material.Young * mtl.Iw;

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[bBendingMoment.Length];

							for (int i = 0; i < subd; i++)
							{
								double[] r = b.ComputeBendingMoments(v, delta * i, length, p2_length, p3_length, p2_Iv, p2_Iw);
								double bBMoment = r[0];
								bBendingMoment[i] = bBMoment;
								b.plotValues[i] = (float)bBendingMoment[i];

								SetPlotValue(bBendingMoment[i]);
							}

							bBendingMomentW.Add(bBendingMoment);
						}
						else if (el is Beam2D)
						{
							var b = (Beam2D)el;

							int subd = b.SubdivisionNumber;

							var bBendingMoment = new double[subd];

							double length = Nodes[b.Connection[0]].DistanceTo(Nodes[b.Connection[1]]);

							double delta = length / (double)(subd - 1);

							b.plotValues = new float[bBendingMoment.Length];

							for (int i = 0; i < subd; i++)
							{
								double bForce = b.CalcBendingMoment(Nodes, delta * i);
								bBendingMoment[i] = bForce;
								b.plotValues[i] = (float)bForce;

								SetPlotValue(bBendingMoment[i]);
							}

							bBendingMomentW.Add(bBendingMoment);
						}
					}

					UpdateLegend(legend, StringResolver.GetString(-436296000), ref minValue, ref maxValue);
					break;
			}

			#region Textures

			// The 1D color texture is rebuilt from the legend's color table whenever contour
			// plotting is on or a result type is selected. The previous texture is disposed first,
			// so its graphics resources are released before the field is replaced.
			if (contourPlot || plotMode != plotType.Undefined)
			{
				Color[] colors = RenderContextUtility.ConvertColorTable(legend.ColorTable.ToArray());

				if (texture1D != null)
					texture1D.Dispose();

				// Contour plotting uses nearest filtering, so the colors stay in separate bands;
				// otherwise linear filtering blends neighboring colors into a smooth gradient.
				textureFilteringFunctionType textureFiltering
					= contourPlot ? textureFilteringFunctionType.Nearest : textureFilteringFunctionType.Linear;

				texture1D = simulation.renderContext.CreateTexture1D(colors, textureFiltering, textureFiltering, false, false);
			}

			#endregion

			#region Compile (Regeneration)

			// These parameters bundle the render context, the simulation's pattern and wire
			// settings and the legend, and are used both for the slices and for the final Compile.
			CompileParams cPars = new CompileParams(simulation.renderContext, simulation.MaxPatternRepetitions, simulation.CompileWires, legend);

			// A full Regen(0) runs only when clipping is by element and RegenAndCompile is
			// requested. Otherwise a clipping plane, if one is set, is applied and its slices
			// compiled, or else only the bounding box is updated.
			bool regen = ClippingMethod == clippingMethodType.ByElement;

			if (regen && RegenMode == regenType.RegenAndCompile)
				Regen(0);
			else
			{
				if (ClippingPlane != null && !regen)
				{
					// The legend is passed only for a selected result type on a solved model;
					// otherwise null is passed.
					ApplyClippingPlane(plotMode != plotType.Undefined && solved ? legend : null);

					foreach (Mesh m in _elementsSlices)
						m.Compile(cPars);
				}
				else // ClippingMethod = ClippingMethod.ByFace; or clipping off
				{
					UpdateBoundingBox(null);
				}
			}

			// Compile runs on every path that reaches this point, after any Regen or clipping
			// step.
			Compile(cPars);

			// Resetting RegenMode marks the entity as up to date, so a later call does not
			// regenerate unless RegenMode is changed first.
			RegenMode = regenType.NotNeeded;

			#endregion
		}

		#endregion
	}
}

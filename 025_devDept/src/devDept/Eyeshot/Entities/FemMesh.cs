/*
 * Turns solved FEM results into a colored plot of the mesh for one quantity, chosen by plotMode,
 * and rebuilds the graphics that show it. ComputePlot first rejects quantities that do not fit the
 * study type (solid, beam or 2D beam). It then redoes clipping if needed and fills either
 * per-vertex scalar data or per-element PlotValues, tracking the range in minValue and maxValue.
 * That range is handed to the legend, whose color table becomes a 1D texture, and the entity is
 * compiled with that legend. Displacement cases read node Unknowns, stress cases read node fields
 * or element Stress and Principals arrays, and beam force cases sample each beam at
 * SubdivisionNumber equally spaced stations.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot.Fem;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	public partial class FemMesh : Entity, IFace, ICloneable
	{
		/// <summary>
		/// mode picks the row of each node's Unknowns that the displacement cases read, and it is
		/// kept in _modeIndex, which the beam force and moment cases pass to
		/// CalcDeformedLocalUnknowns. Vertices are cast to Node, or to NodeBeam for the beam
		/// rotation cases, and elements to Beam or Beam2D in beam studies, so the mesh must hold
		/// those types or the casts throw InvalidCastException. simulation supplies the render
		/// context used for the texture and for Compile.
		/// </summary>
		public void ComputePlot(IWorkspace simulation, ILegend legend, int mode = 0)
		{
			// Stored before the study-type filters below, so it changes even when the call returns
			// early.
			_modeIndex = mode;

			// Runs before the filters, so an unsupported plotMode still leaves the animation
			// reset.
			ResetAnimation();

			// Beam-only quantities (rotations, forces, moments, twist) are refused on a non-beam
			// mesh, and the call returns with nothing recomputed or compiled.
			if (!IsBeamStudy && (plotMode == plotType.Rx || plotMode == plotType.Ry || plotMode == plotType.Rz || plotMode == plotType.AxialForce || plotMode == plotType.BeamBendingMomentV || plotMode == plotType.BeamBendingMomentW || plotMode == plotType.TwistAngle || plotMode == plotType.TorsionMoment || plotMode == plotType.ShearForceV || plotMode == plotType.ShearForceW))
				return;

			// Conversely, stress components, principal stresses and the equivalent stresses are
			// refused for beam studies.
			if (IsBeamStudy && (plotMode == plotType.P1 || plotMode == plotType.P2 || plotMode == plotType.P3 || plotMode == plotType.Sx || plotMode == plotType.Sy || plotMode == plotType.Sz || plotMode == plotType.Txy || plotMode == plotType.Txz || plotMode == plotType.Tyz || plotMode == plotType.VonMises || plotMode == plotType.Tresca))
				return;

			// A 2D beam study is also a beam study, so this test narrows it further: Rx, Ry,
			// BeamBendingMomentV, TwistAngle, TorsionMoment and ShearForceW are refused, while Rz,
			// AxialForce, ShearForceV and BeamBendingMomentW remain.
			if (IsBeam2DStudy && (plotMode == plotType.Rx || plotMode == plotType.Ry || plotMode == plotType.BeamBendingMomentV || plotMode == plotType.TwistAngle || plotMode == plotType.TorsionMoment || plotMode == plotType.ShearForceW))
				return;

			// Clipping is checked before any values are computed, so a by-element clip regenerates
			// the mesh first; the bounding box is refreshed whenever a plane is set, whether or
			// not it changed.
			if (ClippingPlane != null)
			{
				// redo the clipping when the clipping method or the clipping plane changes
				if (_prevMethod != ClippingMethod || _prevPlane != ClippingPlane)
				{
					// Only by-element clipping needs Regen here; other methods leave the geometry
					// as it is.
					if (ClippingMethod == clippingMethodType.ByElement)
						Regen();
				}
				UpdateBoundingBox();
			}

			// Starting from the opposite extremes lets the first sample set both ends of the
			// range; if a case feeds no sample, for instance a force plot with no Beam elements,
			// these extremes reach the legend unchanged.
			minValue = double.MaxValue;
			maxValue = double.MinValue;

			// Each case fills the values and hands the range to the legend with a label from
			// StringLookup; the displacement, rotation and stress cases then call
			// FinalizeAnimation with the same plotType, while the force, moment and twist cases do
			// not.
			switch (plotMode)
			{
				case plotType.Ux:

					// The range is gathered in double precision before the values are narrowed to
					// float further down.
					for (int i = 0; i < _vertices.Length; i++)
					{
						var node = (Node)_vertices[i];
						CalcMinMax(node.Unknowns[mode][0], i);
					}

					if (IsBeamStudy)
					{
						// associates deformed element values to actual mesh (useful for export or fast mesh displacement)
						if (IsBeam2DStudy)
						{
							// In a 2D beam study every element is cast to Beam2D, otherwise to
							// Beam, so an element list that mixes kinds would throw here.
							for (int i = 0; i < elements.Length; i++)
							{
								AssociateBeam2DDeformedValues((Beam2D)elements[i]);
							}
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								AssociateBeamDeformedValues((Beam)elements[i]);
							}
						}
					}

					// The legend receives the range only after every vertex has been visited, so
					// it sees the full extent before any scalar is written.
					CalcMinMax(legend, StringLookup.GetString(1159794122), ref minValue, ref maxValue);

					foreach (Point3D p in _vertices)
					{
						var node = (Node)p;
						// Column 0 of the Unknowns row is used for Ux; Uy and Uz below read
						// columns 1 and 2 in the same way.
						node.SetSingleScalarData((float)node.Unknowns[mode][0]);
					}

					FinalizeAnimation(plotType.Ux);

					break;

				case plotType.Uy:

					// Same flow as Ux, reading column 1 of each node's Unknowns row.
					for (int i = 0; i < _vertices.Length; i++)
					{
						var node = (Node)_vertices[i];
						CalcMinMax(node.Unknowns[mode][1], i);
					}

					if (IsBeamStudy)
					{
						// associates deformed element values to actual mesh (useful for export or fast mesh displacement)
						if (IsBeam2DStudy)
						{
							for (int i = 0; i < elements.Length; i++)
							{
								AssociateBeam2DDeformedValues((Beam2D)elements[i]);
							}
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								AssociateBeamDeformedValues((Beam)elements[i]);
							}
						}
					}

					CalcMinMax(legend, StringLookup.GetString(1159794135), ref minValue, ref maxValue);

					foreach (Point3D p in _vertices)
					{
						var node = (Node)p;
						node.SetSingleScalarData((float)node.Unknowns[mode][1]);
					}

					FinalizeAnimation(plotType.Uy);
					break;

				case plotType.Uz:

					for (int i = 0; i < _vertices.Length; i++)
					{
						var node = (Node)_vertices[i];
						CalcMinMax(node.Unknowns[mode][2], i);
					}

					if (IsBeamStudy)
					{
						// associates deformed element values to actual mesh (useful for export or fast mesh displacement)
						for (int i = 0; i < elements.Length; i++)
						{
							// Unlike Ux and Uy, a 2D beam gets a zero-filled array of
							// SubdivisionNumber entries for Uz instead of associated deformed
							// values, while 3D beams are associated as before.
							if (IsBeam2DStudy)
								((Beam2D)elements[i]).SetPlotValues(new float[((Beam2D)elements[i]).SubdivisionNumber]);
							else
								AssociateBeamDeformedValues((Beam)elements[i]);
						}
					}

					CalcMinMax(legend, StringLookup.GetString(1159794172), ref minValue, ref maxValue);

					foreach (Point3D p in _vertices)
					{
						var node = (Node)p;
						node.SetSingleScalarData((float)node.Unknowns[mode][2]);
					}

					FinalizeAnimation(plotType.Uz);
					break;

				// The magnitude range is found on squared lengths, which avoids a square root per
				// vertex. Because the square root is increasing, the roots of the smallest and
				// largest squares are the smallest and largest lengths. For a node displaced by
				// (3, 4, 0), the squared value is 25 and the plotted value is 5.
				case plotType.U:
					for (int i = 0; i < _vertices.Length; i++)
					{
						var node = (Node)_vertices[i];
						double x = node.Unknowns[mode][0];
						double y = node.Unknowns[mode][1];
						double z = node.Unknowns[mode][2];
						double norm = x * x + y * y + z * z;
						CalcMinMax(norm, i);
					}
					// Turns the squared range back into lengths; this has to happen before the
					// legend call below, or the legend would show squared values.
					minValue = Math.Sqrt(minValue);
					maxValue = Math.Sqrt(maxValue);

					if (IsBeamStudy)
					{
						// associates deformed element values to actual mesh (useful for export or fast mesh displacement)
						if (IsBeam2DStudy)
						{
							for (int i = 0; i < elements.Length; i++)
							{
								AssociateBeam2DDeformedValues((Beam2D)elements[i]);
							}
						}
						else
						{
							for (int i = 0; i < elements.Length; i++)
							{
								AssociateBeamDeformedValues((Beam)elements[i]);
							}
						}
					}

					CalcMinMax(legend, StringLookup.GetString(1159793673), ref minValue, ref maxValue);

					foreach (Point3D p in _vertices)
					{
						var node = (Node)p;
						double x = node.Unknowns[mode][0];
						double y = node.Unknowns[mode][1];
						double z = node.Unknowns[mode][2];
						// Here the square root is taken per node, because each vertex needs its
						// actual magnitude.
						node.SetSingleScalarData((float)Math.Sqrt(x * x + y * y + z * z));

					}

					FinalizeAnimation(plotType.U);
					break;

				// Rotation plots are filled only for beam studies; other meshes were already
				// turned away by the filter at the top.
				case plotType.Rx:
					if (IsBeamStudy)
					{
						// 2D beams get zero-filled arrays here, with no range, legend update or
						// FinalizeAnimation in this branch.
						if (IsBeam2DStudy)
						{
							for (int i = 0; i < elements.Length; i++)
							{
								var element = (Beam2D)elements[i];
								element.SetPlotValues(new float[element.SubdivisionNumber]);
							}
						}
						else
						{
							// The foreach casts each element to Beam, so every element must be a
							// Beam here.
							foreach (Beam element in elements)
							{
								var node1 = (NodeBeam)_vertices[element.Connection[0]];
								var node2 = (NodeBeam)_vertices[element.Connection[1]];

								// Only the two end values feed the range, which is enough because
								// the interpolated values between them never leave it.
								CalcMinMax(node1.Rx);
								CalcMinMax(node2.Rx);

								var subNo = element.SubdivisionNumber;
								// Linear interpolation step: with node1.Rx = 0, node2.Rx = 0.3 and
								// subNo = 4, delta is 0.1 and the stations get 0, 0.1, 0.2 and
								// 0.3; i = subNo - 1 lands on node2's value.
								var delta = (node2.Rx - node1.Rx) / (subNo - 1);

								// The plot array is replaced before filling, so PlotValues has
								// exactly subNo entries, matching the loop.
								element.SetPlotValues(new float[subNo]);

								for (int i = 0; i < subNo; i++)
								{
									element.PlotValues[i] = (float)(node1.Rx + delta * i);
								}
							}
							CalcMinMax(legend, StringLookup.GetString(1159793710), ref minValue, ref maxValue);
							FinalizeAnimation(plotType.Rx);
						}
					}
					break;

				case plotType.Ry:
					// Same scheme as Rx, applied to the Ry rotation.
					if (IsBeamStudy)
					{
						if (IsBeam2DStudy)
						{
							for (int i = 0; i < elements.Length; i++)
							{
								var element = (Beam2D)elements[i];
								element.SetPlotValues(new float[element.SubdivisionNumber]);
							}
						}
						else
						{
							foreach (Beam element in elements)
							{
								var node1 = (NodeBeam)_vertices[element.Connection[0]];
								var node2 = (NodeBeam)_vertices[element.Connection[1]];

								CalcMinMax(node1.Ry);
								CalcMinMax(node2.Ry);

								var subNo = element.SubdivisionNumber;
								var delta = (node2.Ry - node1.Ry) / (subNo - 1);

								element.SetPlotValues(new float[subNo]);

								for (int i = 0; i < subNo; i++)
								{
									element.PlotValues[i] = (float)(node1.Ry + delta * i);
								}
							}
							CalcMinMax(legend, StringLookup.GetString(1159793727), ref minValue, ref maxValue);
							FinalizeAnimation(plotType.Ry);
						}
					}
					break;

				case plotType.Rz:
					// Rz applies to both beam kinds, so only the subdivision count is read through
					// the concrete type; SetPlotValues and PlotValues are used on the element
					// directly.
					if (IsBeamStudy)
					{
						foreach (var element in elements)
						{
							var node1 = (NodeBeam)_vertices[element.Connection[0]];
							var node2 = (NodeBeam)_vertices[element.Connection[1]];

							CalcMinMax(node1.Rz);
							CalcMinMax(node2.Rz);

							int subNo;
							if (IsBeam2DStudy)
								subNo = ((Beam2D)element).SubdivisionNumber;
							else
								subNo = ((Beam)element).SubdivisionNumber;

							// Same linear step as Rx: the first station gets node1.Rz and the last
							// gets node2.Rz.
							var delta = (node2.Rz - node1.Rz) / (subNo - 1);

							element.SetPlotValues(new float[subNo]);

							for (int i = 0; i < subNo; i++)
							{
								element.PlotValues[i] = (float)(node1.Rz + delta * i);
							}
						}
						CalcMinMax(legend, StringLookup.GetString(1159793736), ref minValue, ref maxValue);
						FinalizeAnimation(plotType.Rz);
					}
					break;

				case plotType.Sx:
					// With nodalAverages, the value comes from each node's Sx and is stored as
					// vertex scalar data. Otherwise each element keeps its own value at each of
					// its nodes in PlotValues, so a shared node can carry a different value in
					// each element that uses it.
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Sx, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793753), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Sx);
						}
						// The boolean is true here and false in the element branch, matching where
						// the values were written.
						FinalizeAnimation(true, plotType.Sx);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							// Joint2D elements are left out of both the range and the plot values,
							// so their PlotValues are not replaced here.
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									// Stress column 0 is used for Sx; the cases below read column
									// 1 for Sy, 2 for Sz, 3 for Txy, 4 for Tyz and 5 for Txz.
									CalcMinMax(elem.Stress[j, 0], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793763), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								// A fresh array sized NumberOfNodes is set before filling, holding
								// one value per element node, indexed like the rows of Stress.
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Stress[i, 0];
								}
							}
						}
						FinalizeAnimation(false, plotType.Sx);
					}
					break;

				case plotType.Sy:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Sy, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793778), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Sy);
						}
						FinalizeAnimation(true, plotType.Sy);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Stress[j, 1], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793812), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Stress[i, 1];
								}
							}
						}
						FinalizeAnimation(false, plotType.Sy);
					}
					break;

				case plotType.Sz:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Sz, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793835), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Sz);
						}
						FinalizeAnimation(true, plotType.Sz);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Stress[j, 2], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793869), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Stress[i, 2];
								}
							}
						}
						FinalizeAnimation(false, plotType.Sz);
					}
					break;

				case plotType.Txy:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Txy, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793884), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Txy);
						}
						FinalizeAnimation(true, plotType.Txy);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									var val = elem.Stress[j, 3];
									CalcMinMax(val, elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793894), ref minValue, ref maxValue);
						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Stress[i, 3];
								}
							}
						}
						FinalizeAnimation(false, plotType.Txy);
					}
					break;

				// Tyz reads Stress column 4, one before Txz, even though Txz comes first in the
				// filter lists.
				case plotType.Tyz:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Tyz, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793909), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Tyz);
						}
						FinalizeAnimation(true, plotType.Tyz);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Stress[j, 4], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793439), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Stress[i, 4];
								}
							}
						}
						FinalizeAnimation(false, plotType.Tyz);
					}
					break;

				// Column 5 holds the value plotted as Txz.
				case plotType.Txz:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Txz, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793454), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Txz);
						}
						FinalizeAnimation(true, plotType.Txz);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Stress[j, 5], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793456), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Stress[i, 5];
								}
							}
						}
						FinalizeAnimation(false, plotType.Txz);
					}
					break;

				// The principal cases read the Principals array, columns 0, 1 and 2 for P1, P2 and
				// P3, along the same node and element paths as the stress components.
				case plotType.P1:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.P1, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793479), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.P1);
						}
						FinalizeAnimation(true, plotType.P1);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Principals[j, 0], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793529), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Principals[i, 0];
								}
							}
						}
						FinalizeAnimation(false, plotType.P1);
					}
					break;

				case plotType.P2:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.P2, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793560), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.P2);
						}
						FinalizeAnimation(true, plotType.P2);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Principals[j, 1], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793615), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Principals[i, 1];
								}
							}
						}
						FinalizeAnimation(false, plotType.P2);
					}
					break;

				case plotType.P3:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.P3, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793643), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.P3);
						}
						FinalizeAnimation(true, plotType.P3);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.Principals[j, 2], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159793181), ref minValue, ref maxValue);

						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.Principals[i, 2];
								}
							}
						}
						FinalizeAnimation(false, plotType.P3);
					}
					break;

				case plotType.VonMises:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.VonMises, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793212), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.VonMises);
						}
						FinalizeAnimation(true, plotType.VonMises);
					}
					else
					{
						// Per element, VonMises is a one-dimensional array indexed by element node
						// rather than a column of Stress.
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									CalcMinMax(elem.VonMises[j], elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159794366), ref minValue, ref maxValue);
						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									elem.PlotValues[i] = (float)elem.VonMises[i];
								}
							}
						}
						FinalizeAnimation(false, plotType.VonMises);
					}
					break;

				case plotType.Tresca:
					if (nodalAverages)
					{
						for (int i = 0; i < _vertices.Length; i++)
						{
							var node = (Node)_vertices[i];
							CalcMinMax(node.Tresca, i);
						}
						CalcMinMax(legend, StringLookup.GetString(1159793223), ref minValue, ref maxValue);
						foreach (Point3D p in _vertices)
						{
							var node = (Node)p;
							node.SetSingleScalarData((float)node.Tresca);
						}
						FinalizeAnimation(true, plotType.Tresca);
					}
					else
					{
						for (int i = 0; i < elements.Length; i++)
						{
							var elem = elements[i];
							if (!(elem is Joint2D))
							{
								for (int j = 0; j < elem.NumberOfNodes; j++)
								{
									// The Tresca value is derived on the fly from the node's
									// principal values by CalcTresca; it is computed again in the
									// fill loop below rather than kept from this pass.
									double val = CalcTresca(j, elem.Principals);
									CalcMinMax(val, elem, j);
								}
							}
						}

						CalcMinMax(legend, StringLookup.GetString(1159794382), ref minValue, ref maxValue);
						foreach (Element elem in elements)
						{
							if (!(elem is Joint2D))
							{
								elem.SetPlotValues(new float[elem.NumberOfNodes]);
								for (int i = 0; i < elem.NumberOfNodes; i++)
								{
									double val = CalcTresca(i, elem.Principals);
									elem.PlotValues[i] = (float)val;
								}
							}
						}
						FinalizeAnimation(false, plotType.Tresca);
					}
					break;

				// Force and moment plots are sampled along each beam rather than read from nodes;
				// elements that are neither Beam nor Beam2D are skipped and keep their previous
				// PlotValues.
				case plotType.AxialForce:

					for (int i = 0; i < elements.Length; i++)
					{
						var elem = elements[i];
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							int subNo = beam.SubdivisionNumber;
							double[] vals = new double[subNo];
							// Gives the local unknowns for the chosen mode and returns the beam
							// length in l; l squared and l cubed are computed once here and passed
							// to every sample.
							var loc = beam.CalcDeformedLocalUnknowns(_vertices, _modeIndex, out var l);
							var l2 = l * l;
							var l3 = l * l2;
							var mat = (MaterialBeam)beam.Material;
							// Step along the beam to obtain subNo equally spaced points
							var delta = l / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							for (int j = 0; j < subNo; j++)
							{
								// Station j sits at distance delta * j: for l = 2 and subNo = 5,
								// the stations are at 0, 0.5, 1, 1.5 and 2, so the first is at the
								// start and the last is at l.
								var val = beam.LocalAxisForce(loc, delta * j, l, l2, l3, mat.SectionArea);
								vals[j] = val;
								beam.PlotValues[j] = (float)vals[j];
								// Every sample, not only the two ends, feeds the range here.
								CalcMinMax(vals[j]);
							}
						}
						else if (elem is Beam2D)
						{
							var beam = (Beam2D)elem;
							int subNo = beam.SubdivisionNumber;
							var vals = new double[subNo];
							// A Beam2D takes its length from the two connected vertices, and
							// CalcAxialForce works from the vertex array and a distance along the
							// beam.
							var delta = _vertices[beam.Connection[0]].DistanceTo(_vertices[beam.Connection[1]]) / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							for (int j = 0; j < subNo; j++)
							{
								var val = beam.CalcAxialForce(_vertices, delta * j);
								vals[j] = val;
								beam.PlotValues[j] = (float)val;
								CalcMinMax(vals[j]);
							}
						}
					}
					// The sampled cases give the legend a range but write no vertex scalar data;
					// the values live only in each beam's PlotValues.
					CalcMinMax(legend, StringLookup.GetString(1159794406), ref minValue, ref maxValue);
					break;

				case plotType.ShearForceV:

					for (int i = 0; i < elements.Length; i++)
					{
						var elem = elements[i];
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							int subNo = beam.SubdivisionNumber;
							double[] vals = new double[subNo];
							var loc = beam.CalcDeformedLocalUnknowns(_vertices, _modeIndex, out var l);
							var l2 = l * l;
							var l3 = l * l2;
							var mat = (MaterialBeam)beam.Material;
							// Young's modulus times Iv and times Iw are computed once per beam and
							// reused by every station.
							var eIV = beam.Material.Young * mat.Iv;
							var eIW = beam.Material.Young * mat.Iw;
							// Step along the beam to obtain subNo equally spaced points
							var delta = l / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							// The dofs come from an FEM result
							for (int j = 0; j < subNo; j++)
							{
								var vect = beam.LocalShearForces(loc, delta * j, l, l2, l3, eIV, eIW);
								// Component 0 of the shear vector is plotted for ShearForceV;
								// ShearForceW below takes component 1.
								vals[j] = vect[0];
								beam.PlotValues[j] = (float)vals[j];
								CalcMinMax(vals[j]);
							}
						}
						else if (elem is Beam2D)
						{
							var beam = (Beam2D)elem;
							int subNo = beam.SubdivisionNumber;
							var vals = new double[subNo];
							var delta = _vertices[beam.Connection[0]].DistanceTo(_vertices[beam.Connection[1]]) / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							// The dofs come from an FEM result
							for (int j = 0; j < subNo; j++)
							{
								var val = beam.CalcShearForce(_vertices, delta * j);
								vals[j] = val;
								beam.PlotValues[j] = (float)val;
								CalcMinMax(vals[j]);
							}
						}
					}
					CalcMinMax(legend, StringLookup.GetString(1159794416), ref minValue, ref maxValue);
					break;

				// Only Beam elements are sampled here; any Beam2D keeps its previous PlotValues.
				case plotType.ShearForceW:

					for (int i = 0; i < elements.Length; i++)
					{
						var elem = elements[i];
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							int subNo = beam.SubdivisionNumber;
							double[] vals = new double[subNo];
							var loc = beam.CalcDeformedLocalUnknowns(_vertices, _modeIndex, out var l);
							var l2 = l * l;
							var l3 = l * l2;
							var mat = (MaterialBeam)beam.Material;
							var eIV = beam.Material.Young * mat.Iv;
							var eIW = beam.Material.Young * mat.Iw;
							// Step along the beam to obtain subNo equally spaced points
							var delta = l / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							// The dofs come from an FEM result
							for (int j = 0; j < subNo; j++)
							{
								var vect = beam.LocalShearForces(loc, delta * j, l, l2, l3, eIV, eIW);
								vals[j] = vect[1];
								beam.PlotValues[j] = (float)vals[j];
								CalcMinMax(vals[j]);
							}
						}
					}
					CalcMinMax(legend, StringLookup.GetString(1159793948), ref minValue, ref maxValue);
					break;

				// The torsion moment is one value per beam, copied to every station, so a single
				// CalcMinMax call per beam covers its range.
				case plotType.TorsionMoment:

					for (int i = 0; i < elements.Length; i++)
					{
						var elem = elements[i];
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							beam.SetPlotValues(new float[beam.SubdivisionNumber]);
							for (int j = 0; j < beam.SubdivisionNumber; j++)
							{
								beam.PlotValues[j] = (float)beam.TorsionMoment;
							}
							CalcMinMax(beam.TorsionMoment);
						}
					}
					CalcMinMax(legend, StringLookup.GetString(1159793960), ref minValue, ref maxValue);
					break;

				case plotType.TwistAngle:

					for (int i = 0; i < elements.Length; i++)
					{
						var elem = elements[i];
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							int subNo = beam.SubdivisionNumber;
							beam.SetPlotValues(new float[subNo]);
							// Twist angles are given at the two ends and interpolated linearly
							// like the rotations; only the end values feed the range.
							var twistAngle0 = beam.TwistAngle[0];
							var twistAngle1 = beam.TwistAngle[1];
							CalcMinMax(twistAngle0);
							CalcMinMax(twistAngle1);
							var delta = (twistAngle1 - twistAngle0) / (subNo - 1);
							for (int j = 0; j < subNo; j++)
							{
								beam.PlotValues[j] = (float)(twistAngle0 + delta * j);
							}
						}
					}
					CalcMinMax(legend, StringLookup.GetString(1159794027), ref minValue, ref maxValue);
					break;

				case plotType.BeamBendingMomentV:

					for (int i = 0; i < elements.Length; i++)
					{
						var elem = elements[i];
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							var subNo = beam.SubdivisionNumber;
							var vals = new double[subNo];
							var loc = beam.CalcDeformedLocalUnknowns(_vertices, _modeIndex, out var l);
							var l2 = l * l;
							var l3 = l * l2;
							var mat = (MaterialBeam)beam.Material;
							var eIV = beam.Material.Young * mat.Iv;
							var eIW = beam.Material.Young * mat.Iw;
							// Step along the beam to obtain subNo equally spaced points
							var delta = l / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							// The dofs come from an FEM result
							for (int j = 0; j < subNo; j++)
							{
								var m = beam.LocalBendingMoments(loc, delta * j, l, l2, l3, eIV, eIW);
								// For BeamBendingMomentV, component 1 of the moment vector is
								// used, while BeamBendingMomentW takes component 0.
								vals[j] = m[1];
								beam.PlotValues[j] = (float)vals[j];
								CalcMinMax(vals[j]);
							}
						}
					}
					CalcMinMax(legend, StringLookup.GetString(1159793263), ref minValue, ref maxValue);
					break;

				// The W bending case also covers Beam2D, whose moment comes from CalcBendingMoment
				// at each distance along the beam.
				case plotType.BeamBendingMomentW:

					foreach (var elem in elements)
					{
						if (elem is Beam)
						{
							var beam = (Beam)elem;
							var subNo = beam.SubdivisionNumber;
							var vals = new double[subNo];
							var loc = beam.CalcDeformedLocalUnknowns(_vertices, _modeIndex, out var l);
							var l2 = l * l;
							var l3 = l * l2;
							var mat = (MaterialBeam)beam.Material;
							var eIV = beam.Material.Young * mat.Iv;
							var eIW = beam.Material.Young * mat.Iw;
							// Step along the beam to obtain subNo equally spaced points
							var delta = l / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							// The dofs come from an FEM result
							for (int j = 0; j < subNo; j++)
							{
								var m = beam.LocalBendingMoments(loc, delta * j, l, l2, l3, eIV, eIW);
								vals[j] = m[0];
								beam.PlotValues[j] = (float)vals[j];
								CalcMinMax(vals[j]);
							}
						}
						else if (elem is Beam2D)
						{
							var beam = (Beam2D)elem;
							var subNo = beam.SubdivisionNumber;
							var vals = new double[subNo];
							var delta = _vertices[beam.Connection[0]].DistanceTo(_vertices[beam.Connection[1]]) / (subNo - 1);
							beam.SetPlotValues(new float[vals.Length]);
							// The dofs come from an FEM result
							for (int j = 0; j < subNo; j++)
							{
								var val = beam.CalcBendingMoment(_vertices, delta * j);
								vals[j] = val;
								beam.PlotValues[j] = (float)val;
								CalcMinMax(vals[j]);
							}
						}
					}
					CalcMinMax(legend, StringLookup.GetString(1159793270), ref minValue, ref maxValue);
					break;
			}

			// Convert the Legend to a texture
			if (contourPlot || plotMode != plotType.None)
			{
				// The texture is rebuilt from the legend's color table whenever a contour plot or
				// any plotMode is active, after the range has been handed to the legend above.
				var colors = legend.GetColorTable();

				// Deletes the (lingering) textures outside of Compile(),
				// This is needed because Compile() won't delete the texture by itself,
				// but also if the control is closing that action isn't executed and we need
				// to delete the texture only in Compile()
				if (texture1D != null) texture1D.Dispose();

				// Nearest filtering keeps each texel's color distinct, giving sharp contour bands;
				// linear filtering blends neighbouring colors into a smooth gradient.
				var you = contourPlot ? textureFilteringFunctionType.Nearest : textureFilteringFunctionType.Linear;
				texture1D = simulation.RenderContext.CreateTexture1D(colors, you, you, false, false);
			}

			// Compile receives the same legend that was given the range above.
			var cp = new CompileParams(simulation.RenderContext, simulation.Document.MaxPatternRepetitions, simulation.CompileWires, legend);

			// This second clipping pass runs after the values exist, so HandleClippingFEM gets the
			// legend when a plot is active and the model is solved, and null otherwise.
			if (ClippingPlane != null)
			{
				// redo the clipping when the clipping method or the clipping plane changes
				if (_prevMethod != ClippingMethod || _prevPlane != ClippingPlane)
				{
					if (ClippingMethod == clippingMethodType.ByElement)
						HandleClippingFEM(plotMode != plotType.None && solved ? legend : null);
				}
			}

			// Compile runs last, once values, texture and clipping are in place; RegenMode is then
			// set to NotNeeded so the entity is not left marked for another regen.
			Compile(cp);
			RegenMode = regenType.NotNeeded;
		}
	}
}

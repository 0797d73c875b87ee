/*
 * Turns FEM results into plot values and then into compiled display lists and draw calls for the
 * mesh. The Plot* methods store a value either per station along a beam (beam.plotValues) or per
 * visible face centroid (face.Centroid.plotValue) for the chosen plotType. The MyRoundVal
 * overloads widen the shared minValue/maxValue range, and optionally minNode/maxNode, that the
 * color drawing later maps onto the legend's color table. Compile builds the drawSolved or
 * drawMesh list, the beam or skin edges, the isocurves and the selection list, then sets RegenMode
 * to NotNeeded. Draw and DrawFlat replay drawSolved or drawMesh between SetPlane and ResetPlane,
 * swap in plot materials and the 1D texture, and restore them afterwards.
 */
using System;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Fem;
using devDept.Geometry;
using devDept.Graphics;
using OpenGL;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Fem mesh.
    /// </summary>
    public partial class FemMesh : Entity, IFace
    {
        /// <summary>
        /// Samples the beam at n evenly spaced stations from its first node to its second, with
        /// deltaLength = length / (n - 1) so that the first and last stations fall on the nodes.
        /// For example, length 10 and n = 5 give deltaLength 2.5 and stations at 0, 2.5, 5, 7.5 and
        /// 10. Each station's plotted value goes into beam.plotValues and also widens the global
        /// min/max range.
        /// </summary>
        private void PlotBeam3D(Beam beam)
        {
            // The vector from node 0 to node 1 gives both the beam length and, once normalized,
            // the local x direction.
            var beamAxis = new Vector3D((Point3D)nodes[beam.Connection[0]], (Point3D)nodes[beam.Connection[1]]);
            double beamLength = beamAxis.Length;
            int n = beam.SubdivisionNumber;

            double deltaLength = beamLength / (n - 1);
            // Normalizing only after reading Length lets tvalue * beamAxis advance in real length
            // units along the beam.
            beamAxis.Normalize();

            // The third local direction is the cross product of the axis with beam.rhf. With the
            // axis and rhf it forms the frame that the three local displacement components are
            // expressed in.
            Vector3D beamRigthHandedFace = Vector3D.Cross(beamAxis, beam.rhf);
            beamRigthHandedFace.Normalize();

            // A new array is allocated on every call, one float per station, so values from an
            // earlier plot mode are not kept.
            beam.plotValues = new float[n];

            for (int i = 0; i < n; i++)
            {
                double tvalue = deltaLength * (double)i;

                Point3D basePoint = (Point3D)nodes[beam.Connection[0]] + tvalue * beamAxis;

                // disp[0], disp[1] and disp[2] are the local displacements at distance tvalue
                // along the axis, the rhf direction and the cross direction.
                var disp = beam.CalcDisplacementsAlongTheBeam(nodes, tvalue);

                // Maps the local displacement into global coordinates. tip - basePoint is
                // therefore the global displacement vector at this station.
                Point3D tip = basePoint + beamAxis * disp[0] + beam.rhf * disp[1] + beamRigthHandedFace * disp[2];

                double value;
                // Ux, Uy and Uz take one global component, and every other mode, including
                // rotations, takes the magnitude. For a displacement of (3, 4, 0), Ux = 3, Uy = 4,
                // Uz = 0, and any other mode gives 5.
                if (plotMode == plotType.Ux) value = tip.X - basePoint.X;
                else if (plotMode == plotType.Uy) value = tip.Y - basePoint.Y;
                else if (plotMode == plotType.Uz) value = tip.Z - basePoint.Z;
                else value = Point3D.Distance(tip, basePoint);      

                beam.plotValues[i] = (float)value;

                // The overload without a node index is used, so beam plots widen minValue/maxValue
                // but leave minNode/maxNode as they were.
                MyRoundVal(value);
            }
        }

        /// <summary>
        /// Plots a 2D beam the same way as PlotBeam3D, but takes its local axes and length from
        /// GetCoreGeometry. Only the two in-plane displacement components disp[0] and disp[1] move
        /// the tip.
        /// </summary>
        void PlotBeam2D(Beam2D beam)
        {
            var node0 = (Fem.Node)nodes[beam.Connection[0]];
            beam.GetCoreGeometry(nodes, out var xAxis, out var yAxis, out var zAxis, out var length);       
            int n = beam.SubdivisionNumber;

            // As in the 3D case, station 0 sits on node0 and station n - 1 lies one full length
            // along xAxis.
            double deltaLength = length / (n - 1);

            beam.plotValues = new float[n];

            for (int i = 0; i < n; i++)
            {
                double tvalue = deltaLength * (double)i;

                Point3D origin = (Point3D)node0 + tvalue * xAxis;

                var disp = beam.CalcDisplacementsAlongTheBeam(nodes, tvalue);

                // The tip is the station moved by the axial component along xAxis and the
                // transverse component along yAxis.
                Point3D tip = origin + xAxis * disp[0] + yAxis * disp[1];

                double value;
                // There is no Uz branch here, so Uz and every mode other than Ux and Uy plot the
                // in-plane displacement magnitude.
                if (plotMode == plotType.Ux) value = tip.X - origin.X;
                else if (plotMode == plotType.Uy) value = tip.Y - origin.Y;
                else value = Point3D.Distance(tip, origin);

                beam.plotValues[i] = (float)value;

                // Widens only minValue/maxValue and records no node.
                MyRoundVal(value);
            }
        }

        /// <summary>
        /// Fills face centroid values for every element not in the excluded list, which here leaves
        /// line-type elements such as trusses. The pt mode is passed straight through to
        /// PlotElementNodeValue.
        /// </summary>
        void PlotTruss(plotType pt)
        {
            foreach (Element el in elements)
            {
                // Because "is" also matches subclasses, any type derived from one of the listed
                // types is skipped as well.
                if (el is Fem.Joint2D || el is Hexa8 || el is Tetra4 || el is Penta6 || el is Fem.Tria3 || el is Fem.Quad4)
                    continue;
                else
                    PlotElementNodeValue(el, pt);
            }
        }

        /// <summary>
        /// Sends only the quadratic element types listed here to PlotHigherOrderElementFace. Every
        /// other element's face values are left untouched by this pass.
        /// </summary>
        void PlotHigherOrderFaces(bool nodalAverage, plotType pt)
        {
            foreach (Element el in elements)
            {
                // nodalAverage and pt are passed through unchanged, so one call plots one stress
                // quantity on every visible face of these elements.
                if (el is Fem.Quad8 || el is Fem.Tria6 || el is Fem.Hexa20 || el is Fem.Penta15 || el is Fem.Tetra10)
                {
                    //---------------------------------
                    // Plot Higher Order Faces (Faces of Higher Order Element Types)
                    //---------------------------------
                    PlotHigherOrderElementFace(el, nodalAverage, pt);
                }
            }
        }

        /// <summary>
        /// For each visible face, refreshes the centroid unknowns from the current nodes and copies
        /// the requested displacement component into plotValue. Modes other than Ux, Uy, Uz and U
        /// leave plotValue as it was.
        /// </summary>
        void PlotElementNodeValue(Element el, plotType pt)
        {
            for (byte i = 0; i < el.Faces.Length; ++i)
            {
                Element.Face face = el.Faces[i];

                if (el.Faces[i].Visible)
                {
                    // This must run before the switch, because the centroid's Ux/Uy/Uz/U are read
                    // straight after it and would otherwise hold stale values.
                    face.UpdateCentroidUnknowns(nodes, el.Connection);

                    switch (pt)
                    {
                        case plotType.Ux:
                            face.Centroid.plotValue = (double)el.Faces[i].Centroid.Ux;
                            break;
                        case plotType.Uy:
                            face.Centroid.plotValue = (double)el.Faces[i].Centroid.Uy;
                            break;
                        case plotType.Uz:
                            face.Centroid.plotValue = (double)el.Faces[i].Centroid.Uz;
                            break;
                        case plotType.U:
                            face.Centroid.plotValue = (double)el.Faces[i].Centroid.U;
                            break;
                    }
                }      
            }
        }

        /// <summary>
        /// Maps the stress plotType to a column. Sx, Sy, Sz, Txy, Tyz and Txz select Stress columns
        /// 0 to 5, and P1, P2 and P3 select Principals columns 0 to 2. VonMises and Tresca have
        /// their own routines, and any other mode leaves the face value unchanged. The face index i
        /// is passed on so the helpers can ask for node extrapolations of that same face.
        /// </summary>
        void PlotHigherOrderElementFace(Element el, bool nodalAverage, plotType pt)
        {
            for (byte i = 0; i < el.Faces.Length; ++i)
            {
                Element.Face face = el.Faces[i];

                if (el.Faces[i].Visible)
                {
                    switch (pt)
                    {
                        case plotType.Sx:
                            PlotHigherOrderFaceTensor(i, 0, el, face, nodalAverage);
                            break;
                        case plotType.Sy:
                            PlotHigherOrderFaceTensor(i, 1, el, face, nodalAverage);
                            break;
                        case plotType.Sz:
                            PlotHigherOrderFaceTensor(i, 2, el, face, nodalAverage);
                            break;
                        case plotType.Txy:
                            PlotHigherOrderFaceTensor(i, 3, el, face, nodalAverage);
                            break;
                        case plotType.Tyz:
                            PlotHigherOrderFaceTensor(i, 4, el, face, nodalAverage);
                            break;
                        case plotType.Txz:
                            PlotHigherOrderFaceTensor(i, 5, el, face, nodalAverage);
                            break;
                        case plotType.P1:
                            PlotHigherOrderFacePrincipal(i, 0, el, face, nodalAverage);
                            break;
                        case plotType.P2:
                            PlotHigherOrderFacePrincipal(i, 1, el, face, nodalAverage);
                            break;
                        case plotType.P3:
                            PlotHigherOrderFacePrincipal(i, 2, el, face, nodalAverage);
                            break;
                        case plotType.VonMises:
                            PlotHigherOrderFaceVonMises(i, el, face, nodalAverage);
                            break;
                        case plotType.Tresca:
                            PlotHigherOrderFaceTresca(i, el, face, nodalAverage);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reduces one stress column over a face's nodes to a single centroid value with
        /// Element.WeightedAverage. With nodalAverage, the per-node values come from
        /// GetNodeExtrapolation(faceIndex, k, nodes). Without it, they are the element's own Stress
        /// rows picked by face.Indices.
        /// </summary>
        void PlotHigherOrderFaceTensor(byte faceIndex, int colIndex, Fem.Element el, Fem.Element.Face face, bool nodalAverage)
        {
            double value;

            if (nodalAverage)
            {
                // Faces are expected to have either six or eight node indices. Six-entry faces
                // average six values, and any other count reads the first eight.
                if (face.Indices.Length == 6)
                {
                    // GetNodeExtrapolation is called once for each face node position k, and only
                    // its Stress[colIndex] entry is used.
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 1, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 2, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 3, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 4, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 5, nodes).Stress[colIndex]);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 1, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 2, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 3, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 4, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 5, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 6, nodes).Stress[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 7, nodes).Stress[colIndex]);
                }
            }
            else
            {
                if (face.Indices.Length == 6)
                {
                    // Without averaging, face.Indices[k] selects the row of el.Stress for that
                    // face node, and colIndex picks the tensor component.
                    value = Fem.Element.WeightedAverage(el.Stress[face.Indices[0], colIndex],
                        el.Stress[face.Indices[1], colIndex],
                        el.Stress[face.Indices[2], colIndex],
                        el.Stress[face.Indices[3], colIndex],
                        el.Stress[face.Indices[4], colIndex],
                        el.Stress[face.Indices[5], colIndex]);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.Stress[face.Indices[0], colIndex],
                        el.Stress[face.Indices[1], colIndex],
                        el.Stress[face.Indices[2], colIndex],
                        el.Stress[face.Indices[3], colIndex],
                        el.Stress[face.Indices[4], colIndex],
                        el.Stress[face.Indices[5], colIndex],
                        el.Stress[face.Indices[6], colIndex],
                        el.Stress[face.Indices[7], colIndex]);
                }
            }
            // Only the centroid value is stored; the per-node values are not kept.
            face.Centroid.plotValue = value;
        }

        /// <summary>
        /// Same scheme as PlotHigherOrderFaceTensor, but for a principal column. The non-averaged
        /// branch reads indices through el.Faces[faceIndex], which is the same face object passed
        /// in as face.
        /// </summary>
        void PlotHigherOrderFacePrincipal(byte faceIndex, int colIndex, Fem.Element el, Fem.Element.Face face, bool nodalAverage)
        {
            double value;

            if (nodalAverage)
            {
                if (face.Indices.Length == 6)
                {
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 1, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 2, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 3, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 4, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 5, nodes).Principals[colIndex]);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 1, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 2, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 3, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 4, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 5, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 6, nodes).Principals[colIndex],
                        el.GetNodeExtrapolation(faceIndex, 7, nodes).Principals[colIndex]);
                }
            }
            else
            {
                if (face.Indices.Length == 6)
                {
                    // Reads the element's Principals row for each face node, with colIndex
                    // choosing among the three principal values.
                    value = Fem.Element.WeightedAverage(el.Principals[el.Faces[faceIndex].Indices[0], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[1], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[2], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[3], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[4], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[5], colIndex]);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.Principals[el.Faces[faceIndex].Indices[0], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[1], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[2], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[3], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[4], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[5], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[6], colIndex],
                        el.Principals[el.Faces[faceIndex].Indices[7], colIndex]);
                }
            }
            face.Centroid.plotValue = value;
        }

        /// <summary>
        /// Same six-or-eight-node averaging, applied to the scalar von Mises value of each face
        /// node.
        /// </summary>
        void PlotHigherOrderFaceVonMises(byte faceIndex, Element el, Element.Face face, bool nodalAverage)
        {
            double value;
            if (nodalAverage)
            {
                int numIndex = face.Indices.Length;
                if (numIndex == 6)
                {
                    // With nodal averaging, the extrapolated node value's VonMises property is
                    // used, not the element's own VonMises array.
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 1, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 2, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 3, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 4, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 5, nodes).VonMises);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 1, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 2, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 3, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 4, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 5, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 6, nodes).VonMises,
                    el.GetNodeExtrapolation(faceIndex, 7, nodes).VonMises);
                }
            }
            else
            {
                int numIndex = face.Indices.Length;
                if (numIndex == 6)
                {
                    // Without averaging, el.VonMises is indexed directly by each face node index.
                    value = Fem.Element.WeightedAverage(el.VonMises[face.Indices[0]],
                    el.VonMises[face.Indices[1]],
                    el.VonMises[face.Indices[2]],
                    el.VonMises[face.Indices[3]],
                    el.VonMises[face.Indices[4]],
                    el.VonMises[face.Indices[5]]);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.VonMises[face.Indices[0]],
                    el.VonMises[face.Indices[1]],
                    el.VonMises[face.Indices[2]],
                    el.VonMises[face.Indices[3]],
                    el.VonMises[face.Indices[4]],
                    el.VonMises[face.Indices[5]],
                    el.VonMises[face.Indices[6]],
                    el.VonMises[face.Indices[7]]);
                }
            }

            face.Centroid.plotValue = value;
        }

        /// <summary>
        /// Averages a Tresca value over the face nodes. With nodal averaging it uses each
        /// extrapolation's Tresca. Otherwise it derives the value per node as Principals column 0
        /// minus column 2; for principals 120, 40 and -30 that gives 150.
        /// </summary>
        void PlotHigherOrderFaceTresca(byte faceIndex, Element el, Element.Face face, bool nodalAverage)
        {
            double value;

            if (nodalAverage)
            {
                int numIndex = face.Indices.Length;
                if (numIndex == 6)
                {
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 1, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 2, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 3, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 4, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 5, nodes).Tresca);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.GetNodeExtrapolation(faceIndex, 0, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 1, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 2, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 3, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 4, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 5, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 6, nodes).Tresca,
                        el.GetNodeExtrapolation(faceIndex, 7, nodes).Tresca);
                }
            }
            else
            {
                int numIndex = face.Indices.Length;
                if (numIndex == 6)
                {
                    // Here the Tresca value is computed inline from the element's own principals
                    // rather than read from a stored field.
                    value = Fem.Element.WeightedAverage(
                    el.Principals[face.Indices[0], 0] - el.Principals[face.Indices[0], 2],
                        el.Principals[face.Indices[1], 0] - el.Principals[face.Indices[1], 2],
                        el.Principals[face.Indices[2], 0] - el.Principals[face.Indices[2], 2],
                        el.Principals[face.Indices[3], 0] - el.Principals[face.Indices[3], 2],
                        el.Principals[face.Indices[4], 0] - el.Principals[face.Indices[4], 2],
                        el.Principals[face.Indices[5], 0] - el.Principals[face.Indices[5], 2]);
                }
                else
                {
                    value = Fem.Element.WeightedAverage(el.Principals[face.Indices[0], 0] - el.Principals[face.Indices[0], 2],
                        el.Principals[face.Indices[1], 0] - el.Principals[face.Indices[1], 2],
                        el.Principals[face.Indices[2], 0] - el.Principals[face.Indices[2], 2],
                        el.Principals[face.Indices[3], 0] - el.Principals[face.Indices[3], 2],
                        el.Principals[face.Indices[4], 0] - el.Principals[face.Indices[4], 2],
                        el.Principals[face.Indices[5], 0] - el.Principals[face.Indices[5], 2],
                        el.Principals[face.Indices[6], 0] - el.Principals[face.Indices[6], 2],
                        el.Principals[face.Indices[7], 0] - el.Principals[face.Indices[7], 2]);
                }
            }
            face.Centroid.plotValue = value;
        }

        /// <summary>
        /// Widens the plotted range and records node n as the owner of a new extreme. The two tests
        /// are independent, so a single value can become both min and max. For example, with min =
        /// max = 0 and disp = -2, only minValue and minNode change.
        /// </summary>
        void MyRoundVal(double disp, int n)
        {
            if (disp < minValue)
            {
                minValue = disp;
                minNode = n;
            }

            if (disp > maxValue)
            {
                maxValue = disp;
                maxNode = n;
            }
        }

        /// <summary>
        /// Same as the node overload, but n is a local index into the element's connectivity. The
        /// global node number e.Connection[n] is what gets stored.
        /// </summary>
        void MyRoundVal(double disp, Element e, int n)
        {
            if (disp < minValue)
            {
                minValue = disp;
                minNode = e.Connection[n];
            }

            if (disp > maxValue)
            {
                maxValue = disp;
                maxNode = e.Connection[n];
            }
        }

        /// <summary>
        /// Range-only variant used by the beam plotters; minNode and maxNode are left unchanged.
        /// </summary>
        void MyRoundVal(double disp)
        {
            if (disp < minValue) minValue = disp;
            if (disp > maxValue) maxValue = disp;
        }

        /// <summary>
        /// Color of FEM element edges.
        /// </summary>
        public Color ElementEdgeColor { get; set; }

        /// <summary>
        /// Gets whether this mesh has been solved and some results have been calculated on it.
        /// </summary>
        public bool Solved { get { return solved; } }

        /// <inheritdoc />
        public override void Compile(CompileParams data)
        {
            data.RenderContext.InitializeCurrentWireColor();

            double offset;

            // When something is plotted, every visible face of elements that have faces gets its
            // centroid unknowns refreshed from the nodes before any list is compiled.
            if (plotMode != plotType.None)
            {
                foreach (Element e in this.elements)
                {                  
                    if (e.Faces != null)                  
                    {
                        foreach (Element.Face f in e.Faces)                     
                        {
                            if (f.Visible)
                            {
                                f.UpdateCentroidUnknowns(this.nodes, e.Connection);
                            }
                        }
                    }
                }
            }

            #region compile drawSolid
            // The offset is zero when nothing is plotted or when a clipping plane is set, and
            // ampFactor otherwise. It is handed to the draw callbacks as the amount node positions
            // are offset by.
            if (plotMode == plotType.None || this.ClippingPlane != null)
                offset = 0.0;
            else
                offset = this.ampFactor;

            // drawSolved is compiled through DrawEntity with the legend as its parameter, which
            // needs results, a legend and an active plot mode. In every other case drawMesh is
            // compiled from the plain material lambda with the offset as its parameter.
            if (this.solved && data.Legend != null && plotMode != plotType.None)
            {
                data.RenderContext.Compile(this.drawSolved, this.DrawEntity, data.Legend);
            }
            else
            {
                // Inside the callback, b is the boxed offset passed as the last Compile argument.
                data.RenderContext.Compile(this.drawMesh, (RenderContextBase a, object b) => {

                    a.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
                    a.GLBeginDrawTriangles();

                    Vector3D AxisZ = Vector3D.AxisZ;

                    // Only meshes with 2, 3 or 6 dimensions emit triangles. Any other count
                    // compiles an empty triangle batch.
                    if (NumberOfDimensions == 2 || NumberOfDimensions == 3 || NumberOfDimensions == 6)
                    {
                        foreach (Element el in this.elements)
                        {
                            // Joint2D elements are skipped for the shaded mesh.
                            if (el is Fem.Joint2D) continue;
                            // The normal comes from an element's first three nodes. AxisZ lives
                            // outside the loop, so an element with two or fewer nodes reuses the
                            // last normal computed, or the global Z axis if none was computed yet.
                            if (el.Connection.Length > 2)
                                AxisZ = new Vector3D(this.nodes[el.Connection[0]], this.nodes[el.Connection[1]], this.nodes[el.Connection[2]]);
                            // Unsolved elements are drawn in their material's diffuse color.
                            el.Draw(a, AxisZ, el.Material.Diffuse, this.nodes, (double)b);
                        }
                    }

                    // Closes the triangle batch and switches color material off again, undoing the
                    // setup at the start of the callback.
                    a.GLEnd();
                    a.ColorMaterialMode = colorMaterialType.None;

                }, offset);
            }

            #endregion


            #region compile drawBeamEdges and drawSolvedBeamEdges
            // Beam meshes compile their own edge list, which shows displacement once solved and
            // plain edges otherwise. Other meshes compile the skin edges with the offset.
            if (this.IsBeamStudy)
            {
                if (solved)
                {
                    // The solved edge list always uses ampFactor, not offset, so a clipping plane
                    // does not cancel its displacement.
                    data.RenderContext.Compile(drawSolvedBeamEdges, (RenderContextBase a, object b) =>
                    {
                        if (this.IsBeam2DStudy)
                        {
                            // foreach casts each element to Beam2D, so every element must be a
                            // Beam2D, even though IsBeam2DStudy checks only the first.
                            foreach (Beam2D el in this.elements)
                            {
                                el.DrawBeamEdgesWithDisplacement(a, this.nodes, (double)b);
                            }
                        }
                        else
                        {
                            // Likewise, every element must be a Beam for this cast to succeed.
                            foreach (Beam el in this.elements)
                            {
                                el.DrawBeamEdgesWithDisplacement(a, this.nodes, (double)b);
                            }
                        }
                    }, this.ampFactor);
                }
                else
                {
                    // Unsolved beams draw straight edges between their two end nodes, with no
                    // displacement.
                    data.RenderContext.Compile(drawBeamEdges, (RenderContextBase a, object b) =>
                    {
                        if (this.IsBeam2DStudy)
                        {
                            foreach (Beam2D el in this.elements)
                            {
                                el.DrawBeamEdges(a, (Fem.Node)nodes[el.Connection[0]], (Fem.Node)nodes[el.Connection[1]]);
                            }
                        }
                        else
                        {
                            foreach (Beam el in this.elements)
                            {
                                el.DrawBeamEdges(a, (Fem.Node)nodes[el.Connection[0]], (Fem.Node)nodes[el.Connection[1]]);
                            }
                        }
                    }, this.ampFactor);
                }
            }
            #endregion
            #region compile skin edges
            else
            {
                this.skin.CompileEdges(offset, data);
            }
            #endregion

            // Compile isocurves
            #region compile drawIsocurves
            data.RenderContext.Compile(this.drawIsocurves,
                (RenderContextBase context, object myParams) =>
                {
                    // The parameter is the DrawOffsetParams created with the offset chosen above.
                    Mesh.DrawOffsetParams tagToTransfer = (Mesh.DrawOffsetParams)myParams;

                    //Begin:Draw Isocurves
                    int counter;
                    // isoEdges is an N by 2 array of node index pairs, and each row becomes one
                    // line segment.
                    int numIsoEdges = isoEdges.GetLength(0);
                    if (numIsoEdges > 0)
                    {
                        // Two points per edge, stored as consecutive pairs. For example, 3 edges
                        // give 6 points, forming segments (0,1), (2,3) and (4,5).
                        Point3D[] pt = new Point3D[numIsoEdges * 2];
                        counter = 0;
                        for (int i = 0; i < isoEdges.GetLength(0); i++)
                        {
                            pt[counter++] = (Fem.Node)nodes[isoEdges[i, 0]];
                            pt[counter++] = (Fem.Node)nodes[isoEdges[i, 1]];
                        }

                        // Offset displace lines accordingly when elements got a different displacement due to plotting values, for example UZ.
                        double localOffset = this.ClippingPlane != null ? 0.0 : tagToTransfer.Offset;
                        
                        context.DrawLinesWithDisplacement(pt, localOffset, false);
                    }
                    //End:Draw Isocurves


                } , new Mesh.DrawOffsetParams { Offset = offset }
                );
            #endregion

            // Compile drawSelected            
            if (this.IsBeamStudy && this.solved && plotMode != plotType.None) 
            {
                // For a solved, plotted beam study, the selection list reuses the colored beam
                // drawing with nodalAverage false, so beam elements are drawn through
                // DrawBeamElementsByU.
                data.RenderContext.Compile(this.drawSelected, (RenderContextBase a, object b) =>
                {                  
                    DrawEntityElementBySharpColor(a, b, false);
                }, new Mesh.DrawOffsetParams { Offset = offset });
            }
            else
            {
                // Otherwise the selection list is built from plain element triangles, chosen by
                // the number of dimensions.
                data.RenderContext.Compile(this.drawSelected, 
                    (RenderContextBase context, object myParams) =>
                    {
                        context.GLBeginDrawTriangles();

                        Mesh.DrawOffsetParams tagToTransfer = (Mesh.DrawOffsetParams)myParams;

                        //Begin:Draw Selected
                        switch (NumberOfDimensions)
                        {
                            // In 2D, the normal is carried over between elements the same way as
                            // in drawMesh.
                            case 2:
                                Vector3D AxisZ = Vector3D.AxisZ;
                                foreach (Element el in this.elements)
                                {
                                    if (el.Connection.Length > 2)
                                        AxisZ = new Vector3D(this.nodes[el.Connection[0]], this.nodes[el.Connection[1]], this.nodes[el.Connection[2]]);
                                    el.Draw(context, AxisZ, this.nodes, tagToTransfer.Offset);
                                }
                                break;

                            // In 3D, a null normal is passed. Other dimension counts add nothing
                            // to the batch.
                            case 3:
                                foreach (Element el in this.elements)
                                {
                                    el.Draw(context, null, this.nodes, tagToTransfer.Offset);
                                }
                                break;
                        }

                        context.GLEnd();
                        //End:Draw Selected
                    }, new Mesh.DrawOffsetParams { Offset = offset }
                    );
            }

            // This will make Solution.ApplyColors eventually recalculate mesh because it cannot be Regen.OnlyCompile
            coloredMesh = null;

            // Eventual mesh slices used for clipping
            if (this.ClippingPlane != null)
            {
                // Each clipping slice compiles its own lists after the mesh's lists.
                foreach (var mesh in this._elementsSlices)
                    mesh.Compile(data);
            }

            // Marks the entity as fully compiled.
            RegenMode = regenType.NotNeeded;
        }

        /// <summary>
        /// Callback compiled into drawSolved. It prepares either 1D texture wrapping, when a
        /// contour texture exists, or ambient-and-diffuse color material, then draws colors with
        /// nodalAverage true. The same setting is applied again after drawing.
        /// </summary>
        protected override void DrawEntity(RenderContextBase context, object myParams)
        {
            if (contourPlot && texture1D != null)
            {
                context.SetTexture1DWrapMode(true);
            }
            else
            {
                context.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
            }

            // Passing true makes beam plots use the nodal or element drawing rather than
            // DrawBeamElementsByU.
            this.DrawEntityElementBySharpColor(context, myParams, true);

            if (contourPlot && texture1D != null)
            {
                context.SetTexture1DWrapMode(true);
            }
            else
            {
                context.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
            }
        }

        /// <summary>
        /// Draws the elements colored by the plotted values.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="myParams"></param>
        /// <param name="nodalAverage"></param>
        void DrawEntityElementBySharpColor(RenderContextBase context, object myParams, bool nodalAverage)
        {
            // start to draw all contour plot
            context.GLBeginDrawTriangles();

            Vector3D AxisZ = Vector3D.AxisZ; // Defines default normal direction for elements w/o a specific normal vector (3D elements)

            // Value by which the node position is offsetted
            double offset = this.ClippingPlane != null ? 0.0 : this.ampFactor;

            // Beam elements are better handled by independent draw functions
            if (IsBeamStudy)
            {
                // This branch covers displacement and rotation modes. With nodalAverage the
                // element colors come from nodal values; without it, beams use DrawBeamElementsByU
                // whatever the mode.
                if (plotMode == plotType.U || plotMode == plotType.Ux || plotMode == plotType.Uy || plotMode == plotType.Uz || plotMode == plotType.Rx || plotMode == plotType.Ry || plotMode == plotType.Rz)
                {
                    if (nodalAverage)
                        DrawElementByNodalValue(context, AxisZ, myParams, offset);
                    else
                        DrawBeamElementsByU(context, offset);
                }                 
                else
                {
                    // For stress-type beam modes, nodalAverage selects per-element coloring.
                    if (nodalAverage)
                        DrawElementByElementValue(context, AxisZ, myParams, offset);
                    else
                        DrawBeamElementsByU(context, offset);
                }
            }
            else // Non-Beam elements
            {
                bool smooth;
                
                // Non-beam meshes decide from the nodalAverages field and the plot mode. The
                // nodalAverage parameter plays no part in this branch.
                if (nodalAverages)
                    smooth = true; // NodalAverages explicitly requested
                else if (plotMode == plotType.U || plotMode == plotType.Ux || plotMode == plotType.Uy || plotMode == plotType.Uz)
                    smooth = true; // Smooth by Nature (Displacements are always smooth)
                else
                    smooth = false; // Non-smooth by Nature (Stress/Strain values are not)

                // Both paths receive minValue and maxValue, so colors span the range gathered by
                // MyRoundVal.
                if (smooth)
                    DrawElementByNodalValue(context, AxisZ, myParams, offset);
                else
                    DrawElementByElementValue(context, AxisZ, myParams, offset);              
            }

            // Drawing done, flush data to context
            context.GLEnd();
        }

        /// <summary>
        /// Checks whether this mesh is a Beam or Beam2D based Mesh
        /// </summary>
        public bool IsBeamStudy
        {
            get
            {
                // Only the first element is inspected, so the whole mesh is classed by
                // elements[0]. Null or empty element arrays count as not beam.
                return elements != null && elements.Length != 0 && (elements[0] is Fem.Beam || elements[0] is Fem.Beam2D);
            }
        }

        /// <summary>
        /// Checks whether this mesh is a Beam2D based  (not 3D) Mesh
        /// </summary>
        public bool IsBeam2DStudy
        {
            get
            {
                // Same first-element rule, limited to Beam2D.
                return elements != null && elements.Length != 0 && ( elements[0] is Fem.Beam2D);
            }
        }

        /// <summary>
        /// myParams must be a Legend, because its ColorTable is cast and converted into the colors
        /// used. contourPlot selects banded (sharp) per-element coloring, and otherwise smooth
        /// per-element coloring.
        /// </summary>
        void DrawElementByElementValue(RenderContextBase context, Vector3D AxisZ, object myParams, double offset)
        {
            System.Drawing.Color[] colorTable = RenderContextUtility.ConvertColorTable(((Legend)myParams).ColorTable.ToArray());

            foreach (Fem.Element el in elements)
            {
                if (contourPlot)
                    el.DrawWithSharpColorElement(context, AxisZ, nodes, minValue, maxValue, offset, colorTable);
                else
                {
                    el.DrawWithSmoothColorElement(context, AxisZ, nodes, minValue, maxValue, offset, colorTable);
                }
            }
        }

        /// <summary>
        /// Each element colors itself from its own data. No legend or min/max range is passed in.
        /// </summary>
        void DrawBeamElementsByU(RenderContextBase context, double offset)
        {
            foreach (Fem.Element el in elements)
            {
                el.DrawWithSharpColorByU(context, nodes, offset);
            }
        }

        /// <summary>
        /// Nodal counterpart of DrawElementByElementValue, with the same legend and range inputs.
        /// contourPlot again selects sharp or smooth coloring.
        /// </summary>
        void DrawElementByNodalValue(RenderContextBase context, Vector3D AxisZ, object myParams, double offset)
        {
            System.Drawing.Color[] colorTable = RenderContextUtility.ConvertColorTable(((Legend)myParams).ColorTable.ToArray());
            
            foreach (Fem.Element el in elements)
            {
                if (contourPlot)
                    el.DrawWithSharpColor(context, AxisZ, nodes, minValue, maxValue, offset, colorTable);
                else
                {
                    el.DrawWithSmoothColor(context, AxisZ, nodes, minValue, maxValue, offset, colorTable);
                }
            }
        }

        /// <summary>
        /// Flat drawing wraps the common routine. On the fixed-function OpenGL path, meaning no
        /// shader and not Direct3D, it saves texture state and sets GL_REPLACE. Otherwise it pushes
        /// a shader and sets it. The same test runs after drawing, so each push is matched by its
        /// pop.
        /// </summary>
        protected internal override void DrawFlat(DrawParams data)
        {
            if(data.ShaderParams == null && !data.RenderContext.IsDirect3D)
            {
                gl.PushAttrib(gl.GL_TEXTURE_BIT);
                gl.TexEnvi(gl.GL_TEXTURE_ENV, gl.GL_TEXTURE_ENV_MODE, gl.GL_REPLACE); // need GL_REPLACE when in flat (when calculating parallel lights) see http://www.opengl.org/wiki/Common_Mistakes
            }
            else
            {
                data.ShaderParams.renderContext.PushShader();
                SetShader(data);
            }

            // flat = true also makes the contour path set white ambient, which faces cut by the
            // clipping plane need.
            DrawFlatExpanded(data,true);
            
            if (data.ShaderParams == null && !data.RenderContext.IsDirect3D)
            {
                gl.PopAttrib();
            }
            else
            {
                data.ShaderParams.renderContext.PopShader();
            }
        }

        /// <summary>
        /// Shaded drawing uses the same routine with flat = false, so ambient materials are not
        /// overridden.
        /// </summary>
        protected internal override void Draw(DrawParams data)
        {
            DrawFlatExpanded(data, false);
        }

        /// <summary>
        /// Draws drawSolved with plot materials and an optional 1D texture when a solved plot list
        /// is valid, and drawMesh otherwise. Either list is drawn between SetPlane and ResetPlane,
        /// followed by the clipping slices.
        /// </summary>
        void DrawFlatExpanded(DrawParams data, bool flat)
        {
            if (data.ShaderParams == null && data.Viewport.DisplayMode != displayType.Wireframe && data.Viewport.DisplayMode != displayType.Flat && !data.RenderContext.IsDirect3D)
                gl.TexEnvi(gl.GL_TEXTURE_ENV, gl.GL_TEXTURE_ENV_MODE, gl.GL_MODULATE); // need GL_MODULATE mode when using glColor(...)

            // turn off shininess and specular light
            if (plotMode != plotType.None && solved && drawSolved.IsValid())
            {
                // The current front and back material colors are saved here so they can be
                // restored once the plot has been drawn.
                var diffClr = data.RenderContext.CurrentMaterial.Diffuse;
                var diffBackClr = data.RenderContext.CurrentBackMaterial.Diffuse;
                var specClr = data.RenderContext.CurrentMaterial.Specular;
                var ambClr = data.RenderContext.CurrentMaterial.Ambient;
                var ambBackClr = data.RenderContext.CurrentBackMaterial.Ambient;

                // Judging by the argument order of the restoring call, diffuse is used for both
                // front and back, the grey is the ambient color and black is the specular color.
                data.RenderContext.SetMaterial(diffClr, diffClr, Color.FromArgb(92, 92, 92), Color.FromArgb(0, 0, 0), data.RenderContext.CurrentMaterial.Shininess, false);
                
                // The texture path runs only when contour plotting is on and a texture exists.
                // Otherwise the vertex colors compiled in drawSolved are shown through color
                // material.
                if (contourPlot && texture1D != null) 
                {
                    data.RenderContext.SetTexture(texture1D);
                    data.RenderContext.SetMaterialFrontAndBackDiffuse(Color.FromArgb(diffClr.A, 255, 255, 255), false); // this will make the material display the pure color of the texture
                    
                    if (flat)
                    {
                        data.RenderContext.SetMaterialFrontAmbient(Color.FromArgb(diffClr.A, 255, 255, 255), false); // for faces intersected byt the clipping plane
                        data.RenderContext.SetMaterialBackAmbient(Color.FromArgb(diffClr.A, 255, 255, 255), false);
                    }               
                }                

                #region Clipping
                ClippingPlane plane;
                // SetPlane returns the camera plane it displaced, or null, and ResetPlane needs
                // that value to restore the camera.
                SetPlane(data, out plane);
                #endregion

                data.RenderContext.Draw(this.drawSolved, primitiveType.Triangles); // .Diffuse of enabled materials is used          

                #region Clipping
                ResetPlane(data, plane);
                #endregion

                // Slices are drawn after ResetPlane, under the camera's own clipping planes.
                foreach (var mesh in this._elementsSlices)
                    mesh.Draw(data);

                // Repeats the pre-draw setting before switching off. Wrap mode or color material
                // is then disabled, and the texture is closed or the diffuse color reset.
                if (contourPlot && texture1D != null)
                {
                    data.RenderContext.SetTexture1DWrapMode(true);
                }
                else
                {
                    data.RenderContext.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
                }

                // This test and the next one look only at contourPlot, so with contourPlot set
                // they run even when texture1D is null.
                if (contourPlot)
                {
                    data.RenderContext.SetTexture1DWrapMode(false);
                }
                else
                {
                    data.RenderContext.ColorMaterialMode = colorMaterialType.None;
                }

                if (contourPlot)
                {
                    data.RenderContext.CloseTexture(false);
                }
                else
                {
                    data.RenderContext.ResetColorDiffuse();
                }

                // Restores the saved front and back diffuse, ambient and specular colors, so later
                // entities draw with their own material.
                data.RenderContext.SetMaterial(diffClr, diffBackClr, ambClr, specClr, data.RenderContext.CurrentMaterial.Shininess, false);
                data.RenderContext.SetMaterialBackAmbient(ambBackClr, false);
            }
            else
            {

                #region Clipping
                // This path covers an unsolved mesh, no plot mode, or a drawSolved list that is
                // not valid, and it draws the plain compiled mesh.
                ClippingPlane plane;
                SetPlane(data, out plane);
                #endregion

                data.RenderContext.Draw(this.drawMesh, primitiveType.Triangles);

                #region Clipping
                ResetPlane(data, plane);
                #endregion

                foreach (var mesh in this._elementsSlices)
                    mesh.Draw(data);
            }
        }

        /// <summary>
        /// Undoes SetPlane under exactly the same three conditions: it pops the mesh's own plane
        /// and pushes back the one SetPlane removed. RegenMode must not change between the two
        /// calls, or the push and pop would not pair up.
        /// </summary>
        void ResetPlane(DrawParams data, ClippingPlane plane)
        {
            bool byElement = this.ClippingMethod == clippingMethodType.ByElement;
            if (this.ClippingPlane != null && !byElement && RegenMode != regenType.RegenAndCompile)
            {
                // Portion of 3D scene visible when notTransparentNotXRay is not used
                data.Viewport.Camera.PopClippingPlane();
                data.Viewport.Camera.AddClippingPlane(plane);
                data.RenderContext.ProcessClippingPlanes(data.Viewport.Camera.ClippingPlanes, true);
            }
        }

        /// <summary>
        /// When the mesh has a clipping plane, is not clipped by element, and is not about to be
        /// regenerated, this swaps the camera's top clipping plane for one built from the mesh's
        /// plane. The removed plane is returned in plane. Otherwise plane stays null and the camera
        /// is untouched.
        /// </summary>
        void SetPlane(DrawParams data, out ClippingPlane plane)
        {
            plane = null;
            bool byElement = this.ClippingMethod == clippingMethodType.ByElement;
            if (this.ClippingPlane != null && !byElement && RegenMode != regenType.RegenAndCompile)
            {
                // Portion of 3D scene visible when notTransparentNotXRay is not used
                plane = data.Viewport.Camera.PopClippingPlane();
                data.Viewport.Camera.AddClippingPlane(new ClippingPlane(this.ClippingPlane, true));
                // The camera's changed plane list is pushed to the render context so it applies to
                // the next draw.
                data.RenderContext.ProcessClippingPlanes(data.Viewport.Camera.ClippingPlanes, true);
            }
        }
    }
}

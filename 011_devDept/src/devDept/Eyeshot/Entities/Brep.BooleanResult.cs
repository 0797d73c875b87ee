/*
 * Combines two breps by union, difference or intersection, and also merges a list of breps while
 * keeping their faces. ComputeBooleanResult first links the faces of the two breps. When
 * duplicates are reported, it tries TrySimpleBoolean, which pairs coincident faces, edges and
 * vertices through MapIntersectingFaces and MapEdgeEndpoints and then stitches the breps with
 * BuildBooleanResult using those index tables. Otherwise it intersects the surfaces, classifies
 * each pair of trim curves, builds shared intersection vertices and edges, splits the edges and
 * faces of both breps, and assembles a new brep that is split into components. Along the way it
 * writes edge Kind and face IsBooleanResult values on the input breps themselves.
 */
using devDept.Geometry;
using devDept.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Text;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        /// <summary>
        /// Merges a list of breps into a single brep, keeping the faces of each input brep.
        /// When materials are given, the faces of each brep get the diffuse color of the brep's material.
        /// </summary>
        /// <param name="breps">Breps to merge.</param>
        /// <param name="materials">Materials contained in the model.</param>
        public static Brep MergeAndKeepFaces(IList<Brep> breps, MaterialKeyedCollection materials = null)
        {
            // The caller's list is passed through unchanged when no materials are given; it is
            // replaced by recolored clones only in the material branch below.
            IList<Brep> input = breps;

            if (materials != null)
            {
                // Every brep must carry a material name; a single null name is enough to throw
                // instead of merging.
                if (breps.All(a => a.MaterialName != null))
                {
                    input = new Brep[breps.Count];

                    for (int i = 0; i < breps.Count; i++)
                    {
                        // Each brep is cloned, so the face colors and subdomains written below
                        // land on the copy and the caller's breps keep theirs.
                        input[i] = (Brep)breps[i].Clone();

                        // The clone is rebuilt before its Faces array is walked, so the recoloring
                        // below applies to the rebuilt faces.
                        input[i].Rebuild(0, false);

                        // Assign the diffuse color of the brep to the faces and set a subdomain to the brep itself equal to the hash of the material name
                        foreach (Face f in input[i].Faces)
                        {
                            // The material is looked up by the brep's name once per face, and its
                            // Diffuse color becomes the face color.
                            f.Color = materials[input[i].MaterialName].Diffuse;
                            // Faces from breps with the same material name get equal Subdomain
                            // values, since equal strings give equal hash codes; different names
                            // can still give the same value.
                            f.Subdomain = input[i].MaterialName.GetHashCode();
                        }
                    }
                }
                else
                {
                    // Reached when materials were supplied but at least one brep has no material
                    // name.
                    throw new EyeshotException(StringResources.GetString(923179114));
                }
            }

            // The list is copied into an array to call the overload that reports success through
            // its return value and hands the merged brep back through the out parameter.
            if (MergeAndKeepFaces(input.Select(a => a).ToArray(), out Brep mergedBrep))
            {
                return mergedBrep;
            }

            // A null result means the merge overload reported failure.
            return null;
        }

        /// <summary>
        /// Performs the following booleans: Union, Difference or Intersection.
        /// </summary>
        /// <param name="a"> First input brep.</param>
        /// <param name="b"> Second input brep.</param>
        /// <param name="operation"> Boolean combine type.</param>
        /// <param name="breps"> Boolean combine output.</param>
        /// <param name="keepSeparate"> If two breps are one inside the other, by default the result is one brep with the smaller one inside the bigger one.
        /// If it should output two breps, this flag has to be set to true.</param>
        internal static bool TrySimpleBoolean(Brep a, Brep b, BooleanOperation2 operation, out Brep[] breps, bool keepSeparate)
        {
            // Starting with an empty array keeps the out value non-null on every false return, and
            // also serves as the empty result of a Difference between coinciding breps.
            breps = new Brep[0];

            // The shortcut proceeds only when at least one face of b was matched to a coincident
            // face of a; the union flag chooses which face relations are tried. Otherwise the
            // method returns false and the caller runs the full intersection.
            if (MapIntersectingFaces(a, b, out Dictionary<int, int> vertexReplacements, out Dictionary<int, int> edgeReplacements, out Dictionary<int, int> facesReplacements, operation == BooleanOperation2.Union))
            {
                // every face of the two breps coincides
                if (facesReplacements.Count == a.Faces.Length && a.Faces.Length == b.Faces.Length)
                {
                    // Here every face of a is matched and b has as many faces, so the solids
                    // coincide: Union and Intersection yield a copy of a, while Difference leaves
                    // the empty array because nothing remains.
                    if (operation != BooleanOperation2.Difference)
                    {
                        breps = new Brep[] { (Brep)a.Clone() };
                    }

                    return true;
                }

                // Onto serves as "not decided yet": the first determined status of an unshared
                // vertex replaces it, and a later status that is neither Onto nor equal to the
                // stored one ends the shortcut.
                pointStatusType status1 = pointStatusType.Onto;
                pointStatusType status2 = pointStatusType.Onto;

                // Classify the vertices of brep b that are not shared with brep a
                for (int i = 0; i < b.Vertices.Length; i++)
                {
                    // vertexReplacements is keyed by b's vertex indices, so only b vertices
                    // without a counterpart in a are classified against a.
                    if (!vertexReplacements.ContainsKey(i))
                    {
                        pointStatusType status = a.IsPointInside(b.Vertices[i], true);
                        // Undetermined results are ignored, so they neither set nor contradict the
                        // running status.
                        if (status != pointStatusType.Undetermined)
                        {
                            if (status1 == pointStatusType.Onto)
                            {
                                status1 = status;
                            }
                            else if (status != pointStatusType.Onto && status1 != status)
                            {
                                // Example: one unshared vertex of b is Inside a and another is
                                // Outside, so b crosses a's boundary and the breps cannot be
                                // combined by stitching alone.
                                return false;
                            }
                        }
                    }
                }

                // Classify the vertices of brep a that are not shared with brep b
                for (int i = 0; i < a.Vertices.Length; i++)
                {
                    // The values of vertexReplacements are a's indices, so ContainsValue picks the
                    // a vertices matched to no b vertex; each call scans the whole dictionary.
                    if (!vertexReplacements.ContainsValue(i))
                    {
                        pointStatusType status = b.IsPointInside(a.Vertices[i], true);
                        if (status != pointStatusType.Undetermined)
                        {
                            if (status2 == pointStatusType.Onto)
                            {
                                status2 = status;
                            }
                            else if (status != pointStatusType.Onto && status2 != status)
                            {
                                // Mixed Inside and Outside classifications of a's free vertices
                                // against b also rule out the shortcut.
                                return false;
                            }
                        }
                    }
                }

                if (status1 == pointStatusType.Undetermined || status2 == pointStatusType.Undetermined)
                {
                    return false;
                }

                // If all of b's unshared vertices are Inside a, or none was determined away from
                // Onto, b is the common volume and is returned as a copy.
                if (operation == BooleanOperation2.Intersection)
                {
                    if (status1 == pointStatusType.Inside || status1 == pointStatusType.Onto)
                    {
                        breps = new Brep[] { (Brep)b.Clone() };
                        return true;
                    }

                    // When a's unshared vertices lie Inside b, a itself is the common volume.
                    if (status2 == pointStatusType.Inside || status1 == pointStatusType.Onto)
                    {
                        breps = new Brep[] { (Brep)a.Clone() };
                        return true;
                    }

                    // Otherwise neither brep contains the other, so the intersection is left to
                    // the caller's general path.
                    return false;
                }
                else if (operation == BooleanOperation2.Difference)
                {
                    // b's free vertices lie outside a while a's lie inside b, so a is enclosed by
                    // b and a minus b is empty.
                    if (status1 == pointStatusType.Outside && status2 == pointStatusType.Inside)
                    {
                        breps = new Brep[0];
                        return true;
                    }

                    // With both sets of free vertices outside, the breps only touch along the
                    // matched faces, and the Difference is left to the general path.
                    if (status1 == pointStatusType.Outside && status2 == pointStatusType.Outside)
                    {
                        return false;
                    }
                }

                // Union, and the Difference cases not decided above, are stitched from the matched
                // tables. keepFlipped is true only for Difference, so b's faces are reversed, and
                // -1 for both special faces disables the face swap.
                Brep mergedBrep = BuildBooleanResult(a, b, operation == BooleanOperation2.Difference, facesReplacements, vertexReplacements, edgeReplacements, -1, -1, keepSeparate);
                if (mergedBrep != null)
                {
                    breps = new Brep[] { mergedBrep };
                    return true;
                }
            }

            // Also returned when MapIntersectingFaces found no coincident face or
            // BuildBooleanResult gave no brep.
            return false;
        }

        /// <summary>
        /// Merges two breps together.
        /// </summary>
        /// <param name="a"> The first brep.</param>
        /// <param name="b"> The brep to merge with a.</param>
        /// <param name="keepFlipped">Indicates if this boolean operation requieres flipping the faces of brep b.</param>
        /// <param name="facesReplacements">Dictionary containing the faces of b that coincide with faces of a.</param>
        /// <param name="vertexReplacements">Dictionary containing the vertices of b that coincide with vertices of a.</param>
        /// <param name="edgeReplacements">Dictionary containing the edges of b that coincide with edges of a.</param>
        /// <param name="specialFace1">Position in the face array that is swapped with the face given by specialFace2.</param>
        /// <param name="specialFace2">Face of brep b that is moved to the position given by specialFace1.</param> 
        /// <param name="keepSeparate">If true, the coincident faces of brep a are kept in the merged brep.</param>
        /// <remarks>This functions assumes that the two input breps intersect.</remarks>
        private static Brep BuildBooleanResult(Brep a, Brep b, bool keepFlipped, Dictionary<int, int> facesReplacements, Dictionary<int, int> vertexReplacements,
            Dictionary<int, int> edgeReplacements, int specialFace1, int specialFace2, bool keepSeparate)
        {
            // Capacities assume the worst case, where nothing is shared between the two breps.
            List<Face> brepFaces = new List<Face>(a.Faces.Length + b.Faces.Length);
            List<Point3D> brepVertices = new List<Point3D>(a.Vertices.Length + b.Vertices.Length);
            List<Edge> brepEdges = new List<Edge>(a.Edges.Length + b.Edges.Length);
            // Maps each kept edge index of a to its index in brepEdges; an a edge dropped below
            // has no entry, so looking it up later would throw.
            Dictionary<int, int> mergedVertices = new Dictionary<int, int>(a.Edges.Length);

            // Vertices of "a" are simply copied to the merged brep
            for (int i = 0; i < a.Vertices.Length; i++)
            {
                // All vertices of a are copied in order, so every a vertex index stays valid in
                // brepVertices and a's edges need no endpoint remapping.
                Vertex v = (Vertex)a.Vertices[i].Clone();
                // Parents is cleared on each copy so no link to the source brep's topology is
                // carried into the merged lists.
                v.Parents = null;
                brepVertices.Add(v);
            }

            // Edges of "a" that are not in overlap with "b" are simply copied to the merged brep
            for (int i = 0; i < a.Edges.Length; i++)
            {
                // An a edge is dropped only when keepSeparate is false and both of its parent
                // faces are matched faces of a, so it lies inside the coincident region. Example:
                // Parents {3, 5}, with both 3 and 5 among the values of facesReplacements, is
                // dropped; Parents {3, 7}, with 7 unmatched, is kept.
                Edge e = (Edge)a.Edges[i].Clone();

                // Checks if these edges belong to faces "a" not in overlap with "b", therefore can not be removed because in any case this edge will be part of the final brep
                if (keepSeparate || !facesReplacements.ContainsValue(e.Parents[0]) || e.Parents.Length <= 1
                    || !facesReplacements.ContainsValue(e.Parents[1]))
                {
                    e.Parents = null;
                    // The new index is the list count before the Add.
                    mergedVertices[i] = brepEdges.Count;
                    brepEdges.Add(e);
                }
            }

            // Merge duplicate vertices
            int[] vertexMapping = new int[b.Vertices.Length];
            // vertexMapping turns each b vertex index into its index in brepVertices.
            for (int i = 0; i < b.Vertices.Length; i++)
            {
                Vertex v = (Vertex)b.Vertices[i].Clone();
                v.Parents = null;
                int result = i;

                // The vertex has to be added only if it is not a duplicate vertex with respect to brep "a"

                // Replacing duplicate vertex index with other brep index
                if (vertexReplacements.ContainsKey(result))
                {
                    // A matched b vertex reuses a's index, which is valid because a's vertices
                    // were copied first and in order. Example: with 10 vertices in a, b vertex 4
                    // matched to a vertex 2 maps to 2, and the first unmatched b vertex maps to
                    // 10.
                    result = vertexReplacements[i];
                }
                // New vertex
                else
                {
                    result = brepVertices.Count;
                    brepVertices.Add(v);
                }

                vertexMapping[i] = result;
            }

            // Dictionary containing the mapping of *old* brep-b's edges indices TO *new* indices
            Dictionary<int, int> newBrepEdgesIndices = new Dictionary<int, int>(b.Edges.Length);

            // Edges of "b" that are not in overlap with "a" are simply copied to the merged brep
            for (int i = 0; i < b.Edges.Length; i++)
            {
                // Unlike the a edges, a b edge whose two parent faces are both matched is dropped
                // even when keepSeparate is true.
                Edge e = (Edge)b.Edges[i].Clone();

                // Checks if these edges belong to faces of b not in overlap with a, therefore can not be removed because in any case this edge will be part of the final brep
                int result = i;
                if (!facesReplacements.ContainsKey(e.Parents[0]) || e.Parents.Length <= 1 || !facesReplacements.ContainsKey(e.Parents[1]))
                {
                    e.Parents = null;

                    // Find repeated edges
                    if (edgeReplacements.ContainsKey(result))
                    {
                        // A b edge that coincides with an a edge takes that a edge's merged index
                        // through mergedVertices, which requires the a edge to have survived the
                        // filter above.
                        result = mergedVertices[edgeReplacements[i]];
                    }
                    else
                    {
                        result = brepEdges.Count;
                        brepEdges.Add(e);
                    }
                    // Only kept b edges get an entry; the face loops of kept b faces look their
                    // segments up here.
                    newBrepEdgesIndices.Add(i, result);

                    // If a vertex replacement has alreay been found than no need to replace it again
                    if (!edgeReplacements.ContainsKey(i))
                    {
                        // Endpoints are remapped only for new edges; a reused edge is represented
                        // by a's edge, whose endpoints already use a's indices.
                        e.StartPointIndex = vertexMapping[e.StartPointIndex];
                        e.EndPointIndex = vertexMapping[e.EndPointIndex];
                    }
                }
            }

            // Faces of "a" that are not in overlap with "b" are simply copied to the merged brep
            for (int i = 0; i < a.Faces.Length; i++)
            {
                // A face of a is a duplicate when some b face was matched to it.
                bool isDuplicate = facesReplacements.ContainsValue(i);

                if (!isDuplicate || keepSeparate)
                {
                    Face f = (Face)a.Faces[i].Clone();

                    if (isDuplicate)
                    {
                        // A duplicate face that is kept because of keepSeparate has its Subdomain
                        // reset to 0.
                        f.Subdomain = 0;
                    }

                    // Each segment's curve index is rewritten through mergedVertices with its
                    // sense unchanged, so every edge bounding a kept a face must have survived the
                    // edge filter.
                    for (int lp = 0; lp < f.Loops.Length; lp++)
                    {
                        for (int j = 0; j < f.Loops[lp].Segments.Length; j++)
                        {
                            // Replacing edge index with the new merged brep's edge index
                            f.Loops[lp].Segments[j] = new OrientedEdge(mergedVertices[f.Loops[lp].Segments[j].CurveIndex], f.Loops[lp].Segments[j].Sense);
                        }
                    }

                    // Copy the parametric surfaces.
                    CopyParametricSurfaces(a.Faces[i], f, false, mergedVertices, a.RebuildTolerance);

                    brepFaces.Add(f);
                }
            }

            // Dropped b faces shift positions, so the index where specialFace2 lands is recorded
            // when it is added.
            int specialFace2idx = -1;

            // Faces of "b" that are not in overlap with "a" are simply copied to the merged brep
            for (int i = 0; i < b.Faces.Length; i++)
            {
                // Adds the faces to the merged brep only if these were not found to overlap with the brep a (contained in facesReplacements)
                if (!facesReplacements.ContainsKey(i))
                {
                    Face f = (Face)b.Faces[i].Clone();

                    // For a Difference the face sense is reversed, together with the surfaces in
                    // CopyParametricSurfaces and the loop senses below, so the kept part of b
                    // bounds the result from the other side.
                    if (keepFlipped)
                    {
                        f.Sense = !f.Sense;
                    }

                    // Copy the parametric surfaces.
                    CopyParametricSurfaces(b.Faces[i], f, keepFlipped, newBrepEdgesIndices, a.RebuildTolerance);

                    for (int j = 0; j < f.Loops.Length; j++)
                    {
                        if (keepFlipped)
                        {
                            f.Loops[j].Sense = !f.Loops[j].Sense;
                        }

                        for (int k = 0; k < f.Loops[j].Segments.Length; k++)
                        {
                            OrientedEdge or = f.Loops[j].Segments[k];
                            bool s = or.Sense;
                            // When the b edge was replaced by an a edge, the segment now points at
                            // a's curve, so its sense is recomputed against that curve's
                            // direction.
                            if (edgeReplacements.ContainsKey(or.CurveIndex))
                            {
                                if (!b.Edges[or.CurveIndex].Curve.IsClosed)
                                {
                                    // For an open curve, equal start points mean the two curves
                                    // run the same way and the sense is kept; otherwise it is
                                    // inverted. Example: Sense true with differing start points
                                    // gives false.
                                    s = or.Sense == ((a.Edges[edgeReplacements[or.CurveIndex]].Curve.StartPoint == b.Edges[or.CurveIndex].Curve.StartPoint));
                                }
                                else
                                {
                                    // A closed curve starts and ends at the same point, so the
                                    // start tangents decide the direction instead.
                                    s = or.Sense == Vector3D.AreCoincident(a.Edges[edgeReplacements[or.CurveIndex]].Curve.StartTangent, b.Edges[or.CurveIndex].Curve.StartTangent);
                                }
                            }

                            // Replacing edge index with the new merged brep's edge index
                            f.Loops[j].Segments[k] = new OrientedEdge(newBrepEdgesIndices[or.CurveIndex], s);
                        }
                    }

                    brepFaces.Add(f);

                    if (i == specialFace2)
                    {
                        specialFace2idx = brepFaces.Count - 1;
                    }
                }
            }

            // The swap happens only when a position was requested and specialFace2 was actually
            // kept.
            if (specialFace1 != -1 && specialFace2idx != -1)
            {
                Face v = brepFaces[specialFace1];
                brepFaces[specialFace1] = brepFaces[specialFace2idx];
                brepFaces[specialFace2idx] = v;
            }

            // The merged brep takes a's rebuild tolerance.
            Brep mergedBrep = new Brep(brepVertices.ToArray(), brepEdges.ToArray(), brepFaces.ToArray(), default, a.RebuildTolerance);
            mergedBrep.CompactVertices();

            return mergedBrep;
        }

        /// <summary>
        /// Gives nf its own clones of f's parametric surfaces, each reversed in U when keepFlipped
        /// is set, remaps nf's trim edge indices through the edges table when one is given, and
        /// assigns f's trimInfo to nf.
        /// </summary>
        internal static void CopyParametricSurfaces(Face f, Face nf, bool keepFlipped, Dictionary<int, int> edges, double rebuildTolerance)
        {
            // Without parametric surfaces, nf is left as the caller cloned it.
            if (f.Parametric == null)
            {
                return;
            }

            nf.SetParametric(new Surface[f.Parametric.Length]);

            for (int i = 0; i < f.Parametric.Length; i++)
            {
                nf.Parametric[i] = (Surface)f.Parametric[i].Clone();

                if (keepFlipped)
                {
                    // Reversing U flips the surface normal, which matches the reversed face Sense
                    // set by BuildBooleanResult.
                    nf.Parametric[i].ReverseU();
                }

                if (edges != null)
                {
                    // This runs once for each surface in the loop, with the same arguments each
                    // time.
                    nf.RemapTrimEdgeIndices(edges, rebuildTolerance, false);
                }
            }

            nf.trimInfo = f.trimInfo;
        }

        /// <summary>
        /// Pairs faces of b with coincident faces of a and fills the edge and vertex tables for
        /// each matched b face. Returns false when a match attempt reports an invalid brep or when
        /// no face matched.
        /// </summary>
        internal static bool MapIntersectingFaces(Brep a, Brep b, out Dictionary<int, int> vertexReplacements, out Dictionary<int, int> edgeReplacements, out Dictionary<int, int> facesReplacements, bool union)
        {
            // All three tables are keyed by an index in b, and their values are the matching index
            // in a.
            facesReplacements = new Dictionary<int, int>(a.Faces.Length);
            edgeReplacements = new Dictionary<int, int>(a.Edges.Length);
            vertexReplacements = new Dictionary<int, int>(a.Vertices.Length);

            for (int i = 0; i < b.Faces.Length; i++)
            {
                Face p = b.Faces[i];

                // A b face without a continuityList has no relations to a and is never matched.
                if (p.continuityList != null)
                {
                    for (int j = 0; j < p.continuityList.Count; j++)
                    {
                        // adjacentFaces[j] indexes a's Faces and lines up with continuityList[j].
                        int index = p.adjacentFaces[j];

                        Face s = a.Faces[index];

                        bool isIn = p.continuityList[j] == Face.FaceRelation.In || p.continuityList[j] == Face.FaceRelation.InvertedAdjacent;

                        bool result = false;
                        bool invalidBrep = false;
                        // Outside relations are never tried. For a union only In or
                        // InvertedAdjacent relations are tried; for the other operations only the
                        // remaining ones are. Example: union false with an Adjacent relation gives
                        // isIn false, which equals union, so the trims are compared.
                        if (p.continuityList[j] != Face.FaceRelation.Outside && union == isIn)
                        {
                            // Try to find overlapping faces...
                            result = s.TryMatchTrimEdges(p, a.RebuildTolerance, edgeReplacements, out invalidBrep, union);
                        }

                        // The first matching a face wins and the break moves on, so each b face
                        // maps to at most one a face; keys cannot repeat because each b index is
                        // visited once.
                        if (result)
                        {
                            facesReplacements.Add(i, index);

                            // MapEdgeEndpoints reads an edge replacement for every segment of p,
                            // so it relies on TryMatchTrimEdges having filled them.
                            MapEdgeEndpoints(a, b, p, edgeReplacements, vertexReplacements);

                            break;
                        }
                        else if (invalidBrep)
                        {
                            // An invalid brep report aborts the whole mapping, even if other faces
                            // already matched.
                            return false;
                        }
                    }
                }
            }

            if (facesReplacements.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Populates the array of indices used to replace vertices that are common between the two breps.
        /// </summary>
        /// <param name="a">Brep A.</param>
        /// <param name="b">Brep B.</param>
        /// <param name="p">Face that intersects the other brep in a full surface area alignment.</param>
        /// <param name="edgeReplacements">Index of "b" brep edges TO index value of "a" brep edges.</param>
        /// <param name="vertexReplacements">Index of "b" brep vertices TO index value of "a" brep vertices.</param>
        private static void MapEdgeEndpoints(Brep a, Brep b, Face p, Dictionary<int,int> edgeReplacements, Dictionary<int,int> vertexReplacements)
        {
            // Test if all brep "b"'s face's start and end vertices are separated by less than a tolerance from "a"
            foreach (Loop l in p.Loops)
            {
                // Each segment's edge must already be in edgeReplacements; the indexer throws
                // otherwise.
                foreach (OrientedEdge oe in l.Segments)
                {
                    int index = edgeReplacements[oe.CurveIndex];
                    Edge eb = b.Edges[oe.CurveIndex];
                    Edge ea = a.Edges[index];

                    // A closed edge has a single endpoint vertex, so only its start is mapped.
                    if (eb.Curve.IsClosed)
                    {
                        // A b vertex already mapped through an earlier edge keeps its first
                        // mapping.
                        if (!vertexReplacements.ContainsKey(eb.StartPointIndex))
                        {
                            vertexReplacements.Add(eb.StartPointIndex, ea.StartPointIndex);
                        }
                    }
                    // Open edge case, ie. start and end point are not the same ones
                    else if (Point3D.DistanceSquared(a.Vertices[ea.StartPointIndex], b.Vertices[eb.StartPointIndex]) < 1e-12) // squaredTol
                    {
                        // The squared tolerance 1e-12 means start points closer than 1e-6 count as
                        // equal, so the edges run the same way and start maps to start, end to
                        // end.
                        if (!vertexReplacements.ContainsKey(eb.StartPointIndex))
                        {
                            vertexReplacements.Add(eb.StartPointIndex, ea.StartPointIndex);
                        }

                        if (!vertexReplacements.ContainsKey(eb.EndPointIndex))
                        {
                            vertexReplacements.Add(eb.EndPointIndex, ea.EndPointIndex);
                        }
                    }
                    else
                    {
                        // Otherwise the edges run in opposite directions, so b's start maps to a's
                        // end and b's end maps to a's start.
                        if (!vertexReplacements.ContainsKey(eb.StartPointIndex))
                        {
                            vertexReplacements.Add(eb.StartPointIndex, ea.EndPointIndex);
                        }

                        if (!vertexReplacements.ContainsKey(eb.EndPointIndex))
                        {
                            vertexReplacements.Add(eb.EndPointIndex, ea.StartPointIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Internal split function.
        /// </summary>
        /// <param name="a">Brep a.</param>
        /// <param name="b">Brep b.</param>
        /// <param name="operation">Boolean operation.</param>
        /// <param name="intersects">Whether the two input breps intersect or not.</param>
        /// <param name="facePoints"> Return the populates points created by this function.</param>
        /// <param name="trimCurves">Trim curves found by the intersection of the two breps.</param>
        /// <returns>One, two or more breps depending by the topology of the input breps, or an empty array in case of Intersect not intersecting breps.</returns>
        internal static Brep[] ComputeBooleanResult(Brep a, Brep b, BooleanOperation2 operation, out bool intersects, out devDept.Geometry.Point3D[] facePoints, out ICurve[] trimCurves)
        {
            // Both out arrays stay null when a shortcut returns before IntersectBreps runs.
            facePoints = null;
            trimCurves = null;

            bool @in, out_;

            // @in marks operations whose kept trim curves on a are reversed, and out_ those whose
            // curves on b are reversed: Union reverses a's, Intersection b's, Difference both.
            switch (operation)
            {
                case BooleanOperation2.Union:
                    @in = true; out_ = false;
                    break;
                case BooleanOperation2.Intersection:
                    @in = false; out_ = true;
                    break;
                case BooleanOperation2.Difference:
                    @in = true; out_ = true;
                    break;
                default:
                    @in = false; out_ = false;
                    break;
            }

            // A positive count from either linking call sends the pair to TrySimpleBoolean before
            // any surface intersection.
            int dupFaceIndex = LinkIntersectingFaces(a, b, false);
            int dupVertexIndex = 0;
            LinkFacesWithTypes(a, b, out dupVertexIndex, false);
            // intersects stays false except in the non-containment shortcut branches below.
            intersects = false;

            if (dupFaceIndex > 0 || dupVertexIndex > 0)
            {
                // keepSeparate false means that coincident faces of a are dropped in the stitched
                // result.
                if (TrySimpleBoolean(a, b, operation, out Brep[] breps, false))
                {
                    return breps;
                }
            }

            // faces1 and faces2 are parallel: entry i of each holds the same intersection, as a
            // trim curve on a and as a trim curve on b.
            IntersectBreps(a, b, out facePoints, out trimCurves, out ICurve[] faces1, out ICurve[] faces2);

            // The smaller tolerance of the two breps is used for face tests and for the result.
            double tol = Math.Min(a.RebuildTolerance, b.RebuildTolerance);

            double tol2 = tol;

            // Working lists of each brep's edges are handed to LocateVertex and SplitEdges.
            List<Edge> brepAEdges = a.Edges.ToList();
            List<Edge> brepBEdges = b.Edges.ToList();

            // vertices, edges and faces collect the topology of the result brep, which the faces
            // of both breps share.
            List<Point3D> vertices = new List<Point3D>();
            List<Edge> edges = new List<Edge>();
            List<Face> faces = new List<Face>();

            Dictionary<int, int> surfaceIntersectMapping1 = new Dictionary<int, int>();
            Dictionary<int, int> surfaceIntersectMapping2 = new Dictionary<int, int>();

            Dictionary<int, int> curve2VertMapping1 = new Dictionary<int, int>();
            Dictionary<int, int> curve2VertMapping2 = new Dictionary<int, int>();

            // Per brep, an int key maps to an inner table from double to int; LocateVertex fills
            // it and SplitEdges consumes it.
            Dictionary<int, Dictionary<double, int>> vert2pntDic1 = new Dictionary<int, Dictionary<double, int>>();
            Dictionary<int, Dictionary<double, int>> vert2pntDic2 = new Dictionary<int, Dictionary<double, int>>();

            // BREP edge index TO list of BREP trim curves / faces
            Dictionary<int, List<int>> edge2FaceMap1 = new Dictionary<int, List<int>>();
            Dictionary<int, List<int>> edge2FaceMap2 = new Dictionary<int, List<int>>();
            
            // Trim curves are grouped by face index, with one map per brep; a face with an entry
            // is split.
            Dictionary<int, List<ICurve>> surfaceToIntersectionMap1 = new Dictionary<int, List<ICurve>>();
            Dictionary<int, List<ICurve>> surfaceToIntersectionMap2 = new Dictionary<int, List<ICurve>>();

            // isConnected is null before the first curve and is recomputed only while it is still
            // true, so it ends true only if every curve pair had an In or InvertedAdjacent side.
            bool? isConnected = null;
            bool hasInnerEdge = false;

            // Creates new Vertices (A, B) and Edges pack representing the curves created from the intersections of the surfaces
            for (int i = 0; i < faces1.Length; i++)
            {
                // The casts require every intersection curve to be a TrimCurve.
                var trimCurve = (TrimCurve)faces1[i];
                var trimCurve2 = (TrimCurve)faces2[i];

                var surfA = a.Faces[trimCurve.ContourInfo.FaceIndex].Parametric[trimCurve.ContourInfo.LoopIndex];
                var surfB = b.Faces[trimCurve2.ContourInfo.FaceIndex].Parametric[trimCurve2.ContourInfo.LoopIndex];

                // The reparametrized surfaces replace only the local variables; the faces keep
                // their own surfaces.
                Surface.Reparametrize(surfA, out _, out _, out var reparamA);
                surfA = reparamA;

                Surface.Reparametrize(surfB, out _, out _, out var reparamB);
                surfB = reparamB;

                surfA.ControlBoundingBox(out devDept.Geometry.Point3D surfAMin, out devDept.Geometry.Point3D surfAMax);
                surfB.ControlBoundingBox(out devDept.Geometry.Point3D surfBMin, out devDept.Geometry.Point3D surfBMax);

                devDept.Geometry.Utility.IntersectionBox(surfAMin, surfAMax, surfBMin, surfBMax,
                    out devDept.Geometry.Point3D clearMin, out devDept.Geometry.Point3D clearMax);

                // inAdd and outAdd start true and are cleared when the curve should not split a's
                // face or b's face.
                bool inAdd = true;
                bool outAdd = true;

                bool isCoTangent1 = false;
                bool isCoTangent2 = false;

                // p1 is b's surface in planar form, taken either directly or as the planar profile
                // of a tabulated surface.
                PlanarSurface p1 = null;
                if (surfB is PlanarSurface)
                {
                    p1 = (PlanarSurface)surfB;
                }
                else if (surfB is TabulatedSurface surfB3 && surfB3.TryGetPlanarProfile(out PlanarSurface pa, out _))
                {
                    p1 = pa;
                }

                // When both faces have adjacency lists, the cotangent flags are left false.
                bool isPlanarCase = a.Faces[trimCurve.ContourInfo.FaceIndex].adjacentFaces != null && b.Faces[trimCurve2.ContourInfo.FaceIndex].adjacentFaces != null;
                // isCoTangent1 is set when a's surface does not cross b's plane along this trim
                // curve.
                if (p1 != null && !surfA.IntersectsPlane(p1.Plane, trimCurve) && !isPlanarCase)
                {
                    isCoTangent1 = true;
                }

                PlanarSurface p2 = null;
                if (surfA is PlanarSurface)
                {
                    p2 = (PlanarSurface)surfA;
                }
                else if (surfA is TabulatedSurface suf4 && suf4.TryGetPlanarProfile(out PlanarSurface paa, out _))
                {
                    p2 = paa;
                }

                if (p2 != null && !surfB.IntersectsPlane(p2.Plane, trimCurve2) && !isPlanarCase)
                {
                    isCoTangent2 = true;
                }

                // Each surface classifies its own trim curve; the result, the status and any
                // existing edge index drive the branches below.
                var result1 = surfA.ClassifyTrimCurve(trimCurve, out bool status1, out int edgeIdx1, false, isCoTangent1);
                var result2 = surfB.ClassifyTrimCurve(trimCurve2, out bool status2, out int edgeIdx2, false, isCoTangent2);

                // trimCurveIsIO reads trimCurve2's topology and trimCurve2IsIO reads trimCurve's;
                // the tests below use them as named.
                bool trimCurveIsIO = trimCurve2.faceTopology == Face.FaceRelation.In || trimCurve2.faceTopology == Face.FaceRelation.InvertedAdjacent;
                bool trimCurve2IsIO = trimCurve.faceTopology == Face.FaceRelation.In || trimCurve.faceTopology == Face.FaceRelation.InvertedAdjacent;

                if (!isConnected.HasValue || isConnected.Value)
                {
                    isConnected = trimCurve2IsIO || trimCurveIsIO;
                }

                // When both classifications succeed, no new edge is built for this pair; any
                // existing edge index that is reported only gets its Kind updated.
                if (result1 && result2)
                {
                    if (edgeIdx1 != -1)
                    {
                        // hasInnerEdge is set when an existing edge is hit on a side whose partner
                        // face is In or InvertedAdjacent.
                        hasInnerEdge |= trimCurve2IsIO;
                        // On a, a Difference with an In, InvertedAdjacent or Adjacent side marks
                        // the edge Manifold unless it is already NonManifold; other cases mark it
                        // NonManifold unless it is Coincident.
                        if (operation == BooleanOperation2.Difference && (trimCurve2IsIO || trimCurve.faceTopology == Face.FaceRelation.Adjacent)
                            && a.Edges[edgeIdx1].Kind != EdgeKind.NonManifold)
                        {
                            a.Edges[edgeIdx1].Kind = EdgeKind.Manifold;
                        }
                        else if (a.Edges[edgeIdx1].Kind != EdgeKind.Coincident)
                        {
                            a.Edges[edgeIdx1].Kind = EdgeKind.NonManifold;
                        }
                    }

                    if (edgeIdx2 != -1)
                    {
                        hasInnerEdge |= trimCurveIsIO;
                        // On b, a Coincident edge keeps its kind and other edges become
                        // NonManifold.
                        if (b.Edges[edgeIdx2].Kind != EdgeKind.Coincident)
                        {
                            b.Edges[edgeIdx2].Kind = EdgeKind.NonManifold;
                        }
                    }
                }
                else
                {
                    // Decides outAdd, whether trimCurve2 joins b's face split. This applies only
                    // to faces of b with adjacency and a relation other than Outside or Adjacent.
                    if (trimCurve2.faceTopology != Face.FaceRelation.Outside && trimCurve2.faceTopology != Face.FaceRelation.Adjacent && b.Faces[trimCurve2.ContourInfo.FaceIndex].adjacentFaces != null)
                    {
                        // Example: in a Union where result1 succeeds with status1 false, outAdd
                        // becomes false and the curve is not used on b.
                        if (!trimCurveIsIO || operation == BooleanOperation2.Union)
                        {
                            // Control whether a split for both breps is required or not...
                            if (result1 && !status1)
                            {
                                // Turn off split
                                outAdd = false;
                            }
                        }
                        else if (trimCurveIsIO && operation != BooleanOperation2.Union)
                        {
                            if (result1 && status1)
                            {
                                outAdd = false;
                            }
                        }
                    }

                    // The mirrored test decides inAdd for a's face from result2 and status2.
                    if (trimCurve.faceTopology != Face.FaceRelation.Outside && trimCurve.faceTopology != Face.FaceRelation.Adjacent
                        && a.Faces[trimCurve.ContourInfo.FaceIndex].adjacentFaces != null)
                    {
                        if (!trimCurve2IsIO || operation != BooleanOperation2.Union)
                        {
                            if (result2 && !status2)
                            {
                                inAdd = false;
                            }
                        }
                        else if (trimCurve2IsIO && operation == BooleanOperation2.Union)
                        {
                            if (result2 && status2)
                            {
                                inAdd = false;
                            }
                        }
                    }

                    // Reversal follows the operation flags from the switch above, and applies only
                    // to curves that are still kept.
                    if (inAdd && @in)
                    {
                        trimCurve.Reverse();
                    }

                    if (outAdd && out_)
                    {
                        trimCurve2.Reverse();
                    }

                    // A shared edge is built only when the curve is kept on both breps.
                    if (outAdd && inAdd)
                    {
                        ICurve intcurve = trimCurve.Edge;

                        int vertIdx1 = -1;
                        int vertIdx2 = -1;

                        var startPt = intcurve.StartPoint;
                        var endPt = intcurve.EndPoint;

                        // The temporary converted vertex
                        Vertex vert = new Vertex(startPt.X, startPt.Y, startPt.Z);
                        // The vertex is looked up on a's side first, and b's result is used only
                        // when a has none; if neither finds it, a new vertex is appended. Example:
                        // with 6 vertices collected and no match, vertIdx1 becomes 6.
                        vertIdx1 = LocateVertex(vert, a, trimCurve, brepAEdges, vert2pntDic1, surfaceIntersectMapping1, vertices, result1);
                        int idx1 = LocateVertex(vert, b, trimCurve2, brepBEdges, vert2pntDic2, surfaceIntersectMapping2, vertices, result2);

                        if (vertIdx1 == -1)
                        {
                            if (idx1 != -1)
                            {
                                vertIdx1 = idx1;
                            }
                            else
                            {
                                vertIdx1 = vertices.Count;
                                vertices.Add(vert);
                            }
                        }

                        Vertex vert_ = new Vertex(endPt.X, endPt.Y, endPt.Z);
                        vertIdx2 = LocateVertex(vert_, a, trimCurve, brepAEdges, vert2pntDic1, surfaceIntersectMapping1, vertices, result1);
                        int idx2 = LocateVertex(vert_, b, trimCurve2, brepBEdges, vert2pntDic2, surfaceIntersectMapping2, vertices, result2);

                        if (vertIdx2 == -1)
                        {
                            if (idx2 != -1)
                            {
                                vertIdx2 = idx2;
                            }
                            else
                            {
                                vertIdx2 = vertices.Count;
                                vertices.Add(vert_);
                            }
                        }

                        Edge edge = new Edge(intcurve, vertIdx1, vertIdx2);

                        // rci holds the edge count before FindOrAddEdge, so an unchanged count
                        // means the edge already existed and idxxx points at it.
                        int rci = edges.Count;

                        // No need to clear string builder or ids list
                        int idxxx = FindOrAddEdge(edge, edges, null, null);
                        // Both trim curves refer to the same result edge, so the split faces of a
                        // and b share it.
                        trimCurve.EdgeIndex = idxxx;
                        trimCurve.FromBooleanIntersection = true;
                        trimCurve2.EdgeIndex = idxxx;
                        trimCurve2.FromBooleanIntersection = true;

                        if (rci == edges.Count)
                        {
                            // Reaching here means the two classifications are not both true, so
                            // equal values mean both failed on a duplicate edge, and the whole
                            // operation returns null.
                            if (result1 == result2)
                            {
                                return null;
                            }

                            // Otherwise the curve stays only on the side whose classification
                            // succeeded. Example: result1 true and result2 false keep inAdd and
                            // clear outAdd.
                            inAdd &= result1;
                            outAdd &= result2;
                        }
                    }

                    if (inAdd)
                    {
                        int sid = trimCurve.ContourInfo.FaceIndex;

                        if (!surfaceToIntersectionMap1.ContainsKey(sid))
                        {
                            surfaceToIntersectionMap1.Add(sid, new List<ICurve>());
                        }

                        surfaceToIntersectionMap1[sid].Add(trimCurve);
                    }

                    if (outAdd)
                    {
                        int sid = trimCurve2.ContourInfo.FaceIndex;

                        if (!surfaceToIntersectionMap2.ContainsKey(sid))
                        {
                            surfaceToIntersectionMap2.Add(sid, new List<ICurve>());
                        }

                        surfaceToIntersectionMap2[sid].Add(trimCurve2);
                    }
                }
            }

            // skip holds when every curve pair was connected or an inner edge was marked.
            bool skip = (isConnected.HasValue && isConnected.Value) || hasInnerEdge;

            // No new intersection edge was created: a Difference keeps a whole and an Intersection
            // is empty, while a Union continues.
            if (edges.Count == 0 && skip)
            {
                if (operation == BooleanOperation2.Difference)
                {
                    return new Brep[] { (Brep)a.Clone() };
                }
                else if (operation == BooleanOperation2.Intersection)
                {
                    return new Brep[0];
                }
            }

            // TryChainCurves reports whether the curves are tangential and returns them chained,
            // ready for ClassifyOverlap.
            bool tangential = TryChainCurves(faces1, out List<Curve> chainedCurves);
            if (faces1.Length == 0 || tangential)
            {
                // With no intersection curves, or only tangential ones, the result follows from
                // containment alone.
                BooleanShortcut res = ClassifyOverlap(a, b, tangential, chainedCurves);

                if (res == BooleanShortcut.SecondInsideFirst)
                {
                    switch (operation)
                    {
                        case BooleanOperation2.Difference:
                            // b lies inside a, so the difference is a and b combined through
                            // CombineSolids at tolerance tol.
                            Brep brep = CombineSolids(new Brep[] { a, b }, tol, true);
                            return new Brep[] { brep };
                        case BooleanOperation2.Intersection:
                            return new Brep[] { (Brep)b.Clone() };
                        case BooleanOperation2.Union:
                            return new Brep[] { (Brep)a.Clone() };
                    }
                }
                else if (res == BooleanShortcut.FirstInsideSecond)
                {
                    switch (operation)
                    {
                        // When a lies inside b, nothing of a is left.
                        case BooleanOperation2.Difference:
                            return new Brep[0];
                        case BooleanOperation2.Intersection:
                            return new Brep[] { (Brep)a.Clone() };
                        case BooleanOperation2.Union:
                            return new Brep[] { (Brep)b.Clone() };
                    }
                }
                else 
                {
                    // For any other classification the breps are returned unchanged (both of them
                    // for a Union), and intersects is set to true.
                    switch(operation)
                    {
                        case BooleanOperation2.Difference:
                            intersects = true;
                            return new Brep[] { (Brep)a.Clone() };
                        case BooleanOperation2.Union:
                            intersects = true;
                            return new Brep[] { (Brep)a.Clone(), (Brep)b.Clone() };
                        case BooleanOperation2.Intersection:
                            intersects = true;
                            return new Brep[0];
                    }
                }
            }

            // The edges of both breps are split at the collected points before the faces are
            // assembled.
            SplitEdges(vert2pntDic1, brepAEdges, edge2FaceMap1, false);
            SplitEdges(vert2pntDic2, brepBEdges, edge2FaceMap2, false);

            for (int i = 0; i < a.Faces.Length; i++)
            {
                // In a Union, an a face with no trim curves is marked IsBooleanResult when it is
                // In or InvertedAdjacent with a b face whose trim curve has this face as its first
                // span index; the mark keeps it out of the coincident-edge test below.
                if (!surfaceToIntersectionMap1.ContainsKey(i) && a.Faces[i].adjacentFaces != null && operation == BooleanOperation2.Union && !a.Faces[i].IsBooleanResult)
                {
                    bool added = true;

                    // Find faces that are cotangents with the other brep...
                    for (int j = 0; j < a.Faces[i].continuityList.Count; j++)
                    {
                        if (a.Faces[i].continuityList[j] == Face.FaceRelation.In || a.Faces[i].continuityList[j] == Face.FaceRelation.InvertedAdjacent)
                        {
                            int fjidx = a.Faces[i].adjacentFaces[j];
                            if (surfaceToIntersectionMap2.TryGetValue(fjidx, out var list))
                            {
                                for (int k = 0; k < list.Count; k++)
                                {
                                    // spanIndices[0] refers to a's face index; the b-side loop
                                    // below compares spanIndices[1].
                                    if (((TrimCurve)list[k]).spanIndices != null && ((TrimCurve)list[k]).spanIndices[0] == i)
                                    {
                                        added = false;
                                        a.Faces[i].IsBooleanResult = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!added)
                        {
                            break;
                        }
                    }
                }

                // For Intersection and Difference, an untouched a face with adjacency looks for a
                // matching face of b.
                if (!surfaceToIntersectionMap1.ContainsKey(i) && !a.Faces[i].IsBooleanResult && operation != BooleanOperation2.Union && a.Faces[i].adjacentFaces != null)
                {
                    bool found = FindAdjacentFace(a, b, a.Faces[i], tol, out Face adjacentFace);

                    // In a Difference, a face with a matching face in b is marked on both sides.
                    if (operation == BooleanOperation2.Difference && found && adjacentFace != null)
                    {
                        a.Faces[i].IsBooleanResult = true;
                        adjacentFace.IsBooleanResult = true;
                    }
                    else
                    {
                        // Otherwise, in a Difference without a match, the face is added only if
                        // its control box overlaps or touches that of some b face related as In.
                        if (operation == BooleanOperation2.Difference && !found && a.Faces[i].continuityList.Contains(Face.FaceRelation.In))
                        {
                            bool overlaps = false;
                            for (int j = 0; j < a.Faces[i].adjacentFaces.Count; j++)
                            {
                                int fjidx = a.Faces[i].adjacentFaces[j];
                                if (a.Faces[i].continuityList[j] == Face.FaceRelation.In)
                                {
                                    a.Faces[i].Parametric[0].ControlBoundingBox(out Point3D minA, out Point3D maxA);
                                    b.Faces[fjidx].Parametric[0].ControlBoundingBox(out Point3D minB, out Point3D maxB);
                                    if (devDept.Geometry.Utility.DoOverlapOrTouch(minA, maxA, minB, maxB))
                                    {
                                        overlaps = true;
                                        break;
                                    }
                                }
                            }

                            // A failed AddOrientedFace aborts the whole operation with null.
                            if (overlaps && !a.AddOrientedFace(i, faces, surfaceToIntersectionMap1, true, vertices, surfaceIntersectMapping1, edges, curve2VertMapping1, false))
                            {
                                return null;
                            }
                        }

                        // A face that was found is added in the remaining cases, such as an
                        // Intersection.
                        if (found && !a.AddOrientedFace(i, faces, surfaceToIntersectionMap1, true, vertices, surfaceIntersectMapping1, edges, curve2VertMapping1, false))
                        {
                            return null;
                        }
                    }
                }
            }

            // Adding trimmed faces to the new brep... Non affected faces to be added to the final brep.
            for (int i = 0; i < a.Faces.Length; i++)
            {
                Face f = a.Faces[i];

                // An a face is split and added when it has trim curves, when it is flagged and the
                // operation is not Intersection, or, in a Union, when it has coincident neighbor
                // edges or circles and was not already marked. Faces that meet none of these are
                // not added in this loop.
                if (surfaceToIntersectionMap1.ContainsKey(i) || (f.isFlagged && operation != BooleanOperation2.Intersection) ||
                    ((HasCoincidentNeighborEdges(a, b, f) || HasCoincidentCircles(a, b, f)) && !f.IsBooleanResult && operation == BooleanOperation2.Union))
                {
                    f.IsBooleanResult = true;
                    // invertSplitResult is false for Union, Intersection and Difference alike.
                    bool invertSplitResult = !(@in || out_);
                    if (!AddSplitFaces(a, i, brepAEdges, edge2FaceMap1, curve2VertMapping1, surfaceIntersectMapping1,
                        surfaceToIntersectionMap1, edges, vertices, faces, null, null, null, invertSplitResult))
                    {
                        return null;
                    }
                }
            }

            // Processing Final BREP's Faces from splitting.
            for (int i = 0; i < b.Faces.Length; i++)
            {
                Face f = b.Faces[i];

                // Candidates are b faces with trim curves, b faces with adjacency to a, and, in a
                // Union, flagged b faces.
                if (surfaceToIntersectionMap2.ContainsKey(i) || f.adjacentFaces != null || (f.isFlagged && operation == BooleanOperation2.Union))
                {
                    bool isInPreserve = true;

                    // A b face without trim curves is skipped if a related a face already produced
                    // it, either through a trim curve spanning back to it or, in a Union, through
                    // coincident trims.
                    if (!surfaceToIntersectionMap2.ContainsKey(i) && f.continuityList != null)
                    {
                        for (int j = 0; j < f.continuityList.Count; j++)
                        {
                            if (f.continuityList[j] == Face.FaceRelation.In || f.continuityList[j] == Face.FaceRelation.InvertedAdjacent)
                            {
                                int fjidx = f.adjacentFaces[j];
                                if (surfaceToIntersectionMap1.TryGetValue(fjidx, out var list))
                                {
                                    for (int k = 0; k < list.Count; k++)
                                    {
                                        if (((TrimCurve)list[k]).spanIndices != null && ((TrimCurve)list[k]).spanIndices[1] == i)
                                        {
                                            isInPreserve = false;
                                            f.IsBooleanResult = true;
                                            break;
                                        }
                                    }
                                }
                                // Cosplit
                                else if (operation == BooleanOperation2.Union && a.Faces[fjidx].AreTrimsCoincident(f, a.RebuildTolerance, true))
                                {
                                    isInPreserve = false;
                                    f.IsBooleanResult = true;
                                    break;
                                }
                            }

                            if (!isInPreserve)
                            {
                                break;
                            }
                        }

                        // Faces which are the same
                        if (!isInPreserve)
                        {
                            continue;
                        }

                        // The midpoint of each outer-loop segment decides the rest: closed stays
                        // true while no midpoint is Outside a, and checkEdge stays true while each
                        // midpoint lies on some related a face within tol2. The loop stops once
                        // both are false.
                        if (!surfaceToIntersectionMap2.ContainsKey(i))
                        {
                            bool closed = true;
                            bool checkEdge = true;
                            foreach (OrientedEdge oe in f.Loops[0].Segments)
                            {
                                ICurve cu = oe.GetOrientedCurve(b.Edges);
                                var pt = cu.PointAt(cu.Domain.Mid);

                                // The point is taken at the middle of the domain of the curve,
                                // oriented as the segment runs.
                                if (a.IsPointInside(pt, true) == pointStatusType.Outside)
                                {
                                    closed = false;

                                    if (!checkEdge)
                                    {
                                        break;
                                    }
                                }

                                bool isEdgeOnFace = false;
                                for (int j = 0; j < f.adjacentFaces.Count; j++)
                                {
                                    if (a.Faces[f.adjacentFaces[j]].Parametric[0].ContainsPoint(pt, tol2))
                                    {
                                        isEdgeOnFace = true;
                                        break;
                                    }
                                }

                                if (!isEdgeOnFace)
                                {
                                    checkEdge = false;

                                    if (!closed)
                                    {
                                        break;
                                    }
                                }
                            }

                            // Traced outcomes: outside a Union, the face is kept only when
                            // checkEdge is false and closed is true; in a Union it is skipped only
                            // in that same case. Example: all midpoints inside a but one off a's
                            // faces keeps the face for a Difference and drops it for a Union.
                            if (checkEdge && operation != BooleanOperation2.Union)
                            {
                                continue;
                            }

                            if (closed && !checkEdge)
                            {
                                if (operation == BooleanOperation2.Union)
                                {
                                    continue;
                                }
                            }
                            else if (operation != BooleanOperation2.Union)
                            {
                                continue;
                            }
                        }
                    }

                    f.IsBooleanResult = true;

                    // Only a Difference inverts the split result on b's side.
                    bool invertSplitResult = operation == BooleanOperation2.Difference;

                    // Copy the material, color and data of the adjacent face of brep a.
                    string materialName = f.adjacentFaces != null ? a.Faces[f.adjacentFaces[0]].MaterialName : null;
                    // The material, color and face data come from the first related a face, and
                    // stay null for a b face with no adjacency.
                    Color? color = f.adjacentFaces != null ? a.Faces[f.adjacentFaces[0]].Color : null;
                    object faceData = f.adjacentFaces != null ? a.Faces[f.adjacentFaces[0]].FaceData : null;

                    if (!AddSplitFaces(b, i, brepBEdges, edge2FaceMap2, curve2VertMapping2, surfaceIntersectMapping2,
                        surfaceToIntersectionMap2, edges, vertices, faces, color, materialName, faceData, invertSplitResult)) 
                    {
                        return null;
                    }
                }
            }

            // A result brep is built only when vertices, edges and faces were all collected;
            // otherwise an empty array is returned.
            if (vertices.Count > 0 && edges.Count > 0 && faces.Count > 0)
            {
                var fv = vertices.ToArray();
                var fe = edges.ToArray();
                var ff = faces.ToArray();

                // The flags are cleared over the new arrays, with an empty collection passed as
                // the fourth argument.
                ClearTopologyFlags(fv, fe, ff, [], true);

                Brep mergedBrep01 = new Brep(fv, fe, ff, default, tol);
                // SplitIntoComponents can return null, in which case the single merged brep is
                // returned.
                Brep[] secondResultSet = SplitIntoComponents(mergedBrep01);

                if (secondResultSet == null)
                {
                    secondResultSet = new Brep[] { mergedBrep01 };
                }

                return secondResultSet;
            }
            else
            {
                return new Brep[] { };
            }
        }
    }
}

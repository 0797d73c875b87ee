/*
 * Builds layered meshes from a set of edges and fills interior nodes of a patch from its boundary.
 * BuildVertexMap gives each distinct edge endpoint a new index; WriteTriangles uses that map to
 * emit two triangles per edge per layer, and SweepVertices or SweepFrames fill the new vertex
 * columns by a translation or a rotation. All three share one layout: the copy of vertex k at
 * layer L sits at map[k] plus L times the map's size. A failed resize returns -199 and success
 * returns 0.
 */
using System;
using System.Collections.Generic;

    internal static class SurfaceMeshBuilder
    {
		public static void BuildVertexMap(PixelGrid mesh, uint numVerticesPerTriangle, Dictionary<uint, uint> vertexMap)
        {
            uint count = mesh.GetHeight();
            // New indices start at the passed count and grow by one per first-seen endpoint.
            // Example: edges (5,7) and (7,9) starting at 10 map 5 to 10, 7 to 11 and 9 to 12.
            uint vIdx = numVerticesPerTriangle;

			vertexMap.Clear();

            for (uint i = 0; i < count; i++)
            {
                uint T0 = mesh.ElementIndex(0, i);
                uint T1 = mesh.ElementIndex(1, i);

                if (!vertexMap.ContainsKey(T0))
                    vertexMap[T0] = vIdx++;
                if (!vertexMap.ContainsKey(T1))
                    vertexMap[T1] = vIdx++;
            }
        }

		public static int WriteTriangles(PixelGrid inMesh, Dictionary<uint, uint> vertexMap, uint levels, int m, PixelGrid outMesh)
        {
			uint V1 = outMesh.GetHeight();
			uint count = inMesh.GetHeight();
			uint layerSize = (uint)vertexMap.Count;
			uint triangleRow = V1;
			// New triangles are written from row V1 on, two rows per edge per layer.
			if (!outMesh.ResizeAndFill(Convert.ToUInt32(3), Convert.ToUInt32(V1 + 2U * count * levels), 0U))
				return -199;
			for (uint edge = 0U; edge < count; edge += 1U)
            {
				uint bottomStart = inMesh.ElementIndex(0U, edge);
				uint bottomEnd = inMesh.ElementIndex(1U, edge);
				uint topEnd = vertexMap[bottomEnd];
				// The top of the first layer is the mapped copy of each endpoint; each later layer
				// moves up by layerSize, matching where SweepVertices stores that layer.
				uint topStart = vertexMap[bottomStart];
				uint level = 0U;
				while (level < levels)
                {
					bool oddParity = Convert.ToBoolean((edge + level) & 1U);
					// m selects the diagonal of each quad: 0 always splits from bottomEnd to
					// topStart, 2 alternates by the parity of edge plus level in a checkerboard,
					// and any other value always splits from bottomStart to topEnd. Example for m
					// of 2: edge 0 at level 0 takes the second form, and edge 0 at level 1 the
					// first.
					if (m == 0 || (m == 2 && oddParity))
                    {
						outMesh.SetElement(0U, triangleRow, bottomStart);
						outMesh.SetElement(1U, triangleRow, bottomEnd);
						outMesh.SetElement(2U, triangleRow, topStart);
						outMesh.SetElement(0U, triangleRow + 1U, bottomEnd);
						outMesh.SetElement(1U, triangleRow + 1U, topEnd);
						outMesh.SetElement(2U, triangleRow + 1U, topStart);
					}
                    else
                    {
						outMesh.SetElement(0U, triangleRow, bottomStart);
						outMesh.SetElement(1U, triangleRow, bottomEnd);
						outMesh.SetElement(2U, triangleRow, topEnd);
						outMesh.SetElement(0U, triangleRow + 1U, bottomStart);
						outMesh.SetElement(1U, triangleRow + 1U, topEnd);
						outMesh.SetElement(2U, triangleRow + 1U, topStart);
					}
					bottomStart = topStart;
					bottomEnd = topEnd;
					topEnd += layerSize;
					topStart += layerSize;
					level += 1U;
					triangleRow += 2U;
				}
			}
			return 0;
		}

		public static int SweepVertices(Dictionary<uint, uint> vertexMap, double[] D, uint levels, double n1, double n2, Geometry2 outMesh)
        {
			uint firstColumn = outMesh.GetColumns();
			uint mapCount = Convert.ToUInt32(vertexMap.Count);
			uint columnCount = firstColumn + levels * mapCount;
			// Returning here on an empty map or zero layers happens before ReshapeFill, so outMesh
			// is left as it was.
			if (vertexMap.Count == 0 || levels == 0U)
				return 0;
			if (!outMesh.ReshapeFill((uint)D.Length, columnCount, 0.0))
				return -199;
			double step = 1.0 / (double)levels;
			for (uint level = 0U; level < levels; level += 1U)
            {
				double linearFraction;
				// Layer L sits at (L+1)/levels of D, for example 0.25, 0.5, 0.75 and 1.0 for four
				// layers; when n1 and n2 are both positive GrowthFactor reshapes that spacing.
				double fraction = linearFraction = (double)(level + 1U) * step;
				if (n1 > 0.0 && n2 > 0.0)
					fraction = InterpolationMath.GrowthFactor(linearFraction, n1, n2);
				foreach (KeyValuePair<uint, uint> item in vertexMap)
                {
					uint key = item.Key;
					uint val = item.Value + level * mapCount;
					uint sourcePos = outMesh.ToOffset(key);
					uint pos = outMesh.ToOffset(val);
					// Each copy starts as the source vertex column and then has fraction times D
					// added.
					VectorKernels.CopyStrided(sourcePos, outMesh, pos, outMesh, (uint)D.Length);
					double p = fraction;
					pos = outMesh.ToOffset(val);
					VectorKernels.AxpyBlock(p, 0U, D, pos, outMesh, (uint)D.Length);
				}
			}
			return 0;
		}

		public static int SweepFrames(Dictionary<uint, uint> vertexMap, double[] T1, double[] d, uint levels, double n1, double n2, Geometry2 outMesh)
        {
			uint V1 = outMesh.GetColumns();
			uint count = Convert.ToUInt32(vertexMap.Count);
			uint columnCount = V1 + levels * count;

			uint V2 = 0U;
			uint V3 = 0U;

			double[] offset = new double[3];
			double[] angleVector = new double[3];
			double[] rotated = new double[3];
			Frame a = new Frame();

			if (vertexMap.Count == 0 || levels == 0U)
				return 0;
			if (!outMesh.ReshapeFill(3U, columnCount, 0.0))
				return -199;
			double step = 1.0 / (double)levels;
			for (uint i = 0U; i < levels; i += 1U)
            {
				double linearFraction;
				double val = linearFraction = (double)(i + 1U) * step;
				if (n1 > 0.0 && n2 > 0.0)
					val = InterpolationMath.GrowthFactor(linearFraction, n1, n2);
				VectorKernels.ScaleAll(val, d, angleVector);
				// The angle vector d is scaled by the layer fraction, so the last layer gets the
				// full rotation d.
				a.SetFromAngleVector(angleVector);
				foreach (KeyValuePair<uint, uint> item in vertexMap)
                {
					V2 = item.Key;
					V3 = item.Value + i * count;
					// offset is the difference between the vertex and T1, and rotated starts as
					// T1, so the frame is applied about T1 before the three values are stored.
					VectorKernels.DiffTriple(outMesh.ToOffset(V2), outMesh, 0U, T1, 0U, offset);
					VectorKernels.CopyVectorAll(T1, rotated);
					ArrayMath.AccumulateUnitProduct(a.RotationPlusIdentity, offset, rotated, 1);
					uint pos = outMesh.ToOffset(Convert.ToUInt32(V3));
					VectorKernels.CopyThree(0U, rotated, pos, outMesh);
				}
			}
			return 0;
		}

		public static uint GetNodeIndex(uint i, uint j, uint m, uint p, uint baseIdx, UIntVector Ov)
        {
			uint result;
			// Walks the boundary in Ov order: bottom row 0..m, right column upward, top row
			// backwards, then left column; interior nodes are numbered from baseIdx. Example for m
			// = p = 2: (2,1) gives Ov[3], (0,1) gives Ov[7] and (1,1) gives baseIdx. Testing j ==
			// 0 first keeps (0,0) at Ov[0] instead of the left-column formula's Ov[2(m+p)].
			if (j == 0U)
				result = Ov[i];
			else if (i == m)
				result = Ov[m + j];
			else if (j == p)
				result = Ov[2U * m + p - i];
			else if (i == 0U)
				result = Ov[2U * (m + p) - j];
			else
				result = baseIdx + (i - 1U) * (p - 1U) + j - 1U;
			return result;
		}

		public static void AssembleQuad8Vector3(uint i, uint j, uint m, uint p, uint baseIdx, UIntVector Ov, Geometry2 tcp)
        {
			double[] blended;
			double u = i / (double)m;
			double v = j / (double)p;
			uint pos = GetNodeIndex(0U, 0U, m, p, baseIdx, Ov);
			uint pos2 = GetNodeIndex(m, 0U, m, p, baseIdx, Ov);
			uint pos3 = GetNodeIndex(m, p, m, p, baseIdx, Ov);
			uint pos4 = GetNodeIndex(0U, p, m, p, baseIdx, Ov);
			uint pos5 = GetNodeIndex(i, 0U, m, p, baseIdx, Ov);
			uint pos6 = GetNodeIndex(m, j, m, p, baseIdx, Ov);
			uint pos7 = GetNodeIndex(i, p, m, p, baseIdx, Ov);
			uint pos8 = GetNodeIndex(0U, j, m, p, baseIdx, Ov);
			uint pos9 = GetNodeIndex(i, j, m, p, baseIdx, Ov);
			blended = new double[3];
			// Coons-style blend at u = i/m and v = j/p: the four edge nodes weighted 1-v, u, v and
			// 1-u, minus the four corners weighted by bilinear products. At u = v = 0.5 the edges
			// weigh 0.5 and the corners -0.25. The sum overwrites node (i,j).
			VectorKernels.AxpyTriple(1.0 - v, tcp.ToOffset(pos5), tcp, 0U, blended);
			VectorKernels.AxpyTriple(u, tcp.ToOffset(pos6), tcp, 0U, blended);
			VectorKernels.AxpyTriple(v, tcp.ToOffset(pos7), tcp, 0U, blended);
			VectorKernels.AxpyTriple(1.0 - u, tcp.ToOffset(pos8), tcp, 0U, blended);
			VectorKernels.AxpyTriple(-(1.0 - u) * (1.0 - v), tcp.ToOffset(pos), tcp, 0U, blended);
			VectorKernels.AxpyTriple(-u * (1.0 - v), tcp.ToOffset(pos2), tcp, 0U, blended);
			VectorKernels.AxpyTriple(-u * v, tcp.ToOffset(pos3), tcp, 0U, blended);
			VectorKernels.AxpyTriple(-(1.0 - u) * v, tcp.ToOffset(pos4), tcp, 0U, blended);
			VectorKernels.CopyThree(0U, blended, tcp.ToOffset(pos9), tcp);
		}

		public static void AssembleQuad8Vector2(uint i, uint j, uint m, uint p, uint baseIdx, UIntVector Ov, Geometry2 surface)
        {
			double[] blended;
			double u = i / (double)m;
			double v = j / (double)p;
			uint pos = GetNodeIndex(0U, 0U, m, p, baseIdx, Ov);
			uint pos2 = GetNodeIndex(m, 0U, m, p, baseIdx, Ov);
			uint pos3 = GetNodeIndex(m, p, m, p, baseIdx, Ov);
			uint pos4 = GetNodeIndex(0U, p, m, p, baseIdx, Ov);
			uint pos5 = GetNodeIndex(i, 0U, m, p, baseIdx, Ov);
			uint pos6 = GetNodeIndex(m, j, m, p, baseIdx, Ov);
			uint pos7 = GetNodeIndex(i, p, m, p, baseIdx, Ov);
			uint pos8 = GetNodeIndex(0U, j, m, p, baseIdx, Ov);
			uint pos9 = GetNodeIndex(i, j, m, p, baseIdx, Ov);
			blended = new double[2];
			VectorKernels.AxpyPair(1.0 - v, surface.ToOffset(pos5), surface, 0U, blended);
			VectorKernels.AxpyPair(u, surface.ToOffset(pos6), surface, 0U, blended);
			VectorKernels.AxpyPair(v, surface.ToOffset(pos7), surface, 0U, blended);
			VectorKernels.AxpyPair(1.0 - u, surface.ToOffset(pos8), surface, 0U, blended);
			VectorKernels.AxpyPair(-(1.0 - u) * (1.0 - v), surface.ToOffset(pos), surface, 0U, blended);
			VectorKernels.AxpyPair(-u * (1.0 - v), surface.ToOffset(pos2), surface, 0U, blended);
			VectorKernels.AxpyPair(-u * v, surface.ToOffset(pos3), surface, 0U, blended);
			VectorKernels.AxpyPair(-(1.0 - u) * v, surface.ToOffset(pos4), surface, 0U, blended);
            VectorKernels.CopyPair(0U, blended, surface.ToOffset(pos9), surface);
		}

		public static void AssembleQuad8Dispatch(uint i, uint j, uint m, uint p, uint baseIdx, UIntVector Ov, Geometry2 pSurface, uint dim)
        {
			// Only dimensions 2 and 3 are handled; any other dim leaves the surface unchanged.
			if (dim == 2U)
				AssembleQuad8Vector2(i, j, m, p, baseIdx, Ov, pSurface);
			if (dim == 3U)
				AssembleQuad8Vector3(i, j, m, p, baseIdx, Ov, pSurface);
		}
    }

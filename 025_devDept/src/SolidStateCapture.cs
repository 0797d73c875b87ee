/*
 * Saves the per-portion data of a Solid and later writes it back, reusing the snapshot objects and
 * their arrays across captures. CaptureState fills one PortionSnapshot per portion through the
 * shared Copy routine. RestoreState runs the same Copy in the other direction and requires the
 * solid to have as many portions as at capture time. Copy grows target arrays as needed but never
 * shrinks them, and it updates existing point and plane objects in place.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
sealed class SolidStateCapture {
	int portionCount;
	SolidStateCapture.PortionSnapshot[] snapshots = new SolidStateCapture.PortionSnapshot[50];
	public SolidStateCapture() {
	}
	public void CaptureState(Solid solid) {
		portionCount = solid.Portions.Count;
		// The snapshot array starts at 50 entries and only grows.
		if (snapshots.Length < portionCount) {
			System.Array.Resize<SolidStateCapture.PortionSnapshot>(ref snapshots, portionCount);
		}
		for (int index = 0; index < portionCount; index++) {
			snapshots[index] = snapshots[index] ?? new SolidStateCapture.PortionSnapshot();
			snapshots[index].LoadFrom(solid.Portions[index]);
		}
	}
	public void RestoreState(Solid solid) {
		// A changed portion count throws before anything is written.
		if (portionCount != solid.Portions.Count) {
			throw new devDept.Eyeshot.EyeshotException(StringLookup.GetString(1159818760));
		}
		for (int index = 0; index < portionCount; index++) {
			snapshots[index].SaveTo(solid.Portions[index]);
		}
	}
	internal sealed class PortionSnapshot : Solid.Portion {
		public PortionSnapshot() {
			localMin = new Point3D();
			localMax = new Point3D();
		}
		public void LoadFrom(Solid.Portion portion) {
			Copy(portion, this);
		}
		public void SaveTo(Solid.Portion portion) {
			Copy(this, portion);
		}
		static void Copy(Solid.Portion source, Solid.Portion target) {
			target.Id = source.Id;
			target.vertexCount = source.vertexCount;
			target.faceCount = source.faceCount;
			target.edgeCount = source.edgeCount;
			target.contourCount = source.contourCount;
			target.MaxNov = source.MaxNov;
			target.MaxNoe = source.MaxNoe;
			target.MaxNof = source.MaxNof;
			target.MaxNoc = source.MaxNoc;
			target.novTemp = source.novTemp;
			// The edge, face, cycle, plane and user arrays are sized to count + 1, matching the
			// count + 1 elements copied below.
			EnsureCapacity(ref target._vertices, source.VertexCount);
			EnsureCapacity(ref target.edgeDatas, source.edgeCount + 1);
			EnsureCapacity(ref target.faces, source.FaceCount + 1);
			EnsureCapacity(ref target.cycles, source.contourCount + 1);
			EnsureCapacity(ref target.planes, source.FaceCount + 1);
			EnsureCapacity(ref target.user, source.edgeCount + 1);
			// A missing target vertex gets a clone. An existing one keeps its identity and only
			// takes the new coordinates.
			for (int index = 0; index < source.vertexCount; index++) {
				Point3D vertex = source._vertices[index];
				if (target._vertices[index] == null) {
					target._vertices[index] = (Point3D)vertex.Clone();
				} else {
					Point3D existing = target._vertices[index];
					existing.X = vertex.X;
					existing.Y = vertex.Y;
					existing.Z = vertex.Z;
				}
			}
			for (int index = 0; index < source.faceCount; index++) {
				PlaneEquation plane = source.planes[index];
				if (target.planes[index] == null) {
					target.planes[index] = (PlaneEquation)plane.Clone();
				} else {
					PlaneEquation existing = target.planes[index];
					existing.X = plane.X;
					existing.Y = plane.Y;
					existing.Z = plane.Z;
					existing.D = plane.D;
				}
			}
			// Array.Copy copies the elements themselves, so any reference-type entries end up
			// shared between source and target.
			System.Array.Copy(source.edgeDatas, target.edgeDatas, source.edgeCount + 1);
			System.Array.Copy(source.cycles, target.cycles, source.contourCount + 1);
			System.Array.Copy(source.user, target.user, source.edgeCount + 1);
			System.Array.Copy(source.faces, target.faces, source.faceCount + 1);
			// Bounds are copied only when both exist on the source. The snapshot constructor
			// creates its own localMin and localMax, so a snapshot used as the target can receive
			// them.
			if (source.localMin != null && source.localMax != null) {
				target.localMin.X = source.localMin.X;
				target.localMin.Y = source.localMin.Y;
				target.localMin.Z = source.localMin.Z;
				target.localMax.X = source.localMax.X;
				target.localMax.Y = source.localMax.Y;
				target.localMax.Z = source.localMax.Z;
			}
		}
		static void EnsureCapacity<T>(ref T[] array, int size) {
			if (array.Length < size) {
				System.Array.Resize<T>(ref array, size);
			}
		}
	}
}

/// <summary>
/// Settings and results of the unstructured mesher: the error and warning catalogue a run fills,
/// the meshing options and the mesh a run starts from.
/// </summary>
internal static class Configuration
{
	internal sealed class ErrorCatalog
	{
		internal enum ErrorCodes
		{
			CM2_NO_ERROR,
			CM2_LICENSE_ERROR,
			CM2_MODE_ERROR,
			CM2_DATA_ERROR,
			CM2_NODES_LIMIT_ERROR,
			CM2_NODE_ERROR,
			CM2_EDGE_ERROR,
			CM2_FACE_ERROR,
			CM2_BOUNDARY_ERROR,
			CM2_DEGENERATED_ELEMENT,
			CM2_SYSTEM_MEMORY_ERROR,
		}

		internal enum MeshWarning
		{
			CM2_NO_WARNING,
			CM2_INTERRUPTION,
			CM2_NODES_LIMIT_WARNING,
			CM2_NODE_DISCARDED,
			CM2_EDGE_DISCARDED,
			CM2_FACE_DISCARDED,
			CM2_BOUNDARY_WARNING,
			CM2_SHAPE_QUALITY_WARNING,
		}
	}

	internal sealed class MeshOptions
	{
		internal enum ow
		{
			ax,
			bax,
			cax,
		}

		internal enum MeshMode
		{
			Mesh,
			Refine,
		}
	}

	internal sealed class MeshSource
	{
	}
}

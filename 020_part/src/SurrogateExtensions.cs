using devDept.Serialization.Teigha.Core;
using Teigha.Core;

/// <summary>
/// OdDbHandle and OdGePoint3d extensions for serialization
/// </summary>
internal static class SurrogateExtensions
{
	/// <summary>
	/// Wraps a handle in a serializable surrogate so saved data need not carry the native Teigha
	/// type.
	/// </summary>
	public static OdDbHandleSurrogate ToSurrogate(this OdDbHandle value)
	{
		return new OdDbHandleSurrogate(value);
	}

	/// <summary>
	/// Same conversion for 3D points.
	/// </summary>
	public static OdGePoint3dSurrogate ToSurrogate(this OdGePoint3d value)
	{
		return new OdGePoint3dSurrogate(value);
	}
}

/*
 * Declares an options class with only an empty parameterless constructor.
 */
using devDept.Geometry;

sealed class ToolPathOptions {
	public ToolPathOptions() {
	}
}

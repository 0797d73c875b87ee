using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// The constants of the WebGL writer: the size the scene is scaled to (as the scene writers'
    /// DefaultBoxSize) and the placeholders of the HTML template it fills, the same the other copy
    /// of the writer (014's WriteWebGL) replaces.
    /// </summary>
    internal static class Constants
    {
        internal static readonly Size3D DefaultSize = new Size3D(350, 350, 350);

        /// <summary>Where the template takes the script library.</summary>
        internal const string Script = "AS_pathAssetAbsRef";

        /// <summary>Where the template takes the scene.</summary>
        internal const string Scene = "AS_bodyOfJs";

        /// <summary>Where the template takes the page's background colour.</summary>
        internal const string EmbeddedStyle = "AS_htmlBodyColor";

        internal const string EmbeddedStyleStartBody = " background=\"";

        internal const string EmbeddedStyleEndBody = "\"";
    }
}

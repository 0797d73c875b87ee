namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// The texts of the WebGL writer: the error for an unreadable template, the log line for a
    /// scene without visible entities, and the script header of the scene, whose {0} is the
    /// product and version text. They are the texts the other copy of the writer
    /// (014's WriteWebGL) writes at the same points.
    /// </summary>
    internal static class WriteWebGLResource
    {
        internal const string Exception = "Cannot read the provided htmlTemplate: ";

        internal const string ThereAreNoVisibleEntities = "No entity defined in the scene";

        internal static readonly string JsonComment = "require('WebGLMiscUtils','WebGLUtilsEx');" + System.Environment.NewLine + "introduce('AS_modeler','VK_shading','{0}');";
    }
}

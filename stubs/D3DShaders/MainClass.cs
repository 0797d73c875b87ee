// Stand-in for D3DShaders.MainClass of the compiled-shader assembly: creating it loads the assembly; it holds no shaders.
namespace D3DShaders
{
    /// <summary>
    /// The class the library creates once so that the shader assembly is loaded, and whose
    /// assembly it reads the precompiled shaders from.
    /// </summary>
    public class MainClass
    {
    }
}

namespace devDept.Eyeshot {

    public abstract partial class Environment : EnvironmentBase
    {
        internal ProductLicense CameraParameters;
    }
}

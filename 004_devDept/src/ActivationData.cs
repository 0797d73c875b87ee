/// <summary>
/// Holds two public string constants; code using them compiles their values inline.
/// </summary>
public sealed class ActivationData
{
        public const string userInfo = "YOUR_USER_INFO";
        public const string userSignature = "YOUR_USER_SIGNATURE";
}

internal sealed partial class ImageResources
{
    /// <summary>
    /// Static slots shared by every instance; each stays null until first assigned, so readers must
    /// treat null as not yet loaded rather than missing.
    /// </summary>
    private static System.Drawing.Image CachedImage01;
    private static System.Drawing.Image CachedImage02;
    private static System.Drawing.Image CachedImage03;
    private static System.Drawing.Image CachedImage04;
    private static System.Drawing.Image CachedImage05;
    private static System.Drawing.Image CachedImage06;
    private static System.Drawing.Image CachedImage07;
    private static System.Drawing.Image CachedImage08;
    private static System.Drawing.Image CachedImage09;
    private static System.Drawing.Image CachedImage10;
    private static System.Drawing.Image CachedImage11;
    private static System.Drawing.Image CachedImage12;
    private static System.Drawing.Image CachedImage13;
    private static System.Drawing.Image CachedImage14;
    private static System.Drawing.Image CachedImage15;
    /// <summary>
    /// The only Icon among these slots.
    /// </summary>
    private static System.Drawing.Icon CachedIcon;
    private static System.Drawing.Image CachedImage16;
    private static System.Drawing.Image CachedImage17;

    /// <summary>
    /// Private constructor prevents instantiation; members are reached statically.
    /// </summary>
    private ImageResources()
    {
    }
}

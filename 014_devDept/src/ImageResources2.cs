internal sealed partial class ImageResources2 {
    /// <summary>
    /// Static fields are shared by the whole process, not held per instance, and with no
    /// initializer each holds null until assigned.
    /// </summary>
    private static System.Drawing.Image image01;
    private static System.Drawing.Image image02;
    private static System.Drawing.Image image03;
    private static System.Drawing.Image image04;
    private static System.Drawing.Image image05;
    private static System.Drawing.Image image06;
    private static System.Drawing.Image image07;
    private static System.Drawing.Image image08;
    private static System.Drawing.Image image09;
    private static System.Drawing.Image image10;
    private static System.Drawing.Image image11;
    private static System.Drawing.Image image12;
    private static System.Drawing.Image image13;
    private static System.Drawing.Image image14;
    private static System.Drawing.Image image15;
    /// <summary>
    /// This field alone is an Icon rather than an Image.
    /// </summary>
    private static System.Drawing.Icon icon16;
    private static System.Drawing.Image image17;
    private static System.Drawing.Image image18;

    /// <summary>
    /// A private constructor stops code outside the class from creating instances.
    /// </summary>
    private ImageResources2() {
    }
}

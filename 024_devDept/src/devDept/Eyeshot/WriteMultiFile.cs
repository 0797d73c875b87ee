using devDept;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Base of the translators that write a set of files; the workspace reports its thumbnail
    /// updates through it, with its progress and cancellation.
    /// </summary>
    public abstract class WriteMultiFile : WorkUnit
    {
        /// <summary>
        /// Gets or sets the description shown in the progress bar while thumbnails are updated.
        /// </summary>
        public string UpdatingThumbnailsText { get; set; } = "Updating thumbnails";
    }
}

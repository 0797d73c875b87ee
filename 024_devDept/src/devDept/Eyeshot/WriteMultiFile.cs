using System;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The base of a work unit that writes many files in one run; a workspace reports to it while it
	/// updates the files' thumbnails.
	/// </summary>
	public abstract class WriteMultiFile : WorkUnit
	{
		/// <summary>Gets or sets the progress text shown while the thumbnails are updated.</summary>
		public string UpdatingThumbnailsText { get; set; }
	}
}

/*
 * Wraps a native resource view handle in a ResourceBase2 instance so other code can pass it
 * around.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Runtime;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

[Guid("8a6bb301-7e7e-41F4-a8e0-5b32f7f99b18")]
internal class ResourceView : ResourceBase2 {
	public ResourceView(IntPtr handle) : base(handle) {
	}
	/// <summary>
	/// A zero handle converts to null; any other handle yields a new ResourceView on each
	/// conversion.
	/// </summary>
	public static explicit operator ResourceView(IntPtr handle) {
		if (!(handle == IntPtr.Zero)) {
			return new ResourceView(handle);
		}
		return null;
	}
}

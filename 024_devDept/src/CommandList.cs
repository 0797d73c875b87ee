/*
 * Wraps a native command list handle in a NativeWrapper so other code can hold it and release it
 * through ReleaseHandle.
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
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

[Guid("D5A2F60C-37B2-44A2-937B-8D8EB9726821")]
internal sealed partial class CommandList : NativeWrapper {
	public CommandList(IntPtr handle) : base(handle) {
	}
	/// <summary>
	/// A zero handle converts to null; any other handle yields a new CommandList on each
	/// conversion.
	/// </summary>
	public static explicit operator CommandList(IntPtr handle) {
		if (!(handle == IntPtr.Zero)) {
			return new CommandList(handle);
		}
		return null;
	}
	public void ReleaseHandle(IntPtr handle) {
		ReleaseHandleNative(handle);
	}
}

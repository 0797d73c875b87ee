/*
 * Wraps a native COM object by its GUID, either around an existing pointer or, through the second
 * constructor, by letting DocumentHandle3.Bind attach itself to this wrapper for the given target.
 * GetDocument reads the associated document through an out parameter, and IntPtr.Zero converts to
 * null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("B07C4FE5-310D-4ba8-A23C-4F0F206F218B")]
internal sealed partial class NativeDocument : SharpDX.ComObject
{
	public NativeDocument(IntPtr pointer)
		: base(pointer)
	{
	}

	public NativeDocument(DocumentHandle3 document, ElementTarget target)
	{
		document.Bind(target, this);
	}

	public static explicit operator NativeDocument(IntPtr pointer)
	{
		if (pointer == IntPtr.Zero)
		{
			return null;
		}
		return new NativeDocument(pointer);
	}

	public DocumentHandle3 GetDocument()
	{
		DocumentHandle3 document;
		this.GetDocumentCore(out document);
		return document;
	}
}

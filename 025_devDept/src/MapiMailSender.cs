/*
 * Sends one message through the Simple MAPI MAPISendMail function in mapi32. SendMail fills a
 * MapiMessage with the subject and body, and copies one recipient into unmanaged memory. When an
 * attachment name is given, it also copies one file attachment, then points the message at those
 * blocks and calls the native function. Attachment bytes are first written to a new temporary file
 * whose path is sent; without bytes, attachmentName is sent as a full path. A nonzero result or
 * last error becomes an exception, and a COMException or FileNotFoundException ends as false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

#pragma warning disable 0169, 1591
internal sealed class MapiMailSender
{
	/// <summary>
	/// Private constructor: the class is used only through its static SendMail.
	/// </summary>
	private MapiMailSender()
	{
	}

	[System.Security.SecuritySafeCritical]
	public static bool SendMail(string recipient, string sender, string subject, string body, string attachmentName, byte[] attachmentData)
	{
		try
		{
			// Every pointer and count starts empty; the recipient and attachment blocks are
			// attached below, with each count set alongside its pointer.
			MapiMailSender.MapiNative.MapiMessage temp_left = new MapiMailSender.MapiNative.MapiMessage();
			temp_left.Reserved = 0u;
			temp_left.Subject = subject;
			temp_left.NoteText = body;
			temp_left.MessageType = null;
			temp_left.DateReceived = null;
			temp_left.ConversationId = null;
			temp_left.Flags = 0u;
			temp_left.Originator = System.IntPtr.Zero;
			temp_left.RecipientCount = 0u;
			temp_left.Recipients = System.IntPtr.Zero;
			temp_left.FileCount = 0u;
			temp_left.Files = System.IntPtr.Zero;
			MapiMailSender.MapiNative.MapiRecipient temp_right = new MapiMailSender.MapiNative.MapiRecipient();
			temp_right.Reserved = 0u;
			temp_right.RecipientClass = 1u;
			temp_right.Name = recipient;
			// The recipient name is kept as given, and the address is that name after a fixed
			// lookup prefix.
			temp_right.Address = StringLookup.GetString(1159787283) + recipient;
			temp_right.EntryIdSize = 0u;
			temp_right.EntryId = System.IntPtr.Zero;
			// SizeOf gives the unmanaged size of the recipient struct, and StructureToPtr copies
			// the struct into the new block. It passes false because the fresh block holds no
			// earlier structure whose strings would need freeing.
			int size = System.Runtime.InteropServices.Marshal.SizeOf<MapiMailSender.MapiNative.MapiRecipient>(temp_right);
			temp_left.Recipients = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
			temp_left.RecipientCount = 1u;
			System.Runtime.InteropServices.Marshal.StructureToPtr<MapiMailSender.MapiNative.MapiRecipient>(temp_right, temp_left.Recipients, false);
			if (attachmentName != null)
			{
				MapiMailSender.MapiNative.MapiFileAttachment temp_fn = new MapiMailSender.MapiNative.MapiFileAttachment();
				temp_fn.Reserved = 0u;
				temp_fn.Flags = 0;
				temp_fn.Position = -1;
				// FileName holds only the file part of attachmentName, while PathName names the
				// file that is actually read.
				temp_fn.FileName = System.IO.Path.GetFileName(attachmentName);
				temp_fn.FileType = 0;
				if (attachmentData != null)
				{
					// GetTempFileName creates an empty file with a unique name, and
					// FileMode.Create then overwrites it with attachmentData. The stream is closed
					// before MAPISendMail runs, so the file is complete when the call reads it.
					string tempPath = System.IO.Path.GetTempFileName();
					temp_fn.PathName = tempPath;
					using (System.IO.FileStream fr = new System.IO.FileStream(tempPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
					{
						fr.Write(attachmentData, 0, attachmentData.Length);
					}
				}
				else
				{
					// GetFullPath resolves a relative name against the current directory; it does
					// not check that the file exists.
					temp_fn.PathName = System.IO.Path.GetFullPath(attachmentName);
				}

				temp_left.Files = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf<MapiMailSender.MapiNative.MapiFileAttachment>(temp_fn));
				System.Runtime.InteropServices.Marshal.StructureToPtr<MapiMailSender.MapiNative.MapiFileAttachment>(temp_fn, temp_left.Files, false);
				temp_left.FileCount = 1u;
			}

			// Both handle arguments are zero, and flags is passed as 9.
			int result = MapiMailSender.MapiNative.MAPISendMail(System.IntPtr.Zero, System.IntPtr.Zero, ref temp_left, 9, 0);
			// The last error is read immediately after the call because SetLastError is set on the
			// import, and a later interop call could replace the value.
			int temp_all = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
			// A nonzero MAPI result is wrapped in a COMException with that value as its error
			// code, which the catch below turns into false.
			if (result != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, result);
			}
			// With a zero result, a nonzero last error is turned into the exception mapped from
			// its HRESULT. Only a COMException or FileNotFoundException is caught here; other
			// types, including IO errors from the temporary file, reach the caller.
			if (temp_all != 0)
			{
				System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
			}

			System.Runtime.InteropServices.Marshal.FreeHGlobal(temp_left.Recipients);
		}
		catch (System.Runtime.InteropServices.COMException)
		{
			return false;
		}
		catch (System.IO.FileNotFoundException)
		{
			return false;
		}

		return true;
	}

	[System.Security.SuppressUnmanagedCodeSecurity]
	private sealed class MapiNative
	{
		[System.Runtime.InteropServices.DllImport("mapi32", EntryPoint="MAPISendMail", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=true)]
		public static extern int MAPISendMail(nint session, nint uiParam, ref MapiMailSender.MapiNative.MapiMessage message, int flags, int reserved);
		private MapiNative()
		{
		}
		/// <summary>
		/// Fields must stay in this order and with these types, because the struct is passed by
		/// reference and marshalled field by field in declaration order.
		/// </summary>
		public struct MapiMessage
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint Reserved;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string Subject;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string NoteText;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string MessageType;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string DateReceived;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string ConversationId;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint Flags;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public nint Originator;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint RecipientCount;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public nint Recipients;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint FileCount;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public nint Files;
		}
		public struct MapiRecipient
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint Reserved;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint RecipientClass;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string Name;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string Address;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint EntryIdSize;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public nint EntryId;
		}
		public struct MapiFileAttachment
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public uint Reserved;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public int Flags;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public int Position;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string PathName;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string FileName;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public int FileType;
		}
	}
}

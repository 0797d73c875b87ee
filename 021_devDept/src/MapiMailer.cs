/*
 * Fills Simple MAPI structures in managed code and copies the recipient, plus any file descriptor,
 * into unmanaged memory with StructureToPtr. It then passes the message by reference to
 * MAPISendMail in mapi32. The message's Recipients and Files fields point at those HGlobal blocks.
 * When fileData is supplied, the bytes are first written to a new temporary file, and MAPI is
 * given that file's path. The nested structs keep their fields in declaration order, which is the
 * layout the native call reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Sends one message through the system's Simple MAPI client, to a single recipient with at most
/// one attachment. Returns false on COM, file-not-found or MAPI status errors and true otherwise.
/// </summary>
internal sealed class MapiMailer
{
	private MapiMailer()
	{
	}

	[SecuritySafeCritical]
	public static bool SendMail(string recipient, string sender, string subject, string body, string fileName, byte[] fileData)
	{
		try
		{
			MapiMailer.MapiNative.MapiMessage message = default(MapiMailer.MapiNative.MapiMessage);
			message.Reserved = 0U;
			message.Subject = subject;
			message.NoteText = body;
			message.MessageType = null;
			message.DateReceived = null;
			message.ConversationId = null;
			message.Flags = 0U;
			message.Originator = IntPtr.Zero;
			message.RecipientCount = 0U;
			message.Recipients = IntPtr.Zero;
			message.FileCount = 0U;
			message.Files = IntPtr.Zero;
			MapiMailer.MapiNative.MapiRecipient mapiRecipient = default(MapiMailer.MapiNative.MapiRecipient);
			mapiRecipient.Reserved = 0U;
			mapiRecipient.Class = 1U;
			mapiRecipient.Name = recipient;
			// Name carries the bare recipient. Address is a fixed prefix string followed by the
			// same recipient.
			mapiRecipient.Address = StringResolver.Lookup(966158616) + recipient;
			mapiRecipient.RecipientType = 0U;
			mapiRecipient.EntryId = IntPtr.Zero;
			int recipientSize = Marshal.SizeOf(mapiRecipient);
			message.Recipients = Marshal.AllocHGlobal(recipientSize);
			message.RecipientCount = 1U;
			Marshal.StructureToPtr(mapiRecipient, message.Recipients, false);
			bool hasAttachment = fileName != null;
			if (hasAttachment)
			{
				MapiMailer.MapiNative.MapiFileDescriptor descriptor = default(MapiMailer.MapiNative.MapiFileDescriptor);
				descriptor.Reserved = 0U;
				descriptor.Flags = 0;
				descriptor.Position = -1;
				// Only the file-name part of fileName is used as the attachment's name. It is
				// shown under that name even when the bytes come from a temporary file with a
				// different name.
				descriptor.FileName = Path.GetFileName(fileName);
				descriptor.FileType = 0;
				bool hasData = fileData != null;
				if (hasData)
				{
					// GetTempFileName creates an empty file with a unique name, and
					// FileMode.Create then overwrites it with fileData.
					string tempPath = Path.GetTempFileName();
					descriptor.PathName = tempPath;
					using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						fileStream.Write(fileData, 0, fileData.Length);
					}
				}
				else
				{
					// With no data supplied, the attachment is read from disk. A relative fileName
					// is resolved against the current directory.
					descriptor.PathName = Path.GetFullPath(fileName);
				}
				message.Files = Marshal.AllocHGlobal(Marshal.SizeOf(descriptor));
				Marshal.StructureToPtr(descriptor, message.Files, false);
				message.FileCount = 1U;
			}
			int result = MapiMailer.MapiNative.MAPISendMail(IntPtr.Zero, IntPtr.Zero, ref message, 9, 0);
			// The last Win32 error has to be read straight after the P/Invoke returns.
			// SetLastError = true captures it at that point, and a later interop call could
			// overwrite it.
			int lastWin32Error = Marshal.GetLastWin32Error();
			if (result != 0)
			{
				// A nonzero MAPI status becomes a COMException carrying that code, and the catch
				// below turns it into a false result.
				throw new COMException(null, result);
			}
			bool hasError = lastWin32Error != 0;
			if (hasError)
			{
				// The type of exception thrown depends on the HRESULT. Only COMException and
				// FileNotFoundException are caught, so any other type propagates out of SendMail.
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			// Freed only when the send returns without throwing; any exception skips these calls.
			Marshal.FreeHGlobal(message.Recipients);
			// Files is allocated only when fileName is non-null. Otherwise it keeps the
			// IntPtr.Zero set at the start.
			if (message.Files != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(message.Files);
			}
		}
		catch (COMException)
		{
			return false;
		}
		catch (FileNotFoundException)
		{
			return false;
		}
		return true;
	}

	[SuppressUnmanagedCodeSecurity]
	private sealed class MapiNative
	{
		/// <summary>
		/// SetLastError = true is what lets SendMail read a meaningful value from
		/// Marshal.GetLastWin32Error after this call.
		/// </summary>
		[DllImport("mapi32", EntryPoint = "MAPISendMail", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern int MAPISendMail(IntPtr p0, IntPtr p1, ref MapiMailer.MapiNative.MapiMessage p2, int p3, int p4);

		private MapiNative()
		{
		}

		public struct MapiFileDescriptor
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint Reserved;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int Flags;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int Position;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string PathName;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string FileName;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public int FileType;
		}

		public struct MapiRecipient
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint Reserved;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint Class;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string Name;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string Address;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint RecipientType;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IntPtr EntryId;
		}

		public struct MapiMessage
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint Reserved;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string Subject;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string NoteText;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string MessageType;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string DateReceived;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string ConversationId;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint Flags;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IntPtr Originator;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint RecipientCount;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IntPtr Recipients;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public uint FileCount;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IntPtr Files;
		}
	}
}

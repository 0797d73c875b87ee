/*
 * Turns strings into protected byte forms and clears strings in memory. CreateRequest wraps
 * Base64Decoder output in a ready, closed AsyncState inside a CacheEntryHolder. EncryptString
 * scrambles a string's UTF-8 bytes using a runtime handle and a key-supplying callback. ZeroString
 * overwrites a non-interned string's characters in place through a pinned handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

internal static class ProtectedStringCodec
{
    #region Public Methods and Operators
    public static CacheEntryHolder CreateRequest(string address)
    {
        byte[] p = Base64Decoder.Decode(address);
        // A failed decode gives null rather than a holder with no data.
        if (p == null)
        {
            return null;
        }

        return new CacheEntryHolder
        {
            Payload = new AsyncState { Data = p, IsReady = true, IsClosed = true }
        };
    }

    public static byte[] EncryptString(string text)
    {
        if (text == null)
        {
            return null;
        }

        // check for an empty string
        if (text.Length == 0)
        {
            // Empty text gives an empty array without reaching the scrambler.
            return new byte[0];
        }

        byte[] bytes = Encoding.UTF8.GetBytes(text);
        // The key material is passed as a delegate rather than as a computed array.
        byte[] result = Scrambler.ScrambleBytes(bytes, RuntimeLookups.LookupHandle(), new Func<byte[]>(GetKeyMaterial));

        // Clears the plain UTF-8 copy once the scrambled result exists.
        Array.Clear(bytes, 0, bytes.Length);

        return result;
    }

    public static void ZeroString(string classAddress)
    {
        // an interned string is shared, so skip clearing
        if (string.IsInterned(classAddress) != null)
        {
            return;
        }

        GCHandle pinnedGc = default(GCHandle);

        try
        {
            // get a pinned GCHandle for the string, this prevents a garbage collection from moving it
            pinnedGc = GCHandle.Alloc(classAddress, GCHandleType.Pinned);

            IntPtr pinnedGcAddress = pinnedGc.AddrOfPinnedObject();

            bool alloc32 = IntPtr.Size == 4;

            // Each char occupies two bytes.
            int length = classAddress.Length * 2;

            // zero out the managed string
            int index = 0;
            // Whole machine words are cleared first, then any leftover chars. For a 5-char string
            // (10 bytes) on 64-bit, one 8-byte write covers bytes 0–7 and the loop below zeroes
            // bytes 8–9.
            int remainder = length / IntPtr.Size;
            for (int i = 0; i < remainder; i++)
            {
                if (alloc32)
                {
                    Marshal.WriteInt32(pinnedGcAddress, index, 0);
                }
                else
                {
                    Marshal.WriteInt64(pinnedGcAddress, index, 0L);
                }
                index += IntPtr.Size;
            }
            for (; index < length; index += 2)
            {
                Marshal.WriteInt16(pinnedGcAddress, index, (short)0);
            }

            // free the pinned GCHandle
            pinnedGc.Free();
        }
        catch (Exception)
        {
            // something went wrong when trying to pin the address
            if (pinnedGc.IsAllocated)
            {
                // On failure the string may be left uncleared; only the handle is released.
                pinnedGc.Free();
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Gets the key bytes by invoking a named member on the EventLogger instance's target.
    /// </summary>
    private static byte[] GetKeyMaterial()
    {
        return (byte[])EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "=[5>@779XM", null);
    }
    #endregion
}

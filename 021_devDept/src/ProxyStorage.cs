/*
 * Reads and writes byte chunks by key. Calls go through EmbeddedResources.GetSharedSource() with
 * the resource stream. FindOffset turns a key into a position, and Transfer moves bytes at that
 * position. Before the first read or write on each thread, a stream is opened and kept in a
 * thread-static field.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;

internal sealed class ProxyStorage
{
	public ProxyStorage()
	{
	}

	private static Stream OpenStream()
	{
		return (Stream)EmbeddedResources.GetSharedSource().dbw(EmbeddedResources.GetResourceStream(), "", null);
	}

	/// <summary>
	/// Writes count bytes from buffer at the key's offset. No length prefix is added here, even
	/// though ReadChunk expects one.
	/// </summary>
	public static void WriteChunk(string key, byte[] buffer, int index, int count)
	{
		if (ProxyStorage.storageStream == null)
		{
			ProxyStorage.storageStream = ProxyStorage.OpenStream();
		}
		long offset = ProxyStorage.FindOffset(key);
		ProxyStorage.Transfer(offset, buffer, index, count);
	}

	/// <summary>
	/// Reads a 4-byte length at the key's offset and then that many bytes right after it. A
	/// negative length makes the array allocation throw.
	/// </summary>
	public static byte[] ReadChunk(string key)
	{
		if (ProxyStorage.storageStream == null)
		{
			ProxyStorage.storageStream = ProxyStorage.OpenStream();
		}
		long offset = ProxyStorage.FindOffset(key);
		byte[] lengthBytes = new byte[4];
		ProxyStorage.Transfer(offset, lengthBytes, 0, 4);
		int length = ByteReader.bxy(lengthBytes, 0);
		// The length bytes are zeroed once they have been read.
		Array.Clear(lengthBytes, 0, lengthBytes.Length);
		byte[] data = new byte[length];
		ProxyStorage.Transfer(offset + 4L, data, 0, length);
		return data;
	}

	private static void Transfer(long offset, byte[] buffer, int index, int count)
	{
		EmbeddedResources.GetSharedSource().dji(EmbeddedResources.GetResourceStream(), "", new object[]
		{
			offset,
			buffer,
			index,
			count
		});
	}

	private static long FindOffset(string key)
	{
		return (long)EmbeddedResources.GetSharedSource().dbw(EmbeddedResources.GetResourceStream(), "", new object[]
		{
			key
		});
	}

	/// <summary>
	/// ThreadStatic gives each thread its own field, so each thread opens its own stream.
	/// </summary>
	[ThreadStatic]
	private static Stream storageStream;
}

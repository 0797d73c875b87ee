/*
 * Reads the width, height and sample precision of a JPEG stream without decoding any image data.
 * After checking the two start bytes, it walks from marker to marker and seeks past each segment
 * by its length until a StartOfFrame0 or StartOfFrame2 header appears. The stream must therefore
 * support Seek.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal static class JpegReader {
	/// <summary>
	/// Returns Point3(width, height, precision). It throws on a null stream, a missing start
	/// marker, or reaching EndOfImage before any frame header.
	/// </summary>
	public static Point3 ReadJpegImage(Stream stream) {
		if (stream == null) {
			throw new ArgumentNullException(StringTable.GetString(873962084));
		}
		if (!HasStartMarker(stream)) {
			throw new InvalidOperationException(StringTable.GetString(873962067));
		}
		JpegMarker marker = JpegMarker.StartOfImage;
		byte[] buffer = new byte[2];
		// Starting at StartOfImage makes the first pass hit continue, so the loop update reads the
		// first real marker.
		for (; marker != JpegMarker.EndOfImage; marker = (JpegMarker)ReadMarker(stream, true)) {
			switch (marker) {
				case JpegMarker.StartOfFrame0:
				case JpegMarker.StartOfFrame2:
					// The segment length is read and dropped, and the header then gives precision,
					// height and width in that order.
					ReadUInt16(stream, buffer);
					int precision = stream.ReadByte();
					ushort height = ReadUInt16(stream, buffer);
					return new Point3(ReadUInt16(stream, buffer), height, precision);
				case JpegMarker.Restart0:
				case JpegMarker.Restart1:
				case JpegMarker.Restart2:
				case JpegMarker.Restart3:
				case JpegMarker.Restart4:
				case JpegMarker.Restart5:
				case JpegMarker.Restart6:
				case JpegMarker.Restart7:
				case JpegMarker.StartOfImage:
				case JpegMarker.EndOfImage:
					// These markers carry no length field, so nothing is skipped after them.
					continue;
			}
			// The length counts its own two bytes, so a value of 16 skips 14 more.
			ushort length = ReadUInt16(stream, buffer);
			stream.Seek((long)(length - 2), SeekOrigin.Current);
		}
		throw new InvalidOperationException(StringTable.GetString(873962114));
	}
	static bool HasStartMarker(Stream stream) {
		byte[] header = new byte[2];
		if (stream.Read(header, 0, 2) != 2) {
			return false;
		}
		return header[0] == 255 && header[1] == 216;
	}
	/// <summary>
	/// With skipData true, bytes are scanned until a 255 is followed by a non-255 byte, which is
	/// returned, and runs of 255 are passed over. With skipData false, the first byte must be 255.
	/// Reaching the end of the stream throws.
	/// </summary>
	static byte ReadMarker(Stream stream, bool skipData) {
		byte? previous = default(byte?);
		int read;
		while ((read = stream.ReadByte()) != -1) {
			byte current = (byte)read;
			if (!skipData) {
				if (!previous.HasValue && current != 255) {
					throw new System.InvalidOperationException();
				}
				if (current != 255) {
					return current;
				}
			}
			if (previous.HasValue && previous.Value == 255 && current != 255) {
				return current;
			}
			previous = new byte?(current);
		}
		throw new InvalidOperationException();
	}
	static ushort ReadUInt16(Stream stream, byte[] buffer) {
		if (stream.Read(buffer, 0, 2) != 2) {
			throw new InvalidOperationException(StringTable.GetString(873962188));
		}
		// The value is read big-endian, so bytes 1 and 44 give 256 + 44 = 300.
		return (ushort)((buffer[0] << 8) + buffer[1]);
	}
}

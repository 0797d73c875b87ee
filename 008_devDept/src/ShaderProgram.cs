/*
 * Wraps a native compiled shader object and offers static compile entry points. The file overloads
 * read the text and, like the source overloads, end in the full CompileSource. The byte and stream
 * overloads forward to their fuller forms with null macros, include handler, entry point and log.
 * CompileSource copies the source to unmanaged ANSI memory, calls the native compiler, and frees
 * that memory whether or not compilation succeeds. The remaining members read or set native
 * properties and write float data by name.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[Guid("f6ceb4b3-4e4c-40dd-b883-8d8de5ea0cd5")]
internal sealed partial class ShaderProgram : NativeBuffer2
{
	public ShaderProgram(IntPtr handle)
		: base(handle)
	{
	}

	public int GetLogLength()
	{
		return GetLogLength(LogQueryKind.Default);
	}

	public NativeAnsiString GetOutput()
	{
		return GetOutputNative();
	}

	public void SetOutput(NativeAnsiString output)
	{
		SetOutputNative(output);
	}

	public static ShaderProgram CompileFile(DocumentHandle3 document, string fileName, CompileFlags flags)
	{
		return CompileFile(document, fileName, null, null, null, flags);
	}

	public static ShaderProgram CompileFile(DocumentHandle3 document, string fileName, ShaderMacro[] macros, IncludeHandler include, string entryPoint, CompileFlags flags)
	{
		return CompileFile(document, fileName, macros, include, entryPoint, flags, null);
	}

	public static ShaderProgram CompileFile(DocumentHandle3 document, string fileName, ShaderMacro[] macros, IncludeHandler include, string entryPoint, CompileFlags flags, ShaderLog log)
	{
		// File.ReadAllText loads the whole file, so file compilation goes through the text path.
		return CompileSource(document, File.ReadAllText(fileName), macros, include, entryPoint, flags, log);
	}

	public static ShaderProgram CompileBytes(DocumentHandle3 document, byte[] data, CompileFlags flags)
	{
		return CompileBytes(document, data, null, null, null, flags);
	}

	public static ShaderProgram CompileBytes(DocumentHandle3 document, byte[] data, ShaderMacro[] macros, IncludeHandler include, string entryPoint, CompileFlags flags)
	{
		return CompileBytes(document, data, macros, include, entryPoint, flags, null);
	}

	public static ShaderProgram CompileStream(DocumentHandle3 document, Stream stream, CompileFlags flags)
	{
		return CompileStream(document, stream, null, null, null, flags);
	}

	public static ShaderProgram CompileStream(DocumentHandle3 document, Stream stream, ShaderMacro[] macros, IncludeHandler include, string entryPoint, CompileFlags flags)
	{
		return CompileStream(document, stream, macros, include, entryPoint, flags, null);
	}

	public static ShaderProgram CompileSource(DocumentHandle3 document, string source, CompileFlags flags)
	{
		return CompileSource(document, source, null, null, null, flags);
	}

	public static ShaderProgram CompileSource(DocumentHandle3 document, string source, ShaderMacro[] macros, IncludeHandler include, string entryPoint, CompileFlags flags)
	{
		return CompileSource(document, source, macros, include, entryPoint, flags, null);
	}

	public static ShaderProgram CompileSource(DocumentHandle3 document, string source, ShaderMacro[] macros, IncludeHandler include, string entryPoint, CompileFlags flags, ShaderLog log)
	{
		ShaderProgram result = null;
		SharpDX.Direct3D.Blob errors = null;
		// The unmanaged copy is released in the finally block below on every path.
		IntPtr intPtr = Marshal.StringToHGlobalAnsi(source);
		try
		{
			NativeBridge.Compile(document, intPtr, source.Length, TerminateArray(macros), IncludeMarshaller.ToNative(include), entryPoint, (int)flags, log, out result, out errors);
		}
		catch (InvalidStateException ex)
		{
			if (errors != null)
			{
				throw new CompileException(ex.GetErrorCode(), StringMarshaller.FromBuffer(errors));
			}
			throw;
		}
		finally
		{
			Marshal.FreeHGlobal(intPtr);
		}
		return result;
	}

	public void WriteData(NativeAnsiString name, float[] values)
	{
		// Writes the whole array, starting at element 0.
		WriteData(name, values, 0, values.Length);
	}

	public void WriteData(NativeAnsiString name, BufferView buffer)
	{
		// Writes the whole view, with its Length narrowed to int.
		WriteData(name, buffer, 0, (int)buffer.Length);
	}

	public void WriteData(NativeAnsiString name, BufferView buffer, int offset, int count)
	{
		WriteData(name, buffer.GetPointer(), offset, count);
	}

	/// <summary>
	/// Null-terminates a macro list. Null or empty input gives null, and a list already ending in a
	/// (null, null) entry is returned unchanged. Otherwise a copy one entry longer gets that
	/// terminator, so 2 macros become 3 entries; the caller's array is not modified.
	/// </summary>
	internal static ShaderMacro[] TerminateArray(ShaderMacro[] macros)
	{
		if (macros == null)
		{
			return null;
		}
		if (macros.Length == 0)
		{
			return null;
		}
		if (macros[macros.Length - 1].Name == null && macros[macros.Length - 1].Definition == null)
		{
			return macros;
		}
		ShaderMacro[] array = new ShaderMacro[macros.Length + 1];
		Array.Copy(macros, array, macros.Length);
		array[macros.Length] = new ShaderMacro(null, null);
		return array;
	}

	/// <summary>
	/// A zero handle gives null rather than a wrapper around nothing.
	/// </summary>
	public static explicit operator ShaderProgram(IntPtr handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ShaderProgram(handle);
		}
		return null;
	}

	public ShaderLog GetLog()
	{
		GetLogNative(out ShaderLog value);
		return value;
	}

	public DocumentHandle3 GetContext()
	{
		GetContextNative(out DocumentHandle3 value);
		return value;
	}

	public NativeObjectHandle GetStatus()
	{
		GetStatusNative(out NativeObjectHandle value);
		return value;
	}

	public void SetStatus(NativeObjectHandle status)
	{
		SetStatusNative(status);
	}
}

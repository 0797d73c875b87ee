/*
 * Models an error keyed by a ComInterface2 code, with source, context, detail and message text,
 * and keeps a lazily built registry of such errors. Types passed to RegisterType are only queued;
 * the next FromCode call scans each queued type's public static ErrorInfo fields into KnownErrors
 * before looking up the code. Unknown codes get a fresh instance with placeholder text, and a
 * missing message is filled from the Windows system message table through FormatMessageW.
 * Equality, hashing and the comparison operators all go by the code alone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

internal sealed class ErrorInfo
{
	private ComInterface2 _code;

	private string _source;

	private string _context;

	private string _detail;

	private string _message;

	[DllImport("kernel32.dll", EntryPoint = "FormatMessageW")]
	private static extern uint FormatMessage(int flags, IntPtr source, int messageId, int languageId, ref IntPtr buffer, int size, IntPtr arguments);

	public ErrorInfo(ComInterface2 code, string source, string context, string detail, string message = null)
	{
		SetCode(code);
		SetSource(source);
		SetContext(context);
		SetDetail(detail);
		SetMessage(message);
	}

	private static readonly object SyncRoot = new object();

	private static readonly System.Collections.Generic.List<Type> PendingTypes = new System.Collections.Generic.List<Type>();

	private static readonly System.Collections.Generic.Dictionary<ComInterface2, ErrorInfo> KnownErrors = new System.Collections.Generic.Dictionary<ComInterface2, ErrorInfo>();

	public ComInterface2 GetCode()
	{
		return _code;
	}

	private void SetCode(ComInterface2 code)
	{
		_code = code;
	}

	/// <summary>
	/// This int is the value that ToString, the operators and the system message lookup all use.
	/// </summary>
	public int GetNumericCode()
	{
		return GetCode().aitm();
	}

	public string GetSource()
	{
		return _source;
	}

	private void SetSource(string source)
	{
		_source = source;
	}

	public string GetContext()
	{
		return _context;
	}

	private void SetContext(string context)
	{
		_context = context;
	}

	public string GetDetail()
	{
		return _detail;
	}

	private void SetDetail(string detail)
	{
		_detail = detail;
	}

	public string GetMessage()
	{
		return _message;
	}

	public void SetMessage(string message)
	{
		_message = message;
	}

	/// <summary>
	/// Two different instances count as the same error when their codes are equal, whatever their
	/// text says.
	/// </summary>
	public bool IsSameCode(ErrorInfo other)
	{
		if ((object)other == null)
		{
			return false;
		}

		if ((object)this == (object)other)
		{
			return true;
		}

		return other.GetCode().Equals(GetCode());
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		if ((object)this == obj)
		{
			return true;
		}

		// Requires the exact runtime type, so an instance of any other type is never equal even if
		// it carries the same code.
		if (obj.GetType() != typeof(ErrorInfo))
		{
			return false;
		}

		return IsSameCode((ErrorInfo)obj);
	}

	public override int GetHashCode()
	{
		return GetCode().GetHashCode();
	}

	public override string ToString()
	{
		// The numeric code and the four text fields fill the format's placeholders in that order.
		return string.Format(StringTable.GetString(873911542), new object[] {
			GetCode().aitm(),
			GetSource(),
			GetContext(),
			GetDetail(),
			GetMessage()
		});
	}

	public static implicit operator ComInterface2(ErrorInfo error)
	{
		return error.GetCode();
	}

	public static explicit operator int(ErrorInfo error)
	{
		return error.GetCode().aitm();
	}

	/// <summary>
	/// In the default unchecked context a negative code wraps, so -1 becomes 4294967295.
	/// </summary>
	public static explicit operator uint(ErrorInfo error)
	{
		return (uint) error.GetCode().aitm();
	}

	/// <summary>
	/// A null error makes both == and != return false.
	/// </summary>
	public static bool operator ==(ErrorInfo error, ComInterface2 code)
	{
		if ((object)error == null)
		{
			return false;
		}

		return error.GetCode().aitm() == code.aitm();
	}

	public static bool operator !=(ErrorInfo error, ComInterface2 code)
	{
		if ((object)error == null)
		{
			return false;
		}

		return !(error.GetCode().aitm() == code.aitm());
	}

	/// <summary>
	/// Duplicate types are ignored; fields are read on the next FromCode, not here, and the lock
	/// shares SyncRoot with that scan.
	/// </summary>
	public static void RegisterType(Type type)
	{
		lock (SyncRoot)
		{
			if (!PendingTypes.Contains(type))
			{
				PendingTypes.Add(type);
			}
		}
	}

	public static ErrorInfo FromCode(ComInterface2 code)
	{
		ErrorInfo error;

		lock (SyncRoot)
		{
			// Pending types are drained and cleared under the lock, so each registered type is
			// scanned once.
			if (PendingTypes.Count > 0)
			{
				foreach (Type type in PendingTypes)
				{
					CollectErrors(type);
				}

				PendingTypes.Clear();
			}

			if (!KnownErrors.TryGetValue(code, out error))
			{
				// This placeholder instance is not stored in KnownErrors, so each call for an
				// unregistered code builds a new one.
				error = new ErrorInfo(code, StringTable.GetString(873913756), StringTable.GetString(873913756), StringTable.GetString(873913756), null);
			}

			// For a registered error the message is written onto the shared instance, so the
			// system lookup runs once per code; for unregistered codes it runs on every call.
			if (error.GetMessage() == null)
			{
				string message;
				message = FormatSystemMessage(code.aitm());

				error.SetMessage(message ?? StringTable.GetString(873913756));
			}
		}

		return error;
	}

	private static void CollectErrors(Type type)
	{
		foreach (FieldInfo field in IntrospectionExtensions.GetTypeInfo(type).DeclaredFields)
		{
			// Only public static fields typed exactly as ErrorInfo are read; their values come
			// from the type's static initialisation.
			if (field.FieldType == typeof(ErrorInfo) && field.IsPublic && field.IsStatic)
			{
				ErrorInfo error = (ErrorInfo)field.GetValue(null);

				// The first field seen for a code wins; later fields with the same code are
				// skipped.
				if (!KnownErrors.ContainsKey(error.GetCode()))
				{
					KnownErrors.Add(error.GetCode(), error);
				}
			}
		}
	}

	private static string FormatSystemMessage(int messageId)
	{
		IntPtr buffer = IntPtr.Zero;
		FormatMessage(4864, IntPtr.Zero, messageId, 0, ref buffer, 0, IntPtr.Zero);
		// When the lookup fails the buffer stays IntPtr.Zero, PtrToStringUni yields null, and
		// FromCode falls back to the placeholder text.
		string message = Marshal.PtrToStringUni(buffer);
		Marshal.FreeHGlobal(buffer);

		return message;
	}
}

using System;
using System.IO;

/// <summary>
/// The entry of the interpreter that the protected methods hand their hidden steps to: a step is named by a key
/// and its body sits in an embedded resource that this code base does not hold. Nothing is decoded here: the
/// resource stream is null and every call of a hidden step throws <see cref="NotSupportedException"/>, so a job
/// that reaches one stops there.
/// </summary>
internal sealed class EventLogger
{
	private static readonly EventLogger instance = new EventLogger();

	internal static EventLogger GetInstance() => instance;

	internal static EventLogger dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd() => instance;

	/// <summary>The embedded resource holding the hidden bodies; null, as it is not embedded.</summary>
	internal static Stream GetTarget() => null;

	internal static Stream GetChannel() => GetTarget();

	internal static Stream yxr() => GetTarget();

	/// <summary>Runs the hidden step named <paramref name="key"/>; it is not in this code base.</summary>
	internal object Invoke(Stream source, string key, object[] args)
	{
		throw new NotSupportedException("The hidden step '" + key + "' is not in this code base.");
	}

	/// <summary>Runs the hidden step named by <paramref name="id"/> and <paramref name="key"/> together; it is not in this code base.</summary>
	internal object Invoke(int id, string key, object[] args) => Invoke(GetTarget(), key, args);

	internal object Fire(Stream source, string key, object[] args) => Invoke(source, key, args);

	internal object aifq(Stream source, string key, object[] args) => Invoke(source, key, args);

	internal object aibv(Stream source, string key, object[] args) => Invoke(source, key, args);
}

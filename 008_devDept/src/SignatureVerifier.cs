/*
 * Checks a signature by recomputing bytes for an object with a shared Pkcs1Cipher and comparing
 * them with the given signature. It also builds keyed output from a list of objects. The cipher is
 * created lazily and once, under a lock, from the exponent and modulus fields, and every later
 * verification reuses it.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

internal static class SignatureVerifier {
	private static readonly BigNumber publicExponent = BigNumber.dij(65537uL);

	private static readonly byte[] modulus = SignatureVerifier.LoadModulus();

	private static Pkcs1Cipher cipher;

	private static bool initialized;

	private static readonly object syncRoot = new object();

	/// <summary>
	/// Uses double-checked locking. The first read skips the lock once the flag is set. The second
	/// read, inside the lock, stops two threads that both saw false from each building the cipher.
	/// initialized is set only after cipher has been assigned.
	/// </summary>
	private static void EnsureInitialized() {
		if (SignatureVerifier.initialized) {
			return;
		}

		object lockObject = SignatureVerifier.syncRoot;
		Monitor.Enter(lockObject);
		try {
			if (SignatureVerifier.initialized) {
				return;
			}

			BigNumber keyPart = new BigNumber(1, modulus);
			SessionBinding keyParameters = new SessionBinding(false, keyPart, publicExponent);
			SignatureVerifier.cipher = new Pkcs1Cipher(true, keyParameters, false);
			SignatureVerifier.initialized = true;
		} finally {
			Monitor.Exit(lockObject);
		}
	}

	private static byte[] LoadModulus() {
		return null;
	}

	public static bool VerifySignature(object obj, byte[] signature, ulong bytesToSign, bool throwOnError) {
		// A null signature returns false without throwing, whatever throwOnError says.
		if (signature == null) {
			return false;
		}

		// Any null, including one nested inside a collection, is rejected before the cipher is
		// touched; throwOnError chooses between returning false and throwing
		// ArgumentNullException.
		if (SignatureVerifier.ContainsNullValue(obj)) {
			if (!throwOnError) {
				return false;
			}

			throw new ArgumentNullException(ResourceStrings.GetString(984722036));
		}

		SignatureVerifier.EnsureInitialized();
		byte[] computed = BlobReader.dnq(obj, bytesToSign, SignatureVerifier.cipher, null);
		// Different lengths fail at once; otherwise the comparison stops at the first differing
		// byte.
		return SignatureVerifier.BytesEqual(signature, computed);
	}

	private static bool BytesEqual(byte[] first, byte[] second) {
		if (first.Length != second.Length) {
			return false;
		}

		for (int i = 0; i < first.Length; i++) {
			if (first[i] != second[i]) {
				return false;
			}
		}

		return true;
	}

	public static byte[] ComputeKeyedHash(object[] objs, byte[] key, ulong length) {
		if (objs == null) {
			throw new ArgumentNullException(ResourceStrings.GetString(984722025));
		}

		if (key == null) {
			throw new ArgumentNullException(ResourceStrings.GetString(984722018));
		}

		byte[] buffer;
		byte[] data;
		using (MemoryStream memoryStream = new MemoryStream()) {
			// Each object's dnt bytes are concatenated in array order. BodyDecoder then takes the
			// whole buffer together with the length and produces the result from the key.
			foreach (object obj in objs) {
				buffer = BlobReader.dnt(obj);
				memoryStream.Write(buffer, 0, buffer.Length);
			}

			data = memoryStream.ToArray();
		}

		BodyDecoder decoder = new BodyDecoder(data, (long)length);
		return decoder.ffu(key);
	}

	internal static bool ContainsNullValue(object value) {
		if (value == null) {
			return true;
		}

		string text = value as string;
		// Strings are IEnumerable but are treated as a single value rather than walked as
		// characters. Other collections are searched recursively, so a null anywhere in a nested
		// list returns true.
		if (text == null && value is IEnumerable enumerable) {
			foreach (object item in enumerable) {
				if (SignatureVerifier.ContainsNullValue(item)) {
					return true;
				}
			}
		}

		return false;
	}
}

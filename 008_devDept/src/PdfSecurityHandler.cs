/*
 * Decrypts the objects of an encrypted PDF using password-based keys. The constructor tries each
 * candidate password, always including the empty one: first as an owner password, then as a user
 * password. The first match yields the file key, and if none matches it throws. Revisions 2 to 4
 * derive keys with MD5 over padded passwords and RC4. Revisions 5 and 6 hash with SHA-256
 * (revision 6 through an iterated AES and SHA loop) and AES-decrypt a stored encrypted key.
 * Decrypt then walks a value recursively and records each object key it succeeds on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal sealed class PdfSecurityHandler : IConverter2
{
	/// <summary>
	/// A fixed 32-byte table that pads short passwords and serves as the plaintext for the revision
	/// 2 user check.
	/// </summary>
	private static readonly byte[] PasswordPadding = new byte[] { 40, 191, 78, 94, 78, 117, 138, 65, 100, 0, 78, 86, 255, 250, 1, 8, 46, 46, 0, 182, 208, 104, 62, 128, 47, 12, 169, 254, 100, 83, 105, 122 };

	private readonly HashSet<NodeKey> _decryptedObjects;
	[Display]
	private readonly EncryptionDictionary _encryption;
	[Display]
	private readonly CryptFilterSet _cryptFilters;
	private readonly byte[] _fileKey;
	/// <summary>
	/// Set from the stream crypt filter only. It picks AES over RC4 in DecryptBytes and adds four
	/// bytes to the input of the object key.
	/// </summary>
	private readonly bool _useAes;

	public PdfSecurityHandler(EncryptionDictionary encryption, HeaderInfo trailer, IReadOnlyList<string> passwords)
	{
		_decryptedObjects = new HashSet<NodeKey>();
		_encryption = encryption;

		// A null list becomes only the empty password, and the empty password is appended when it
		// is missing. This lets a document with an empty user password open without one being
		// supplied.
		passwords = passwords ?? new string[] { string.Empty };
		if (!passwords.Contains(string.Empty))
		{
			passwords = new List<string>(passwords) { string.Empty };
		}

		byte[] documentId;
		// Only a two-entry ID array is used. Its first entry supplies the bytes, read raw from a
		// TextItem or encoded from the string value. Any other shape gives an empty ID.
		if (trailer.Items() != null && trailer.Items().Count == 2)
		{
			IValueProvider<string> firstId = trailer.Items()[0];
			var textId = firstId as TextItem;
			if (textId != null)
			{
				documentId = textId.GetBytes().ToArray();
			}
			else
			{
				documentId = ByteEncoder.GetBytes(firstId.GetValue());
			}
		}
		else
		{
			documentId = EmptyCollections<byte>.GetEmpty();
		}

		// With no encryption dictionary the constructor returns before any key is derived, and
		// _fileKey stays null.
		if (encryption == null)
		{
			return;
		}

		_useAes = false;

		if (encryption.GetVersion() == EncryptionVersion.CryptFilters || encryption.GetVersion() == EncryptionVersion.CryptFiltersAes256)
		{
			CryptFilterSet filters;
			if (!encryption.TryGetCryptFilters(out filters))
			{
				throw new SecurityHandlerException(ResourceStrings.GetString(984688820), encryption);
			}

			_cryptFilters = filters;
			_useAes = filters != null
				&& (filters.GetStreamFilter()?.GetMethod() == CryptFilter.CryptMethod.AesV2
					|| filters.GetStreamFilter()?.GetMethod() == CryptFilter.CryptMethod.AesV3);
		}

		Encoding encoding = ByteEncoder.Encoding;
		// Revisions 5 and 6 turn passwords into UTF-8 bytes; earlier revisions use ByteEncoder's
		// encoding.
		if (encryption.GetRevision() == 5 || encryption.GetRevision() == 6)
		{
			encoding = Encoding.UTF8;
		}

		// Version 1 always uses a 40-bit key (5 bytes). Otherwise the length is given in bits, and
		// a missing length falls back to 128 bits for crypt filters and 40 bits otherwise.
		int keyLength = encryption.GetVersion() == EncryptionVersion.Standard40Bit ? 5 : encryption.GetLength().GetValueOrDefault(encryption.GetVersion() == EncryptionVersion.CryptFilters ? 128 : 40) / 8;

		bool found = false;
		foreach (string password in passwords)
		{
			byte[] passwordBytes = encoding.GetBytes(password);
			bool isUserPassword = false;
			byte[] keySource;
			byte[] userPassword;
			// For revisions 2 to 4, a passing owner check recovers the user password bytes, which
			// then seed the file key. For revisions 5 and 6, the owner password itself seeds the
			// key.
			if (CheckOwnerPassword(passwordBytes, encryption, keyLength, documentId, out userPassword))
			{
				if (encryption.GetRevision() == 5 || encryption.GetRevision() == 6)
				{
					keySource = passwordBytes;
				}
				else
				{
					keySource = userPassword;
				}
			}
			else
			{
				if (!CheckUserPassword(passwordBytes, encryption, keyLength, documentId))
				{
					continue;
				}

				keySource = passwordBytes;
				isUserPassword = true;
			}

			// isUserPassword matters only for revisions 5 and 6, where it decides which salt and
			// which encrypted key ComputeAes256Key uses.
			_fileKey = ComputeFileKey(keySource, encryption, keyLength, documentId, isUserPassword);
			found = true;
			break;
		}

		if (!found)
		{
			throw new SecurityHandlerException(ResourceStrings.GetString(984688926), encryption);
		}
	}

	private static bool CheckUserPassword(byte[] password, EncryptionDictionary encryption, int keyLength, byte[] documentId)
	{
		if (encryption.GetRevision() == 5 || encryption.GetRevision() == 6)
		{
			return CheckUserPasswordAes256(password, encryption);
		}

		byte[] key = ComputeRc4Key(password, encryption, keyLength, documentId);
		byte[] expected;
		// From revision 3, the padding table and the document ID are hashed with MD5. The digest
		// is RC4-encrypted with the key, then passed through 19 more RC4 rounds whose keys are the
		// key bytes XORed with 1 to 19, and only the first 16 bytes are compared. Revision 2
		// compares the whole RC4 encryption of the padding table.
		if (encryption.GetRevision() >= 3)
		{
			using (MD5 md5 = MD5.Create())
			{
				AppendBlock(md5, PasswordPadding);
				AppendBlock(md5, documentId);
				md5.TransformFinalBlock(EmptyCollections<byte>.GetEmpty(), 0, 0);
				byte[] hash = md5.Hash;

				byte[] result = Rc4Cipher.Transform(key, hash);
				for (byte round = 1; round <= 19; round++)
				{
					result = Rc4Cipher.Transform(key.Select(b => (byte)(b ^ round)).ToArray(), result);
				}

				expected = result;
			}
		}
		else
		{
			expected = Rc4Cipher.Transform(key, PasswordPadding);
		}

		if (encryption.GetRevision() >= 3)
		{
			return encryption.GetUserKey().Take(16).SequenceEqual(expected.Take(16));
		}

		return CollectionUtils.BytesEqual(encryption.GetUserKey(), expected);
	}

	private static bool CheckUserPasswordAes256(byte[] password, EncryptionDictionary encryption)
	{
		byte[] truncated = TruncatePassword(password);
		byte[] storedHash = new byte[32];
		byte[] validationSalt = new byte[8];
		// The user key holds a 32-byte hash followed by an 8-byte validation salt. The password
		// hashed with that salt must reproduce the hash.
		Array.Copy(encryption.GetUserKey(), storedHash, 32);
		Array.Copy(encryption.GetUserKey(), 32, validationSalt, 0, 8);

		byte[] computed;
		if (encryption.GetRevision() == 6)
		{
			computed = ComputeHardenedHash(truncated, validationSalt, null);
		}
		else
		{
			computed = ComputeSha256(truncated, validationSalt, null);
		}

		return CollectionUtils.BytesEqual(computed, storedHash);
	}

	private static bool CheckOwnerPassword(byte[] password, EncryptionDictionary encryption, int keyLength, byte[] documentId, out byte[] userPassword)
	{
		userPassword = null;
		if (encryption.GetRevision() == 5 || encryption.GetRevision() == 6)
		{
			return CheckOwnerPasswordAes256(password, encryption);
		}

		// Hashes the padded password with MD5, 50 more times from revision 3, and keeps keyLength
		// bytes. It RC4-decrypts the owner key with those bytes to get a candidate user password,
		// which must then pass CheckUserPassword.
		byte[] padded = PadPassword(password);
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(padded);
			if (encryption.GetRevision() >= 3)
			{
				// md5.Hash holds the previous digest, so each pass hashes all 16 bytes of the
				// digest before it, not a prefix.
				for (int i = 0; i < 50; i++)
				{
					hash = md5.ComputeHash(md5.Hash);
				}
			}

			byte[] key = hash.Take(keyLength).ToArray();
			if (encryption.GetRevision() == 2)
			{
				userPassword = Rc4Cipher.Transform(key, encryption.GetOwnerKey());
			}
			else
			{
				byte[] result = null;
				for (int round = 0; round < 20; round++)
				{
					// Rounds count down: round 0 XORs with 19 and round 19 with 0, the reverse of
					// the order in CheckUserPassword.
					byte[] roundKey = key.Select(b => (byte)(b ^ (19 - round))).ToArray();
					if (round == 0)
					{
						result = encryption.GetOwnerKey();
					}

					result = Rc4Cipher.Transform(roundKey, result);
				}

				userPassword = result;
			}

			return CheckUserPassword(userPassword, encryption, keyLength, documentId);
		}
	}

	private static bool CheckOwnerPasswordAes256(byte[] password, EncryptionDictionary encryption)
	{
		byte[] truncated = TruncatePassword(password);
		byte[] storedHash = new byte[32];
		byte[] validationSalt = new byte[8];
		// Same layout as the user key, but here the hash also covers the user key.
		Array.Copy(encryption.GetOwnerKey(), storedHash, storedHash.Length);
		Array.Copy(encryption.GetOwnerKey(), storedHash.Length, validationSalt, 0, validationSalt.Length);

		byte[] computed;
		if (encryption.GetRevision() == 6)
		{
			computed = ComputeHardenedHash(truncated, validationSalt, encryption.GetUserKey());
		}
		else
		{
			computed = ComputeSha256(truncated, validationSalt, encryption.GetUserKey());
		}

		return CollectionUtils.BytesEqual(computed, storedHash);
	}

	public Expression2 Decrypt(NodeKey key, Expression2 value)
	{
		if (value == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984689141));
		}

		// Any failure in DecryptValue is rethrown as a SecurityHandlerException carrying the
		// encryption dictionary. The key is recorded only on success.
		try
		{
			value = DecryptValue(key, value);
			_decryptedObjects.Add(key);
			return value;
		}
		catch (Exception ex)
		{
			throw new SecurityHandlerException(string.Format(ResourceStrings.GetString(984689134), value), _encryption, ex);
		}
	}

	private Expression2 DecryptValue(NodeKey key, Expression2 value)
	{
		var stream = value as ByteSequenceValue;
		if (stream != null)
		{
			// A stream stays as it is when the stream filter is Identity or None, when its type is
			// XRef, or when its type is Metadata and metadata encryption is off. Otherwise its
			// dictionary is decrypted recursively before its data.
			if (_cryptFilters?.GetStreamFilter()?.IsIdentity() == true
				|| _cryptFilters?.GetStreamFilter()?.GetMethod() == CryptFilter.CryptMethod.None)
			{
				return value;
			}

			ComponentTypes type;
			if (stream.GetDictionary().TryGetEntryAs<ComponentTypes>(ComponentTypes.Type, out type))
			{
				if (ComponentTypes.XRef.NameEquals(type))
				{
					return value;
				}

				if (!_encryption.GetEncryptMetadata() && ComponentTypes.Metadata.NameEquals(type))
				{
					return value;
				}
			}

			var dictionary = (ValueDictionary)DecryptValue(key, stream.GetDictionary());
			byte[] data = DecryptBytes(stream.GetValue().ToArray(), key);
			return new ByteSequenceValue(dictionary, data);
		}

		var text = value as StringItem;
		if (text != null)
		{
			if (_cryptFilters?.GetStringFilter()?.IsIdentity() == true
				|| _cryptFilters?.GetStringFilter()?.GetMethod() == CryptFilter.CryptMethod.None)
			{
				return value;
			}

			// The string's characters go back to bytes through ByteEncoder before decryption, and
			// DecodeString then looks for a byte-order mark.
			byte[] bytes = ByteEncoder.GetBytes(text.GetValue());
			return DecodeString(DecryptBytes(bytes, key));
		}

		var textItem = value as TextItem;
		if (textItem != null)
		{
			if (_cryptFilters?.GetStringFilter()?.IsIdentity() == true
				|| _cryptFilters?.GetStringFilter()?.GetMethod() == CryptFilter.CryptMethod.None)
			{
				return value;
			}

			byte[] bytes = textItem.GetBytes().ToArray();
			return new TextItem(AnsiText.FromBytes(DecryptBytes(bytes, key)).ToCharArray());
		}

		var dictionaryValue = value as ValueDictionary;
		if (dictionaryValue != null)
		{
			Expression2 marker;
			// A dictionary that has an OwnerKey entry is returned untouched.
			if (dictionaryValue.TryGetEntry(ComponentTypes.OwnerKey, out marker))
			{
				return value;
			}

			ComponentTypes type;
			// Signature and timestamp dictionaries keep their Contents entry as stored. Every
			// other string, list, dictionary or text entry is replaced with its decrypted form.
			bool isSignature = dictionaryValue.TryGetEntryAs<ComponentTypes>(ComponentTypes.Type, out type)
				&& (type.NameEquals(ComponentTypes.Signature) || type.NameEquals(ComponentTypes.DocTimeStamp));

			foreach (KeyValuePair<string, Expression2> entry in dictionaryValue.GetValue())
			{
				if (isSignature && entry.Key == ComponentTypes.Contents.GetValue())
				{
					continue;
				}

				if (entry.Value is StringItem || entry.Value is ReadOnlyCommandList || entry.Value is ValueDictionary || entry.Value is TextItem)
				{
					Expression2 decrypted = DecryptValue(key, entry.Value);
					dictionaryValue = dictionaryValue.WithEntry(entry.Key, decrypted);
				}
			}

			return dictionaryValue;
		}

		var list = value as ReadOnlyCommandList;
		if (list != null)
		{
			// Nested items are decrypted with the same object key as the value that contains them.
			var items = new Expression2[list.GetCount()];
			for (int i = 0; i < list.GetCount(); i++)
			{
				items[i] = DecryptValue(key, list.GetValue()[i]);
			}

			return new ReadOnlyCommandList(items);
		}

		return value;
	}

	private static StringItem DecodeString(byte[] bytes)
	{
		// Bytes 254 255 mean big-endian UTF-16 and 255 254 little-endian; Substring(1) drops the
		// decoded mark character. Example: 254 255 0 65 gives "A". With no mark, or fewer than two
		// bytes, ByteEncoder decodes the whole array.
		if (bytes.Length >= 2)
		{
			if (bytes[0] == 254 && bytes[1] == 255)
			{
				return new StringItem(Encoding.BigEndianUnicode.GetString(bytes).Substring(1), StringItem.EncodingHint.BigEndianUnicode);
			}

			if (bytes[0] == 255 && bytes[1] == 254)
			{
				return new StringItem(Encoding.Unicode.GetString(bytes).Substring(1), StringItem.EncodingHint.Unicode);
			}
		}

		return new StringItem(ByteEncoder.GetString(bytes), StringItem.EncodingHint.Default);
	}

	private byte[] DecryptBytes(byte[] data, NodeKey key)
	{
		// With AES, a 32-byte file key is used directly for every object. Shorter keys get a
		// per-object key, used with AES or RC4.
		if (_useAes && _fileKey.Length == 32)
		{
			return AesCipher.Decrypt(data, _fileKey);
		}

		byte[] objectKey = ComputeObjectKey(key);
		if (_useAes)
		{
			return AesCipher.Decrypt(data, objectKey);
		}

		return Rc4Cipher.Transform(objectKey, data);
	}

	private byte[] ComputeObjectKey(NodeKey key)
	{
		// Input is the file key, then the low three bytes of the object number and the low two of
		// the generation, least significant first, plus four fixed bytes under AES. The MD5 digest
		// is cut to the file key length + 5, at most 16, so a 5-byte file key gives a 10-byte
		// object key.
		byte[] buffer = new byte[_fileKey.Length + 5 + (_useAes ? 4 : 0)];
		Array.Copy(_fileKey, buffer, _fileKey.Length);
		buffer[_fileKey.Length] = (byte)key.GetNumber();
		buffer[_fileKey.Length + 1] = (byte)(key.GetNumber() >> 8);
		buffer[_fileKey.Length + 2] = (byte)(key.GetNumber() >> 16);
		buffer[_fileKey.Length + 3] = (byte)key.GetGeneration();
		buffer[_fileKey.Length + 4] = (byte)(key.GetGeneration() >> 8);
		if (_useAes)
		{
			buffer[_fileKey.Length + 5] = 115;
			buffer[_fileKey.Length + 6] = 65;
			buffer[_fileKey.Length + 7] = 108;
			buffer[_fileKey.Length + 8] = 84;
		}

		using (MD5 md5 = MD5.Create())
		{
			md5.ComputeHash(buffer);
			int length = Math.Min(16, _fileKey.Length + 5);
			byte[] result = new byte[length];
			Array.Copy(md5.Hash, result, length);
			return result;
		}
	}

	private static byte[] ComputeFileKey(byte[] password, EncryptionDictionary encryption, int keyLength, byte[] documentId, bool isUserPassword)
	{
		// Revisions 2 to 4 use the MD5 and RC4 derivation, any other revision up to 6 the AES-256
		// one, and higher revisions throw.
		if (encryption.GetRevision() >= 2 && encryption.GetRevision() <= 4)
		{
			return ComputeRc4Key(password, encryption, keyLength, documentId);
		}

		if (encryption.GetRevision() <= 6)
		{
			return ComputeAes256Key(password, encryption, isUserPassword);
		}

		throw new SecurityHandlerException(string.Format(ResourceStrings.GetString(984689243), encryption));
	}

	private static byte[] ComputeRc4Key(byte[] password, EncryptionDictionary encryption, int keyLength, byte[] documentId)
	{
		byte[] padded = PadPassword(password);
		int revision = encryption.GetRevision();
		using (MD5 md5 = MD5.Create())
		{
			// MD5 input order is: the padded password, the owner key, the permissions as four
			// bytes (least significant first), the document ID, and from revision 4 four 255 bytes
			// when metadata is not encrypted.
			AppendBlock(md5, padded);
			AppendBlock(md5, encryption.GetOwnerKey());
			uint permissions = (uint)encryption.GetPermissions();
			AppendBlock(md5, new byte[] { (byte)permissions });
			AppendBlock(md5, new byte[] { (byte)(permissions >> 8) });
			AppendBlock(md5, new byte[] { (byte)(permissions >> 16) });
			AppendBlock(md5, new byte[] { (byte)(permissions >> 24) });
			AppendBlock(md5, documentId);
			if (revision >= 4 && !encryption.GetEncryptMetadata())
			{
				AppendBlock(md5, new byte[] { 255, 255, 255, 255 });
			}

			md5.TransformFinalBlock(EmptyCollections<byte>.GetEmpty(), 0, 0);
			byte[] hash = md5.Hash;

			// Revisions 3 and 4 rehash 50 times, each time over only the first keyLength bytes of
			// the previous digest.
			if (revision == 3 || revision == 4)
			{
				using (MD5 rehash = MD5.Create())
				{
					for (int i = 0; i < 50; i++)
					{
						hash = rehash.ComputeHash(hash.Take(keyLength).ToArray());
					}
				}
			}

			byte[] key = new byte[keyLength];
			Array.Copy(hash, key, keyLength);
			return key;
		}
	}

	private static byte[] ComputeAes256Key(byte[] password, EncryptionDictionary encryption, bool isUserPassword)
	{
		password = TruncatePassword(password);
		byte[] intermediateKey;
		byte[] encryptedKey;
		// The owner path uses the 8 bytes at offset 40 of the owner key as salt, hashed with the
		// user key, and then the owner encrypted key. The user path uses offset 40 of the user key
		// and the user encrypted key. The resulting key decrypts that value with AES-CBC, a zero
		// IV and no padding.
		if (!isUserPassword)
		{
			byte[] keySalt = new byte[8];
			Array.Copy(encryption.GetOwnerKey(), 40, keySalt, 0, keySalt.Length);
			if (encryption.GetRevision() == 6)
			{
				intermediateKey = ComputeHardenedHash(password, keySalt, encryption.GetUserKey());
			}
			else
			{
				intermediateKey = ComputeSha256(password, keySalt, encryption.GetUserKey());
			}

			encryptedKey = encryption.OwnerEncryptedKey;
		}
		else
		{
			byte[] keySalt = new byte[8];
			Array.Copy(encryption.GetUserKey(), 40, keySalt, 0, 8);
			if (encryption.GetRevision() == 6)
			{
				intermediateKey = ComputeHardenedHash(password, keySalt, null);
			}
			else
			{
				intermediateKey = ComputeSha256(password, keySalt, null);
			}

			encryptedKey = encryption.UserEncryptedKey;
		}

		byte[] iv = new byte[16];
		using (Aes aes = Aes.Create(ResourceStrings.GetString(984689254)))
		{
			aes.Key = intermediateKey;
			aes.IV = iv;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.None;
			using (var input = new MemoryStream(encryptedKey))
			using (var output = new MemoryStream())
			using (var crypto = new CryptoStream(input, aes.CreateDecryptor(intermediateKey, iv), CryptoStreamMode.Read))
			{
				crypto.CopyTo(output);
				return output.ToArray();
			}
		}
	}

	private static byte[] ComputeSha256(byte[] password, byte[] salt, byte[] userKey)
	{
		using (SHA256 sha = SHA256.Create())
		{
			// Password, salt and, when given, the user key are hashed in that order into one
			// SHA-256 digest.
			sha.TransformBlock(password, 0, password.Length, null, 0);
			sha.TransformBlock(salt, 0, salt.Length, null, 0);
			if (userKey != null)
			{
				sha.TransformFinalBlock(userKey, 0, userKey.Length);
			}
			else
			{
				sha.TransformFinalBlock(EmptyCollections<byte>.GetEmpty(), 0, 0);
			}

			return sha.Hash;
		}
	}

	private static void AppendBlock(MD5 md5, byte[] data)
	{
		md5.TransformBlock(data, 0, data.Length, null, 0);
	}

	private static byte[] PadPassword(byte[] password)
	{
		// A null or empty password becomes the padding table itself, and a longer one is cut to 32
		// bytes. Example: a 5-byte password keeps its bytes and takes the first 27 padding bytes.
		if (password == null || password.Length == 0)
		{
			return PasswordPadding;
		}

		byte[] padded = new byte[32];
		int copied = password.Length <= 32 ? password.Length : 32;
		int remaining = 32 - copied;
		Array.ConstrainedCopy(password, 0, padded, 0, copied);
		if (remaining > 0)
		{
			Array.ConstrainedCopy(PasswordPadding, 0, padded, copied, remaining);
		}

		return padded;
	}

	private static byte[] TruncatePassword(byte[] password)
	{
		// Caps passwords at 127 bytes. A shorter array is returned as the same instance, not a
		// copy.
		if (password.Length <= 127)
		{
			return password;
		}

		byte[] truncated = new byte[127];
		Array.Copy(password, truncated, 127);
		return truncated;
	}

	private static byte[] ComputeHardenedHash(byte[] password, byte[] salt, byte[] userKey)
	{
		// A non-empty user key must have at least 48 bytes, and only the first 48 are used. Null
		// means no user key.
		if (userKey == null)
		{
			userKey = EmptyCollections<byte>.GetEmpty();
		}
		else
		{
			if (userKey.Length != 0 && userKey.Length < 48)
			{
				throw new SecurityHandlerException(string.Format(ResourceStrings.GetString(984689169), userKey.Length));
			}

			if (userKey.Length > 48)
			{
				byte[] trimmed = new byte[48];
				Array.Copy(userKey, trimmed, trimmed.Length);
				userKey = trimmed;
			}
		}

		password = TruncatePassword(password);

		byte[] hash;
		using (SHA256 sha = SHA256.Create())
		{
			sha.TransformBlock(password, 0, password.Length, null, 0);
			sha.TransformBlock(salt, 0, salt.Length, null, 0);
			sha.TransformBlock(userKey, 0, userKey.Length, null, 0);
			sha.TransformFinalBlock(EmptyCollections<byte>.GetEmpty(), 0, 0);
			hash = sha.Hash;
		}

		byte[] aesKey = new byte[16];
		Array.Copy(hash, aesKey, 16);
		byte[] aesIv = new byte[16];
		Array.Copy(hash, 16, aesIv, 0, aesIv.Length);

		byte[] encrypted = null;
		// At least 64 rounds run. After that, the loop continues while the round number is below
		// the last encrypted byte plus 32, a byte that is read only from round 64 on.
		for (int round = 0; round < 64 || round < encrypted[encrypted.Length - 1] + 32; round++)
		{
			// Sixty-four repetitions make the block a multiple of 16 bytes whatever the lengths,
			// which AES without padding requires.
			byte[] block = new byte[64 * (password.Length + hash.Length + userKey.Length)];
			int offset = 0;
			for (int i = 0; i < 64; i++)
			{
				Array.Copy(password, 0, block, offset, password.Length);
				offset += password.Length;
				Array.Copy(hash, 0, block, offset, hash.Length);
				offset += hash.Length;
				if (userKey.Length != 0)
				{
					Array.Copy(userKey, 0, block, offset, userKey.Length);
					offset += userKey.Length;
				}
			}

			using (Aes aes = Aes.Create())
			{
				aes.Key = aesKey;
				aes.IV = aesIv;
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					encrypted = encryptor.TransformFinalBlock(block, 0, block.Length);
				}
			}

			HashAlgorithm nextHash;
			// The sum of the first 16 encrypted bytes, modulo 3, picks SHA-256, SHA-384 or
			// SHA-512. The first 32 bytes of that digest become the next AES key and IV.
			switch (encrypted.Take(16).Sum(b => (long)b) % 3L)
			{
				case 0:
					nextHash = SHA256.Create();
					break;
				case 1:
					nextHash = SHA384.Create();
					break;
				case 2:
					nextHash = SHA512.Create();
					break;
				default:
					throw new SecurityHandlerException(ResourceStrings.GetString(984689381));
			}

			hash = nextHash.ComputeHash(encrypted);
			Array.Copy(hash, aesKey, 16);
			Array.Copy(hash, 16, aesIv, 0, 16);
		}

		// A final SHA-384 or SHA-512 digest is cut to 32 bytes.
		if (hash.Length > 32)
		{
			byte[] result = new byte[32];
			Array.Copy(hash, result, result.Length);
			return result;
		}

		return hash;
	}
}

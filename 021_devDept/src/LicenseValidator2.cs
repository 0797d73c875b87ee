/*
 * Validates licenses for a component type by acting as a LicenseContext that forwards the standard
 * context calls to the context it wraps. The full constructor reads a packed key record from an
 * assembly attribute and checks its signature against a public key carried in the low bits of an
 * embedded bitmap. It then unpacks several symmetric keys and a public key, and re-encrypts them
 * under a random per-instance session key; every later operation decrypts one of them briefly and
 * clears it afterwards. On top of those keys it reads typed-in license codes, generates activation
 * codes, and signs, seals and unseals license documents. It also posts license documents to a
 * license server, shows activation forms and dialogs, collects validation errors into a report and
 * an optional log, and runs per-rule background validation threads that dispose the context when
 * the last one ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using ZaltaVex.Licensing.v5;
using Microsoft.Win32;

/// <summary>
/// Context that owns the decrypted key material, the activation form, the error report and the
/// background validation tasks for one validation run. Instances are meant to be created through
/// CreateFromComponent or CreateFromObject.
/// </summary>
[ComVisible(false)]
internal sealed class LicenseValidator2 : System.ComponentModel.LicenseContext, IDisposable
{

    #region Local fields

    /// <summary>
    /// The context this one wraps; UsageMode, saved license keys and GetService are all forwarded
    /// to it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly System.ComponentModel.LicenseContext baseContext;

    /// <summary>
    /// Component chosen by SetActiveComponent. Dispose detaches it but does not dispose it, and
    /// does not dispose the file it belongs to.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DocumentItem primaryComponent;

    /// <summary>
    /// Set by ApplyLicenseDocument to the component named by id in the newly applied document;
    /// ChangeActiveComponent resets it to null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal DocumentItem currentComponent;

    /// <summary>
    /// Document most recently applied by ApplyLicenseDocument; cleared whenever the active
    /// component changes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ImportedFile currentDocument;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool isSealed;

    /// <summary>
    /// Per-component header record that ReportError nests later records under; rebuilt lazily after
    /// each change of active component.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ValidationRecord summaryRecord;

    /// <summary>
    /// 16 bytes unpacked by the constructor; their Base64 form is the suffix that marks a component
    /// signature as belonging to this key set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] licenseGuid;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FormAppearance appearance;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Control marshalControl;

    /// <summary>
    /// RSA public key used to check component and server signatures, stored encrypted under
    /// sessionKey.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] publicKeyBlob;

    /// <summary>
    /// Key that signs, seals and unseals components and decrypts Basic and Advanced codes; stored
    /// encrypted under sessionKey.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] encryptedKey1;

    /// <summary>
    /// Key used only by the SerialNumber code decoder; stored encrypted under sessionKey.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] encryptedKey2;

    /// <summary>
    /// Key used to encrypt generated activation codes and to decrypt ActivationCode codes; stored
    /// encrypted under sessionKey.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] encryptedKey3;

    /// <summary>
    /// Copy of the key that verified the packed record, encrypted under sessionKey.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] encryptedSignatureKey;

    /// <summary>
    /// Random 32 bytes made per instance. Every decrypt of the encryptedKey fields uses it with an
    /// all-zero IV, so it must stay unchanged for the object's lifetime.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] sessionKey;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string publicKeyId;

    /// <summary>
    /// Cache for IsRunningInDesigner: 0 means not yet checked, 1 means true, 2 means false.
    /// automatedState and serviceState follow the same scheme.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int designerState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int automatedState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int serviceState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool detached;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool suppressed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool warned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool errored;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool evaluating;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object targetObject;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type targetType;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ContextOptions options;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private AssemblyMetadata productInfo;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string assemblyName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ValidationRecord lastValidation;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DocumentItem activeComponent;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DocumentItem fallbackComponent;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool deferred;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isAborting;

    /// <summary>
    /// Free status value kept for callers; this class only stores and returns it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int statusCode;

    /// <summary>
    /// One slot per thread, so each thread sees its own value.
    /// </summary>
    [ThreadStatic]
    private static LicenseValidator2 threadInstance;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private StackTrace creationTrace;

    /// <summary>
    /// Set by ValidateComponent to the context that last validated a component.
    /// </summary>
    internal static LicenseValidator2 lastValidator;

    /// <summary>
    /// Path of the log file opened on the first log write; OnOpenLogFile opens it.
    /// </summary>
    private static string logFilePath;
    /// <summary>
    /// In-memory copy of the whole log, shared by all instances and guarded by logLock; GetLogText
    /// returns it.
    /// </summary>
    private static TextWriter memoryLog;
    /// <summary>
    /// File copy of the log. It stays null when no file could be opened, so every write to it is
    /// null-checked.
    /// </summary>
    private static TextWriter fileLog;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActivationForm2 activationForm;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Thread dispatchThread;

    /// <summary>
    /// Background validation workers keyed by rule id, created lazily by StartTask. A worker
    /// removes itself from the table when it ends.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Hashtable tasks;

    /// <summary>
    /// Delay in milliseconds that DecodeCode sleeps before each attempt. It grows with each failed
    /// code read and is reset by a successful one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int retryDelay;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime lastFailure;

    /// <summary>
    /// Ticks captured on the first GenerateActivationCode call and reused afterwards, so every code
    /// from one instance carries the same timestamp.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private long keyTimestamp;

    /// <summary>
    /// DocumentItems and ImportedFiles that Dispose must detach and dispose; AddComponent adds each
    /// object only once.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ArrayList ownedItems = new ArrayList();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string instanceId = Guid.NewGuid().ToString(StringResolver.Lookup(966140610));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Hashtable customData = new Hashtable();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActivationRequest errorLog = new ActivationRequest();

    /// <summary>
    /// Slots 0 and 1 hold module handles and slots 2 and 3 hold export addresses, all filled by
    /// AreHooksClean. Slots 4 to 9 stay zero and are skipped.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IntPtr[] hookAddresses = new IntPtr[10];

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ArrayList usageSubscribers = new ArrayList();

    /// <summary>
    /// Components seen by ChangeActiveComponent. ApplyLicenseDocument removes replaced ones, and
    /// AttachComponents copies the set into exceptions.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DocumentItemCollection components = new DocumentItemCollection();

    /// <summary>
    /// Last activation code generated for each product, keyed by the product item.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Dictionary<LicenseItem, string> generatedCodes = new Dictionary<LicenseItem, string>();

    /// <summary>
    /// Lead bytes that the unpacked key record must start with. If they differ, the constructor
    /// stops without loading any keys.
    /// </summary>
    private static readonly byte[] MagicCookie = new byte[] { 88, 76, 75 };
    /// <summary>
    /// The record's packed version must equal this exactly; any other version leaves the keys
    /// unloaded.
    /// </summary>
    private static readonly Version licensingVersion = new Version(3, 0);
    public static readonly Version requiredVersion = licensingVersion;
    internal static bool isRestrictedMode = false;
    /// <summary>
    /// Null until IsLoggingEnabled first reads the registry, then cached for the life of the
    /// process.
    /// </summary>
    private static bool? loggingEnabled = null;
    /// <summary>
    /// Counter used to make a unique fallback log file name each time the primary log file cannot
    /// be opened.
    /// </summary>
    private static int logFileIndex = 0;
    private static readonly object logLock = new object();

    #endregion


    #region Constructors

    /// <summary>
    /// Light constructor that loads no key material, so sessionKey stays null and
    /// TryUnlockComponent returns false for every item. When the caller guard fails, every field
    /// keeps its default value.
    /// </summary>
    internal LicenseValidator2(DocumentItem component, LicenseValidator2 currentContext)
    {
        if (CallerGuard.CallerInCallingAssembly())
        {
            baseContext = LicenseManager.CurrentContext;

            // Without an explicit context, the registry's current context is used. The target type
            // and object are copied from it so that a component-only context reports the same
            // assembly.
            if (currentContext == null)
                currentContext = ContextRegistry.GetCurrent();

            if (currentContext == null)
            {
                targetType = typeof(DocumentItem);
                targetObject = component;
            }
            else
            {
                targetType = currentContext.targetType;
                targetObject = currentContext.targetObject;
            }

            activeComponent = component;
        }
    }

    /// <summary>
    /// Full constructor. It decodes the packed key record, verifies its signature, unpacks the
    /// keys, and re-encrypts them under a fresh session key. The order of the steps matters,
    /// because each stage supplies the key or IV for the next one.
    /// </summary>
    internal LicenseValidator2(System.ComponentModel.LicenseContext licenseContext, Type owner, object creator, ContextOptions options, StackTrace stackTrace)
    {
        // The guard result is not used here, so construction goes ahead either way.
        CallerGuard.CallerInCallingAssembly();

        baseContext = licenseContext;
        targetType = owner;
        targetObject = creator;
        this.options = options;
        creationTrace = stackTrace;

        // A null owner type falls back to the creator's runtime type. With neither supplied, no
        // keys are loaded.
        if (targetType == null && creator != null)
            targetType = creator.GetType();

        if (targetType != null)
        {
            byte[] rawBytes, rawKey, ivBytes, nbKey, signedBytes, key;
            byte[] publicKeyBytes = null;

            ProductAttribute productAttribute = Attribute.GetCustomAttribute(targetType.Assembly, typeof(ProductAttribute)) as ProductAttribute;

            // Where the packed record comes from, in priority order: a feature string in the
            // options, then the ProductAttribute data, then the Feature value of another
            // assembly-level attribute.
            string obfuscationFeature = options == null ? null : options.GetFeature();

            if (obfuscationFeature == null)
            {
                if (productAttribute == null)
                {
                    ObfuscationAttribute obfuscationAttribute = Attribute.GetCustomAttribute(targetType.Assembly, typeof(ObfuscationAttribute)) as ObfuscationAttribute;

                    if (obfuscationAttribute != null)
                        obfuscationFeature = obfuscationAttribute.Feature;
                }
                else
                {
                    obfuscationFeature = productAttribute.GetData();
                }
            }

            // The text is decoded with a looked-up character set and then passed through Scramble.
            // With no source string at all, construction fails with a high-severity error that
            // names the assembly.
            if (obfuscationFeature != null)
                rawBytes = ClipboardHelper.Scramble(ClipboardHelper.DecodeText(obfuscationFeature, StringResolver.Lookup(966165695)));
            else
                throw new LocalizedException(StringResolver.Lookup(966165585), (Exception)null, ErrorSeverity.High, new object[] { targetType.Assembly });

            // Leaving early here returns from the constructor with every key null and skips
            // creating the marshal control at the end.
            int index = 0;
            for (; index < MagicCookie.Length; index++)
                if (rawBytes[index] != MagicCookie[index])
                    return;

            // The four bytes after the lead bytes pack a version as major in the high 16 bits and
            // minor in the low 16 bits; for example, 0x00030000 gives 3.0, which matches
            // requiredVersion.
            int moduleVersionNumber = BitConverter.ToInt32(rawBytes, index);
            index += 4;

            if (new Version(moduleVersionNumber >> 16, moduleVersionNumber & 0xffff) != requiredVersion)
                return;

            // These 128 bytes do two jobs: they are the data whose signature is checked later, and
            // their first 48 bytes are the IV (16) and key (32) for the first decryption.
            byte[] fkBytes = new byte[128];
            CopyBytes(rawBytes, fkBytes, ref index);
            SymmetricAlgorithm desRaijndael = CompatibilityHelper.CreateSymmetricAlgorithm(false);

            try
            {
                rawKey = new byte[16];
                Buffer.BlockCopy(fkBytes, 0, rawKey, 0, rawKey.Length);

                desRaijndael.IV = rawKey;
                rawKey = new byte[32];
                Buffer.BlockCopy(fkBytes, desRaijndael.IV.Length, rawKey, 0, rawKey.Length);
                desRaijndael.Key = rawKey;
                rawKey = new byte[32];

                // The next 32 bytes of the record are ciphertext. Decrypted with the IV and key
                // taken from fkBytes, they give the IV for the second stage.
                CopyBytes(rawBytes, rawKey, ref index);

                ivBytes = desRaijndael.CreateDecryptor().TransformFinalBlock(rawKey, 0, rawKey.Length);
            }
            finally
            {
                ((IDisposable)desRaijndael)?.Dispose();
            }

            nbKey = new byte[32];
            // The second-stage key is the 32 bytes at offset 128 of an embedded resource.
            Buffer.BlockCopy(ImageResources.ImageData14, 128, nbKey, 0, nbKey.Length);

            // An Int32 length prefix followed by that many bytes of signed, encrypted payload.
            signedBytes = new byte[BitConverter.ToInt32(rawBytes, index)];
            index += 4;
            CopyBytes(rawBytes, signedBytes, ref index);

            MemoryStream ms = new MemoryStream(ImageResources.ImageData02);

            try
            {
                using (Bitmap bitmap = Image.FromStream(ms) as Bitmap)
                {
                    // The bitmap is locked as 32-bit ARGB so that every pixel takes exactly four
                    // bytes, which the bit reader depends on when it skips every fourth byte.
                    BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    byte[] bitmapBytes = new byte[bitmapData.Stride * bitmapData.Height];

                    Marshal.Copy(bitmapData.Scan0, bitmapBytes, 0, bitmapBytes.Length);
                    byte[] lengthBytes = new byte[2];

                    // A 16-bit length is read from the pixel bits first; that many bytes of public
                    // key follow right after it.
                    int i = ReadHiddenBytes(lengthBytes, bitmapBytes, 0);
                    publicKeyBytes = new byte[BitConverter.ToInt16(lengthBytes, 0)];

                    ReadHiddenBytes(publicKeyBytes, bitmapBytes, i);
                    bitmap.UnlockBits(bitmapData);
                }
            }
            finally
            {
                ms.Dispose();
            }

            RSACryptoServiceProvider rsaPublicKey = CreateRsaProvider(publicKeyBytes, false);

            try
            {
                // The public key from the bitmap must have signed fkBytes. Otherwise the buffers
                // are wiped and construction fails.
                if (!VerifySignature(rsaPublicKey, signedBytes, fkBytes))
                {
                    Array.Clear(signedBytes, 0, signedBytes.Length);
                    Array.Clear(publicKeyBytes, 0, publicKeyBytes.Length);

                    throw new LocalizedException(StringResolver.Lookup(966165562));
                }
            }
            finally
            {
                try
                {
                    ((IDisposable)rsaPublicKey).Dispose();
                }
                catch (Exception exc)
                {
                    if (this.options != null && this.options.ShowDetailedErrors())
                        ReportError(StringResolver.Lookup(966146036), this, exc, ErrorSeverity.High, new object[0]);
                }
            }

            // Second stage: the IV from the first stage and the key from the resource decrypt the
            // payload. Both are cleared as soon as they are loaded into the algorithm.
            SymmetricAlgorithm nbRijndael = CompatibilityHelper.CreateSymmetricAlgorithm(false);

            try
            {
                nbRijndael.IV = ivBytes;
                nbRijndael.Key = nbKey;

                Array.Clear(ivBytes, 0, ivBytes.Length);
                Array.Clear(nbKey, 0, nbKey.Length);

                signedBytes = nbRijndael.CreateDecryptor().TransformFinalBlock(signedBytes, 0, signedBytes.Length);
            }
            finally
            {
                ((IDisposable)nbRijndael)?.Dispose();
            }

            // The decrypted payload starts with an Int16 ciphertext length n. The n ciphertext
            // bytes start at offset 2, and an 8-byte DES key and an 8-byte DES IV follow them at
            // offset n + 2.
            key = new byte[BitConverter.ToInt16(signedBytes, 0)];

            index = key.Length + 2;

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            try
            {
                byte[] desBytes = new byte[8];

                CopyBytes(signedBytes, desBytes, ref index);
                des.Key = desBytes;

                desBytes = new byte[8];
                CopyBytes(signedBytes, desBytes, ref index);
                des.IV = desBytes;

                // Third stage: DES decrypts the n bytes at offset 2. The source buffers are wiped
                // straight after.
                key = des.CreateDecryptor().TransformFinalBlock(signedBytes, 2, key.Length);

                Array.Clear(rawBytes, 0, rawBytes.Length);
                Array.Clear(signedBytes, 0, signedBytes.Length);

                // The plaintext is reversed before parsing. The first 32 bytes are skipped, then
                // come the 16-byte GUID and three 32-byte keys.
                Array.Reverse(key, 0, key.Length);
                index = 32;

                licenseGuid = new byte[16];
                CopyBytes(key, licenseGuid, ref index);

                encryptedKey1 = new byte[32];
                CopyBytes(key, encryptedKey1, ref index);

                encryptedKey2 = new byte[32];
                CopyBytes(key, encryptedKey2, ref index);

                encryptedKey3 = new byte[32];
                CopyBytes(key, encryptedKey3, ref index);

                // One byte is skipped. The next byte times 8 gives the public-key blob length; a
                // byte of 20, for example, means a 160-byte blob.
                index += 1;

                publicKeyBlob = new byte[key[index++] << 3];

                CopyBytes(key, publicKeyBlob, ref index);
                Array.Clear(key, 0, key.Length);

                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

                // A fresh random session key per instance. Nothing that was encrypted with it
                // outlives this object.
                sessionKey = new byte[32];
                rng.GetBytes(sessionKey);

                SymmetricAlgorithm nbKeyRijndael = CompatibilityHelper.CreateSymmetricAlgorithm(false);

                try
                {
                    // The three keys and the public-key blob are each re-encrypted with the
                    // session key and a zero IV, and each plaintext is cleared right after. All
                    // later decrypts use the same zero IV.
                    nbKeyRijndael.IV = new byte[16];
                    nbKeyRijndael.Key = sessionKey;

                    byte[] temp = encryptedKey1;
                    encryptedKey1 = nbKeyRijndael.CreateEncryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
                    Array.Clear(temp, 0, temp.Length);
                    temp = encryptedKey2;
                    encryptedKey2 = nbKeyRijndael.CreateEncryptor().TransformFinalBlock(encryptedKey2, 0, encryptedKey2.Length);
                    Array.Clear(temp, 0, temp.Length);
                    temp = encryptedKey3;
                    encryptedKey3 = nbKeyRijndael.CreateEncryptor().TransformFinalBlock(encryptedKey3, 0, encryptedKey3.Length);
                    Array.Clear(temp, 0, temp.Length);
                    temp = publicKeyBlob;
                    publicKeyBlob = nbKeyRijndael.CreateEncryptor().TransformFinalBlock(publicKeyBlob, 0, publicKeyBlob.Length);
                    Array.Clear(temp, 0, temp.Length);
                    // The id is the Base64 of the encrypted blob with three looked-up substrings
                    // removed. It therefore depends on the random session key, so it differs from
                    // one instance to the next.
                    publicKeyId = Convert.ToBase64String(publicKeyBlob).Replace(StringResolver.Lookup(966165507), string.Empty).Replace(StringResolver.Lookup(966165531), string.Empty).Replace(StringResolver.Lookup(966165523), string.Empty);
                    // The verifying key is kept only in encrypted form; the plaintext copy read
                    // from the bitmap is cleared.
                    encryptedSignatureKey = nbKeyRijndael.CreateEncryptor().TransformFinalBlock(publicKeyBytes, 0, publicKeyBytes.Length);
                    Array.Clear(publicKeyBytes, 0, publicKeyBytes.Length);
                }
                finally
                {
                    ((IDisposable)nbKeyRijndael)?.Dispose();
                }
            }
            finally
            {
                des.Clear();
            }
        }

        // The hidden control gives this object a handle on the constructing thread, which later
        // form creation and display marshal back to; failing to create it is ignored.
        if (ShouldShowLicenseUi())
        {
            try
            {
                marshalControl = new Control();
                marshalControl.CreateControl();
            }
            catch
            {
            }
        }
    }

    #endregion



    #region Methods

    /// <summary>
    /// Copies exactly b2.Length bytes from b1 starting at i, then moves i past them, so consecutive
    /// calls read consecutive fields.
    /// </summary>
    private static void CopyBytes(byte[] b1, byte[] b2, ref int i)
    {
        Buffer.BlockCopy(b1, i, b2, 0, b2.Length);
        i += b2.Length;
    }

    /// <summary>
    /// Builds one byte from the lowest bit of eight stream bytes, least significant bit first,
    /// skipping every index where distance % 4 == 3. From distance 0 it reads indices 0, 1, 2, 4,
    /// 5, 6, 8 and 9, and leaves distance at 10.
    /// </summary>
    private static byte ReadHiddenByte(byte[] stream, ref int distance)
    {
        byte b = 0;
        for (int j = 0; j < 8; j++)
        {
            if (distance % 4 == 3) distance++;
            b |= (byte)((byte)(stream[distance] & 1) << j);
            distance++;
        }
        return b;
    }

    /// <summary>
    /// Fills b1 one byte at a time from b2 starting at bit position i, and returns the position
    /// after the last bit read so that a second call can carry on from there.
    /// </summary>
    private static int ReadHiddenBytes(byte[] b1, byte[] b2, int i)
    {
        for (int j = 0; j < b1.Length; j++)
            b1[j] = ReadHiddenByte(b2, ref i);
        return i;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path does any work; the finalizer passes false, so nothing is released
    /// from the finalizer thread.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The final error report is appended to the shared memory log under the log lock, so
            // that it does not interleave with lines from other threads.
            lock (logLock)
            {
                if (memoryLog != null)
                {
                    memoryLog.Write(Environment.NewLine);
                    memoryLog.Write(Environment.NewLine);
                    memoryLog.Write(Environment.NewLine);
                    memoryLog.WriteLine(StringResolver.Lookup(966166507));
                    memoryLog.WriteLine(StringResolver.Lookup(966166515));
                    memoryLog.WriteLine(CompatibilityHelper.BuildErrorReport(null, errorLog, this));
                }
            }

            components.Clear();

            if (activationForm != null && !activationForm.IsDisposed)
                activationForm.Dispose();

            // Owned DocumentItems are always detached but never disposed when they are the primary
            // component. Owned files are disposed, after detaching their licenses, unless they
            // hold the primary component.
            foreach (object item in ownedItems)
            {
                DocumentItem component = item as DocumentItem;
                if (component != null)
                {
                    component.Detach();
                    if ((object)component != primaryComponent)
                        component.Dispose();
                }
                else
                {
                    ImportedFile file = item as ImportedFile;

                    if (file != null)
                    {
                        if (primaryComponent == null || (object)primaryComponent.GetFile() != file)
                        {
                            foreach (object license in file.GetLicenses())
                                ((DocumentItem)license).Detach();
                            file.Dispose();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the log file with a looked-up program; any failure is shown in an error dialog and not
    /// thrown.
    /// </summary>
    private void OnOpenLogFile(object s, EventArgs e)
    {
        try
        {
            Process.Start(StringResolver.Lookup(966166480), logFilePath);
        }
        catch (Exception ex)
        {
            MessageDialog.ShowError(ex);
        }
    }

    ~LicenseValidator2()
    {
        Dispose(false);
    }

    public string GetInstanceId()
    {
        return instanceId;
    }

    internal string GetPublicKeyId()
    {
        return publicKeyId;
    }

    public override LicenseUsageMode UsageMode
    { get { return baseContext.UsageMode; } }

    /// <summary>
    /// The result of the host check is cached on the first call, so later calls never query it
    /// again.
    /// </summary>
    public bool IsRunningInDesigner()
    {
        if (designerState == 0)
            designerState = CompatibilityHelper.IsUnsupportedHost() ? 1 : 2;
        return designerState == 1;
    }

    /// <summary>
    /// Always false; this context never permits unlicensed use.
    /// </summary>
    public bool AllowsUnlicensedUse()
    {
        return false;
    }

    /// <summary>
    /// True when the CompatibilityHelper service check reports true; cached after the first call.
    /// </summary>
    public bool IsRunningAutomated()
    {
        if (automatedState == 0)
            automatedState = CompatibilityHelper.IsRunningAsService() ? 1 : 2;
        return automatedState == 1;
    }

    /// <summary>
    /// True when CompatibilityHelper reports a console; cached after the first call.
    /// </summary>
    public bool IsRunningAsService()
    {
        if (serviceState == 0)
            serviceState = CompatibilityHelper.IsConsoleAvailable() ? 1 : 2;
        return serviceState == 1;
    }

    /// <summary>
    /// UI appears only when not automated, not in the designer, and not disabled by the options;
    /// every form and dialog method checks this first.
    /// </summary>
    public bool ShouldShowLicenseUi()
    {
        return !IsRunningAutomated() && !IsRunningInDesigner() && !GetOptions().IsUiDisabled();
    }

    public Hashtable GetCustomData()
    {
        return customData;
    }

    internal bool IsDetached()
    {
        return detached;
    }

    internal void SetDetached(bool value)
    {
        detached = value;
    }

    public bool IsSuppressed()
    {
        return suppressed;
    }

    public void SetSuppressed(bool value)
    {
        suppressed = value;
    }

    public bool HasWarned()
    {
        return warned;
    }

    /// <summary>
    /// OR-assigns, so once the flag is set it stays set; passing false never clears it. MarkErrored
    /// works the same way.
    /// </summary>
    public void MarkWarned(bool value)
    {
        warned |= value;
    }

    public bool HasErrored()
    {
        return errored;
    }

    public void MarkErrored(bool value)
    {
        errored |= value;
    }

    public bool IsEvaluating()
    {
        return evaluating;
    }

    public void SetEvaluating(bool value)
    {
        evaluating = value;
    }

    public object GetTargetObject()
    {
        return targetObject;
    }

    public Type GetTargetType()
    {
        return targetType;
    }

    /// <summary>
    /// Creates default options on first use, so this never returns null. Some other methods read
    /// the options field directly and may see null before this is called.
    /// </summary>
    public ContextOptions GetOptions()
    {
        if (options == null)
        {
            options = new ContextOptions();
            options.ApplyDefaults();
        }
        return options;
    }

    /// <summary>
    /// Builds the metadata once: assembly attributes of the target type are merged into metadata
    /// already present in the options, or, when the options have none, loaded and stored back into
    /// them.
    /// </summary>
    public AssemblyMetadata GetProductInfo()
    {
        if (productInfo == null)
        {
            productInfo = GetOptions().GetAssemblyMetadata();
            if (productInfo == null)
            {
                productInfo = AssemblyInfoAttribute.LoadInfo(targetType);
                GetOptions().SetAssemblyMetadata(productInfo);
            }
            else
            {
                AssemblyMetadata metadata = AssemblyInfoAttribute.LoadInfo(targetType);
                productInfo.Merge(metadata);
            }
        }
        return productInfo;
    }

    internal string GetAssemblyName()
    {
        if (assemblyName == null && targetType != null)
            assemblyName = targetType.Assembly.GetName().Name;

        return assemblyName;
    }

    public ActivationRequest GetErrorLog()
    {
        return errorLog;
    }

    public ValidationRecord GetLastValidation()
    {
        return lastValidation;
    }

    public DocumentItem GetActiveComponent()
    {
        return activeComponent;
    }

    public DocumentItem GetActiveOrFallbackComponent()
    {
        return activeComponent ?? fallbackComponent;
    }

    public bool HasPendingTasks()
    {
        return tasks != null && tasks.Count > 0;
    }

    public bool IsDeferred()
    {
        return deferred;
    }

    internal bool HasUsageSubscribers()
    {
        return usageSubscribers != null && usageSubscribers.Count > 0;
    }

    internal bool IsDispatchThreadAlive()
    {
        return dispatchThread != null && dispatchThread.IsAlive;
    }

    public bool IsAborting()
    {
        return isAborting;
    }

    /// <summary>
    /// Only ever goes from false to true; the running dispatch loop checks the flag to stop waiting
    /// for the server.
    /// </summary>
    public void MarkAborting(bool value)
    {
        if (!isAborting)
            isAborting = value;
    }

    public int GetStatusCode()
    {
        return statusCode;
    }

    public void SetStatusCode(int value)
    {
        statusCode = value;
    }

    public static LicenseValidator2 GetThreadInstance()
    {
        return threadInstance;
    }

    /// <summary>
    /// The field is per thread, so this sets the caller thread's value only. The registry lock
    /// orders the write with other registry work.
    /// </summary>
    public static void SetThreadInstance(LicenseValidator2 context)
    {
        lock (ContextRegistry.SyncRoot)
        {
            threadInstance = context;
        }
    }

    /// <summary>
    /// With no fixed time configured (MinValue) this returns the current UTC time. A fixed time
    /// earlier than now throws, and a later one is returned as-is.
    /// </summary>
    public DateTime GetTrustedTime()
    {
        DateTime fixedTime = GetOptions().GetFixedTime();
        if (fixedTime == DateTime.MinValue)
            return DateTime.UtcNow;
        if (fixedTime < DateTime.UtcNow)
            throw new LocalizedException(StringResolver.Lookup(966153464));
        return fixedTime;
    }

    public bool IsFormOpen()
    {
        return activationForm != null && !activationForm.IsDisposed;
    }

    public StackTrace GetCreationTrace()
    {
        return creationTrace;
    }

    internal static LicenseValidator2 GetLastValidator()
    {
        return lastValidator;
    }

    public void LogMessage(string message, object[] args)
    {
        WriteLog(message, args);
    }

    /// <summary>
    /// Flushes both writers under the log lock and returns the full memory log; it returns empty
    /// when nothing has been logged yet.
    /// </summary>
    public string GetLogText()
    {
        lock (logLock)
        {
            if (memoryLog == null)
                return String.Empty;
            memoryLog.Flush();
            if (fileLog != null)
                fileLog.Flush();
            return memoryLog.ToString();
        }
    }

    public static void WriteLog(string message, object[] args)
    {
        WriteLog(true, false, message, args);
    }

    public static void WriteLog(bool stackTrace, string message, object[] args)
    {
        WriteLog(true, stackTrace, message, args);
    }

    /// <summary>
    /// Reads an integer from a subkey of the 64-bit local-machine registry view. A value above 0
    /// turns logging on, and 2 also sets restricted mode; a missing key or value (read as -1), or
    /// any exception, turns it off.
    /// </summary>
    internal static bool IsLoggingEnabled()
    {
        if (!loggingEnabled.HasValue)
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey subKeyLocalMachineSoftware = baseKey.OpenSubKey(StringResolver.Lookup(966166434), false))
                    {
                        if (subKeyLocalMachineSoftware != null)
                        {
                            int value = Convert.ToInt32(subKeyLocalMachineSoftware.GetValue(StringResolver.Lookup(966166429),
                                -1));
                            if (value > 0)
                            {
                                loggingEnabled = true;
                                if (value == 2)
                                    isRestrictedMode = true;
                            }
                            else
                                loggingEnabled = false;
                        }
                        else
                            loggingEnabled = false;
                    }
                }
            }
            catch
            {
                loggingEnabled = false;
            }

        return loggingEnabled.Value;
    }

    /// <summary>
    /// The first enabled call creates the memory log and tries to open a file log beside the
    /// diagnostic logger's file, falling back to the temp folder. Each message is then indented by
    /// two spaces per stack frame and written to both logs.
    /// </summary>
    private static void WriteLog(bool showDate, bool showException, string message, object[] args)
    {
        if (!IsLoggingEnabled())
            return;

        lock (logLock)
        {
            if (memoryLog == null)
            {
                memoryLog = new StringWriter();
                WriteLogHeader(memoryLog);

                try
                {
                    string filePrefix;
                    // The file name comes from a looked-up format filled with product info and the
                    // diagnostic logger's id.
                    string errorLogger = String.Format(StringResolver.Lookup(966166372), NetworkSettings.GetProductInfo(out filePrefix),
                        devDept.Diagnostic.Logger.Instance.Id);
                    var path = Path.GetDirectoryName(devDept.Diagnostic.Logger.Instance.FilePath);

                    logFilePath = Path.Combine(path, errorLogger);
                    try
                    {
                        fileLog = new StreamWriter(logFilePath);
                    }
                    catch (Exception ex)
                    {
                        WriteLogLine(memoryLog, StringResolver.Lookup(966166342), path, new object[] { ex.ToString() });

                        string filename;
                        // If the name contains the looked-up marker, the marker is replaced with
                        // an increasing index. Otherwise the name is built from the current UTC
                        // ticks, so repeated fallbacks do not collide.
                        if (!String.IsNullOrEmpty(errorLogger) && errorLogger.Contains(StringResolver.Lookup(966166273)))
                        {
                            logFileIndex++;
                            filename = errorLogger.Replace(StringResolver.Lookup(966166273), String.Format(StringResolver.Lookup(966166300), logFileIndex));
                        }
                        else
                            filename = String.Format(StringResolver.Lookup(966166252), DateTime.UtcNow.Ticks);

                        logFilePath = Path.Combine(Path.GetTempPath(), filename);
                        fileLog = new StreamWriter(logFilePath);
                    }

                    WriteLogLine(memoryLog, StringResolver.Lookup(966166210), logFilePath, new object[0]);
                    WriteLogHeader(fileLog);
                }
                catch (Exception ex)
                {
                    // Any failure to set up the file log is written to the memory log only, and
                    // fileLog stays null.
                    WriteLogLine(memoryLog, StringResolver.Lookup(966166178), ex.ToString(), new object[0]);
                }
            }

            // Skips two frames so that the indentation depth is measured from the caller of the
            // public WriteLog overload.
            StackTrace st = new StackTrace(2, true);
            string fill = String.Empty;
            // Messages that start with the looked-up prefix are not indented.
            if (!message.StartsWith(StringResolver.Lookup(966140020)))
                fill = new string(' ', st.FrameCount * 2);
            WriteLogLine(memoryLog, fill, message, args);
            if (fileLog != null)
                WriteLogLine(fileLog, fill, message, args);

            // The stack trace is written only for the overload that asks for it, and only that
            // path flushes here.
            if (!showException) return;

            memoryLog.WriteLine(LocalizedException.FormatStackTrace(st, StringResolver.Lookup(966166117)));
            if (fileLog != null)
                fileLog.WriteLine(LocalizedException.FormatStackTrace(st, StringResolver.Lookup(966166117)));

            memoryLog.Flush();
            if (fileLog != null) fileLog.Flush();
        }
    }

    /// <summary>
    /// Header with the time, an environment report, the platform and an assembly report, separated
    /// by looked-up divider lines.
    /// </summary>
    private static void WriteLogHeader(TextWriter logwriter)
    {
        if (!IsLoggingEnabled())
            return;

        logwriter.WriteLine(StringResolver.Lookup(966166082), DateTime.Now);
        logwriter.WriteLine(StringResolver.Lookup(966166053));
        logwriter.WriteLine(CompatibilityHelper.BuildEnvironmentReport());
        logwriter.WriteLine(StringResolver.Lookup(966166021) + HostInfoProvider.GetPlatform().ToString());
        logwriter.WriteLine(StringResolver.Lookup(966166053));
        logwriter.WriteLine(CompatibilityHelper.BuildAssemblyReport());
        logwriter.WriteLine(StringResolver.Lookup(966166053));
    }

    /// <summary>
    /// Writes a timestamp, the diagnostic logger's separator and the indent, then the message. When
    /// args are given the message is used as a format string; if that formatting throws, the raw
    /// message is written instead, followed by the exception.
    /// </summary>
    private static void WriteLogLine(TextWriter logwriter, string fill, string message, object[] args)
    {
        if (!IsLoggingEnabled())
            return;

        logwriter.Write(DateTime.Now.ToString(StringResolver.Lookup(966166036)));
        logwriter.Write(devDept.Diagnostic.Logger.Instance.GetSeparator());
        logwriter.Write(fill);

        try
        {
            if (args.Length > 0)
                logwriter.WriteLine(message, args);
            else
                logwriter.WriteLine(message);
        }
        catch (Exception ex)
        {
            logwriter.WriteLine(message); logwriter.Write(fill); logwriter.Write(StringResolver.Lookup(966164978));
            logwriter.Write(ex);
        }
        logwriter.Flush();
    }

    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly)
    {
        return baseContext.GetSavedLicenseKey(type, resourceAssembly);
    }

    public override void SetSavedLicenseKey(Type type, string key)
    {
        baseContext.SetSavedLicenseKey(type, key);
    }

    public override Object GetService(Type serviceType)
    {
        return baseContext.GetService(serviceType);
    }

    /// <summary>
    /// Logs the signing form of every cached component that can be unlocked; errors are logged per
    /// component and do not stop the loop. Afterwards the context disposes itself if no tasks,
    /// report thread or subscribers remain, and otherwise only closes the form.
    /// </summary>
    internal void ValidateCachedComponents()
    {
        foreach (DocumentItem component in (IEnumerable)components)
        {
            try
            {
                if (TryUnlockComponent(component))
                {
                    byte[] data = SerializeComponent(component);
                    LogMessage(DocumentItem.BytesToText(data), new object[0]);
                }
            }
            catch (Exception ex)
            {
                LogMessage(StringResolver.Lookup(966164938), new object[] { component.GetDisplayName(), ex.Message });
            }
        }

        if (!HasPendingTasks() && !IsDispatchThreadAlive() && !HasUsageSubscribers())
        {
            Dispose();
            return;
        }

        CloseActivationForm();
    }

    /// <summary>
    /// Creates a light context for a component and marks it detached.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseValidator2 CreateFromComponent(DocumentItem component, LicenseValidator2 currentContext)
    {
        LicenseValidator2 context = new LicenseValidator2(component, currentContext);

        context.SetDetached(true);
        return context;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseValidator2 CreateFromComponent(DocumentItem component)
    {
        return CreateFromComponent(component, null);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseValidator2 CreateFromObject(object instance)
    {
        return CreateFromObject(instance, null);
    }

    /// <summary>
    /// instance may be a Type, in which case there is no creator object. Dialogs and network are
    /// enabled, and the trace skips this method's own frame.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseValidator2 CreateFromObject(object instance, string feature)
    {
        CallerGuard.ThrowIfNull(instance, StringResolver.Lookup(966164897));

        Type instanceType = instance as Type ?? instance.GetType();

        ContextOptions instanceOptions = new ContextOptions();
        instanceOptions.SetAllowDialogs(true);
        instanceOptions.SetAllowNetwork(true);
        instanceOptions.SetFeature(feature);

        LicenseValidator2 context = new LicenseValidator2(LicenseManager.CurrentContext, instanceType, instance is Type ? null : instance, instanceOptions, new StackTrace(1, false));
        return context;
    }

    /// <summary>
    /// Registers the object for disposal with this context; adding it twice has no extra effect.
    /// </summary>
    internal void AddComponent(DocumentItem component)
    {
        if (!ownedItems.Contains(component))
            ownedItems.Add(component);
    }

    internal void AddComponent(ImportedFile file)
    {
        if (!ownedItems.Contains(file))
            ownedItems.Add(file);
    }

    /// <summary>
    /// Records the primary component and makes it active. A failed caller guard or a transient
    /// component clears both primaryComponent and activeComponent instead.
    /// </summary>
    internal void SetActiveComponent(DocumentItem component)
    {
        if (!CallerGuard.CallerInCallingAssembly() || component != null && component.IsTransient())
        {
            primaryComponent = null;
            activeComponent = null;
            return;
        }

        primaryComponent = component;
        ChangeActiveComponent(component);
    }

    /// <summary>
    /// Switching components resets currentDocument, currentComponent and summaryRecord, so the next
    /// ReportError starts a new summary for the new component.
    /// </summary>
    internal void ChangeActiveComponent(DocumentItem component)
    {
        if (!CallerGuard.CallerInCallingAssembly() || component != null && component.IsTransient())
        {
            activeComponent = null;
            return;
        }

        if (component != null)
            LogMessage(StringResolver.Lookup(966164912), new object[] { DocumentItem.Describe(component) });
        else if (activeComponent != null)
            LogMessage(StringResolver.Lookup(966164894), new object[] { DocumentItem.Describe(activeComponent) });

        currentDocument = null;
        currentComponent = null;
        summaryRecord = null;
        activeComponent = component;

        if (component != null)
        {
            // The component is cached, unsealed if possible, and then frozen. The first
            // component's file decides the form appearance.
            components.Add2(component);
            TryUnlockComponent(component);
            ((IFreezable)component).Lock();
            if (appearance == null)
                appearance = component.GetFile().GetAppearance();
        }
    }

    /// <summary>
    /// Resolves two modules and two exports the first time. It returns false when the first module
    /// cannot be loaded, and that resolution is retried on each call until it succeeds.
    /// </summary>
    internal bool AreHooksClean()
    {
        if (hookAddresses[0] == IntPtr.Zero)
        {
            hookAddresses[0] = NativeMethods.LoadModule(StringResolver.Lookup(966164851));
            hookAddresses[1] = NativeMethods.LoadModule(StringResolver.Lookup(966164802));
            if (hookAddresses[0] == IntPtr.Zero)
                return false;
            IntPtr module = hookAddresses[0];
            hookAddresses[2] = NativeMethods.FindExport(module, StringResolver.Lookup(966164830));
            hookAddresses[3] = NativeMethods.FindExport(module, StringResolver.Lookup(966164768));
        }

        // Any resolved address whose first byte is 0xCC makes the check fail; slots still at zero
        // are skipped.
        for (int i = 2; i < hookAddresses.Length; i++)
            if (hookAddresses[i] != IntPtr.Zero && Marshal.ReadByte(hookAddresses[i]) == 0xCC)
                return false;

        return true;
    }

    /// <summary>
    /// The type name comes from the host's attribute for memberName, or from host.Name() when the
    /// host has no attributes. IPromptHandler types are created with no arguments, and any other
    /// type receives the host as a LicenseItem.
    /// </summary>
    public object CreateConfiguredInstance(ILicenseHost host, string memberName)
    {
        ILicenseAttributeHost attributeHost = host as ILicenseAttributeHost;

        string typeName = null;
        typeName = attributeHost == null ? host.Name() : attributeHost.Attributes()[memberName];

        if (typeName == null) return null;

        Type moduleType = AssemblyTypeHelper.ResolveType(typeName, true);
        if (moduleType == null)
            return null;

        if (!typeof(IPromptHandler).IsAssignableFrom(moduleType))
            return Activator.CreateInstance(moduleType, new object[] { host as LicenseItem });

        return Activator.CreateInstance(moduleType, (object[])null);
    }

    /// <summary>
    /// Resolves a view or prompt handler for the host and shows it. In a remote session activation
    /// is delegated instead, and with no UI allowed the callback receives NotShown.
    /// </summary>
    public void ShowLicenseForm(ILicenseHost host, string memberName, ResultCallback callback, bool replaceCurrent)
    {
        ThemedUserControl view;
        IPromptHandler handler;
        LicenseItem item;
        DialogHolder holder = new DialogHolder();
        ProductLicense2 product = host as ProductLicense2;

        if (product != null)
        {
            // In a remote session a product host returns without calling the callback. Otherwise a
            // configured initial value must match the product, or an error is thrown.
            if (GetOptions().IsRemoteSession)
                return;

            string initial = GetOptions().GetProperties()[StringResolver.Lookup(966150657)];
            if (!string.IsNullOrEmpty(initial) && !product.MatchesInitial(initial, GetOptions().GetInitialKey()))
                throw new LocalizedException(StringResolver.Lookup(966163271), new object[] { product.GetTypeDisplayName() });
        }

        // In a remote session an activation host found in the host's license is activated directly
        // with the option properties, and no form is shown.
        if (GetOptions().IsRemoteSession)
        {
            AttributedNode node = host as AttributedNode;
            if (node != null)
            {
                ActivationHost activationHost = node.GetLicense().GetItems().FindFirst(typeof(ActivationHost), true) as ActivationHost;
                if (activationHost != null)
                {
                    string initial = GetOptions().GetProperties()[StringResolver.Lookup(966150657)];
                    if (!string.IsNullOrEmpty(initial) && !activationHost.MatchesInitial(initial, GetOptions().GetInitialKey()))
                        throw new LocalizedException(StringResolver.Lookup(966163271), new object[] { activationHost.GetTypeDisplayName() });

                    activationHost.Activate(this, true, GetOptions().GetProperties());
                    return;
                }
            }
        }

        if (!ShouldShowLicenseUi())
        {
            if (callback != null)
                callback.Invoke(ResultCode.NotShown);
            return;
        }

        if (memberName == null)
            memberName = StringResolver.Lookup(966142188);

        ResultCode dialogResult = ResultCode.NotShown;

        view = null;
        handler = null;

        item = host as LicenseItem;
        // Validation levels are evaluated for the whole item tree before any view is created.
        PrepareItem(item);

        ILicenseAttributeHost attributeHost = item as ILicenseAttributeHost;

        if (attributeHost != null)
        {
            object instance = CreateConfiguredInstance(attributeHost, memberName);
            view = instance as ThemedUserControl;

            if (view == null)
                handler = instance as IPromptHandler;
        }

        // Fallback for when the attributes supplied nothing: with the default member name,
        // host.Name() is a type name to instantiate; otherwise the host builds the view itself.
        if (view == null && handler == null)
        {
            if (host.Name() != null && memberName == StringResolver.Lookup(966142188))
            {
                Type type = AssemblyTypeHelper.ResolveType(host.Name(), true);

                if (typeof(ThemedUserControl).IsAssignableFrom(type))
                    view = Activator.CreateInstance(type) as ThemedUserControl;
                else
                    handler = Activator.CreateInstance(type) as IPromptHandler;
            }
            else
            {
                view = host.CreateAction(memberName, activationForm.GetContext());
            }
        }

        if (view == null)
        {
            // A prompt handler runs in place of a view, and its result goes straight to the
            // callback.
            if (handler != null)
            {
                fallbackComponent = item.GetLicense();
                dialogResult = handler.Prompt(activationForm.GetContext(), item, memberName);
                if (callback != null)
                    callback.Invoke(dialogResult);
                return;
            }

            throw new LocalizedException(StringResolver.Lookup(966164745), new object[] { item.GetTypeDisplayName(), memberName });
        }

        holder.Form = GetActivationForm();
        // The forwarder marks the host validated on success before passing the result on to the
        // caller's callback.
        ShowDialogView(view, replaceCurrent, new ResultCallback(new ResultForwarder(host, callback).OnResult));

        // If the form is already visible, the new view has just been swapped into it and the call
        // returns. Otherwise the form is shown modally, on the marshal control's thread when the
        // caller is on another thread.
        if (!holder.Form.Visible)
        {
            if (marshalControl != null && marshalControl.InvokeRequired)
            {
                marshalControl.Invoke(new MethodInvoker(holder.ShowForm));
                return;
            }

            holder.Form.ShowDialog();
        }
    }

    /// <summary>
    /// Recursively evaluates the validation level of the item and every descendant.
    /// </summary>
    private void PrepareItem(LicenseItem item)
    {
        item.GetValidationLevel(this);
        foreach (LicenseItem child in item.GetChildren())
            PrepareItem(child);
    }

    internal void ShowDialogView(ThemedUserControl view, bool replaceCurrent, ResultCallback callback)
    {
        ActivationForm2 form = GetActivationForm();

        // The view's license becomes the fallback component, for use when no component is active.
        if (view.GetModel() != null)
            fallbackComponent = view.GetModel().GetLicense();

        lock (this)
        {
            if (GetActiveComponent() != null)
            {
                form.SetAppearance(GetActiveOrFallbackComponent().GetFile().GetAppearance());
                appearance = form.GetAppearance();
            }

            // The callback and replace flag are placed on the view currently in the form before
            // the new view is shown.
            if (form.GetCurrentView() != null)
            {
                form.GetCurrentView().Destination = callback;
                form.GetCurrentView().ReplaceCurrent = replaceCurrent;
            }

            form.ShowView(view, true);
        }
    }

    /// <summary>
    /// Blocking form: returns the callback's result when there was one, otherwise the form's
    /// result. It also marks the host validated and reports an error when the form was not shown,
    /// was closed or did not complete.
    /// </summary>
    public ResultCode ShowLicenseForm(ILicenseHost host, string memberName)
    {
        if (host == null)
            throw new ArgumentNullException(StringResolver.Lookup(966164767));

        if (!ShouldShowLicenseUi())
            return ResultCode.NotShown;

        ResultCode result = ResultCode.NotShown;
        LicenseItem item = host as LicenseItem;

        try
        {
            ResultHolder holder = new ResultHolder();
            ActivationForm2 form = GetActivationForm();
            bool wasVisible = form.Visible;

            // Unknown is the marker for no callback; any result from the callback replaces the
            // form's result.
            holder.Outcome = ResultCode.Unknown;
            ShowLicenseForm(host, memberName, new ResultCallback(holder.SetOutcome), false);

            // An already visible form is being driven by an earlier call, so only its result is
            // read; otherwise this call shows the form and waits for it.
            if (wasVisible)
                result = form.GetResult();
            else
                result = form.ShowAndWait();

            if (holder.Outcome != ResultCode.Unknown)
                result = holder.Outcome;

            return result;
        }
        finally
        {
            // This runs even when showing the form threw, so a granted license still marks the
            // host validated.
            if (result == ResultCode.Success || item.GetLicense().IsGranted())
                host.SetValidated(true);

            switch (result)
            {
                case ResultCode.NotShown:
                case ResultCode.Closed:
                    ReportError(StringResolver.Lookup(966164714), item, new object[] { memberName });
                    break;
                case ResultCode.Incomplete:
                    ReportError(StringResolver.Lookup(966141998), item, new object[] { memberName });
                    break;
            }
        }
    }

    public ResultCode ShowLicenseForm2(ILicenseHost host, string memberName)
    {
        return ShowLicenseForm(host, memberName);
    }

    /// <summary>
    /// Creates the form when it is missing or disposed, under the instance lock so that two threads
    /// cannot both create one.
    /// </summary>
    private ActivationForm2 GetActivationForm()
    {
        lock (this)
        {
            if (activationForm == null || activationForm.IsDisposed)
                CreateActivationForm();

            return activationForm;
        }
    }

    /// <summary>
    /// Re-invokes itself on the marshal control's thread when called from another thread, so the
    /// form is created on the thread that owns the control.
    /// </summary>
    private void CreateActivationForm()
    {
        if (marshalControl != null && marshalControl.InvokeRequired)
        {
            marshalControl.Invoke(new MethodInvoker(CreateActivationForm));
            return;
        }

        activationForm = new ActivationForm2(this);
        activationForm.CreateControl();
    }

    /// <summary>
    /// Shows an error report view modally using the current appearance; failures are reported only
    /// when detailed errors are on.
    /// </summary>
    public void ShowMessageForm(string title, string message, string details, ActivationRequest errors)
    {
        if (!ShouldShowLicenseUi())
            return;

        ActivationForm2 form = GetActivationForm();

        try
        {
            form.SetAppearance(appearance);
            form.ShowView(new ErrorReportDialog(title, message, details, errors), false);
            form.ShowDialog();
        }
        catch (Exception ex)
        {
            if (options.ShowDetailedErrors())
                ReportError(StringResolver.Lookup(966146036), this, ex, ErrorSeverity.High, new object[0]);
        }
    }

    /// <summary>
    /// Takes the registry lock before the instance lock, in the same order as the worker completion
    /// path.
    /// </summary>
    internal void CloseActivationForm()
    {
        lock (ContextRegistry.SyncRoot)
        {
            lock (this)
            {
                if (activationForm != null && !activationForm.IsDisposed)
                {
                    activationForm.Dispose();
                    activationForm = null;
                }
            }
        }
    }

    /// <summary>
    /// Shows the view, showing the form modally if it is not visible yet, and returns the form's
    /// result.
    /// </summary>
    internal ResultCode ShowDialogView(ThemedUserControl view)
    {
        if (!ShouldShowLicenseUi())
            return ResultCode.NotShown;

        ActivationForm2 form = GetActivationForm();
        form.SetAppearance(appearance);
        form.ShowView(view, true);

        if (!form.Visible)
            form.ShowDialog();

        return form.GetResult();
    }

    /// <summary>
    /// Opens the form as a child of the activation form when that form is visible; otherwise the
    /// form is shown on its own.
    /// </summary>
    public DialogResult ShowFormDialog(Form form)
    {
        if (!ShouldShowLicenseUi())
            return DialogResult.None;

        lock (this)
        {
            if (activationForm != null && !activationForm.IsDisposed && activationForm.Visible)
                return activationForm.ShowChildDialog(form);

            return form.ShowDialog();
        }
    }

    public ValidationResult ReportError(string message, object source, Exception exception, ErrorSeverity severity, object[] args)
    {
        return ReportError(new ValidationRecord(message, source, exception, severity, args));
    }

    public ValidationResult ReportError(string message, object source, object[] args)
    {
        return ReportError(message, source, null, ErrorSeverity.Normal, args);
    }

    /// <summary>
    /// Makes sure a summary record exists, logs the record, and adds it under the summary, or at
    /// top level when there is no component to summarize. It always returns Invalid.
    /// </summary>
    public ValidationResult ReportError(ValidationRecord record)
    {
        EnsureSummaryRecord(record);
        WriteLog(string.Format(StringResolver.Lookup(966164733), GetOptions().GetLogPrefix(), record.ToString()), new object[0]);

        if (summaryRecord == null)
            errorLog.AddRecord(record);
        else
            summaryRecord.GetChildren().AddRecord(record);

        lastValidation = record;
        return ValidationResult.Invalid;
    }

    /// <summary>
    /// The summary uses the active component, or the component carried in the record, or that
    /// item's license. An embedded component is shown under the assembly name; a trial with no
    /// pending tasks gets Low severity, and anything else gets Derived.
    /// </summary>
    private void EnsureSummaryRecord(ValidationRecord record)
    {
        if (summaryRecord == null)
        {
            DocumentItem component = activeComponent == null ? record.GetDetails() as DocumentItem : activeComponent;

            if (component == null && record.GetDetails() is LicenseItem)
                component = ((LicenseItem)record.GetDetails()).GetLicense();

            if (component != null)
            {
                string location = component.GetFile().GetLocation();

                if (component.IsEmbedded())
                    location = targetType.Assembly.GetName().Name;

                if (component.IsTrial && !HasPendingTasks())
                    summaryRecord = new ValidationRecord(StringResolver.Lookup(966164688), component, null, ErrorSeverity.Low, new object[] { component, location });
                else
                    summaryRecord = new ValidationRecord(StringResolver.Lookup(966164671), component, null, ErrorSeverity.Derived, new object[] { component, location });

                errorLog.AddRecord(summaryRecord);
            }
        }
    }

    /// <summary>
    /// Waits for a current context, checking up to 10 times 100 ms apart (about 1 s), and drops the
    /// error if none appears. It always returns Invalid.
    /// </summary>
    public static ValidationResult ReportGlobalError(string message, object source, Exception exception, ErrorSeverity severity, bool detailedOnly, object[] args)
    {
        LicenseValidator2 context = ContextRegistry.GetCurrent();
        int attempts = 0;

        while (context == null && attempts < 10)
        {
            context = ContextRegistry.GetCurrent();
            Thread.Sleep(100);
            attempts++;
        }

        if (context != null)
        {
            if (!detailedOnly || context.GetOptions().ShowDetailedErrors())
                context.ReportError(message, source, exception, severity, args);
        }

        return ValidationResult.Invalid;
    }

    public static ValidationResult ReportGlobalError(string message, object source, bool detailedOnly, object[] args)
    {
        return ReportGlobalError(message, source, null, ErrorSeverity.Normal, detailedOnly, args);
    }

    /// <summary>
    /// Unlike the other overload, this one does not wait; it reports under the registry lock only
    /// when a current context already exists.
    /// </summary>
    public static ValidationResult ReportGlobalError(ValidationRecord record, bool detailedOnly)
    {
        lock (ContextRegistry.SyncRoot)
        {
            if (ContextRegistry.GetCurrent() != null)
            {
                if (!detailedOnly || ContextRegistry.GetCurrent().GetOptions().ShowDetailedErrors())
                    ContextRegistry.GetCurrent().ReportError(record);
            }
        }

        return ValidationResult.Invalid;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void DeferValidation()
    {
        deferred = true;
    }

    /// <summary>
    /// Starts the report thread only when the product metadata supplies a report URL.
    /// </summary>
    internal void StartDispatchThread()
    {
        if (GetProductInfo().GetReportUrl() != null)
        {
            dispatchThread = new Thread(new ThreadStart(SendErrorReport));
            dispatchThread.Start();
        }
    }

    /// <summary>
    /// Sends the error report and ignores every failure. Afterwards the context disposes itself
    /// when nothing else depends on it and the form is not visible.
    /// </summary>
    private void SendErrorReport()
    {
        try
        {
            string report = CompatibilityHelper.BuildErrorReport(Translator.Translate(StringResolver.Lookup(966164632), new object[0]), errorLog, this);
            LicenseRequest request = new LicenseRequest();
            request[StringResolver.Lookup(966164590)] = report;
            request[StringResolver.Lookup(966152007)] = StringResolver.Lookup(966157276);
            DispatchToServer(StringResolver.Lookup(966164590), GetProductInfo().GetReportUrl(), null, null, request, true);
        }
        catch
        {
        }

        if (!HasPendingTasks() && !HasUsageSubscribers())
        {
            if (activationForm == null || !activationForm.Visible)
                Dispose();
        }
    }

    public bool IsTaskRunning(LicenseRule rule)
    {
        if (rule == null)
            throw new ArgumentNullException(StringResolver.Lookup(966164594));

        if (tasks == null)
            return false;

        return tasks[rule.GetId()] is ValidationWorker;
    }

    /// <summary>
    /// Registers one worker per rule id and throws when one is already registered. The thread is
    /// created as a background STA thread but not started; ResumeTasks starts it.
    /// </summary>
    internal void StartTask(LicenseRule rule)
    {
        CallerGuard.ThrowIfNull(rule, StringResolver.Lookup(966152855));

        if (tasks == null)
            tasks = new Hashtable();

        ValidationWorker worker = tasks[rule.GetId()] as ValidationWorker;

        if (worker == null)
        {
            worker = new ValidationWorker();
            worker.Target = rule;
            worker.Owner = this;
            worker.Worker = new Thread(new ThreadStart(worker.Run));
            worker.Worker.IsBackground = true;
            worker.Worker.SetApartmentState(ApartmentState.STA);
            tasks.Add(rule.GetId(), worker);

            if (rule.GetLicense().ActiveContexts == null)
                rule.GetLicense().ActiveContexts = new ArrayList();

            // The context is added to the license's active contexts under the registry lock, so
            // that the worker completion path can remove it under the same lock.
            lock (ContextRegistry.SyncRoot)
            {
                if (!rule.GetLicense().ActiveContexts.Contains(this))
                    rule.GetLicense().ActiveContexts.Add(this);
            }
        }
        else
        {
            throw new LocalizedException(StringResolver.Lookup(966164557));
        }
    }

    /// <summary>
    /// Clears the deferred flag and starts every registered worker. Starting a thread that is
    /// already running throws, so this must run only once for each set of workers.
    /// </summary>
    internal void ResumeTasks()
    {
        deferred = false;

        if (tasks == null)
            return;

        lock (this)
        {
            foreach (object worker in tasks.Values)
                ((ValidationWorker)worker).Worker.Start();
        }
    }

    /// <summary>
    /// Sets the aborting flag and waits for workers to finish; -1 waits indefinitely and values
    /// below -1 throw. Any workers left are then aborted, except the one for the calling rule, and
    /// the table is cleared.
    /// </summary>
    internal void WaitAndAbortTasks(int milliseconds, ValidationRecord record, LicenseRule caller)
    {
        if (!CallerGuard.CallerInCallingAssembly())
            return;

        CallerGuard.ThrowIfNull(record, StringResolver.Lookup(966164524));

        if (milliseconds < -1)
            throw new ArgumentOutOfRangeException(StringResolver.Lookup(966164537), milliseconds, StringResolver.Lookup(966164532));

        if (tasks != null && tasks.Count > 0)
        {
            lock (this)
            {
                isAborting = true;
            }

            // Every 10 ms the registry monitor is pulsed to wake waiters and the remaining time
            // drops by 10; 10000 ms allows about 1000 rounds.
            while ((milliseconds == -1 || milliseconds > 0) && tasks.Count > 0)
            {
                if (Monitor.TryEnter(ContextRegistry.SyncRoot))
                {
                    try
                    {
                        Monitor.PulseAll(ContextRegistry.SyncRoot);
                    }
                    finally
                    {
                        Monitor.Exit(ContextRegistry.SyncRoot);
                    }
                }

                Thread.Sleep(10);

                if (milliseconds != -1)
                {
                    milliseconds -= 10;
                    if (milliseconds <= 0) break;
                }
            }

            lock (this)
            {
                foreach (ValidationWorker worker in tasks.Values)
                {
                    if ((object)worker.Target != caller)
                        worker.Worker.Abort();
                }
            }

            lock (this)
            {
                tasks.Clear();
            }
        }
    }

    internal void AddUsageSubscriber(BackgroundTask task)
    {
        usageSubscribers.Add(task);
    }

    internal void RemoveUsageSubscriber(BackgroundTask task)
    {
        usageSubscribers.Remove(task);
    }

    internal bool ContainsComponent(DocumentItem component)
    {
        return components.Contains2(component);
    }

    internal void AttachComponents(ReportedLicenseException exception)
    {
        exception.GetDetails().AddRange(components);
        exception.GetDetails().Lock();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public ValidationStatus2 GetComponentStatus(DocumentItem component)
    {
        return GetComponentStatus((object)component);
    }

    /// <summary>
    /// Unverified for items with no signature or on any error, Foreign when the signature ends with
    /// another GUID, and Verified only when the RSA check of the signing form passes.
    /// </summary>
    internal ValidationStatus2 GetComponentStatus(object component)
    {
        try
        {
            DocumentItem item = component as DocumentItem;
            if (item == null || item.GetSignature() == null || item.GetSignature().Length == 0)
                return ValidationStatus2.Unverified;

            // Throws, and is caught below as Unverified, when the GUID is not 16 bytes long.
            new Guid(licenseGuid);
            if (!item.GetSignature().EndsWith(Convert.ToBase64String(licenseGuid)))
                return ValidationStatus2.Foreign;

            byte[] data = SerializeComponent(item);
            // The Base64 of the 16 GUID bytes is always 24 characters, so removing 24 characters
            // leaves just the signature part.
            byte[] signature = Convert.FromBase64String(item.GetSignature().Substring(0, item.GetSignature().Length - 24));
            WriteLog(false, StringResolver.Lookup(966164505), new object[] { DocumentItem.BytesToText(data) });

            RSACryptoServiceProvider rsaPublicKey = CreateRsaProvider(publicKeyBlob, true);
            try
            {
                return VerifySignature(rsaPublicKey, data, signature) ? ValidationStatus2.Verified : ValidationStatus2.Unverified;
            }
            finally
            {
                try
                {
                    ((IDisposable)rsaPublicKey).Dispose();
                }
                catch (Exception exc)
                {
                    if (options != null && options.ShowDetailedErrors())
                        ReportError(StringResolver.Lookup(966146036), this, exc, ErrorSeverity.High, new object[0]);
                }
            }
        }
        catch (Exception ex)
        {
            if (options.ShowDetailedErrors())
                ReportError(StringResolver.Lookup(966146036), this, ex, ErrorSeverity.High, new object[0]);
            else
                ReportError(StringResolver.Lookup(966165489), this, ex, ErrorSeverity.High, new object[0]);

            return ValidationStatus2.Unverified;
        }
    }

    /// <summary>
    /// Decrypts an encrypted blob with the session key and wipes the decrypted copy after the
    /// provider is built. A plain blob passed with encrypted false is left untouched.
    /// </summary>
    private RSACryptoServiceProvider CreateRsaProvider(byte[] keyBlob, bool encrypted)
    {
        try
        {
            if (encrypted)
            {
                using (SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
                {
                    algorithm.IV = new byte[16];
                    algorithm.Key = sessionKey;
                    keyBlob = algorithm.CreateDecryptor().TransformFinalBlock(keyBlob, 0, keyBlob.Length);
                }
            }

            return ClipboardHelper.CreateKey(keyBlob, this) as RSACryptoServiceProvider;
        }
        finally
        {
            if (encrypted)
                Array.Clear(keyBlob, 0, keyBlob.Length);
        }
    }

    /// <summary>
    /// Verifies an RSA signature over the SHA-1 hash of data. The hash-algorithm name passed is
    /// chosen by the operating system's major version.
    /// </summary>
    private static bool VerifySignature(RSACryptoServiceProvider rsaPublicKey, byte[] data, byte[] signature)
    {
        using (SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider())
        {
            byte[] hash = sha.ComputeHash(data);
            return rsaPublicKey.VerifyHash(hash, Environment.OSVersion.Version.Major >= 5 ? StringResolver.Lookup(966165413) : StringResolver.Lookup(966165457), signature);
        }
    }

    /// <summary>
    /// The first byte of the response is a marker; the rest is the server's signature over the
    /// UTF-8 nonce, and a mismatch throws.
    /// </summary>
    public void VerifyServerSignature(string nonce, byte[] response)
    {
        byte[] signature = new byte[response.Length - 1];
        Buffer.BlockCopy(response, 1, signature, 0, signature.Length);

        RSACryptoServiceProvider rsaPublicKey = CreateRsaProvider(publicKeyBlob, true);

        try
        {
            if (!VerifySignature(rsaPublicKey, Encoding.UTF8.GetBytes(nonce), signature))
                throw new LocalizedException(StringResolver.Lookup(966165424));
        }
        finally
        {
            try
            {
                ((IDisposable)rsaPublicKey).Dispose();
            }
            catch (Exception exc)
            {
                if (options != null && options.ShowDetailedErrors())
                    ReportError(StringResolver.Lookup(966146036), this, exc, ErrorSeverity.High, new object[0]);
            }
        }
    }

    /// <summary>
    /// Returns null for non-components. The component is unsealed first, then written as UTF-8 XML
    /// without a BOM in signing mode with key 1, and the key is cleared afterwards.
    /// </summary>
    internal byte[] SerializeComponent(object component)
    {
        DocumentItem item = component as DocumentItem;
        if (item == null)
            return null;

        TryUnlockComponent(component);

        MemoryStream stream = new MemoryStream(1024);
        try
        {
            XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding(false));
            writer.WriteStartDocument();

            byte[] key = null;
            try
            {
                SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false);
                try
                {
                    algorithm.IV = new byte[16];
                    algorithm.Key = sessionKey;
                    key = algorithm.CreateDecryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
                }
                finally
                {
                    ((IDisposable)algorithm)?.Dispose();
                }

                item.WriteXml(writer, SerializationContext.Signing, key);
            }
            finally
            {
                Array.Clear(key, 0, key.Length);
            }

            writer.Close();
            stream.Flush();
            return stream.ToArray();
        }
        finally
        {
            stream.Dispose();
        }
    }

    /// <summary>
    /// A file succeeds only if all of its licenses unlock, so an empty file returns true. A
    /// component is unsealed with key 1 when it is sealed, and the result reports whether it ends
    /// up unsealed. Any failure returns false.
    /// </summary>
    internal bool TryUnlockComponent(object component)
    {
        ImportedFile file = component as ImportedFile;

        if (file != null)
        {
            bool allUnlocked = true;
            foreach (object license in file.GetLicenses())
                allUnlocked &= TryUnlockComponent(license);
            return allUnlocked;
        }

        DocumentItem item = component as DocumentItem;
        if (item == null || sessionKey == null)
            return false;

        try
        {
            if (CallerGuard.CallerInCallingAssembly() && item.IsSealed())
            {
                byte[] key = null;
                try
                {
                    SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false);
                    try
                    {
                        algorithm.IV = new byte[16];
                        algorithm.Key = sessionKey;
                        key = algorithm.CreateDecryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
                    }
                    finally
                    {
                        ((IDisposable)algorithm)?.Dispose();
                    }

                    item.Unseal(key);
                }
                finally
                {
                    if (key != null)
                        Array.Clear(key, 0, key.Length);
                }
            }

            return !item.IsSealed();
        }
        catch (Exception ex)
        {
            if (options != null && options.ShowDetailedErrors())
                ReportError(StringResolver.Lookup(966146036), this, ex, ErrorSeverity.High, new object[0]);
            return false;
        }
    }

    /// <summary>
    /// Despite the name, this seals an unsealed component with key 1. DispatchOnce calls it before
    /// uploading licenses.
    /// </summary>
    internal void UnlockComponent(object component)
    {
        DocumentItem item = component as DocumentItem;
        if (item == null)
            return;

        if (CallerGuard.CallerInCallingAssembly() && !item.IsSealed())
        {
            byte[] key = null;
            try
            {
                using (SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
                {
                    algorithm.IV = new byte[16];
                    algorithm.Key = sessionKey;
                    key = algorithm.CreateDecryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
                }

                item.Seal(key);
            }
            finally
            {
                if (key != null)
                    Array.Clear(key, 0, key.Length);
            }
        }
    }

    /// <summary>
    /// Turns a typed code into its payload bytes, or null. Steps: normalize, check and strip the
    /// prefix, unscramble the characters, find the algorithm from the first character, text-decode
    /// and check the checksum character, undo the XOR layers, apply the algorithm decoder, then
    /// check and strip a final checksum byte.
    /// </summary>
    private byte[] DecodeCode(string key, string serialNumber, CodeTemplate template, CodeAlgorithm[] algorithms)
    {
        CallerGuard.ThrowIfNull(key, StringResolver.Lookup(966165394));
        CallerGuard.ThrowIfNull(template, StringResolver.Lookup(966165357));

        // The delay grows with each failed read, which slows down repeated guessing.
        Thread.Sleep(retryDelay);
        key = key.Trim();
        if (key.Length < 4)
            return null;

        if (serialNumber != null)
        {
            serialNumber = serialNumber.Trim();
            if (serialNumber.Length == 0)
                serialNumber = null;
            else
                serialNumber = serialNumber.ToUpper();
        }

        StringBuilder rawStr = new StringBuilder(key);
        string prefix = template.GetPrefix();

        // When the prefix has no '-', the looked-up string is removed from the whole key before
        // comparing. Otherwise it is removed only after the prefix is cut off, so the prefix is
        // compared with its own characters intact.
        if (prefix == null || prefix.IndexOf('-') == -1)
            rawStr.Replace(StringResolver.Lookup(966160199), string.Empty);

        LogMessage(StringResolver.Lookup(966165351), new object[] { prefix });
        if (prefix != null && string.Compare(prefix, 0, rawStr.ToString(), 0, prefix.Length, true) != 0)
        {
            LogMessage(StringResolver.Lookup(966165315), new object[0]);
            return null;
        }

        if (prefix != null)
        {
            rawStr.Remove(0, prefix.Length);
            if (prefix.IndexOf('-') > -1)
                rawStr.Replace(StringResolver.Lookup(966160199), string.Empty);
        }

        if (rawStr.Length < 3)
            return null;

        char[] rawArray = rawStr.ToString().ToCharArray();
        // The first N characters are reversed, where N is the lowercased last character's code
        // modulo (length - 2). With 10 characters ending in 'k' (107), 107 % 8 = 3, so the first
        // three characters are reversed.
        Array.Reverse(rawArray, 0, Char.ToLower(rawArray[rawArray.Length - 1]) % (rawArray.Length - 2));

        rawStr.Length = 0;
        rawStr.Append(rawArray);

        // An empty list, or a list whose only entry is the default value, means any algorithm; all
        // enum values are then tried in order.
        if (algorithms != null && algorithms.Length == 1 && algorithms[0] == default(CodeAlgorithm) || algorithms != null && algorithms.Length == 0)
            algorithms = null;

        CodeAlgorithm detected = CodeAlgorithm.NotSet;
        string seed = null;

        if (algorithms == null || algorithms.Length == 0)
            algorithms = Enum.GetValues(typeof(CodeAlgorithm)) as CodeAlgorithm[];

        foreach (CodeAlgorithm algorithm in algorithms)
        {
            switch (algorithm)
            {
                case CodeAlgorithm.Simple:
                    seed = StringResolver.Lookup(966165334);
                    break;
                case CodeAlgorithm.SerialNumber:
                case CodeAlgorithm.ActivationCode:
                case CodeAlgorithm.Basic:
                case CodeAlgorithm.Advanced:
                    seed = template.GetCharacterSet();
                    break;
                default:
                    continue;
            }

            if (seed == null)
                seed = StringResolver.Lookup(966159574);

            // The algorithm is the one whose enum value, used as an index into its seed, gives the
            // code's first character. If none matches, detected stays NotSet and no
            // algorithm-specific decoder runs later.
            if (seed.Length >= (int)algorithm && rawStr[0] == seed[(int)algorithm])
            {
                detected = algorithm;
                break;
            }
        }

        LogMessage(StringResolver.Lookup(966165287), new object[] { detected, seed });

        if (seed == null)
            return null;

        // The first character held the algorithm marker and the last holds the checksum character;
        // both are removed before text decoding.
        rawStr.Remove(0, 1);
        if (rawStr.Length == 0)
            return null;

        char lastChar = rawStr[rawStr.Length - 1];
        rawStr.Length -= 1;
        if (rawStr.Length == 0)
            return null;

        byte[] bytes = ClipboardHelper.DecodeText(rawStr.ToString(), seed);
        byte first = bytes[0];
        // The checksum character must equal seed[checksum % (seed.Length - 1)].
        if (seed[ClipboardHelper.Checksum(bytes) % (seed.Length - 1)] != lastChar)
        {
            LogMessage(StringResolver.Lookup(966165277), new object[0]);
            return null;
        }

        // The first decoded byte is an XOR mask for all the others, and is dropped afterwards.
        byte b = bytes[0];
        for (int i = 1; i < bytes.Length; i++)
        {
            bytes[i] ^= b;
        }

        byte[] output = new byte[bytes.Length - 1];
        Array.Copy(bytes, 1, output, 0, output.Length);
        bytes = output;

        byte[] arrayB1, arrayB;
        int cont;

        // The UTF-8 bytes of the prefix, and then of the serial number when there is one, are
        // XORed in cyclically, so a code only decodes with the same prefix and serial.
        if (prefix != null)
        {
            arrayB1 = Encoding.UTF8.GetBytes(prefix);
            cont = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= arrayB1[cont++];

                if (cont == arrayB1.Length) cont = 0;
            }
        }

        if (serialNumber != null)
        {
            arrayB = Encoding.UTF8.GetBytes(serialNumber);
            cont = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= arrayB[cont++];

                if (cont == arrayB.Length) cont = 0;
            }
        }

        try
        {
            switch (detected)
            {
                case CodeAlgorithm.ActivationCode:
                    bytes = DecodeActivationCode(bytes, this);
                    break;
                case CodeAlgorithm.Advanced:
                    bytes = DecodeAdvanced(bytes, this);
                    break;
                case CodeAlgorithm.Basic:
                    bytes = DecodeBasic(bytes, this);
                    break;
                case CodeAlgorithm.Simple:
                    bytes = DecodeSimple(bytes, this);
                    break;
                case CodeAlgorithm.SerialNumber:
                    bytes = DecodeSerialNumber(bytes, this);
                    break;
            }
        }
        catch (Exception ex)
        {
            LogMessage(StringResolver.Lookup(966165221), new object[] { ex.ToString() });
            if (options.ShowDetailedErrors())
                ReportError(StringResolver.Lookup(966146036), this, ex, ErrorSeverity.High, new object[0]);
            return null;
        }

        // The last byte must equal the checksum of every byte before it; the returned payload
        // leaves it out.
        byte crc = (byte)ClipboardHelper.Checksum(bytes, 0, bytes.Length - 1);
        if (bytes[bytes.Length - 1] != crc)
        {
            LogMessage(StringResolver.Lookup(966165239), new object[0]);
            return null;
        }

        arrayB = new byte[bytes.Length - 1];
        Array.Copy(bytes, 0, arrayB, 0, arrayB.Length);

        LogMessage(StringResolver.Lookup(966165201), new object[0]);
        return arrayB;
    }

    /// <summary>
    /// Always returns false so that callers can return it directly. The delay grows 0 to 1, then by
    /// 1 up to 60, then by 100 while below 65535; the failure after reaching 60 gives 160.
    /// </summary>
    private bool RegisterFailure()
    {
        if (retryDelay == 0)
        {
            retryDelay = 1;
        }
        else if (retryDelay < 60)
        {
            retryDelay++;
        }
        else if (retryDelay < 65535)
        {
            retryDelay += 100;
        }
        lastFailure = DateTime.Now;
        return false;
    }

    /// <summary>
    /// Always returns true. The delay is reset only when the last failure was more than two minutes
    /// ago.
    /// </summary>
    private bool RegisterSuccess()
    {
        if ((DateTime.Now - lastFailure).TotalMinutes > 2)
            retryDelay = 0;
        return true;
    }

    /// <summary>
    /// Reads a serial code: payload byte 3 is a checksum of bytes 0 to 2 and is zeroed before the
    /// Int32 read, so the serial fits in 24 bits. Bytes after the fourth are returned as additional
    /// info.
    /// </summary>
    public bool TryReadCode(string key, CodeTemplate template, out int serial, out byte[] additionalInfo)
    {
        additionalInfo = null;
        serial = -1;

        LogMessage(StringResolver.Lookup(966165152), new object[] { DocumentItem.Describe(key) });

        if (key == null)
            return false;

        byte[] data = DecodeCode(key, null, template, new CodeAlgorithm[] { template.GetAlgorithm() });

        if (data == null)
            return RegisterFailure();

        if (data.Length < 4)
            return RegisterFailure();

        byte crc = data[3];
        data[3] = 0;
        if (crc != (ClipboardHelper.Checksum(data, 0, 3) & 0xFF))
        {
            LogMessage(StringResolver.Lookup(966165122), new object[0]);
            return RegisterFailure();
        }

        if (data.Length > 4)
        {
            additionalInfo = new byte[data.Length - 4];
            Array.Copy(data, 4, additionalInfo, 0, additionalInfo.Length);
        }

        serial = BitConverter.ToInt32(data, 0);

        if (serial > 0xffffff)
        {
            LogMessage(StringResolver.Lookup(966165090), new object[0]);
            return RegisterFailure();
        }

        // The serial must lie within the template's range and sit on its step; with start 1000 and
        // step 5, 1015 passes and 1017 fails.
        if (serial < template.GetStart() || serial > template.GetEnd())
        {
            LogMessage(StringResolver.Lookup(966165063), new object[0]);
            return RegisterFailure();
        }

        if ((serial - template.GetStart()) % template.GetStep() != 0)
        {
            LogMessage(StringResolver.Lookup(966165053), new object[0]);
            return RegisterFailure();
        }

        // Clearing the delay first means a valid serial code always resets the throttle, whenever
        // the last failure was.
        retryDelay = 0;
        LogMessage(StringResolver.Lookup(966164994), new object[0]);
        return RegisterSuccess();
    }

    /// <summary>
    /// Reads an expiring code of exactly 12 bytes: the hash of the item id, the remaining
    /// activations, and a packed date. The code is decoded against the license's serial number and
    /// template.
    /// </summary>
    public bool TryReadExpiringCode(string key, FlagHolder request, out int remainingActivations, out DateTime expirationDateTime)
    {
        remainingActivations = 0;
        expirationDateTime = DateTime.MinValue;
        CallerGuard.ThrowIfNull(key, StringResolver.Lookup(966165394));
        CallerGuard.ThrowIfNull(request, StringResolver.Lookup(966152855));

        LicenseItem item = request as LicenseItem;
        byte[] data = DecodeCode(key, item.GetLicense().GetSerialNumber(), item.GetLicense().GetCodeTemplate(), new CodeAlgorithm[] { request.Algorithm });

        if (data == null)
            return RegisterFailure();

        if (data.Length != 12)
            return RegisterFailure();

        if (ClipboardHelper.HashCode(item.GetId()) != BitConverter.ToInt32(data, 0))
            return RegisterFailure();

        remainingActivations = BitConverter.ToInt32(data, 4);
        int iDate = BitConverter.ToInt32(data, 8);

        // The date is packed as year - 2000 in bits 0 to 9, month in bits 10 to 13 and day from
        // bit 14. For 15 June 2025: 25 + (6 << 10) + (15 << 14) = 251929.
        DateTime dt = new DateTime(2000 + (iDate & 0x3FF), (iDate >> 10) & 0xF, iDate >> 14);

        // Adding back the tick difference returns the original clock value with Kind set to Utc,
        // so the packed date is read as a UTC date.
        DateTime dt2 = dt.ToUniversalTime();
        expirationDateTime = dt2.AddTicks(dt.Ticks - dt2.Ticks);

        return RegisterSuccess();
    }

    /// <summary>
    /// Reports a global error when decoding fails, or when the expiry is earlier than the current
    /// context's trusted time; in that case the remaining count is zeroed.
    /// </summary>
    public bool TryReadExpiringCode(string key, FlagHolder request, out int remainingActivations)
    {
        DateTime expirationDateTime;
        if (!TryReadExpiringCode(key, request, out remainingActivations, out expirationDateTime))
        {
            ReportGlobalError(StringResolver.Lookup(966165010), request, false, new object[0]);
            return false;
        }
        if (expirationDateTime != DateTime.MinValue && expirationDateTime < ContextRegistry.GetCurrent().GetTrustedTime())
        {
            ReportGlobalError(StringResolver.Lookup(966172159), request, false, new object[0]);
            remainingActivations = 0;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Packs the larger of the activation limit and the fallback as four little-endian bytes, XORs
    /// bytes 1 to 3 with 0x55 and encodes them with the template's character set.
    /// </summary>
    public string BuildKeyCode(FlagHolder request)
    {
        byte[] regenKey = BitConverter.GetBytes(Math.Max(request.GetActivationLimit(), request.ComputeFallback()));
        byte sec = 0x55;

        regenKey[1] ^= sec;
        regenKey[2] ^= sec;
        regenKey[3] ^= sec;

        return ClipboardHelper.EncodeText(regenKey, request.GetLicense().GetCodeTemplate().GetCharacterSet());
    }

    /// <summary>
    /// Out of range when the remaining value falls outside the start and end range reported by the
    /// request.
    /// </summary>
    public bool IsKeyOutOfRange(FlagHolder request)
    {
        int start, end, remaining;

        request.GetKeyRange(this, out start, out end, out remaining);
        return remaining < start || remaining > end;
    }

    /// <summary>
    /// Tries decoding with the serial number first, then without it. Bytes 0 and 1 must be the
    /// checksum of the name, bytes 2 and 3 must equal bytes 0 and 1 XOR (255 - version), and byte 4
    /// must be the version. The date packed from byte 5 becomes the expiry.
    /// </summary>
    public bool TryReadDatedCode(string key, ProductLicense2 product, DatedKeyTemplate template, string name, out DateTime expirationDateTime)
    {
        expirationDateTime = DateTime.MinValue;
        CallerGuard.ThrowIfNull(key, StringResolver.Lookup(966165394));
        CallerGuard.ThrowIfNull(product, StringResolver.Lookup(966152855));
        CallerGuard.ThrowIfNull(template, StringResolver.Lookup(966159835));

        byte[] data = DecodeCode(key, product.GetLicense().GetSerialNumber(), product.GetLicense().GetCodeTemplate(), new CodeAlgorithm[] { product.GetCodeAlgorithm() });
        if (data == null)
            data = DecodeCode(key, null, product.GetLicense().GetCodeTemplate(), new CodeAlgorithm[] { product.GetCodeAlgorithm() });

        if (data == null || data.Length < 6)
            return RegisterFailure();

        key = key.ToUpper();
        int version = template.GetVersionNumber();

        if (data[2] != (byte)(data[0] ^ (255 - version)))
            return RegisterFailure();

        if (data[3] != (byte)(data[1] ^ (255 - version)))
            return RegisterFailure();

        if (data[4] != (byte)version)
            return RegisterFailure();

        if (BitConverter.ToUInt16(data, 0) != (ushort)ClipboardHelper.Checksum(Encoding.UTF8.GetBytes(name == null ? template.GetName() : name)))
            return RegisterFailure();

        int iDate = BitConverter.ToInt32(data, 5);

        DateTime dt = new DateTime(2000 + (iDate & 0x3FF), (iDate >> 10) & 0xF, iDate >> 14);

        DateTime dt2 = dt.ToUniversalTime();
        expirationDateTime = dt2.AddTicks(dt.Ticks - dt2.Ticks);

        return RegisterSuccess();
    }

    /// <summary>
    /// Builds a 12-byte payload (serial hash, matched-entry hash, timestamp ticks), encrypts it
    /// with key 3, and encodes it with a lead byte and a trailing copy of the first encrypted byte.
    /// The result is split into dashed groups and prefixed.
    /// </summary>
    public string GenerateActivationCode(ProductLicense2 product)
    {
        CallerGuard.ThrowIfNull(product, StringResolver.Lookup(966152855));

        int serialHash = ClipboardHelper.ShortHash(product.GetLicense().GetSerialNumber());

        long timestamp = keyTimestamp;
        if (timestamp == 0L)
        {
            keyTimestamp = ContextRegistry.GetCurrent().GetTrustedTime().Ticks;
            timestamp = keyTimestamp;
        }

        int entryHash = -1;
        // With no matched entry the hash is -1, which is stored as bytes 0xFF 0xFF.
        if (product.GetMatchedEntry() != null)
            entryHash = ClipboardHelper.ShortHash(product.GetMatchedEntry().GetSerial());

        byte[] payload = new byte[12];
        Array.Copy(BitConverter.GetBytes(serialHash), 0, payload, 0, 2);
        Array.Copy(BitConverter.GetBytes(entryHash), 0, payload, 2, 2);
        Array.Copy(BitConverter.GetBytes(timestamp), 0, payload, 4, 8);

        SymmetricAlgorithm codeAlgorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false);
        try
        {
            codeAlgorithm.IV = new byte[16];

            SymmetricAlgorithm keyAlgorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false);
            try
            {
                keyAlgorithm.IV = new byte[16];
                keyAlgorithm.Key = sessionKey;
                codeAlgorithm.Key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(encryptedKey3, 0, encryptedKey3.Length);
            }
            finally
            {
                ((IDisposable)keyAlgorithm)?.Dispose();
            }

            payload = codeAlgorithm.CreateEncryptor().TransformFinalBlock(payload, 0, payload.Length);
        }
        finally
        {
            ((IDisposable)codeAlgorithm)?.Dispose();
        }

        // Sized for 18 bytes: a fixed lead byte, the 16-byte encrypted payload, and then the first
        // payload byte again.
        byte[] code = new byte[18];
        code[0] = 63;
        Array.Copy(payload, 0, code, 1, payload.Length);
        Array.Copy(payload, 0, code, 17, 1);

        CodeTemplate template = product.GetLicense().GetCodeTemplate();
        StringBuilder builder = new StringBuilder(ClipboardHelper.EncodeText(code, template.GetCharacterSet(), -1, 0, code.Length, true));

        // Inserting at 5, 11, 17 and so on leaves five characters per group, as in ABCDE-FGHIJ.
        for (int i = 5; i < builder.Length; i += 6)
            builder.Insert(i, '-');

        if (template.GetPrefix() != null && template.GetPrefix().IndexOf('-') == -1)
            builder.Insert(0, '-');

        builder.Insert(0, template.GetPrefix());

        generatedCodes[(LicenseItem)product] = builder.ToString();
        return builder.ToString();
    }

    /// <summary>
    /// Offline options return a result flagged offline without any network call. A failed call is
    /// retried once a second, as many times as the item's trial days, and the first success is
    /// returned.
    /// </summary>
    public ActivationResult DispatchToServer(string action, string url, LicenseItem item, DocumentItem component, LicenseRequest request, bool silent)
    {
        CallerGuard.ThrowIfNull(action, StringResolver.Lookup(966172124));
        CallerGuard.ThrowIfNull(url, StringResolver.Lookup(966141374));

        if (GetOptions().IsOffline())
        {
            ActivationResult offline = new ActivationResult(false, new LocalizedException(StringResolver.Lookup(966153693)), null, false);
            offline.SetOffline(true);
            return offline;
        }

        ActivationResult result = DispatchOnce(action, url, item, component, request, silent);

        if (!result.Succeeded())
        {
            ILicensable licensable = item as ILicensable;
            if (licensable == null || licensable.GetTrialDays() <= 0)
                return result;

            for (int i = 0; i < licensable.GetTrialDays(); i++)
            {
                Thread.Sleep(1000);
                ActivationResult retry = DispatchOnce(action, url, item, component, request, silent);
                if (retry.Succeeded())
                    return retry;
            }
        }

        return result;
    }

    /// <summary>
    /// One attempt: builds the request, uploads the source license file, waits for the reply, and
    /// interprets it. A reply is either a signed acknowledgement or a new license document, which
    /// either replaces the current licenses or is unsealed in place.
    /// </summary>
    private ActivationResult DispatchOnce(string action, string url, LicenseItem item, DocumentItem component, LicenseRequest request, bool silent)
    {
        Uri serviceUri = CompatibilityHelper.BuildResourceUri(url, this);

        // The DNS lookup only logs the server address; lookup failures are ignored.
        try
        {
            IPAddress[] addresses = Dns.GetHostAddresses(new Uri(url).Host);
            LogMessage(StringResolver.Lookup(966172074), new object[] { addresses[0] });
        }
        catch
        {
        }

        LicenseServerProxy proxy = new LicenseServerProxy();

        if (request == null)
            request = new LicenseRequest();

        // The profile goes under the first key when that key is empty, or under a second key
        // otherwise, so a profile supplied by the caller is kept.
        if (request[StringResolver.Lookup(966159448)] == null)
            request[StringResolver.Lookup(966159448)] = HostInfoProvider.GetInstance().BuildProfile(false, null);
        else
            request[StringResolver.Lookup(966172042)] = HostInfoProvider.GetInstance().BuildProfile(false, null);

        request[StringResolver.Lookup(966172008)] = targetType.FullName;
        request[StringResolver.Lookup(966172027)] = targetType.Assembly.FullName;
        request[StringResolver.Lookup(966171970)] = targetType.Assembly.GetName().Name;
        request[StringResolver.Lookup(966171949)] = targetType.Assembly.GetName().Version.ToString();

        if (GetOptions().GetFixedTime() != DateTime.MinValue)
            request[StringResolver.Lookup(966171915)] = GetOptions().GetFixedTime().ToString(StringResolver.Lookup(966171921));

        AssemblyFileVersionAttribute fileVersion = Attribute.GetCustomAttribute(targetType.Assembly, typeof(AssemblyFileVersionAttribute)) as AssemblyFileVersionAttribute;
        if (fileVersion != null)
            request[StringResolver.Lookup(966171881)] = fileVersion.Version;

        request[StringResolver.Lookup(966171851)] = IsRunningAutomated().ToString();
        request[StringResolver.Lookup(966171858)] = IsRunningInDesigner().ToString();

        // Every option property is also sent, under a looked-up prefix plus its key.
        foreach (DictionaryEntry entry in GetOptions().GetProperties())
            request[StringResolver.Lookup(966171813) + entry.Key?.ToString()] = entry.Value as string;

        proxy.Url = serviceUri.ToString();
        proxy.Proxy = NetworkSettings.GetProxy();
        proxy.AllowAutoRedirect = true;
        proxy.Timeout = NetworkSettings.GetMaxConnections();
        ServicePointManager.FindServicePoint(proxy.Url, proxy.Proxy).Expect100Continue = false;

        string nonce = Guid.NewGuid().ToString(StringResolver.Lookup(966140610));

        // In detailed mode the scrambled nonce is also sent, and a 120000 ms timeout is raised to
        // 600000.
        if (GetOptions().ShowDetailedErrors())
        {
            byte[] nonceBytes = ClipboardHelper.Scramble(Encoding.UTF8.GetBytes(nonce));
            request[StringResolver.Lookup(966153598)] = Convert.ToBase64String(nonceBytes);
            if (proxy.Timeout == 120000)
                proxy.Timeout = 600000;
        }

        bool success = true;
        bool replaced = false;
        Exception error = null;
        ImportedFile reply = null;
        DocumentItem replyComponent = null;
        DocumentItem source = component ?? (item == null ? activeComponent : item.GetLicense());

        // When both are given, the item must belong to the component, or the call throws.
        if (component != null && item != null && (object)component.GetItems().Find(item.GetId()) != item)
            throw new LocalizedException(StringResolver.Lookup(966171827));

        // A connection error that the user fixes in the settings dialog loops back here and
        // repeats the whole attempt with the new proxy.
        while (true)
        {
            try
            {
                byte[] payload = null;

                if (source != null)
                {
                    // Licenses are sealed before the source file is saved into the upload payload.
                    foreach (DocumentItem license in source.GetFile().GetLicenses())
                        UnlockComponent(license);

                    using (MemoryStream stream = new MemoryStream())
                    {
                        source.GetFile().Save(stream);
                        payload = stream.ToArray();
                    }
                }

                LicenseRule rule = item as LicenseRule;
                byte[] response;

                if (rule == null || !rule.GetRequiresLicense() || options.IsSynchronous())
                {
                    response = proxy.Dispatch(action, payload, source == null ? null : source.GetId(), item == null ? null : item.GetId(), source == null ? null : source.GetReleaseVersion(), Thread.CurrentThread.CurrentUICulture.ToString(), request.Serialize(), nonce);
                }
                else
                {
                    // Rules that require a license call the server asynchronously when not
                    // synchronous, checking every 100 ms; a context that starts aborting returns a
                    // failed result at once.
                    IAsyncResult asyncResult = proxy.BeginDispatch(action, payload, source == null ? null : source.GetId(), item == null ? null : item.GetId(), source == null ? null : source.GetReleaseVersion(), Thread.CurrentThread.CurrentUICulture.Name, request.Serialize(), nonce, null, null);
                    WaitHandle[] handles = new WaitHandle[] { asyncResult.AsyncWaitHandle };

                    while (!asyncResult.IsCompleted)
                    {
                        WaitHandle.WaitAny(handles, 100, false);
                        if (isAborting)
                            return new ActivationResult(false, null, null, false);
                    }

                    response = proxy.EndDispatch(asyncResult);
                }

                LogMessage(StringResolver.Lookup(966171746), new object[] { response });

                if (response == null || response.Length == 0)
                {
                    success = false;
                }
                else if (response[0] == 255)
                {
                    LogMessage(StringResolver.Lookup(966171743), new object[0]);
                    VerifyServerSignature(nonce, response);
                }
                else
                {
                    LogMessage(StringResolver.Lookup(966171685), new object[0]);

                    using (MemoryStream stream = new MemoryStream(response))
                    {
                        reply = new ImportedFile();
                        reply.Load(stream);
                        AddComponent(reply);
                    }

                    // An update reply is stored in the source file's place. Otherwise, when the
                    // reply has no location, it goes beside the source file under the source id
                    // plus a suffix, or into the configuration folder.
                    if (reply.GetReplyKind() == ReplyKind.Update)
                        reply.Location = source.GetFile().GetLocation();

                    if (reply.Location == null)
                    {
                        if (source.GetFile().GetLocation() != null)
                        {
                            string location = source.GetFile().GetLocation();
                            // A location starting with the looked-up prefix has its first 9
                            // characters removed before the folder is taken.
                            if (location.StartsWith(StringResolver.Lookup(966155998)))
                                location = location.Substring(9);

                            reply.Location = Path.Combine(Path.GetDirectoryName(location), source.GetId() + StringResolver.Lookup(966155867));
                        }
                        else
                        {
                            reply.Location = CompatibilityHelper.GetConfigFilePath(source.GetId() + StringResolver.Lookup(966155867));
                        }
                    }

                    success = reply.GetLicenses().Count > 0;

                    if (success)
                    {
                        // The reply replaces the current licenses when it says so explicitly (that
                        // property is then removed), when it is a different file, or when it lacks
                        // the source component.
                        if (reply.GetProperties()[StringResolver.Lookup(966171653)] == StringResolver.Lookup(966142221))
                        {
                            replaced = true;
                            reply.GetProperties().Remove(StringResolver.Lookup(966171653));
                        }
                        else if (reply.GetId() != source.GetFile().GetId() || reply.GetLicenses()[source.GetId()] == null)
                        {
                            replaced = true;
                        }
                        else
                        {
                            replyComponent = reply.GetLicenses()[source.GetId()];
                            bool hasMarker = false;
                            bool matched = false;
                            string expected = item == null ? string.Empty : StringResolver.Lookup(966172648) + item.GetId();

                            foreach (DictionaryEntry entry in replyComponent.GetMetadata())
                            {
                                string name = entry.Key as string;
                                // Metadata names whose first 16 characters match the marker are
                                // compared with the expected name for the item. A different
                                // marker, or markers without a match, count as a replacement.
                                if (name != null && string.Compare(name, 0, StringResolver.Lookup(966172658), 0, 16, true) == 0)
                                {
                                    hasMarker = true;
                                    if (string.Compare(expected, name, true) != 0)
                                    {
                                        replaced = true;
                                        break;
                                    }
                                    matched = true;
                                }
                            }

                            replaced |= hasMarker && !matched;
                            LogMessage(StringResolver.Lookup(966172635), new object[] { replaced, hasMarker, matched });
                        }

                        // Marker metadata is always removed from the reply component after it has
                        // been checked.
                        if (replyComponent != null)
                            replyComponent.GetMetadata().RemoveByPrefix(StringResolver.Lookup(966172658));
                    }
                }

                if (!success)
                    error = new LocalizedException(StringResolver.Lookup(966165424));
            }
            catch (ThreadAbortException)
            {
                success = false;
            }
            catch (SoapException ex)
            {
                if (HandleConnectionError(ex, silent, proxy))
                    continue;

                if (GetOptions().ShowDetailedErrors())
                    error = new LocalizedException(ValidationRecord.BuildMessage(ex, this), ex);
                else
                    error = new LocalizedException(ValidationRecord.BuildMessage(ex, this));

                success = false;
            }
            catch (WebException ex)
            {
                if (HandleConnectionError(ex, silent, proxy))
                    continue;

                if (GetOptions().ShowDetailedErrors())
                    error = new LocalizedException(ex.ToString(), ex, ErrorSeverity.Normal, new object[0]);
                else
                    error = new LocalizedException(ex.Message, ex, ErrorSeverity.Normal, new object[0]);

                success = false;
            }
            catch (Exception ex)
            {
                if (HandleConnectionError(ex, silent, proxy))
                    continue;

                error = ex;
                success = false;
            }

            break;
        }

        // A replacing reply is committed and applied, which makes the component be validated
        // again.
        if (replaced)
        {
            if (reply != null)
                reply.Commit(this, true);

            ApplyLicenseDocument(reply, replyComponent == null ? null : replyComponent.GetId());
        }

        // A message carried in the reply's metadata is removed and shown once, unless the run is
        // automated; display errors are ignored.
        if (replyComponent != null && replyComponent.GetMetadata()[StringResolver.Lookup(966172572)] != null)
        {
            string message = replyComponent.GetMetadata()[StringResolver.Lookup(966172572)];
            replyComponent.GetMetadata().Remove(StringResolver.Lookup(966172572));

            try
            {
                if (!IsRunningAutomated())
                {
                    MessageDialog dialog = new MessageDialog(null, message, StringResolver.Lookup(966172515), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, DialogOptions.SupportButtons, null);
                    ShowFormDialog(dialog);
                }
            }
            catch (Exception) { }
        }

        // A reply that does not replace anything is unsealed so that its licenses can be read in
        // place.
        if (!replaced && reply != null)
        {
            foreach (DocumentItem license in reply.GetLicenses())
                TryUnlockComponent(license);
        }

        return new ActivationResult(success, error, replyComponent, replaced);
    }

    /// <summary>
    /// Returns true only when UI is allowed, the call was not silent, the error is a proxy error,
    /// and the user confirms new settings; the proxy is then reloaded for the retry.
    /// </summary>
    private bool HandleConnectionError(Exception exception, bool silent, LicenseServerProxy proxy)
    {
        if (!ShouldShowLicenseUi())
            return false;

        if (!silent && CompatibilityHelper.IsProxyError(exception, this))
        {
            try
            {
                using (ConnectionSettingsDialog dialog = new ConnectionSettingsDialog(new Uri(proxy.Url), StringResolver.Lookup(966172483)))
                {
                    if (ShowFormDialog(dialog) == DialogResult.OK)
                    {
                        proxy.Proxy = NetworkSettings.GetProxy();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowError(ex);
            }
        }

        return false;
    }

    /// <summary>
    /// Logs a low-severity note, unseals and commits the document, and drops its licenses from the
    /// cache. When no component is named, every host in its unsealed licenses is marked
    /// unvalidated. It always returns Retry, which tells the caller to validate again.
    /// </summary>
    public ValidationResult ApplyLicenseDocument(ImportedFile file, string componentId)
    {
        CallerGuard.ThrowIfNull(file, StringResolver.Lookup(966155280));

        ReportError(StringResolver.Lookup(966172476), activeComponent, null, ErrorSeverity.Low, new object[0]);
        TryUnlockComponent(file);
        currentDocument = file;

        if (componentId != null)
            currentComponent = file.GetLicenses()[componentId];
        else
            currentComponent = null;

        foreach (DocumentItem license in file.GetLicenses())
        {
            components.Remove3(license);

            if (currentComponent == null && !license.IsSealed())
            {
                foreach (LicenseItem host in license.GetItems().FindAll(typeof(ILicenseHost), true, false))
                    ((ILicenseHost)host).SetValidated(false);
            }
        }

        currentDocument.Commit(this, false);
        return ValidationResult.Retry;
    }

    /// <summary>
    /// Gives an orphan component a new file and, when missing, a default signature, then makes it
    /// active. The component's own result is returned unless it is Valid, in which case the result
    /// of its items is returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ValidationResult ValidateComponent(DocumentItem component)
    {
        if (component == null)
            throw new ArgumentNullException(StringResolver.Lookup(966172423));

        if (component.GetFile() == null)
        {
            ImportedFile containerFile = new ImportedFile();
            containerFile.GetLicenses().Add2(component);
        }

        if (component.GetSignature() == null)
            component.SetSignature(StringResolver.Lookup(966172434));

        ChangeActiveComponent(component);
        lastValidator = this;

        ValidationResult result = component.Validate(this);

        if (result != ValidationResult.Valid)
            return result;
        return component.GetItems().Validate(this);
    }

    /// <summary>
    /// Returns the first clipboard candidate that reads as a valid serial code for any unsealed
    /// license in the active file, or null. Cryptographic failures also give null.
    /// </summary>
    public string FindLicenseKey()
    {
        try
        {
            foreach (string code in GetClipboardCodes())
            {
                foreach (DocumentItem license in GetActiveComponent().GetFile().GetLicenses())
                {
                    int serial;
                    byte[] additionalInfo;
                    if (!license.IsSealed() && license.UsesSerialCodes() && TryReadCode(code, license.GetCodeTemplate(), out serial, out additionalInfo))
                        return code;
                }
            }
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first clipboard candidate that reads as a dated code for the template's product
    /// and name; a null template or an empty name throws.
    /// </summary>
    public string FindDatedKey(DatedKeyTemplate template, string name)
    {
        if (template == null)
            throw new ArgumentNullException(StringResolver.Lookup(966172363));
        if (name == null || name.Length == 0)
            throw new ArgumentNullException(StringResolver.Lookup(966172358));

        try
        {
            foreach (string code in GetClipboardCodes())
            {
                DateTime expiration;
                if (TryReadDatedCode(code, template.GetProduct(), template, name, out expiration))
                    return code;
            }
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first clipboard candidate that reads as an unexpired code for the request.
    /// </summary>
    public string FindKeyForRequest(FlagHolder request)
    {
        if (request == null)
            throw new ArgumentNullException(StringResolver.Lookup(966172369));

        try
        {
            foreach (string code in GetClipboardCodes())
            {
                int remaining;
                if (TryReadExpiringCode(code, request, out remaining))
                    return code;
            }
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    /// <summary>
    /// Collects one candidate per clipboard line from the first license prefix found in it. The
    /// text after the prefix runs up to the first space, tab or quote; with "Key: ABC-12345 ok" and
    /// prefix "ABC", the candidate is "ABC-12345".
    /// </summary>
    private List<string> GetClipboardCodes()
    {
        List<string> codes = new List<string>();

        try
        {
            if (GetActiveComponent() == null)
                return codes;

            List<string> prefixes = new List<string>();
            foreach (DocumentItem license in GetActiveComponent().GetFile().GetLicenses())
            {
                if (!license.IsSealed() && license.GetCodeTemplate().GetPrefix() != null)
                    prefixes.Add(license.GetCodeTemplate().GetPrefix());
            }

            // With no active component, no prefixed unsealed licenses, or no clipboard text, the
            // list is empty; clipboard access errors also return what was collected so far.
            if (prefixes.Count == 0)
                return codes;

            string text = ClipboardHelper.GetData(StringResolver.Lookup(966132267)) as string;
            if (text == null || text.Length == 0)
                return codes;

            foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string candidate = line.Trim();

                foreach (string prefix in prefixes)
                {
                    int start = candidate.IndexOf(prefix);
                    if (start != -1)
                    {
                        int end = candidate.IndexOfAny(new char[] { ' ', '\t', '\'', '"' }, start);
                        // With no terminator and the prefix at index 0, the trimmed line is used
                        // whole.
                        if (end != -1)
                            candidate = candidate.Substring(start, end - start);
                        else if (start > 0)
                            candidate = candidate.Substring(start);

                        codes.Add(candidate);
                        break;
                    }
                }
            }

            return codes;
        }
        catch (ExternalException)
        {
            return codes;
        }
    }

    /// <summary>
    /// Reads a stored value from the current-user key, or from the local-machine key when the user
    /// key or value is missing. The value is decrypted with key 1 and enables an extension while
    /// its UTC tick value lies in the future. Every failure is ignored, and key 1 is always
    /// cleared.
    /// </summary>
    internal void LoadStoredLicense()
    {
        byte[] key = null;

        try
        {
            using (StaThreadGuard guard = new StaThreadGuard())
            {
                RegistryKey registryKey;
                string stored;

                RegistryKey userKey = registryKey = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup(966144487), false);
                try
                {
                    if (registryKey == null || registryKey.GetValue(StringResolver.Lookup(966153598)) == null)
                        registryKey = Registry.LocalMachine.OpenSubKey(StringResolver.Lookup(966144487), false);

                    if (registryKey == null)
                        return;

                    stored = registryKey.GetValue(StringResolver.Lookup(966153598)) as string;
                    if (stored == null)
                        return;
                }
                finally
                {
                    if (userKey != null)
                        userKey.Dispose();
                }

                SymmetricAlgorithm keyAlgorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false);
                try
                {
                    keyAlgorithm.IV = new byte[16];
                    keyAlgorithm.Key = sessionKey;
                    key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
                }
                finally
                {
                    ((IDisposable)keyAlgorithm)?.Dispose();
                }

                byte[] value;
                SymmetricAlgorithm valueAlgorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false);
                try
                {
                    valueAlgorithm.IV = new byte[16];
                    valueAlgorithm.Key = key;
                    byte[] encoded = ClipboardHelper.DecodeText(stored, StringResolver.Lookup(966159574));
                    value = valueAlgorithm.CreateDecryptor().TransformFinalBlock(encoded, 0, encoded.Length);
                }
                finally
                {
                    ((IDisposable)valueAlgorithm)?.Dispose();
                }

                // Anything other than exactly 8 bytes, an Int64 tick count, is ignored.
                if (value == null || value.Length != 8)
                    return;

                if (new DateTime(BitConverter.ToInt64(value, 0), DateTimeKind.Utc) > DateTime.UtcNow)
                    GetOptions().EnableExtension();
            }
        }
        catch
        {
        }
        finally
        {
            if (key != null)
                Array.Clear(key, 0, key.Length);
        }
    }

    /// <summary>
    /// Reverses the whole array, then reverses its first N bytes, where N = last byte % (length -
    /// 2).
    /// </summary>
    private byte[] DecodeSimple(byte[] data, LicenseValidator2 context)
    {
        Array.Reverse(data);
        Array.Reverse(data, 0, data[data.Length - 1] % (data.Length - 2));
        return data;
    }

    /// <summary>
    /// XORs the data cyclically with key 1 and clears the key.
    /// </summary>
    private byte[] DecodeBasic(byte[] data, LicenseValidator2 context)
    {
        int keyIndex = 0;
        byte[] key;

        using (SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
        {
            algorithm.IV = new byte[16];
            algorithm.Key = sessionKey;
            key = algorithm.CreateDecryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
        }

        for (int i = 0; i < data.Length; i++)
        {
            data[i] ^= key[keyIndex++];
            if (keyIndex == key.Length)
                keyIndex = 0;
        }

        if (key.Length % data.Length == 0)
            keyIndex++;

        Array.Clear(key, 0, key.Length);
        return data;
    }

    /// <summary>
    /// Decrypts the data with key 1 and a zero IV through a CryptoStream.
    /// </summary>
    private byte[] DecodeAdvanced(byte[] data, LicenseValidator2 context)
    {
        using (MemoryStream output = new MemoryStream())
        using (SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
        {
            using (SymmetricAlgorithm keyAlgorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
            {
                keyAlgorithm.IV = new byte[16];
                keyAlgorithm.Key = sessionKey;
                algorithm.Key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(encryptedKey1, 0, encryptedKey1.Length);
            }

            algorithm.IV = new byte[16];

            using (CryptoStream crypto = new CryptoStream(output, algorithm.CreateDecryptor(), CryptoStreamMode.Write))
            {
                crypto.Write(data, 0, data.Length);
                crypto.Flush();
                crypto.FlushFinalBlock();
                output.Flush();
                algorithm.Clear();
                crypto.Clear();
            }

            return output.ToArray();
        }
    }

    /// <summary>
    /// XORs with key 2 using i % 31, so the key's last byte is never used. It then takes pair =
    /// {last byte, first byte}, a start index from the second-to-last byte, and the body between
    /// the first byte and the last two.
    /// </summary>
    private byte[] DecodeSerialNumber(byte[] data, LicenseValidator2 context)
    {
        byte[] key;

        using (SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
        {
            algorithm.IV = new byte[16];
            algorithm.Key = sessionKey;
            key = algorithm.CreateDecryptor().TransformFinalBlock(encryptedKey2, 0, encryptedKey2.Length);
        }

        for (int i = 0; i < data.Length; i++)
            data[i] ^= key[i % (key.Length - 1)];

        Array.Clear(key, 0, key.Length);

        byte[] pair = new byte[2];
        byte[] body = new byte[data.Length - 3];
        Array.Copy(data, 1, body, 0, body.Length);

        pair[1] = data[0];
        pair[0] = data[data.Length - 1];

        int position = data[data.Length - 2];
        // A start of 255 means index 1. A start below zero or above 2 returns the XORed data
        // unchanged, not the body.
        if (position == 255)
            position = pair.Length - 1;

        if (position < 0 || position > pair.Length)
            return data;

        // Ten rounds XOR the body from its end backwards with the pair entries in alternation.
        // With a body of 4 and start 1: body[3]^=pair[1], body[2]^=pair[0], body[1]^=pair[1],
        // body[0]^=pair[0].
        for (int round = 0; round < 10; round++)
        {
            if (position == -1)
                position = pair.Length - 1;

            for (int i = body.Length - 1; i >= 0; i--)
            {
                body[i] ^= pair[position--];
                if (position == -1)
                    position = pair.Length - 1;
            }

            // An even body length shifts the start index for the next round.
            if ((data.Length - 3) % pair.Length == 0)
                position--;
        }

        return body;
    }

    /// <summary>
    /// Decrypts the data with key 3 and a zero IV, the reverse of GenerateActivationCode's
    /// encryption.
    /// </summary>
    private byte[] DecodeActivationCode(byte[] data, LicenseValidator2 context)
    {
        using (SymmetricAlgorithm algorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
        {
            using (SymmetricAlgorithm keyAlgorithm = CompatibilityHelper.CreateSymmetricAlgorithm(false))
            {
                keyAlgorithm.IV = new byte[16];
                keyAlgorithm.Key = sessionKey;
                algorithm.Key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(encryptedKey3, 0, encryptedKey3.Length);
            }

            algorithm.IV = new byte[16];
            return algorithm.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
        }
    }

    #endregion


    #region Nested types

    /// <summary>
    /// Carries the form into a method that can be marshalled as a MethodInvoker.
    /// </summary>
    private sealed class DialogHolder
    {
        public ActivationForm2 Form;

        internal void ShowForm()
        {
            Form.ShowDialog();
        }
    }

    /// <summary>
    /// Captures the result a callback delivers; the caller sets it to Unknown first so it can tell
    /// whether the callback ran.
    /// </summary>
    private sealed class ResultHolder
    {
        public ResultCode Outcome;

        internal void SetOutcome(ResultCode result)
        {
            Outcome = result;
        }
    }

    /// <summary>
    /// Wraps the caller's callback so that a success or granted license marks the host validated
    /// before the result is passed on.
    /// </summary>
    private sealed class ResultForwarder
    {
        private ResultCallback callback;
        private ILicenseHost host;

        public ResultForwarder(ILicenseHost host, ResultCallback callback)
        {
            this.host = host;
            this.callback = callback;
        }

        public void OnResult(ResultCode result)
        {
            if (result == ResultCode.Success || ((LicenseItem)host).GetLicense().IsGranted())
                host.SetValidated(true);

            if (callback != null)
                callback.Invoke(result);
        }
    }

    /// <summary>
    /// Runs one rule's validation chain on its own thread and reports a failure or an exception as
    /// an error. The worker that finishes last completes or hands over the run and then disposes
    /// the owner.
    /// </summary>
    private sealed class ValidationWorker
    {
        public LicenseRule Target;
        public Thread Worker;
        public LicenseValidator2 Owner;

        public void Run()
        {
            try
            {
                if (Target.ValidateChain(Owner) != ValidationResult.Valid)
                    Owner.ReportError(StringResolver.Lookup(966165673), Target, null, ErrorSeverity.Normal, new object[0]);
            }
            catch (Exception ex)
            {
                Owner.ReportError(StringResolver.Lookup(966165673), Target, ex, ErrorSeverity.High, new object[0]);
            }
            finally
            {
                bool completed = false;
                DocumentItem license = Target.GetLicense();

                // Removal from the table and the is-this-the-last check share the owner lock, so
                // exactly one worker sees the count reach zero.
                lock (Owner)
                {
                    Owner.tasks.Remove(Target.GetId());

                    if (Owner.tasks.Count == 0)
                    {
                        // A run that is not deferred completes the license's validation and raises
                        // the completed event. A deferred run raises the deferred event with the
                        // summary record instead.
                        if (!Owner.deferred)
                        {
                            Target.GetLicense().CompleteValidation(Owner, false);
                            ContextRegistry.NotifyCompleted(Owner, new ResultArgs(Owner));
                        }
                        else
                        {
                            ContextRegistry.NotifyDeferredCompleted(Owner, new ResultArgs(Target.GetLicense(), Owner, Owner.summaryRecord));
                            Owner.WaitAndAbortTasks(10000, Owner.lastValidation, Target);
                        }

                        completed = true;
                    }
                }

                // Removing the context from the license and disposing it take the registry lock
                // before the owner lock, the same order CloseActivationForm uses.
                if (completed)
                {
                    lock (ContextRegistry.SyncRoot)
                    {
                        lock (Owner)
                        {
                            license.ActiveContexts.Remove(Owner);
                            Owner.Dispose();
                        }
                    }
                }
            }
        }
    }

    #endregion
}

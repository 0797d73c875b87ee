/*
 * Acts as the license context handed to the component-model license manager. Saved-key lookups,
 * service lookups and UsageMode are forwarded to a wrapped context, and a licensing engine sits on
 * top. The full constructor loads a key file for the target assembly, checks its signature and
 * version, and decrypts a payload. It keeps the machine id, three symmetric keys and a public key,
 * each re-encrypted under a random per-session key, so every later step (code decoding, signature
 * checks, key generation, unlocking licenses) decrypts the key it needs first. Components are
 * validated directly or on worker threads, errors collect in errorLog, and Dispose writes the
 * report and disposes what the session tracked.
 */
using ZaltaVex.Licensing.v5;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// Derives from LicenseContext so it can be installed as the current license context; the overrides
/// near the end only delegate to baseContext. Implements IDisposable because Dispose releases the
/// licenses and documents added through Track and writes the final error report to the shared log.
/// </summary>
[ComVisible(false)]
internal sealed class LicenseSession : System.ComponentModel.LicenseContext, IDisposable
{
    /// <summary>
    /// Context every LicenseContext override delegates to. The first constructor captures
    /// LicenseManager.CurrentContext and the second receives it, but the first leaves it unset when
    /// the caller guard fails.
    /// </summary>
    readonly System.ComponentModel.LicenseContext baseContext;
    /// <summary>
    /// Set only by SetRootComponent. Dispose clears this license's cached entries but neither
    /// disposes it nor its document.
    /// </summary>
    ActivationLicense rootComponent;
    /// <summary>
    /// Set by ApplyDocument to the applied document's item whose instance id was requested, or
    /// null; SetCurrentComponent resets it.
    /// </summary>
    internal ActivationLicense SelectedComponent;
    /// <summary>
    /// Document last passed to ApplyDocument; cleared whenever SetCurrentComponent switches
    /// components.
    /// </summary>
    internal LicenseDocument ActiveDocument;
    internal bool IsReady;
    /// <summary>
    /// Parent entry created by EnsureSummaryError for the current component. While it is set,
    /// ReportError nests new errors under it instead of adding them to errorLog directly.
    /// SetCurrentComponent resets it, so each component switch starts a new group.
    /// </summary>
    ExceptionInformation summaryError;
    /// <summary>
    /// Sixteen bytes read from the key file. ValidateObject requires every user key to end with
    /// their Base64 form.
    /// </summary>
    readonly byte[] machineId;
    readonly byte[] publicKey;
    /// <summary>
    /// primaryKey, serialKey, activationKey and publicKey leave the constructor encrypted under
    /// sessionKey with a zero IV. Every method that needs one decrypts a temporary copy with the
    /// same settings and clears that copy afterwards.
    /// </summary>
    readonly byte[] primaryKey;
    readonly byte[] serialKey;
    readonly byte[] activationKey;
    /// <summary>
    /// Public key blob used to verify the key file, kept encrypted under sessionKey.
    /// </summary>
    readonly byte[] encryptedPublicKeyBlob;
    /// <summary>
    /// Random 32 bytes drawn in the constructor. It stays null when the constructor returns early
    /// or when the lightweight constructor is used, and TryUnlockComponent then returns false for
    /// every license.
    /// </summary>
    readonly byte[] sessionKey;
    internal string lastMessage;
    string encodedPublicKey;
    /// <summary>
    /// Three-state caches for IsCompromisedA, B and C: 0 means not yet evaluated, 1 true, 2 false.
    /// Each underlying SecurityConfig check therefore runs once per session, on first use.
    /// </summary>
    int compromisedA;
    int compromisedB;
    int compromisedC;
    bool factoryCreated;
    bool silent;
    bool acknowledged;
    bool escalated;
    bool locked;
    object targetInstance;
    Type targetType;
    ActivationState2 settings;
    LicenseProfile profile;
    string assemblyName;
    ExceptionInformation lastValidationError;
    ActivationLicense currentComponent;
    ActivationLicense fallbackComponent;
    bool paused;
    bool cancelRequested;
    int pendingCount;
    /// <summary>
    /// Thread-static, so each thread has its own current session. SetCurrentSession takes
    /// LicenseCache.SyncRoot but only changes the value seen by the calling thread.
    /// </summary>
    [ThreadStatic]
    static LicenseSession currentSession;
    StackTrace creationTrace;
    /// <summary>
    /// Process-wide value that ValidateComponent sets to the session that most recently validated a
    /// license.
    /// </summary>
    internal static LicenseSession ActiveSession;
    /// <summary>
    /// Logging state shared by all sessions: log is an in-memory StringWriter and logFile a file
    /// copy. Both are created on the first traced write and only touched under logLock.
    /// </summary>
    static string logFilePath;
    static TextWriter log;
    static TextWriter logFile;
    /// <summary>
    /// Thread started by StartBackgroundThread to send the error report; VerifyComponents postpones
    /// disposal while it is alive.
    /// </summary>
    Thread backgroundThread;
    /// <summary>
    /// Map from component identifier to ValidationWorker, created by the first StartValidation.
    /// Workers remove themselves when done, so an empty map means every validation has finished.
    /// </summary>
    Hashtable workers;
    /// <summary>
    /// Milliseconds DecodeCode sleeps before each decode. RecordFailure raises it after failed
    /// codes, and a success resets it.
    /// </summary>
    int retryDelay;
    /// <summary>
    /// Time of the last failed code, read by RecordSuccess to decide whether the delay may reset.
    /// </summary>
    DateTime lastFailure;
    /// <summary>
    /// Issue time, in ticks, that GenerateLicenseKey embeds in every key it builds. 0 means not yet
    /// taken; the first call fills it from GetIssueTime, so all keys of one session carry the same
    /// time.
    /// </summary>
    long issueTicks;

    /// <summary>
    /// Licenses and documents whose lifetime this session owns; Track adds each object at most
    /// once, and Dispose walks this list.
    /// </summary>
    readonly ArrayList tracked = new ArrayList();
    /// <summary>
    /// Random id per session, formatted with a StringLookup format string; GetSessionId returns it.
    /// </summary>
    string sessionId = Guid.NewGuid().ToString(StringLookup.GetString(1159766508));
    Hashtable customData = new Hashtable();
    DiagnosticList errorLog = new DiagnosticList();
    /// <summary>
    /// Slots 0 and 1 hold module handles and slots 2 and 3 procedure addresses filled by
    /// CheckNativeHooks; the remaining slots stay zero and are skipped by its check.
    /// </summary>
    IntPtr[] hooks = new IntPtr[10];
    ArrayList observers = new ArrayList();
    ActivationLicenseCollection registeredComponents = new ActivationLicenseCollection();
    /// <summary>
    /// Every key built by GenerateLicenseKey, stored per item; a later key for the same item
    /// replaces the earlier one.
    /// </summary>
    internal Dictionary<LicenseComponent2, string> IssuedKeys = new Dictionary<LicenseComponent2, string>();

    /// <summary>
    /// Lightweight constructor used by Create. It loads no key file, so sessionKey and every key
    /// field stay null: licenses can't be unlocked and ValidateObject fails. When the caller guard
    /// fails, nothing at all is assigned.
    /// </summary>
    internal LicenseSession(ActivationLicense license, LicenseSession parent)
    {
        if (CallerGuard.IsCallingAssemblyAllowed())
        {
            baseContext = System.ComponentModel.LicenseManager.CurrentContext;
            if (parent == null)
            {
                // With no explicit parent, the session returned by
                // LicenseCache.GetCurrentLicenseContext acts as parent, so a nested session
                // inherits the outer target type and instance.
                parent = LicenseCache.GetCurrentLicenseContext();
            }
            if (parent == null)
            {
                // Without any parent the license itself becomes the target, typed as
                // ActivationLicense.
                targetType = typeof(ActivationLicense);
                targetInstance = license;
            }
            else
            {
                targetType = parent.targetType;
                targetInstance = parent.targetInstance;
            }
            currentComponent = license;
        }
    }

    /// <summary>
    /// Full constructor: finds the key string for the target assembly, decodes the key file and
    /// fills the key fields. It returns early, leaving sessionKey null, when the file signature or
    /// version don't match. It throws LicensingException when no key string is found or the payload
    /// signature fails.
    /// </summary>
    internal LicenseSession(System.ComponentModel.LicenseContext context, Type type, object instance, ActivationState2 state, StackTrace trace)
    {
        // The guard's result is ignored here, unlike in the other constructor, so loading proceeds
        // either way.
        CallerGuard.IsCallingAssemblyAllowed();
        baseContext = context;
        targetType = type;
        targetInstance = instance;
        settings = state;
        creationTrace = trace;
        // A null type with an instance falls back to the instance's runtime type. With both null,
        // the whole key-file section is skipped and the session holds no keys.
        if (targetType == null && instance != null)
        {
            targetType = instance.GetType();
        }
        if (targetType != null)
        {
            FeatureOverride featureOverride = null;
            // The KindProvider type takes its key string from a FeatureOverride instead of the
            // assembly attribute.
            if (type == typeof(KindProvider))
            {
                featureOverride = new FeatureOverride(StringLookup.GetString(1159779858));
            }

            // Key string sources in order: the settings' GetKey, then the KindProvider override,
            // then the Feature value of an assembly-level attribute on the target assembly. The
            // first non-null one wins.
            string obfuscationKey = state == null ? null : state.GetKey();
            if (obfuscationKey == null)
            {
                if (featureOverride == null)
                {
                    ObfuscationAttribute attribute = Attribute.GetCustomAttribute(targetType.Assembly, typeof(ObfuscationAttribute)) as ObfuscationAttribute;
                    if (attribute != null)
                    {
                        obfuscationKey = attribute.Feature;
                    }
                }
                else
                {
                    obfuscationKey = featureOverride.GetValue();
                }
            }

            byte[] keyFile;
            if (obfuscationKey != null)
            {
                // The key string is decoded with a StringLookup alphabet, and
                // ArgumentGuard.Transform turns the result into the raw key-file bytes.
                keyFile = ArgumentGuard.Transform(ArgumentGuard.Decode(obfuscationKey, StringLookup.GetString(1159779425)));
            }
            else
                throw new LicensingException(StringLookup.GetString(1159779523), null, ErrorSeverity.High, new object[] { targetType.Assembly });

            // Quietly give up when the key file signature or format version does not match
            int offset = 0;
            // Key-file layout read from here on: signature bytes, a 4-byte version, a 128-byte
            // header, a 32-byte encrypted block, a 4-byte payload length and the payload. offset
            // walks through it, mostly via CopyBlock.
            for (; offset < fileSignature.Length; offset++)
            {
                if (keyFile[offset] != fileSignature[offset])
                {
                    return;
                }
            }

            // The version packs the major number in the high 16 bits and the minor number in the
            // low 16 bits. For example 196608 (0x00030000) splits into 3 and 0 and matches
            // ProtocolVersion 3.0.
            int version = BitConverter.ToInt32(keyFile, offset);
            offset += 4;
            if (new Version(version >> 16, version & 65535) != ProtocolVersion)
            {
                return;
            }

            // The header is used twice. Its first 16 bytes and the next 32 bytes are the IV and
            // key that decrypt the following 32-byte block, and all 128 bytes serve as the RSA
            // signature checked over the payload further down.
            byte[] header = new byte[128];
            CopyBlock(keyFile, header, ref offset);

            byte[] iv;
            SymmetricAlgorithm headerAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
            try
            {
                byte[] buffer = new byte[16];
                Buffer.BlockCopy(header, 0, buffer, 0, buffer.Length);
                headerAlgorithm.IV = buffer;

                buffer = new byte[32];
                Buffer.BlockCopy(header, headerAlgorithm.IV.Length, buffer, 0, buffer.Length);
                headerAlgorithm.Key = buffer;

                buffer = new byte[32];
                CopyBlock(keyFile, buffer, ref offset);
                // The decrypted block becomes the IV for the payload, applied once the signature
                // has been checked.
                iv = headerAlgorithm.CreateDecryptor().TransformFinalBlock(buffer, 0, buffer.Length);
            }
            finally
            {
                if (headerAlgorithm != null)
                    headerAlgorithm.Dispose();
            }

            // The payload key is not stored in the file: it is the 32 bytes starting at position
            // 128 of ConstantsHolder.KeyMaterial.
            byte[] payloadKey = new byte[32];
            Buffer.BlockCopy(ConstantsHolder.KeyMaterial, 128, payloadKey, 0, payloadKey.Length);

            // The payload length comes from BitConverter, so it is read in the machine's byte
            // order; CopyBlock then takes exactly that many bytes.
            byte[] payload = new byte[BitConverter.ToInt32(keyFile, offset)];
            offset += 4;
            CopyBlock(keyFile, payload, ref offset);

            // The public key that checks the file is decoded from two StringLookup strings; it is
            // passed unencrypted to CreateRsaProvider.
            byte[] publicKeyBlob = ArgumentGuard.Decode(StringLookup.GetString(1159779556), StringLookup.GetString(1159779299));

            RSACryptoServiceProvider provider = CreateRsaProvider(publicKeyBlob, false);
            try
            {
                // The signature is checked over the still-encrypted payload, before any
                // decryption. On failure the payload and the key blob are cleared before the
                // exception leaves.
                if (!VerifySignature(provider, payload, header))
                {
                    Array.Clear(payload, 0, payload.Length);
                    Array.Clear(publicKeyBlob, 0, publicKeyBlob.Length);

                    throw new LicensingException(StringLookup.GetString(1159778826));
                }
            }
            finally
            {
                // A failure while disposing the provider is reported only when diagnostics are
                // enabled and never replaces the verification outcome.
                try
                {
                    provider.Dispose();
                }
                catch (Exception ex)
                {
                    if (settings != null && settings.IsDiagnosticsEnabled())
                        ReportError(StringLookup.GetString(1159762817), this, ex, ErrorSeverity.High, Array.Empty<object>());
                }
            }

            SymmetricAlgorithm payloadAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
            try
            {
                payloadAlgorithm.IV = iv;
                payloadAlgorithm.Key = payloadKey;
                // The IV and payload key are cleared right after being assigned, so only the
                // algorithm object still holds them while the payload is decrypted.
                Array.Clear(iv, 0, iv.Length);
                Array.Clear(payloadKey, 0, payloadKey.Length);

                payload = payloadAlgorithm.CreateDecryptor().TransformFinalBlock(payload, 0, payload.Length);
            }
            finally
            {
                if (payloadAlgorithm != null)
                    payloadAlgorithm.Dispose();
            }

            // Extract the symmetric keys
            byte[] keys = new byte[BitConverter.ToInt16(payload, 0)];
            // Decrypted payload layout: a 2-byte length n, then n bytes of DES-encrypted key data,
            // then an 8-byte DES key and an 8-byte DES IV. offset starts at n + 2 to read key and
            // IV first; for n = 200 the key sits at bytes 202 to 209 and the IV at 210 to 217.
            offset = keys.Length + 2;
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            try
            {
                byte[] desPart = new byte[8];
                CopyBlock(payload, desPart, ref offset);
                des.Key = desPart;
                desPart = new byte[8];
                CopyBlock(payload, desPart, ref offset);
                des.IV = desPart;
                // Decrypts the n bytes that follow the length field. The result replaces keys, and
                // its length depends on the padding removed.
                keys = des.CreateDecryptor().TransformFinalBlock(payload, 2, keys.Length);
                Array.Clear(keyFile, 0, keyFile.Length);
                Array.Clear(payload, 0, payload.Length);
                // The plain key data is stored back to front, so it is reversed before reading.
                // The first 32 bytes of the reversed data are skipped.
                Array.Reverse(keys, 0, keys.Length);
                // Reversed layout from byte 32: machineId (16 bytes); primaryKey, serialKey and
                // activationKey (32 each); one skipped byte; a length byte; the public key.
                offset = 32;

                machineId = new byte[16];
                CopyBlock(keys, machineId, ref offset);
                primaryKey = new byte[32];
                CopyBlock(keys, primaryKey, ref offset);
                serialKey = new byte[32];
                CopyBlock(keys, serialKey, ref offset);
                activationKey = new byte[32];
                CopyBlock(keys, activationKey, ref offset);
                offset++;
                // The length byte counts units of eight bytes: a value of 20 means a 160-byte
                // public key.
                int publicKeyLength = keys[offset++] << 3;
                publicKey = new byte[publicKeyLength];
                CopyBlock(keys, publicKey, ref offset);

                Array.Clear(keys, 0, keys.Length);

                // Fresh random key for this session only. Everything encrypted with it is useless
                // once the session object is gone.
                RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
                sessionKey = new byte[32];
                random.GetBytes(sessionKey);

                SymmetricAlgorithm sessionAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
                try
                {
                    // Encryption here uses a zero IV, and every decryption of these fields
                    // elsewhere in the class uses the same IV and sessionKey; the two must stay in
                    // step.
                    sessionAlgorithm.IV = new byte[16];
                    sessionAlgorithm.Key = sessionKey;

                    // Each plain key is replaced by its encrypted copy, and the plain array is
                    // cleared. After this block the readonly fields only ever hold ciphertext.
                    byte[] plain = primaryKey;
                    primaryKey = sessionAlgorithm.CreateEncryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
                    Array.Clear(plain, 0, plain.Length);

                    plain = serialKey;
                    serialKey = sessionAlgorithm.CreateEncryptor().TransformFinalBlock(serialKey, 0, serialKey.Length);
                    Array.Clear(plain, 0, plain.Length);

                    plain = activationKey;
                    activationKey = sessionAlgorithm.CreateEncryptor().TransformFinalBlock(activationKey, 0, activationKey.Length);
                    Array.Clear(plain, 0, plain.Length);

                    plain = publicKey;
                    publicKey = sessionAlgorithm.CreateEncryptor().TransformFinalBlock(publicKey, 0, publicKey.Length);
                    Array.Clear(plain, 0, plain.Length);

                    // Base64 of the encrypted public key with three StringLookup strings removed;
                    // GetEncodedPublicKey returns it.
                    encodedPublicKey = Convert.ToBase64String(publicKey).Replace(StringLookup.GetString(1159778835), string.Empty).Replace(StringLookup.GetString(1159778859), string.Empty).Replace(StringLookup.GetString(1159778851), string.Empty);

                    // The file-checking public key is also kept encrypted under sessionKey before
                    // its plain copy is cleared.
                    encryptedPublicKeyBlob = sessionAlgorithm.CreateEncryptor().TransformFinalBlock(publicKeyBlob, 0, publicKeyBlob.Length);
                    Array.Clear(publicKeyBlob, 0, publicKeyBlob.Length);
                }
                finally
                {
                    if (sessionAlgorithm != null)
                        sessionAlgorithm.Dispose();
                }
            }
            finally
            {
                // Clears the DES key material whether or not key extraction succeeded.
                des.Clear();
            }
        }
    }

    /// <summary>
    /// Expected leading bytes of the key file, compared byte by byte by the constructor.
    /// </summary>
    static readonly byte[] fileSignature = new byte[] { 0x58, 0x4c, 0x4b };

    static readonly Version currentVersion = new Version(3, 0);
    /// <summary>
    /// Version the packed version field of the key file must equal; any other version makes the
    /// constructor return without keys.
    /// </summary>
    public static readonly Version ProtocolVersion = currentVersion;

    /// <summary>
    /// Set by CheckRegistryForTrace when the registry value is 2; a value of 1 turns tracing on
    /// without setting this flag.
    /// </summary>
    internal static bool ForcedTraceEnabled = false;
    /// <summary>
    /// Null until IsTraceEnabled first runs; the answer is then cached for the whole process.
    /// </summary>
    static Nullable<bool> traceEnabled;
    /// <summary>
    /// Counts log-file fallbacks so each retry produces a different file name.
    /// </summary>
    static int logFileCounter = 0;
    static readonly object logLock = new object();

    /// <summary>
    /// Copies exactly destination.Length bytes from source starting at offset, then advances offset
    /// by that count. Buffer.BlockCopy throws ArgumentException when source has fewer bytes left.
    /// </summary>
    static void CopyBlock(byte[] source, byte[] destination, ref int offset)
    {
        Buffer.BlockCopy(source, offset, destination, 0, destination.Length);
        offset += destination.Length;
    }

    /// <summary>
    /// Standard dispose pattern; suppressing finalization keeps the finalizer from running after an
    /// explicit Dispose.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path does any work. A session reached only through the finalizer leaves
    /// its log and tracked objects untouched.
    /// </summary>
    void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The final error report, built from errorLog, goes to the in-memory log under
            // logLock; logFile doesn't receive it here.
            lock (logLock)
            {
                if (log != null)
                {
                    log.Write(Environment.NewLine);
                    log.Write(Environment.NewLine);
                    log.Write(Environment.NewLine);
                    log.WriteLine(StringLookup.GetString(1159778875));
                    log.WriteLine(StringLookup.GetString(1159778883));
                    log.WriteLine(SecurityConfig.BuildErrorReport(null, errorLog, this));
                }
            }
            // Clearing the registered components first means IsComponentRegistered returns false
            // for all of them from here on.
            registeredComponents.Clear();
            // dispose of the licenses and documents we created
            foreach (object item in tracked)
            {
                ActivationLicense license = item as ActivationLicense;
                if (license != null)
                {
                    license.ClearCachedEntries();
                    // The root component belongs to the caller: its cache is cleared but it is not
                    // disposed.
                    if ((object)license != rootComponent)
                        license.Dispose();
                }
                else
                {
                    LicenseDocument document = item as LicenseDocument;
                    if (document != null)
                    {
                        // Skips the root component's document. Every other tracked document has
                        // its items' caches cleared before the document itself is disposed.
                        if (rootComponent == null || (object)rootComponent.GetDocument() != document)
                        {
                            foreach (object child in document.GetItems())
                            {
                                ((ActivationLicense)child).ClearCachedEntries();
                            }
                            document.Dispose();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls the non-disposing path, which does nothing, so a session not disposed explicitly keeps
    /// its tracked objects alive.
    /// </summary>
    ~LicenseSession()
    {
        Dispose(false);
    }

    internal bool HasLastMessage()
    {
        return !string.IsNullOrEmpty(lastMessage);
    }

    public string GetSessionId()
    {
        return sessionId;
    }

    internal string GetEncodedPublicKey()
    {
        return encodedPublicKey;
    }

    public override LicenseUsageMode UsageMode
    {
        get { return baseContext.UsageMode; }
    }

    /// <summary>
    /// Evaluated once and cached in compromisedA; true when SecurityConfig.IsReservedFlag returned
    /// true.
    /// </summary>
    public bool IsCompromisedA()
    {
        if (compromisedA == 0)
        {
            compromisedA = SecurityConfig.IsReservedFlag() ? 1 : 2;
        }
        return compromisedA == 1;
    }

    public bool IsNeverCompromised()
    {
        return false;
    }

    public bool IsCompromisedB()
    {
        if (compromisedB == 0)
        {
            compromisedB = SecurityConfig.IsNonInteractive() ? 1 : 2;
        }
        return compromisedB == 1;
    }

    public bool IsCompromisedC()
    {
        if (compromisedC == 0)
        {
            compromisedC = SecurityConfig.HasConsoleCursor() ? 1 : 2;
        }
        return compromisedC == 1;
    }

    /// <summary>
    /// True only when neither IsCompromisedB nor IsCompromisedA holds and the settings aren't
    /// trusted. It may create default settings through GetLicenseSettings as a side effect.
    /// </summary>
    public bool IsEnvironmentUnsafe()
    {
        return !IsCompromisedB() && !IsCompromisedA() && !GetLicenseSettings().IsTrusted();
    }

    public Hashtable GetCustomData()
    {
        return customData;
    }

    internal bool IsFactoryCreated()
    {
        return factoryCreated;
    }

    internal void MarkFactoryCreated(bool value)
    {
        factoryCreated = value;
    }

    public bool IsSilent()
    {
        return silent;
    }

    public void SetSilent(bool value)
    {
        silent = value;
    }

    public bool IsAcknowledged()
    {
        return acknowledged;
    }

    /// <summary>
    /// OR-ed in, so once true it stays true; passing false never clears it.
    /// </summary>
    public void Acknowledge(bool value)
    {
        acknowledged |= value;
    }

    public bool IsEscalated()
    {
        return escalated;
    }

    /// <summary>
    /// Same one-way rule as Acknowledge: escalated can only go from false to true.
    /// </summary>
    public void Escalate(bool value)
    {
        escalated |= value;
    }

    public bool IsLocked()
    {
        return locked;
    }

    public void SetLocked(bool value)
    {
        locked = value;
    }

    public object GetTargetInstance()
    {
        return targetInstance;
    }

    public Type GetTargetType()
    {
        return targetType;
    }

    /// <summary>
    /// Creates default settings on first use and locks them, so every caller shares one locked
    /// instance.
    /// </summary>
    public ActivationState2 GetLicenseSettings()
    {
        if (settings == null)
        {
            settings = new ActivationState2();
            settings.Lock();
        }
        return settings;
    }

    /// <summary>
    /// Resolved once and cached. When the settings carry a host profile, its missing values are
    /// filled from the target type's assembly-level override attribute. Otherwise the attribute's
    /// profile is used and stored back into the settings as host.
    /// </summary>
    public LicenseProfile GetLicenseProfile()
    {
        if (profile == null)
        {
            profile = GetLicenseSettings().GetHost();
            if (profile == null)
            {
                profile = AssemblyMetadataOverrideAttribute.GetSettings(targetType);
                GetLicenseSettings().SetHost(profile);
            }
            else
            {
                LicenseProfile overrides = AssemblyMetadataOverrideAttribute.GetSettings(targetType);
                profile.FillMissingFrom(overrides);
            }
        }
        return profile;
    }

    /// <summary>
    /// Cached after the first non-null result; stays null while targetType is null.
    /// </summary>
    internal string GetAssemblyName()
    {
        if (assemblyName == null && targetType != null)
        {
            assemblyName = targetType.Assembly.GetName().Name;
        }
        return assemblyName;
    }

    public DiagnosticList GetErrorLog()
    {
        return errorLog;
    }

    public ExceptionInformation GetLastValidationError()
    {
        return lastValidationError;
    }

    public ActivationLicense GetCurrentComponent()
    {
        return currentComponent;
    }

    public ActivationLicense GetComponentOrFallback()
    {
        return currentComponent ?? fallbackComponent;
    }

    public bool HasWorkers()
    {
        return workers != null && workers.Count > 0;
    }

    public bool IsPaused()
    {
        return paused;
    }

    internal bool HasObservers()
    {
        return observers != null && observers.Count > 0;
    }

    internal bool IsBackgroundThreadAlive()
    {
        return backgroundThread != null && backgroundThread.IsAlive;
    }

    public bool IsCancelRequested()
    {
        return cancelRequested;
    }

    /// <summary>
    /// cancelRequested can only go from false to true; once set, later calls have no effect.
    /// </summary>
    public void RequestCancel(bool value)
    {
        if (!cancelRequested)
        {
            cancelRequested = value;
        }
    }

    public int GetPendingCount()
    {
        return pendingCount;
    }

    public void SetPendingCount(int value)
    {
        pendingCount = value;
    }

    /// <summary>
    /// Returns the value for the calling thread only, because the field is thread-static.
    /// </summary>
    public static LicenseSession GetCurrentSession()
    {
        return currentSession;
    }

    /// <summary>
    /// The lock on LicenseCache.SyncRoot orders this write with other code holding that lock, but
    /// other threads keep their own value.
    /// </summary>
    public static void SetCurrentSession(LicenseSession session)
    {
        lock (LicenseCache.SyncRoot)
        {
            currentSession = session;
        }
    }

    /// <summary>
    /// Returns the settings' expiry when one is set, or the current UTC time otherwise. An expiry
    /// already passed throws LicensingException. GenerateLicenseKey embeds this value in keys, and
    /// TryParseDate rejects dates earlier than it.
    /// </summary>
    public DateTime GetIssueTime()
    {
        DateTime expiry = GetLicenseSettings().GetExpiry();
        if (expiry == DateTime.MinValue)
            return DateTime.UtcNow;

        if (expiry < DateTime.UtcNow)
            throw new LicensingException(StringLookup.GetString(1159782637));

        return expiry;
    }

    public StackTrace GetCreationTrace()
    {
        return creationTrace;
    }

    internal static LicenseSession GetActiveSession()
    {
        return ActiveSession;
    }

    public void LogMessage(string format, params object[] args)
    {
        WriteLog(format, args);
    }

    /// <summary>
    /// Flushes both writers, then returns everything written to the shared in-memory log so far;
    /// empty when nothing has been traced yet.
    /// </summary>
    public string GetLogContents()
    {
        lock (logLock)
        {
            if (log == null)
            {
                return string.Empty;
            }
            log.Flush();
            if (logFile != null)
            {
                logFile.Flush();
            }
            return log.ToString();
        }
    }

    /// <summary>
    /// Writes without a stack trace; the first argument of the private overload is not read.
    /// </summary>
    public static void WriteLog(string format, params object[] args)
    {
        WriteLog(true, false, format, args);
    }

    public static void WriteLog(bool includeStackTrace, string format, params object[] args)
    {
        WriteLog(true, includeStackTrace, format, args);
    }

    /// <summary>
    /// Resolved once per process. On Windows the LocalMachine registry is checked, then CurrentUser
    /// if tracing is still off. If still off, an app setting parsed as true turns it on and raises
    /// the diagnostic logger's switch to Verbose.
    /// </summary>
    internal static bool IsTraceEnabled()
    {
        if (!traceEnabled.HasValue)
        {
            // Set before any check so that a thrown exception still leaves a defined answer.
            traceEnabled = false;

            if (PlatformInfo.IsWindows())
            {
                try
                {
                    CheckRegistryForTrace(RegistryHive.LocalMachine);

                    if (traceEnabled == false)
                    {
                        CheckRegistryForTrace(RegistryHive.CurrentUser);
                    }
                }
                catch { }
            }

            // The app setting is only consulted when the registry didn't enable tracing; it can
            // turn tracing on but never off.
            if (!traceEnabled.Value)
            {
                string setting = System.Configuration.ConfigurationManager.AppSettings[StringLookup.GetString(1159778930)];

                bool enabled;
                if (!string.IsNullOrEmpty(setting) && bool.TryParse(setting, out enabled) && enabled)
                {
                    traceEnabled = true;
                    devDept.Diagnostic.Logger.Instance.TraceSwitch.Level = TraceLevel.Verbose;
                }
            }
        }

        return traceEnabled.Value;
    }

    /// <summary>
    /// Reads an integer from a product key in the 64-bit registry view of the given hive. Any value
    /// above 0 enables tracing, and 2 also sets ForcedTraceEnabled. A missing key, a missing value
    /// (default -1) or any exception turns tracing off.
    /// </summary>
    static void CheckRegistryForTrace(RegistryHive hive)
    {
        try
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            {
                using (RegistryKey productKey = baseKey.OpenSubKey(StringLookup.GetString(1159778966), false))
                {
                    if (productKey != null)
                    {
                        // Convert.ToInt32 accepts the boxed registry value whatever numeric or
                        // string form it has; a value that won't convert throws and is caught
                        // below.
                        int value = Convert.ToInt32(productKey.GetValue(StringLookup.GetString(1159779017), -1));
                        if (value > 0)
                        {
                            traceEnabled = true;
                            if (value == 2)
                            {
                                ForcedTraceEnabled = true;
                            }
                        }
                        else
                        {
                            traceEnabled = false;
                        }
                    }
                    else
                        traceEnabled = false;
                }
            }
        }
        catch
        {
            traceEnabled = false;
        }
    }

    /// <summary>
    /// Does nothing unless tracing is on. The first write, under logLock, creates the in-memory log
    /// with its header and opens a log file beside the diagnostic logger's file. Every message goes
    /// to both writers, indented by call depth, and the stack trace is added when asked.
    /// </summary>
    static void WriteLog(bool enabled, bool includeStackTrace, string format, object[] args)
    {
        if (!IsTraceEnabled())
        {
            return;
        }
        lock (logLock)
        {
            if (log == null)
            {
                log = new StringWriter();
                WriteLogHeader(log);
                try
                {
                    string stamp;
                    // The file name comes from a StringLookup format filled with the license key
                    // read by SettingsCache and the diagnostic logger's id.
                    string fileName = string.Format(StringLookup.GetString(1159779024), SettingsCache.ReadLicenseKey(out stamp), devDept.Diagnostic.Logger.Instance.Id);

                    string directory = Path.GetDirectoryName(devDept.Diagnostic.Logger.Instance.FilePath);

                    logFilePath = Path.Combine(directory, fileName);
                    try
                    {
                        logFile = new StreamWriter(logFilePath);
                    }
                    catch (Exception ex)
                    {
                        WriteLogLine(log, StringLookup.GetString(1159779058), directory, new object[] { ex.ToString() });

                        string fallbackName;
                        // If the name contains a StringLookup marker, the marker is replaced by a
                        // counter-based piece so each failure tries a new name. Otherwise a name
                        // stamped with the current tick count is used. Both go to the temp
                        // directory.
                        if (!string.IsNullOrEmpty(fileName) && fileName.Contains(StringLookup.GetString(1159778613)))
                        {
                            logFileCounter++;
                            fallbackName = fileName.Replace(StringLookup.GetString(1159778613), string.Format(StringLookup.GetString(1159778632), logFileCounter));
                        }
                        else
                        {
                            fallbackName = string.Format(StringLookup.GetString(1159778648), DateTime.UtcNow.Ticks);
                        }

                        logFilePath = Path.Combine(Path.GetTempPath(), fallbackName);
                        // If the temp file also fails, the outer catch records the error in the
                        // in-memory log and logFile stays null, so later messages reach memory
                        // only.
                        logFile = new StreamWriter(logFilePath);
                    }

                    WriteLogLine(log, StringLookup.GetString(1159778678), logFilePath, Array.Empty<object>());
                    WriteLogHeader(logFile);
                }
                catch (Exception ex)
                {
                    WriteLogLine(log, StringLookup.GetString(1159778710), ex.ToString(), Array.Empty<object>());
                }
            }

            // Skips this method's frame and the public overload's frame, so the depth reflects
            // where logging was requested.
            StackTrace trace = new StackTrace(2, true);

            string indent = string.Empty;
            // Messages starting with a StringLookup prefix are not indented. Others get two spaces
            // per remaining frame, so a depth of 5 gives 10 spaces.
            if (!format.StartsWith(StringLookup.GetString(1159780328)))
                indent = new string(' ', trace.FrameCount * 2);

            WriteLogLine(log, indent, format, args);

            if (logFile != null)
                WriteLogLine(logFile, indent, format, args);

            // Without a stack trace nothing more is needed, since WriteLogLine already flushed
            // each writer.
            if (!includeStackTrace)
                return;

            log.WriteLine(LicensingException.FormatStackTrace(trace, StringLookup.GetString(1159778769)));
            if (logFile != null)
                logFile.WriteLine(LicensingException.FormatStackTrace(trace, StringLookup.GetString(1159778769)));

            log.Flush();
            if (logFile != null)
                logFile.Flush();
        }
    }

    /// <summary>
    /// Writes the start time and the environment, threading-model and assembly reports, separated
    /// by StringLookup lines. It writes nothing while tracing is off.
    /// </summary>
    static void WriteLogHeader(TextWriter writer)
    {
        if (!IsTraceEnabled())
        {
            return;
        }
        writer.WriteLine(StringLookup.GetString(1159778806), DateTime.Now);
        writer.WriteLine(StringLookup.GetString(1159778321));
        writer.WriteLine(SecurityConfig.BuildEnvironmentReport());
        writer.WriteLine(StringLookup.GetString(1159778353) + ApplicationInfo.GetThreadingModel().ToString());
        writer.WriteLine(StringLookup.GetString(1159778321));
        writer.WriteLine(SecurityConfig.BuildAssemblyReport());
        writer.WriteLine(StringLookup.GetString(1159778321));
    }

    /// <summary>
    /// Writes a timestamp, the logger's separator, the indent and then the message. It does nothing
    /// while tracing is off.
    /// </summary>
    static void WriteLogLine(TextWriter writer, string indent, string format, object[] args)
    {
        if (!IsTraceEnabled())
        {
            return;
        }
        writer.Write(DateTime.Now.ToString(StringLookup.GetString(1159778368)));
        writer.Write(devDept.Diagnostic.Logger.Instance.GetSeparator());
        writer.Write(indent);
        try
        {
            // The format is only expanded when arguments are given, so braces in a message without
            // arguments are written unchanged. A bad format falls back to the raw text followed by
            // the exception.
            if (args.Length != 0)
                writer.WriteLine(format, args);
            else
                writer.WriteLine(format);
        }
        catch (Exception ex)
        {
            writer.WriteLine(format);
            writer.Write(indent);
            writer.Write(StringLookup.GetString(1159778406));
            writer.Write(ex);
        }
        writer.Flush();
    }

    #region LicenseContext implementation

    /// <summary>
    /// The three overrides forward to the wrapped context, so saved keys and services behave as if
    /// this session weren't installed.
    /// </summary>
    public override string GetSavedLicenseKey(Type resourceType, Assembly resourceAssembly)
    {
        return baseContext.GetSavedLicenseKey(resourceType, resourceAssembly);
    }

    public override void SetSavedLicenseKey(Type resourceType, string key)
    {
        baseContext.SetSavedLicenseKey(resourceType, key);
    }

    public override object GetService(Type type)
    {
        return baseContext.GetService(type);
    }

    #endregion

    #region Licensing engine

    /// <summary>
    /// Logs the signed XML of every registered component that unlocks, and logs the name and
    /// message of any that throws, so one bad component doesn't stop the rest.
    /// </summary>
    internal void VerifyComponents()
    {
        foreach (ActivationLicense license in registeredComponents)
        {
            try
            {
                if (TryUnlockComponent(license))
                {
                    byte[] data = SerializeComponent(license);
                    LogMessage(ActivationLicense.RemoveMarkedSection(data), Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                LogMessage(StringLookup.GetString(1159778430), new object[] { license.GetDisplayName(), ex.Message });
            }
        }
        // The session disposes itself unless validation workers, the report thread or observers
        // may still use it.
        if (!HasWorkers() && !IsBackgroundThreadAlive() && !HasObservers())
        {
            Dispose();
        }
    }

    /// <summary>
    /// Sessions built through this factory are marked, and IsFactoryCreated reports it later.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseSession Create(ActivationLicense license, LicenseSession parent)
    {
        LicenseSession session = new LicenseSession(license, parent);
        session.MarkFactoryCreated(true);
        return session;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseSession Create(ActivationLicense license)
    {
        return Create(license, null);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseSession CreateForType(object target)
    {
        return CreateForType(target, null);
    }

    /// <summary>
    /// Accepts either a Type or an instance: a Type is used as is and no instance is stored, while
    /// an object supplies its runtime type. The settings skip prompting, allow any type and carry
    /// key through SetKey. The full constructor consults the settings' GetKey first.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static LicenseSession CreateForType(object target, string key)
    {
        CallerGuard.ThrowIfNull(target, StringLookup.GetString(1159778453));
        Type type = target as Type ?? target.GetType();
        ActivationState2 state = new ActivationState2();
        state.SetSkipPrompt(true);
        state.SetAllowAnyType(true);
        state.SetKey(key);
        return new LicenseSession(System.ComponentModel.LicenseManager.CurrentContext, type, target is Type ? null : target, state, new StackTrace(1, false));
    }

    /// <summary>
    /// Duplicates are ignored, so Dispose handles each object once.
    /// </summary>
    internal void Track(ActivationLicense license)
    {
        if (!tracked.Contains(license))
        {
            tracked.Add(license);
        }
    }

    internal void Track(LicenseDocument document)
    {
        if (!tracked.Contains(document))
        {
            tracked.Add(document);
        }
    }

    /// <summary>
    /// A failed caller guard or a read-only license clears both the root and the current component
    /// instead of setting them.
    /// </summary>
    internal void SetRootComponent(ActivationLicense license)
    {
        if (!CallerGuard.IsCallingAssemblyAllowed() || license != null && license.IsReadOnly())
        {
            rootComponent = null;
            currentComponent = null;
            return;
        }
        rootComponent = license;
        SetCurrentComponent(license);
    }

    /// <summary>
    /// A switch clears the applied document, the selection and the summary error, so the next error
    /// opens a new summary group. A non-null license is then registered, unlocked and has its event
    /// source cleared.
    /// </summary>
    internal void SetCurrentComponent(ActivationLicense license)
    {
        if (!CallerGuard.IsCallingAssemblyAllowed() || license != null && license.IsReadOnly())
        {
            currentComponent = null;
            return;
        }
        if (license != null)
        {
            LogMessage(StringLookup.GetString(1159778468), new object[] { ActivationLicense.MaskKey(license) });
        }
        else if (currentComponent != null)
        {
            LogMessage(StringLookup.GetString(1159778506), new object[] { ActivationLicense.MaskKey(currentComponent) });
        }
        // The reset happens before currentComponent changes, so EnsureSummaryError builds the next
        // summary for the new license.
        ActiveDocument = null;
        SelectedComponent = null;
        summaryError = null;
        currentComponent = license;
        if (license != null)
        {
            registeredComponents.AddItem(license);
            TryUnlockComponent(license);
            ((IEventSource)license).Clear2();
        }
    }

    /// <summary>
    /// On Windows, loads two modules once and resolves two procedures from the first. It returns
    /// false when the first module can't be loaded, or when the first byte at any resolved address
    /// equals 204. Other platforms always get true.
    /// </summary>
    internal bool CheckNativeHooks()
    {
        if (PlatformInfo.IsWindows())
        {
            if (hooks[0] == IntPtr.Zero)
            {
                hooks[0] = MemoryProtection.LoadModule(StringLookup.GetString(1159778535));
                hooks[1] = MemoryProtection.LoadModule(StringLookup.GetString(1159778550));
                if (hooks[0] == IntPtr.Zero)
                {
                    return false;
                }
                IntPtr module = hooks[0];
                hooks[2] = MemoryProtection.GetProcAddress(module, StringLookup.GetString(1159737098));
                hooks[3] = MemoryProtection.GetProcAddress(module, StringLookup.GetString(1159737108));
            }
            // Starts at slot 2 so module handles are never read as code; slots still zero are
            // skipped.
            for (int i = 2; i < hooks.Length; i++)
            {
                if (hooks[i] != IntPtr.Zero && Marshal.ReadByte(hooks[i]) == 204)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The type name is the entry for key in an attribute map's license, or the object's GetName
    /// for any other ILicensed. Returns null when the name is missing or the type can't be
    /// resolved.
    /// </summary>
    public object ResolveHandler(ILicensed licensed, string key)
    {
        AttributeMap map = licensed as AttributeMap;
        string typeName = map == null ? licensed.GetName() : map.GetLicense()[key];
        if (typeName == null)
        {
            return null;
        }
        Type type = TypeResolver.ResolveType(typeName, true);
        if (type == null)
        {
            return null;
        }
        // Types outside LicenseHandlerBase receive the licensed object, cast to LicenseComponent2
        // (null if it isn't one), as their only constructor argument. LicenseHandlerBase types use
        // the parameterless constructor.
        if (!typeof(LicenseHandlerBase).IsAssignableFrom(type))
        {
            return Activator.CreateInstance(type, new object[] { licensed as LicenseComponent2 });
        }
        return Activator.CreateInstance(type, null);
    }

    /// <summary>
    /// Only acts when ShowWarning is set and the object isn't a LicenseItem. The first
    /// ProductLicense among the owner's licenses is then validated with this session and the
    /// settings. key is not read.
    /// </summary>
    public void ApplyHandler(ILicensed licensed, string key)
    {
        if (licensed is LicenseItem && GetLicenseSettings().ShowWarning)
        {
            return;
        }
        if (GetLicenseSettings().ShowWarning)
        {
            AttributedElement element = licensed as AttributedElement;
            if (element != null)
            {
                ProductLicense product = element.Owner.GetLicenses().FindFirst(typeof(ProductLicense), true) as ProductLicense;
                if (product != null)
                {
                    product.ValidateWithOptions(this, true, GetLicenseSettings().GetSettings());
                }
            }
        }
    }

    public ValidationResult ReportError(string code, object source, Exception exception, ErrorSeverity severity, params object[] args)
    {
        return ReportError(new ExceptionInformation(code, source, exception, severity, args));
    }

    public ValidationResult ReportError(string code, object source, params object[] args)
    {
        return ReportError(code, source, null, ErrorSeverity.Normal, args);
    }

    /// <summary>
    /// All ReportError overloads end here, and it always returns Invalid, so callers can return its
    /// result directly. It also makes the error the last validation error.
    /// </summary>
    public ValidationResult ReportError(ExceptionInformation error)
    {
        EnsureSummaryError(error);
        WriteLog(string.Format(StringLookup.GetString(1159737149), error.ToString()), Array.Empty<object>());
        // With a summary entry in place the error nests under it. When no license could be found
        // for a summary, it goes straight into errorLog.
        if (summaryError == null)
        {
            errorLog.AddMessage(error);
        }
        else
        {
            summaryError.GetInnerMessages().AddMessage(error);
        }
        lastValidationError = error;
        return ValidationResult.Invalid;
    }

    /// <summary>
    /// The license is the current component; failing that, the error's tag if it is a license;
    /// failing that, the owner of a component tag. Without any license no summary is made and the
    /// next error tries again.
    /// </summary>
    void EnsureSummaryError(ExceptionInformation error)
    {
        if (summaryError == null)
        {
            ActivationLicense license = currentComponent == null ? error.GetTag() as ActivationLicense : currentComponent;
            if (license == null && error.GetTag() is LicenseComponent2)
            {
                license = ((LicenseComponent2)error.GetTag()).Owner;
            }
            if (license != null)
            {
                string location = license.GetDocument().GetLocation();
                // The document location is swapped for the target assembly's name whenever the
                // license reports a valid document.
                if (license.HasValidDocument())
                {
                    location = targetType.Assembly.GetName().Name;
                }
                // A flagged license gets a Low-severity summary while no workers run; every other
                // case gets a Derived one.
                if (license.isFlagged && !HasWorkers())
                {
                    summaryError = new ExceptionInformation(StringLookup.GetString(1159737154), license, null, ErrorSeverity.Low, new object[] { license, location });
                }
                else
                {
                    summaryError = new ExceptionInformation(StringLookup.GetString(1159737185), license, null, ErrorSeverity.Derived, new object[] { license, location });
                }
                errorLog.AddMessage(summaryError);
            }
        }
    }

    /// <summary>
    /// Static entry point for code that has no session reference. It always returns Invalid, even
    /// when no session is found and nothing is recorded.
    /// </summary>
    public static ValidationResult ReportFailure(string code, object source, Exception exception, ErrorSeverity severity, bool onlyWhenDiagnostics, object[] args)
    {
        LicenseSession session = LicenseCache.GetCurrentLicenseContext();

        // Polls the current context up to ten times with 100 ms sleeps, so a missing context costs
        // about one second.
        for (int i = 0; session == null && i < 10; i++)
        {
            session = LicenseCache.GetCurrentLicenseContext();
            Thread.Sleep(100);
        }

        // One StringLookup code also flags the current component, which EnsureSummaryError reads
        // to choose the summary severity.
        if (code.Equals(StringLookup.GetString(1159737226)))
        {
            if (session?.GetCurrentComponent() != null)
            {
                session.GetCurrentComponent().isFlagged = true;
            }
        }

        if (session != null)
        {
            if (!onlyWhenDiagnostics || session.GetLicenseSettings().IsDiagnosticsEnabled())
            {
                session.ReportError(code, source, exception, severity, args);
            }
        }

        return ValidationResult.Invalid;
    }

    public static ValidationResult ReportFailure(string code, object source, bool onlyWhenDiagnostics, object[] args)
    {
        return ReportFailure(code, source, null, ErrorSeverity.Normal, onlyWhenDiagnostics, args);
    }

    /// <summary>
    /// Holds LicenseCache.SyncRoot for the whole check and report, unlike the overload above, and
    /// doesn't wait for a context to appear.
    /// </summary>
    public static ValidationResult ReportFailure(ExceptionInformation error, bool onlyWhenDiagnostics)
    {
        lock (LicenseCache.SyncRoot)
        {
            if (LicenseCache.GetCurrentLicenseContext() != null)
            {
                if (!onlyWhenDiagnostics || LicenseCache.GetCurrentLicenseContext().GetLicenseSettings().IsDiagnosticsEnabled())
                {
                    LicenseCache.GetCurrentLicenseContext().ReportError(error);
                }
            }
        }

        return ValidationResult.Invalid;
    }

    /// <summary>
    /// While paused, workers created by StartValidation wait for Resume, and the last worker to
    /// finish takes the paused branch in RunValidation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Pause()
    {
        paused = true;
    }

    /// <summary>
    /// Only starts when the profile names a server; otherwise IsBackgroundThreadAlive stays false.
    /// </summary>
    internal void StartBackgroundThread()
    {
        if (GetLicenseProfile().GetServerUrl() != null)
        {
            backgroundThread = new Thread(RunBackgroundReport);
            backgroundThread.Start();
        }
    }

    /// <summary>
    /// Sends the error report to the server under a fixed method name. Any failure is swallowed,
    /// because the thread has no caller to report to.
    /// </summary>
    void RunBackgroundReport()
    {
        try
        {
            string report = SecurityConfig.BuildErrorReport(Formatter.FormatMessage(StringLookup.GetString(1159737239), Array.Empty<object>()), errorLog, this);

            ObservableStringDictionary metadata = new ObservableStringDictionary();
            metadata[StringLookup.GetString(1159737277)] = report;
            metadata[StringLookup.GetString(1159789739)] = StringLookup.GetString(1159777595);

            SendLicenseRequest(StringLookup.GetString(1159737277), GetLicenseProfile().GetServerUrl(), null, null, metadata, true);
        }
        catch
        {
        }

        // Disposes the session afterwards unless workers or observers still hold it.
        if (!HasWorkers() && !HasObservers())
        {
            Dispose();
        }
    }

    /// <summary>
    /// True only while a worker for the component's identifier is in the map; throws for a null
    /// component.
    /// </summary>
    public bool IsValidating(IValidatableComponent component)
    {
        if (component == null)
            throw new ArgumentNullException(StringLookup.GetString(1159737289));
        if (workers == null)
            return false;
        return workers[component.GetIdentifier()] is ValidationWorker;
    }

    /// <summary>
    /// Creates one background STA thread per component identifier but doesn't start it; Resume
    /// starts them all. A second request for the same identifier throws. The session is added once,
    /// under SyncRoot, to the owner's pendingChanges, and the last worker removes it again.
    /// </summary>
    internal void StartValidation(IValidatableComponent component)
    {
        CallerGuard.ThrowIfNull(component, StringLookup.GetString(1159788970));
        if (workers == null)
        {
            workers = new Hashtable();
        }
        ValidationWorker worker = workers[component.GetIdentifier()] as ValidationWorker;
        if (worker == null)
        {
            worker = new ValidationWorker();
            worker.component = component;
            worker.owner = this;
            worker.thread = new Thread(worker.RunValidation);
            worker.thread.IsBackground = true;
            worker.thread.SetApartmentState(ApartmentState.STA);
            workers.Add(component.GetIdentifier(), worker);
            if (component.Owner.pendingChanges == null)
            {
                component.Owner.pendingChanges = new ArrayList();
            }
            lock (LicenseCache.SyncRoot)
            {
                if (!component.Owner.pendingChanges.Contains(this))
                {
                    component.Owner.pendingChanges.Add(this);
                }
            }
        }
        else
        {
            throw new LicensingException(StringLookup.GetString(1159737308));
        }
    }

    /// <summary>
    /// Starts every worker in the map. Thread.Start throws ThreadStateException for a thread
    /// already started, so it must run once per batch of StartValidation calls.
    /// </summary>
    internal void Resume()
    {
        paused = false;
        if (workers == null)
        {
            return;
        }
        lock (this)
        {
            foreach (object entry in workers.Values)
            {
                ((ValidationWorker)entry).thread.Start();
            }
        }
    }

    /// <summary>
    /// timeout is in milliseconds, and -1 means no limit; anything below -1 throws. It sets
    /// cancelRequested, then polls every 10 ms until the map is empty or time runs out. Example: 25
    /// sleeps at 25, 15 and 5 and stops once it reaches -5, about 30 ms in all.
    /// </summary>
    internal void WaitForValidations(int timeout, ExceptionInformation error, IValidatableComponent current)
    {
        if (!CallerGuard.IsCallingAssemblyAllowed())
        {
            return;
        }
        CallerGuard.ThrowIfNull(error, StringLookup.GetString(1159737315));
        if (timeout < -1)
        {
            throw new ArgumentOutOfRangeException(StringLookup.GetString(1159737328), timeout, StringLookup.GetString(1159736843));
        }
        if (workers != null && workers.Count > 0)
        {
            lock (this)
            {
                cancelRequested = true;
            }
            while ((timeout == -1 || timeout > 0) && workers.Count > 0)
            {
                // TryEnter avoids blocking when another thread holds SyncRoot; when it succeeds,
                // every thread waiting on SyncRoot is woken.
                if (Monitor.TryEnter(LicenseCache.SyncRoot))
                {
                    try
                    {
                        Monitor.PulseAll(LicenseCache.SyncRoot);
                    }
                    finally
                    {
                        Monitor.Exit(LicenseCache.SyncRoot);
                    }
                }

                Thread.Sleep(10);
                if (timeout != -1)
                {
                    timeout -= 10;
                    if (timeout <= 0)
                    {
                        break;
                    }
                }
            }

            // Abort any remaining validation threads
            lock (this)
            {
                foreach (ValidationWorker worker in workers.Values)
                {
                    // The current component's worker is skipped because RunValidation passes its
                    // own component here, and aborting its own thread would end its cleanup.
                    if ((object)worker.component != current)
                    {
                        worker.thread.Abort();
                    }
                }
            }
            lock (this)
            {
                workers.Clear();
            }
        }
    }

    internal void AddObserver(global::ValidationWorker observer)
    {
        observers.Add(observer);
    }

    internal void RemoveObserver(global::ValidationWorker observer)
    {
        observers.Remove(observer);
    }

    internal bool IsComponentRegistered(ActivationLicense license)
    {
        return registeredComponents.ContainsItem(license);
    }

    /// <summary>
    /// Hands all registered components to the host's license list, then calls Clear2 on that list.
    /// </summary>
    internal void RegisterWith(ComponentHost host)
    {
        host.GetLicenses().AddRange(registeredComponents);
        host.GetLicenses().Clear2();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public LicenseCheckState ValidateObject(ActivationLicense license)
    {
        return ValidateObject((object)license);
    }

    /// <summary>
    /// A license is Valid only when its user key ends with the Base64 of machineId and the rest,
    /// Base64-decoded, is an RSA signature over its signed XML under the session public key. No key
    /// or a non-license gives Invalid, and a foreign machine gives Mismatch.
    /// </summary>
    internal LicenseCheckState ValidateObject(object target)
    {
        try
        {
            ActivationLicense license = target as ActivationLicense;
            if (license == null || license.GetUserKey() == null || license.GetUserKey().Length == 0)
            {
                return LicenseCheckState.Invalid;
            }
            // Constructing a Guid checks that machineId exists and has exactly 16 bytes. A session
            // without keys throws here and ends up as Invalid in the catch below.
            new Guid(machineId);
            if (!license.GetUserKey().EndsWith(Convert.ToBase64String(machineId)))
            {
                return LicenseCheckState.Mismatch;
            }
            byte[] data = SerializeComponent(license);
            // Sixteen machine-id bytes encode to 24 Base64 characters, which is why exactly 24 are
            // cut off before the signature is decoded.
            byte[] signature = Convert.FromBase64String(license.GetUserKey().Substring(0, license.GetUserKey().Length - 24));
            WriteLog(false, StringLookup.GetString(1159736848), new object[] { ActivationLicense.RemoveMarkedSection(data) });
            RSACryptoServiceProvider provider = CreateRsaProvider(publicKey, true);
            try
            {
                return VerifySignature(provider, data, signature) ? LicenseCheckState.Valid : LicenseCheckState.Invalid;
            }
            finally
            {
                try
                {
                    provider.Dispose();
                }
                catch (Exception ex)
                {
                    if (settings != null && settings.IsDiagnosticsEnabled())
                        ReportError(StringLookup.GetString(1159762817), this, ex, ErrorSeverity.High, Array.Empty<object>());
                }
            }
        }
        catch (Exception ex)
        {
            if (settings != null && settings.IsDiagnosticsEnabled())
            {
                ReportError(StringLookup.GetString(1159762817), this, ex, ErrorSeverity.High, Array.Empty<object>());
            }
            else
            {
                ReportError(StringLookup.GetString(1159736904), this, ex, ErrorSeverity.High, Array.Empty<object>());
            }
            return LicenseCheckState.Invalid;
        }
    }

    /// <summary>
    /// With encrypted set, the blob is first decrypted with sessionKey, and the decrypted copy is
    /// cleared once the provider is built. Without it, the caller's array is used and left as it
    /// is.
    /// </summary>
    RSACryptoServiceProvider CreateRsaProvider(byte[] keyBlob, bool encrypted)
    {
        try
        {
            if (encrypted)
            {
                using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
                {
                    algorithm.IV = new byte[16];
                    algorithm.Key = sessionKey;
                    keyBlob = algorithm.CreateDecryptor().TransformFinalBlock(keyBlob, 0, keyBlob.Length);
                }
            }
            return ArgumentGuard.CreateKeyProvider(keyBlob, this) as RSACryptoServiceProvider;
        }
        finally
        {
            if (encrypted)
            {
                Array.Clear(keyBlob, 0, keyBlob.Length);
            }
        }
    }

    /// <summary>
    /// Hashes data with SHA-1 and checks the signature against that hash. The hash-name argument is
    /// one of two StringLookup strings, chosen by whether the OS major version is at least 5.
    /// </summary>
    static bool VerifySignature(RSACryptoServiceProvider provider, byte[] data, byte[] signature)
    {
        SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
        try
        {
            byte[] hash = sha.ComputeHash(data);
            return provider.VerifyHash(hash, Environment.OSVersion.Version.Major >= 5 ? StringLookup.GetString(1159736948) : StringLookup.GetString(1159736936), signature);
        }
        finally
        {
            sha.Dispose();
        }
    }

    /// <summary>
    /// The first byte of blob is skipped, and the rest must be a signature over the UTF-8 nonce;
    /// otherwise LicensingException. SendLicenseRequestOnce uses it for replies whose first byte is
    /// 255.
    /// </summary>
    public void VerifyKeyBlob(string nonce, byte[] blob)
    {
        byte[] signature = new byte[blob.Length - 1];
        Buffer.BlockCopy(blob, 1, signature, 0, signature.Length);
        RSACryptoServiceProvider provider = CreateRsaProvider(publicKey, true);
        try
        {
            if (!VerifySignature(provider, Encoding.UTF8.GetBytes(nonce), signature))
            {
                throw new LicensingException(StringLookup.GetString(1159736975));
            }
        }
        finally
        {
            try
            {
                provider.Dispose();
            }
            catch (Exception ex)
            {
                if (settings != null && settings.IsDiagnosticsEnabled())
                    ReportError(StringLookup.GetString(1159762817), this, ex, ErrorSeverity.High, Array.Empty<object>());
            }
        }
    }

    /// <summary>
    /// Unlocks the license, then writes it as signed XML, using the decrypted primary key, into a
    /// UTF-8 stream without byte-order mark. The bytes returned are what ValidateObject verifies
    /// and VerifyComponents logs; non-licenses give null.
    /// </summary>
    internal byte[] SerializeComponent(object target)
    {
        ActivationLicense license = target as ActivationLicense;
        if (license == null)
        {
            return null;
        }
        TryUnlockComponent(target);
        MemoryStream stream = new MemoryStream(1024);
        try
        {
            XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding(false));
            writer.WriteStartDocument();
            byte[] key = null;
            try
            {
                SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
                try
                {
                    algorithm.IV = new byte[16];
                    algorithm.Key = sessionKey;
                    key = algorithm.CreateDecryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
                }
                finally
                {
                    if (algorithm != null)
                        algorithm.Dispose();
                }
                license.WriteXml(writer, SaveOptions.Signed, key);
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
    /// A document is unlocked item by item, and the result is true only if all succeed; the loop
    /// keeps going after a failure. A license is given the decrypted primary key through
    /// LoadEncrypted. Exceptions are reported only with diagnostics on and give false.
    /// </summary>
    internal bool TryUnlockComponent(object target)
    {
        LicenseDocument document = target as LicenseDocument;
        if (document != null)
        {
            bool unlocked = true;
            foreach (object item in document.GetItems())
            {
                unlocked &= TryUnlockComponent(item);
            }
            return unlocked;
        }
        ActivationLicense license = target as ActivationLicense;
        if (license == null || sessionKey == null)
        {
            return false;
        }
        try
        {
            if (CallerGuard.IsCallingAssemblyAllowed() && license.IsEncrypted())
            {
                byte[] key = null;
                try
                {
                    SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
                    try
                    {
                        algorithm.IV = new byte[16];
                        algorithm.Key = sessionKey;
                        key = algorithm.CreateDecryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
                    }
                    finally
                    {
                        if (algorithm != null)
                            algorithm.Dispose();
                    }
                    license.LoadEncrypted(key);
                }
                finally
                {
                    if (key != null)
                        Array.Clear(key, 0, key.Length);
                }
            }
            // Returned even when the guard failed or nothing was loaded, so a license that was
            // already decrypted counts as unlocked.
            return !license.IsEncrypted();
        }
        catch (Exception ex)
        {
            if (settings != null && settings.IsDiagnosticsEnabled())
                ReportError(StringLookup.GetString(1159762817), this, ex, ErrorSeverity.High, Array.Empty<object>());
            return false;
        }
    }

    /// <summary>
    /// Works the other way round from TryUnlockComponent: a license that reports not being
    /// encrypted gets the decrypted primary key through SerializeToString. SendLicenseRequestOnce
    /// calls it on each item before saving the document for upload.
    /// </summary>
    internal void UnlockComponent(object target)
    {
        ActivationLicense license = target as ActivationLicense;
        if (license == null)
        {
            return;
        }
        if (CallerGuard.IsCallingAssemblyAllowed() && !license.IsEncrypted())
        {
            byte[] key = null;
            try
            {
                using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
                {
                    algorithm.IV = new byte[16];
                    algorithm.Key = sessionKey;
                    key = algorithm.CreateDecryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
                }
                license.SerializeToString(key);
            }
            finally
            {
                if (key != null)
                    Array.Clear(key, 0, key.Length);
            }
        }
    }

    /// <summary>
    /// Shared decoder behind TryParseCode, TryParseDate and TryValidateCode. It checks the prefix,
    /// undoes a partial reversal, picks the algorithm from the first character and verifies a check
    /// character. It then decodes, unmasks with a seed, the prefix and the optional key, runs the
    /// algorithm's decoder and checks a trailing checksum byte. Any failed step returns null.
    /// </summary>
    byte[] DecodeCode(string code, string key, LicenseInformation validationCode, CodeAlgorithm[] algorithms)
    {
        CallerGuard.ThrowIfNull(code, StringLookup.GetString(1159737001));
        CallerGuard.ThrowIfNull(validationCode, StringLookup.GetString(1159737020));

        // Every decode first waits retryDelay milliseconds, so repeated failures slow down each
        // further attempt.
        Thread.Sleep(retryDelay);

        code = code.Trim();
        if (code.Length < 4)
        {
            return null;
        }
        // A blank key counts as no key; otherwise the key is upper-cased so the XOR mask below
        // doesn't depend on letter case.
        if (key != null)
        {
            key = key.Trim();
            if (key.Length == 0)
            {
                key = null;
            }
            else
            {
                key = key.ToUpper();
            }
        }

        StringBuilder builder = new StringBuilder(code);

        string prefix = validationCode.GetName();
        // For a prefix without a dash, a StringLookup string is removed from the whole code before
        // comparing. For a prefix with a dash it is removed only from what follows the prefix,
        // after the compare.
        if (prefix == null || prefix.IndexOf('-') == -1)
        {
            builder.Replace(StringLookup.GetString(1159788250), string.Empty);
        }
        LogMessage(StringLookup.GetString(1159737014), new object[] { prefix });
        // Case-insensitive comparison of the first prefix.Length characters; codes with another
        // prefix are rejected here.
        if (prefix != null && string.Compare(prefix, 0, builder.ToString(), 0, prefix.Length, true) != 0)
        {
            LogMessage(StringLookup.GetString(1159737050), Array.Empty<object>());
            return null;
        }
        if (prefix != null)
        {
            builder.Remove(0, prefix.Length);
            if (prefix.IndexOf('-') > -1)
            {
                builder.Replace(StringLookup.GetString(1159788250), string.Empty);
            }
        }
        if (builder.Length < 3)
        {
            return null;
        }
        char[] chars = builder.ToString().ToCharArray();
        // Undoes a reversal of the first characters, whose count comes from the last character.
        // For a 12-character body ending in 'z' (122), 122 % 10 = 2 characters are reversed. The
        // length check above keeps the divisor at least 1.
        Array.Reverse(chars, 0, char.ToLower(chars[chars.Length - 1]) % (chars.Length - 2));
        builder.Length = 0;
        builder.Append(chars);

        // A single NotSet entry or an empty array means no restriction: every enum value is then
        // tried in declaration order.
        if (algorithms != null && algorithms.Length == 1 && algorithms[0] == CodeAlgorithm.NotSet
            || algorithms != null && algorithms.Length == 0)
        {
            algorithms = null;
        }

        CodeAlgorithm algorithm = CodeAlgorithm.NotSet;
        string alphabet = null;

        if (algorithms == null || algorithms.Length == 0)
        {
            algorithms = Enum.GetValues(typeof(CodeAlgorithm)) as CodeAlgorithm[];
        }
        foreach (CodeAlgorithm candidate in algorithms)
        {
            switch (candidate)
            {
                case CodeAlgorithm.Simple:
                    alphabet = StringLookup.GetString(1159737061);
                    break;
                case CodeAlgorithm.SerialNumber:
                case CodeAlgorithm.ActivationCode:
                case CodeAlgorithm.Basic:
                case CodeAlgorithm.Advanced:
                    alphabet = validationCode.GetCode();
                    break;
                default:
                    continue;
            }
            if (alphabet == null)
            {
                alphabet = StringLookup.GetString(1159788393);
            }
            // A candidate is chosen when the first character equals the alphabet character at the
            // candidate's enum value. alphabet keeps the last value assigned even if nothing
            // matched, so algorithm can stay NotSet while decoding continues.
            if (alphabet.Length >= (int)candidate && builder[0] == alphabet[(int)candidate])
            {
                algorithm = candidate;
                break;
            }
        }
        LogMessage(StringLookup.GetString(1159737078), new object[] { algorithm, alphabet });
        if (alphabet == null)
        {
            return null;
        }
        builder.Remove(0, 1);
        if (builder.Length == 0)
        {
            return null;
        }
        // The last character is a check character over the decoded bytes; it is removed before
        // decoding.
        char check = builder[builder.Length - 1];
        builder.Length = builder.Length - 1;
        if (builder.Length == 0)
        {
            return null;
        }
        byte[] data = ArgumentGuard.Decode(builder.ToString(), alphabet);
        // The first decoded byte is a seed XOR-ed into every later byte and then dropped; for
        // example, seed 0x0F turns 0x3C into 0x33.
        byte seed = data[0];
        // The checksum selects the expected character modulo alphabet length minus one. With a
        // 33-character alphabet, a checksum of 70 selects index 70 % 32 = 6.
        if (alphabet[ArgumentGuard.Checksum(data) % (alphabet.Length - 1)] != check)
        {
            LogMessage(StringLookup.GetString(1159736620), Array.Empty<object>());
            return null;
        }
        for (int i = 1; i < data.Length; i++)
        {
            data[i] ^= seed;
        }
        byte[] trimmed = new byte[data.Length - 1];
        Array.Copy(data, 1, trimmed, 0, trimmed.Length);
        data = trimmed;
        // The prefix bytes are XOR-ed in cyclically: with a 3-byte prefix, data bytes 0, 1, 2 use
        // prefix bytes 0, 1, 2 and byte 3 starts over at prefix byte 0. The optional key is
        // applied the same way afterwards.
        if (prefix != null)
        {
            byte[] mask = Encoding.UTF8.GetBytes(prefix);
            int m = 0;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= mask[m++];
                if (m == mask.Length)
                    m = 0;
            }
        }
        if (key != null)
        {
            byte[] mask = Encoding.UTF8.GetBytes(key);
            int m = 0;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= mask[m++];
                if (m == mask.Length)
                    m = 0;
            }
        }

        try
        {
            // With NotSet no decoder runs and the unmasked bytes go straight to the checksum test.
            switch (algorithm)
            {
                case CodeAlgorithm.ActivationCode:
                    data = DecodeActivationCode(data, this);
                    break;
                case CodeAlgorithm.Advanced:
                    data = DecodeAdvanced(data, this);
                    break;
                case CodeAlgorithm.Basic:
                    data = DecodeBasic(data, this);
                    break;
                case CodeAlgorithm.Simple:
                    data = DecodeSimple(data, this);
                    break;
                case CodeAlgorithm.SerialNumber:
                    data = DecodeSerialNumber(data, this);
                    break;
            }
        }
        catch (Exception ex)
        {
            LogMessage(StringLookup.GetString(1159736628), new object[] { ex.ToString() });

            if (settings != null && settings.IsDiagnosticsEnabled())
            {
                ReportError(StringLookup.GetString(1159762817), this, ex, ErrorSeverity.High, Array.Empty<object>());
            }
            return null;
        }

        // The last byte must equal the checksum of all bytes before it; the result is everything
        // except that byte.
        byte checkByte = (byte)ArgumentGuard.Checksum(data, 0, data.Length - 1);

        if (data[data.Length - 1] != checkByte)
        {
            LogMessage(StringLookup.GetString(1159736646), Array.Empty<object>());
            return null;
        }
        byte[] result = new byte[data.Length - 1];
        Array.Copy(data, 0, result, 0, result.Length);
        LogMessage(StringLookup.GetString(1159736680), Array.Empty<object>());
        return result;
    }

    /// <summary>
    /// Grows the delay: 0 becomes 1, then +1 per failure up to 60, then +100 per failure until it
    /// reaches at least 65535. After 60 failures in a row the delay is 60 ms; the 61st makes it 160
    /// ms. Always returns false so callers can return it directly.
    /// </summary>
    bool RecordFailure()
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
    /// Resets the delay only when the last failure is more than two minutes old; always returns
    /// true.
    /// </summary>
    bool RecordSuccess()
    {
        if ((DateTime.Now - lastFailure).TotalMinutes > 2)
        {
            retryDelay = 0;
        }
        return true;
    }

    /// <summary>
    /// Payload layout: three value bytes, a checksum byte of those three, then optional extra bytes
    /// returned in info. The value must be within the code's ordinal and limit and sit on its step
    /// grid. With ordinal 100, step 5 and limit 200, the value 135 passes and 137 fails.
    /// </summary>
    public bool TryParseCode(string code, LicenseInformation validationCode, out int value, out byte[] info)
    {
        info = null;
        value = -1;

        LogMessage(StringLookup.GetString(1159736703), new object[] { ActivationLicense.MaskKey(code) });

        if (code == null)
        {
            return false;
        }

        byte[] buffer = DecodeCode(code, null, validationCode, new CodeAlgorithm[] { validationCode.GetAlgorithm() });

        if (buffer == null)
        {
            return RecordFailure();
        }

        if (buffer.Length < 4)
        {
            return RecordFailure();
        }

        // Byte 3 is zeroed before the checksum and before the value is read, so on a little-endian
        // machine ToInt32 yields just the low three bytes.
        byte check = buffer[3];
        buffer[3] = 0;

        if (check != (ArgumentGuard.Checksum(buffer, 0, 3) & 0xFF))
        {
            LogMessage(StringLookup.GetString(1159736729), Array.Empty<object>());
            return RecordFailure();
        }

        if (buffer.Length > 4)
        {
            info = new byte[buffer.Length - 4];
            Array.Copy(buffer, 4, info, 0, info.Length);
        }

        value = BitConverter.ToInt32(buffer, 0);

        // 16777215 is the largest value three bytes can hold.
        if (value > 16777215)
        {
            LogMessage(StringLookup.GetString(1159736761), Array.Empty<object>());
            return RecordFailure();
        }

        if (value < validationCode.GetOrdinal() || value > validationCode.GetLimit())
        {
            LogMessage(StringLookup.GetString(1159736790), Array.Empty<object>());
            return RecordFailure();
        }

        if ((value - validationCode.GetOrdinal()) % validationCode.GetStep() != 0)
        {
            LogMessage(StringLookup.GetString(1159736332), Array.Empty<object>());
            return RecordFailure();
        }

        // Resetting here makes a successful parse clear the delay at once, whatever RecordSuccess
        // decides about the two-minute rule.
        retryDelay = 0;

        LogMessage(StringLookup.GetString(1159736345), Array.Empty<object>());
        return RecordSuccess();
    }

    /// <summary>
    /// Decodes with the owner's stored key and key store. The payload must be exactly 12 bytes: a
    /// 4-byte hash of the component identifier, a 4-byte count and a 4-byte packed date.
    /// </summary>
    public bool TryParseDate(string code, CountHolder holder, out int count, out DateTime date)
    {
        count = 0;
        date = DateTime.MinValue;

        CallerGuard.ThrowIfNull(code, StringLookup.GetString(1159737001));
        CallerGuard.ThrowIfNull(holder, StringLookup.GetString(1159788970));

        LicenseComponent2 component = holder as LicenseComponent2;
        byte[] buffer = DecodeCode(code, component.Owner.GetStoredKey(), component.Owner.GetKeyStore(), new CodeAlgorithm[] { holder.CodeAlgorithm });

        if (buffer == null)
            return RecordFailure();

        if (buffer.Length != 12)
            return RecordFailure();

        // The first four bytes must equal the stable hash of the component identifier, so a code
        // only fits the component it was made for.
        if (ArgumentGuard.StableHash(component.GetIdentifier()) != BitConverter.ToInt32(buffer, 0))
            return RecordFailure();

        count = BitConverter.ToInt32(buffer, 4);

        int packed = BitConverter.ToInt32(buffer, 8);
        // Packed date: the low 10 bits are added to 2000 for the year, bits 10 to 13 give the
        // month and bits 14 and up the day. A day of 3 contributes 3 << 14 = 49152. An impossible
        // combination makes the DateTime constructor throw ArgumentOutOfRangeException.
        DateTime local = new DateTime(2000 + (packed & 1023), packed >> 10 & 15, packed >> 14);
        // Adding back the local-to-UTC difference leaves the same clock value as local, but with
        // DateTimeKind.Utc.
        DateTime universal = local.ToUniversalTime();
        date = universal.AddTicks(local.Ticks - universal.Ticks);

        return RecordSuccess();
    }

    /// <summary>
    /// Also reports each failure, and rejects a date earlier than the current context's issue time,
    /// zeroing count. GetIssueTime throws when the settings' expiry has passed.
    /// </summary>
    public bool TryParseDate(string code, CountHolder holder, out int count)
    {
        DateTime date;
        if (!TryParseDate(code, holder, out count, out date))
        {
            ReportFailure(StringLookup.GetString(1159736361), holder, false, Array.Empty<object>());
            return false;
        }
        if (date != DateTime.MinValue && date < LicenseCache.GetCurrentLicenseContext().GetIssueTime())
        {
            ReportFailure(StringLookup.GetString(1159736398), holder, false, Array.Empty<object>());
            count = 0;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Takes the larger of the two build numbers and XORs bytes 1 to 3 with 0x55, leaving byte 0 as
    /// is. On a little-endian machine 0x102 becomes 02 54 55 55 before encoding with the key
    /// store's alphabet.
    /// </summary>
    public string BuildKeyCode(CountHolder holder)
    {
        byte[] bytes = BitConverter.GetBytes(Math.Max(holder.BuildNumber, holder.BaseBuildNumber));
        byte mask = 0x55;
        bytes[1] ^= mask;
        bytes[2] ^= mask;
        bytes[3] ^= mask;
        return ArgumentGuard.Encode(bytes, holder.Owner.GetKeyStore().GetCode());
    }

    /// <summary>
    /// GetValues fills the bounds and the current value for this session; the range is inclusive at
    /// both ends.
    /// </summary>
    public bool IsOutOfRange(CountHolder holder)
    {
        int low;
        int high;
        int value;
        holder.GetValues(this, out low, out high, out value);
        return value < low || value > high;
    }

    /// <summary>
    /// Tries the owner's stored key first, then no key. The payload needs at least 6 bytes: bytes 0
    /// and 1 hold a checksum of productId (or the record's name), bytes 2 and 3 those bytes XOR-ed
    /// with 255 minus the product id, byte 4 the product id. The packed date starts at byte 5.
    /// </summary>
    public bool TryValidateCode(string code, LicenseItem item, KeyInfo record, string productId, out DateTime registrationDate)
    {
        registrationDate = DateTime.MinValue;
        CallerGuard.ThrowIfNull(code, StringLookup.GetString(1159737001));
        CallerGuard.ThrowIfNull(item, StringLookup.GetString(1159788970));
        CallerGuard.ThrowIfNull(record, StringLookup.GetString(1159788630));

        byte[] buffer = DecodeCode(code, item.Owner.GetStoredKey(), item.Owner.GetKeyStore(), new CodeAlgorithm[] { item.GetCodeAlgorithm() });

        // Retry without the stored key
        if (buffer == null)
        {
            buffer = DecodeCode(code, null, item.Owner.GetKeyStore(), new CodeAlgorithm[] { item.GetCodeAlgorithm() });
        }

        if (buffer == null || buffer.Length < 6)
        {
            return RecordFailure();
        }

        // With a product id of 5, byte 0 = 0x12 requires byte 2 = 0x12 ^ 250 = 0xE8.
        int shift = record.GetProductId();

        if (buffer[2] != (byte)(buffer[0] ^ (255 - shift)))
        {
            return RecordFailure();
        }

        if (buffer[3] != (byte)(buffer[1] ^ (255 - shift)))
        {
            return RecordFailure();
        }

        if (buffer[4] != (byte)shift)
        {
            return RecordFailure();
        }

        if (BitConverter.ToUInt16(buffer, 0) != (ushort)ArgumentGuard.Checksum(Encoding.UTF8.GetBytes(productId == null ? record.GetName() : productId)))
        {
            return RecordFailure();
        }

        // Same packed date layout as in TryParseDate; reading it needs bytes 5 to 8.
        int packed = BitConverter.ToInt32(buffer, 5);
        DateTime local = new DateTime(2000 + (packed & 1023), packed >> 10 & 15, packed >> 14);
        DateTime universal = local.ToUniversalTime();
        registrationDate = universal.AddTicks(local.Ticks - universal.Ticks);
        return RecordSuccess();
    }

    /// <summary>
    /// Builds a 12-byte message: two bytes of a hash of the stored key, two bytes of a hash of the
    /// matched record's key, and eight bytes of issue ticks. The message is encrypted with the
    /// decrypted activation key, framed, encoded with the key store's alphabet, split by dashes and
    /// given the key store's name as prefix.
    /// </summary>
    public string GenerateLicenseKey(LicenseItem item)
    {
        CallerGuard.ThrowIfNull(item, StringLookup.GetString(1159788970));

        int keyHash = ArgumentGuard.ShortHash(item.Owner.GetStoredKey());
        long ticks = issueTicks;
        if (ticks == 0L)
        {
            issueTicks = LicenseCache.GetCurrentLicenseContext().GetIssueTime().Ticks;
            ticks = issueTicks;
        }
        // Without a matched record, the value -1 puts bytes FF FF in the record-hash slot.
        int recordHash = -1;

        if (item.GetMatchedRecord() != null)
        {
            recordHash = ArgumentGuard.ShortHash(item.GetMatchedRecord().GetKey());
        }

        byte[] message = new byte[12];
        Array.Copy(BitConverter.GetBytes(keyHash), 0, message, 0, 2);
        Array.Copy(BitConverter.GetBytes(recordHash), 0, message, 2, 2);
        Array.Copy(BitConverter.GetBytes(ticks), 0, message, 4, 8);

        SymmetricAlgorithm outer = SecurityConfig.CreateSymmetricAlgorithm(false);
        try
        {
            outer.IV = new byte[16];

            SymmetricAlgorithm inner = SecurityConfig.CreateSymmetricAlgorithm(false);
            try
            {
                inner.IV = new byte[16];
                inner.Key = sessionKey;
                outer.Key = inner.CreateDecryptor().TransformFinalBlock(activationKey, 0, activationKey.Length);
            }
            finally
            {
                if (inner != null)
                    inner.Dispose();
            }

            message = outer.CreateEncryptor().TransformFinalBlock(message, 0, message.Length);
        }
        finally
        {
            if (outer != null)
                outer.Dispose();
        }

        // Sized for a leading marker byte, a 16-byte encrypted block and a repeat of the first
        // encrypted byte at the end.
        byte[] buffer = new byte[18];

        buffer[0] = 0x3F;
        Array.Copy(message, 0, buffer, 1, message.Length);
        Array.Copy(message, 0, buffer, 17, 1);
        StringBuilder builder = new StringBuilder(ArgumentGuard.Encode(buffer, item.Owner.GetKeyStore().GetCode(), -1, 0, buffer.Length, true));

        // i starts at 5 and steps by 6 because each inserted dash shifts the rest by one:
        // ABCDEFGHIJ becomes ABCDE-FGHIJ, and fifteen characters give three groups of five.
        for (int i = 5; i < builder.Length; i += 6)
        {
            builder.Insert(i, '-');
        }

        // A dash is inserted between the key store's name and the key only when the name contains
        // none of its own.
        if (item.Owner.GetKeyStore().GetName() != null && item.Owner.GetKeyStore().GetName().IndexOf('-') == -1)
        {
            builder.Insert(0, '-');
        }
        builder.Insert(0, item.Owner.GetKeyStore().GetName());

        // Recorded per item, so a later call for the same item replaces the earlier key.
        IssuedKeys[(LicenseComponent2)item] = builder.ToString();
        return builder.ToString();
    }

    #region License server

    /// <summary>
    /// Offline settings return at once with an offline failure. Otherwise one attempt is made; if
    /// it fails and the component is an IIndexedValue with a positive index, up to that many more
    /// attempts follow, one second apart. The first success wins, otherwise the first failure is
    /// returned.
    /// </summary>
    public FeatureResult SendLicenseRequest(string method, string serverUrl, LicenseComponent2 component, ActivationLicense license, ObservableStringDictionary metadata, bool interactive)
    {
        CallerGuard.ThrowIfNull(method, StringLookup.GetString(1159736403));
        CallerGuard.ThrowIfNull(serverUrl, StringLookup.GetString(1159765021));

        if (GetLicenseSettings().IsOffline())
        {
            FeatureResult offline = new FeatureResult(false, new LicensingException(StringLookup.GetString(1159782410)), null, false);
            offline.SetOffline(true);
            return offline;
        }

        FeatureResult result = SendLicenseRequestOnce(method, serverUrl, component, license, metadata, interactive);
        if (!result.IsSuccess())
        {
            IIndexedValue retries = component as IIndexedValue;
            if (retries == null || retries.GetIndex() <= 0)
            {
                return result;
            }
            for (int i = 0; i < retries.GetIndex(); i++)
            {
                Thread.Sleep(1000);
                FeatureResult retry = SendLicenseRequestOnce(method, serverUrl, component, license, metadata, interactive);
                if (retry.IsSuccess())
                {
                    return retry;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Sends the source license's document, machine data and assembly metadata to the server, then
    /// reads the reply. An empty reply fails, a first byte of 255 marks a signed reply checked
    /// against the nonce, and anything else loads as a new document. Depending on that document,
    /// the session either reactivates with it or unlocks its items.
    /// </summary>
    FeatureResult SendLicenseRequestOnce(string method, string serverUrl, LicenseComponent2 component, ActivationLicense license, ObservableStringDictionary metadata, bool interactive)
    {
        Uri uri = SecurityConfig.ResolveUri(serverUrl, this);

        try
        {
            // The DNS lookup only feeds a log line; any failure, or an empty address list, is
            // ignored.
            IPAddress[] addresses = Dns.GetHostAddresses(new Uri(serverUrl).Host);
            LogMessage(StringLookup.GetString(1159736417), new object[] { addresses[0] });
        }
        catch
        {
        }

        LicenseServerProxy proxy = new LicenseServerProxy();
        if (metadata == null)
        {
            metadata = new ObservableStringDictionary();
        }
        // A machine id already supplied by the caller is kept, and the local one is added under a
        // second key.
        if (metadata[StringLookup.GetString(1159788507)] == null)
        {
            metadata[StringLookup.GetString(1159788507)] = ApplicationInfo.GetCurrent().GetMachineId(false, null);
        }
        else
        {
            metadata[StringLookup.GetString(1159736449)] = ApplicationInfo.GetCurrent().GetMachineId(false, null);
        }
        metadata[StringLookup.GetString(1159736487)] = targetType.FullName;
        metadata[StringLookup.GetString(1159736498)] = targetType.Assembly.FullName;
        metadata[StringLookup.GetString(1159736537)] = targetType.Assembly.GetName().Name;
        metadata[StringLookup.GetString(1159736572)] = targetType.Assembly.GetName().Version.ToString();
        if (GetLicenseSettings().GetExpiry() != DateTime.MinValue)
        {
            metadata[StringLookup.GetString(1159736066)] = GetLicenseSettings().GetExpiry().ToString(StringLookup.GetString(1159736104));
        }
        AssemblyFileVersionAttribute fileVersion = Attribute.GetCustomAttribute(targetType.Assembly, typeof(AssemblyFileVersionAttribute)) as AssemblyFileVersionAttribute;
        if (fileVersion != null)
        {
            metadata[StringLookup.GetString(1159736096)] = fileVersion.Version;
        }
        metadata[StringLookup.GetString(1159736130)] = IsCompromisedB().ToString();
        metadata[StringLookup.GetString(1159736169)] = IsCompromisedA().ToString();
        // Every settings entry is copied with a StringLookup prefix on its key; values that aren't
        // strings become null.
        foreach (DictionaryEntry entry in GetLicenseSettings().GetSettings())
        {
            metadata[StringLookup.GetString(1159736180) + entry.Key?.ToString()] = entry.Value as string;
        }

        proxy.Url = uri.ToString();
        proxy.Proxy = SettingsCache.GetProxy();
        proxy.AllowAutoRedirect = true;
        proxy.Timeout = SettingsCache.GetLimit();
        ServicePointManager.FindServicePoint(proxy.Url, proxy.Proxy).Expect100Continue = false;

        // Fresh for each call. It is sent with the request, and VerifyKeyBlob checks a signed
        // reply against it.
        string nonce = Guid.NewGuid().ToString(StringLookup.GetString(1159766508));
        // With diagnostics on, a transformed copy of the nonce is added to the metadata, and a
        // timeout of exactly 120000 is raised to 600000.
        if (GetLicenseSettings().IsDiagnosticsEnabled())
        {
            byte[] protectedNonce = ArgumentGuard.Transform(Encoding.UTF8.GetBytes(nonce));
            metadata[StringLookup.GetString(1159782507)] = Convert.ToBase64String(protectedNonce);
            if (proxy.Timeout == 120000)
            {
                proxy.Timeout = 600000;
            }
        }

        bool succeeded = true;
        bool needsReactivation = false;
        Exception failure = null;
        LicenseDocument document = null;
        ActivationLicense received = null;

        // Uploads the given license's document, or the component owner's, or the current
        // component's.
        ActivationLicense source = license ?? (component == null ? currentComponent : component.Owner);

        // When both are given, the component must be the one the license finds under the
        // component's identifier.
        if (license != null && component != null && (object)license.GetLicenses().FindByName(component.GetIdentifier()) != component)
        {
            throw new LicensingException(StringLookup.GetString(1159736202));
        }

        // ShouldRetry always returns false, so the continue statements never fire and the loop
        // runs exactly once.
        while (true)
        {
            try
            {
                byte[] payload = null;

                if (source != null)
                {
                    // Items are passed to UnlockComponent before the document is saved into the
                    // request payload.
                    foreach (ActivationLicense item in source.GetDocument().GetItems())
                    {
                        UnlockComponent(item);
                    }
                    MemoryStream stream = new MemoryStream();
                    try
                    {
                        source.GetDocument().SaveStream(stream);
                        payload = stream.ToArray();
                    }
                    finally
                    {
                        if (stream != null)
                            stream.Dispose();
                    }
                }

                byte[] response;
                IValidatableComponent validatable = component as IValidatableComponent;
                // Dispatches synchronously unless the component supports cancelling and the
                // settings field doesn't force synchronous calls.
                if (validatable == null || !validatable.SupportsCancel() || settings.ForceSynchronous())
                {
                    response = proxy.Dispatch(method, payload, source == null ? null : source.GetInstanceId(), component == null ? null : component.GetIdentifier(), source == null ? null : source.GetLicenseKeyOrDefault(), Thread.CurrentThread.CurrentUICulture.ToString(), metadata.ToXmlString(), nonce);
                }
                else
                {
                    IAsyncResult pending = proxy.BeginDispatch(method, payload, source == null ? null : source.GetInstanceId(), component == null ? null : component.GetIdentifier(), source == null ? null : source.GetLicenseKeyOrDefault(), Thread.CurrentThread.CurrentUICulture.Name, metadata.ToXmlString(), nonce, null, null);

                    WaitHandle[] waitHandles = new WaitHandle[] { pending.AsyncWaitHandle };
                    // Polls every 100 ms. Once cancelRequested is set (WaitForValidations sets it)
                    // an unsuccessful result is returned while the pending call is left running.
                    while (!pending.IsCompleted)
                    {
                        WaitHandle.WaitAny(waitHandles, 100, false);
                        if (cancelRequested)
                        {
                            return new FeatureResult(false, null, null, false);
                        }
                    }

                    response = proxy.EndDispatch(pending);
                }

                LogMessage(StringLookup.GetString(1159736249), new object[] { response });

                // An empty reply only marks failure; the generic LicensingException below records
                // it.
                if (response == null || response.Length == 0)
                {
                    succeeded = false;
                }
                else if (response[0] == 255)
                {
                    // Signed error reply
                    LogMessage(StringLookup.GetString(1159736302), Array.Empty<object>());
                    VerifyKeyBlob(nonce, response);
                }
                else
                {
                    LogMessage(StringLookup.GetString(1159736308), Array.Empty<object>());
                    MemoryStream stream = new MemoryStream(response);
                    try
                    {
                        document = new LicenseDocument();
                        document.LoadStream(stream);
                        Track(document);
                    }
                    finally
                    {
                        stream.Dispose();
                    }

                    // A replacement document takes over the source document's location.
                    if (document.GetKind() == DocumentKind.Replacement)
                        document.location = source.GetDocument().GetLocation();

                    // A document without a location is placed beside the source document's file,
                    // named after the source instance id plus a StringLookup extension. A path
                    // starting with a StringLookup prefix loses its first nine characters first.
                    // Without a source location a config-relative path is used.
                    if (document.location == null)
                    {
                        if (source.GetDocument().GetLocation() != null)
                        {
                            string path = source.GetDocument().GetLocation();
                            if (path.StartsWith(StringLookup.GetString(1159783723)))
                            {
                                path = path.Substring(9);
                            }
                            document.location = Path.Combine(Path.GetDirectoryName(path), source.GetInstanceId() + StringLookup.GetString(1159783848));
                        }
                        else
                        {
                            document.location = SecurityConfig.GetConfigRelativePath(source.GetInstanceId() + StringLookup.GetString(1159783848));
                        }
                    }

                    // A reply counts as successful only if it holds at least one item.
                    succeeded = document.GetItems().Count > 0;

                    if (succeeded)
                    {
                        // A StringLookup attribute with a StringLookup value demands reactivation
                        // and is removed so it isn't kept in the document.
                        if (document.GetAttributeMap()[StringLookup.GetString(1159735828)] == StringLookup.GetString(1159758045))
                        {
                            needsReactivation = true;
                            document.GetAttributeMap().Remove(StringLookup.GetString(1159735828));
                        }
                        else if (document.GetIdentifier() != source.GetDocument().GetIdentifier() || document.GetItems()[source.GetInstanceId()] == null)
                        {
                            needsReactivation = true;
                        }
                        else
                        {
                            received = document.GetItems()[source.GetInstanceId()];
                            bool hasBinding = false;
                            bool matchesBinding = false;
                            // The expected binding name is a StringLookup prefix plus the
                            // component identifier, or empty when there is no component.
                            string expected = component == null ? string.Empty : StringLookup.GetString(1159735847) + component.GetIdentifier();
                            foreach (DictionaryEntry entry in received.GetLifetimeItems())
                            {
                                string name = entry.Key as string;
                                // Entries whose first 16 characters match the binding prefix are
                                // bindings. Any binding other than the expected one forces
                                // reactivation, and having bindings of which none matched also
                                // does.
                                if (name != null && string.Compare(name, 0, StringLookup.GetString(1159735881), 0, 16, true) == 0)
                                {
                                    hasBinding = true;
                                    if (string.Compare(expected, name, true) != 0)
                                    {
                                        needsReactivation = true;
                                        break;
                                    }
                                    matchesBinding = true;
                                }
                            }
                            needsReactivation |= hasBinding && !matchesBinding;
                            LogMessage(StringLookup.GetString(1159735890), new object[] { needsReactivation, hasBinding, matchesBinding });
                        }
                        if (received != null)
                        {
                            // The binding entries are removed after checking, so they don't remain
                            // in the received license.
                            received.GetLifetimeItems().RemoveByPrefix(StringLookup.GetString(1159735881));
                        }
                    }
                }

                if (!succeeded)
                {
                    failure = new LicensingException(StringLookup.GetString(1159736975));
                }
            }
            catch (ThreadAbortException)
            {
                // The runtime raises a ThreadAbortException again at the end of this catch block,
                // so an aborted worker doesn't reach the code after the loop.
                succeeded = false;
            }
            catch (WebException ex)
            {
                if (ShouldRetry(ex, interactive, proxy))
                {
                    continue;
                }

                // With diagnostics on, the full exception text becomes the message; otherwise only
                // its Message does.
                if (GetLicenseSettings().IsDiagnosticsEnabled())
                {
                    failure = new LicensingException(ex.ToString(), ex, ErrorSeverity.Normal, Array.Empty<object>());
                }
                else
                {
                    failure = new LicensingException(ex.Message, ex, ErrorSeverity.Normal, Array.Empty<object>());
                }
                succeeded = false;
            }
            catch (Exception ex)
            {
                if (ShouldRetry(ex, interactive, proxy))
                {
                    continue;
                }

                failure = ex;
                succeeded = false;
            }

            break;
        }

        // Reactivation commits the document and applies it with the received item's instance id,
        // or no selection when no item was taken.
        if (needsReactivation)
        {
            if (document != null)
                document.Commit(this, true);
            ApplyDocument(document, received == null ? null : received.GetInstanceId());
        }

        // A server message in the received license's lifetime items is removed from it and printed
        // to the console unless IsCompromisedB holds; console errors are ignored.
        if (received != null && received.GetLifetimeItems()[StringLookup.GetString(1159735955)] != null)
        {
            string serverMessage = received.GetLifetimeItems()[StringLookup.GetString(1159735955)];
            received.GetLifetimeItems().Remove(StringLookup.GetString(1159735955));

            try
            {
                if (!IsCompromisedB())
                {
                    Console.WriteLine(serverMessage);
                }
            }
            catch (Exception) { }
        }

        // Without reactivation, every item of the new document is unlocked so it can be read right
        // away.
        if (!needsReactivation && document != null)
        {
            foreach (ActivationLicense item in document.GetItems())
                TryUnlockComponent(item);
        }

        return new FeatureResult(succeeded, failure, received, needsReactivation);
    }

    /// <summary>
    /// Always returns false. The IsEnvironmentUnsafe call only fills the cached checks and may
    /// create default settings.
    /// </summary>
    bool ShouldRetry(Exception ex, bool interactive, LicenseServerProxy proxy)
    {
        IsEnvironmentUnsafe();
        return false;
    }

    #endregion

    /// <summary>
    /// Records a Low-severity note, unlocks the document, makes it ActiveDocument and selects the
    /// item with instanceId. Its items leave registeredComponents; with no selection, each
    /// decrypted item's ILicensed components are disabled. It commits and returns Retry so the
    /// caller validates again.
    /// </summary>
    public ValidationResult ApplyDocument(LicenseDocument document, string instanceId)
    {
        CallerGuard.ThrowIfNull(document, StringLookup.GetString(1159784447));
        ReportError(StringLookup.GetString(1159735994), currentComponent, null, ErrorSeverity.Low, Array.Empty<object>());
        TryUnlockComponent(document);
        ActiveDocument = document;
        if (instanceId != null)
        {
            SelectedComponent = document.GetItems()[instanceId];
        }
        else
        {
            SelectedComponent = null;
        }
        foreach (ActivationLicense license in document.GetItems())
        {
            registeredComponents.RemoveItem(license);
            if (SelectedComponent == null && !license.IsEncrypted())
            {
                foreach (LicenseComponent2 item in license.GetLicenses().GetAllOfType(typeof(ILicensed), true, false))
                {
                    ((ILicensed)item).SetEnabled(false);
                }
            }
        }
        ActiveDocument.Commit(this, false);
        return ValidationResult.Retry;
    }

    /// <summary>
    /// Makes the license current, which registers and unlocks it, and makes this the ActiveSession.
    /// Child licenses are validated only when the license itself comes back Valid; any other result
    /// is returned as is.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ValidationResult ValidateComponent(ActivationLicense license)
    {
        if (license == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1159736029));
        }
        if (license.GetDocument() == null)
        {
            // The new document is never passed to Track, so Dispose won't dispose it.
            LicenseDocument document = new LicenseDocument();
            document.GetItems().AddItem(license);
        }
        if (license.GetUserKey() == null)
        {
            license.SetUserKey(StringLookup.GetString(1159736016));
        }
        SetCurrentComponent(license);
        ActiveSession = this;
        ValidationResult result = license.ValidateLicense(this);
        if (result != ValidationResult.Valid)
        {
            return result;
        }
        return license.GetLicenses().ValidateAll(this);
    }

    /// <summary>
    /// Returns the first clipboard candidate that TryParseCode accepts for the key store of any
    /// decrypted, activated item of the current document. A CryptographicException ends the search
    /// with null.
    /// </summary>
    public string FindValidKey()
    {
        try
        {
            foreach (string candidate in GetCandidateKeys())
            {
                foreach (ActivationLicense license in GetCurrentComponent().GetDocument().GetItems())
                {
                    int value;
                    byte[] info;
                    if (!license.IsEncrypted() && license.IsActivated() && TryParseCode(candidate, license.GetKeyStore(), out value, out info))
                    {
                        return candidate;
                    }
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
    /// Both arguments are required. The first clipboard candidate that passes TryValidateCode for
    /// the record and product wins; otherwise the result is null.
    /// </summary>
    public string FindKeyForProduct(KeyInfo record, string productId)
    {
        if (record == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1159735561));
        }
        if (productId == null || productId.Length == 0)
        {
            throw new ArgumentNullException(StringLookup.GetString(1159735580));
        }
        try
        {
            foreach (string candidate in GetCandidateKeys())
            {
                DateTime registrationDate;
                if (TryValidateCode(candidate, record.GetSource(), record, productId, out registrationDate))
                {
                    return candidate;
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
    /// Returns the first clipboard candidate that TryParseDate accepts, including the issue-time
    /// check; that overload also reports each candidate that fails.
    /// </summary>
    public string FindKeyForTemplate(CountHolder holder)
    {
        if (holder == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1159735575));
        }
        try
        {
            foreach (string candidate in GetCandidateKeys())
            {
                int count;
                if (TryParseDate(candidate, holder, out count))
                {
                    return candidate;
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
    /// Reads clipboard text in a StringLookup format and keeps one candidate per line containing a
    /// known key-store prefix: the text from the prefix to the first space, tab or quote. Example:
    /// line key: ABC-123 ok with prefix ABC gives ABC-123. An empty list comes back when something
    /// is missing or the clipboard throws ExternalException.
    /// </summary>
    List<string> GetCandidateKeys()
    {
        List<string> keys = new List<string>();
        try
        {
            if (GetCurrentComponent() == null)
            {
                return keys;
            }
            List<string> prefixes = new List<string>();
            foreach (ActivationLicense license in GetCurrentComponent().GetDocument().GetItems())
            {
                if (!license.IsEncrypted() && license.GetKeyStore().GetName() != null)
                {
                    prefixes.Add(license.GetKeyStore().GetName());
                }
            }
            if (prefixes.Count == 0)
            {
                return keys;
            }
            string text = ArgumentGuard.GetClipboardData(StringLookup.GetString(1159735594)) as string;
            if (text == null || text.Length == 0)
            {
                return keys;
            }
            foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string candidate = line.Trim();
                foreach (string prefix in prefixes)
                {
                    int start = candidate.IndexOf(prefix);
                    if (start != -1)
                    {
                        int end = candidate.IndexOfAny(new char[] { ' ', '\t', '\'', '"' }, start);
                        if (end != -1)
                        {
                            // With no terminator and the prefix at position 0, the whole trimmed
                            // line is kept.
                            candidate = candidate.Substring(start, end - start);
                        }
                        else if (start > 0)
                        {
                            candidate = candidate.Substring(start);
                        }
                        keys.Add(candidate);
                        break;
                    }
                }
            }
            return keys;
        }
        catch (ExternalException)
        {
            return keys;
        }
    }

    /// <summary>
    /// On Windows, reads an encoded value from a CurrentUser key, or the LocalMachine key when the
    /// user one lacks it. The value is decoded with a StringLookup alphabet and decrypted with the
    /// primary key. All failures are swallowed, and the temporary key is always cleared.
    /// </summary>
    internal void CheckRegistryTime()
    {
        if (PlatformInfo.IsWindows())
        {
            byte[] key = null;
            byte[] decrypted = null;

            try
            {
                using (new ScopeGuard())
                {
                    string value;
                    using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(StringLookup.GetString(1159762529), false))
                    {
                        RegistryKey registryKey = userKey;
                        if (registryKey == null || registryKey.GetValue(StringLookup.GetString(1159782507)) == null)
                        {
                            registryKey = Registry.LocalMachine.OpenSubKey(StringLookup.GetString(1159762529), false);
                        }

                        if (registryKey == null)
                            return;

                        value = registryKey.GetValue(StringLookup.GetString(1159782507)) as string;

                        if (value == null)
                            return;
                    }

                    SymmetricAlgorithm keyAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
                    try
                    {
                        keyAlgorithm.IV = new byte[16];
                        keyAlgorithm.Key = sessionKey;
                        key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
                    }
                    finally
                    {
                        if (keyAlgorithm != null)
                            keyAlgorithm.Dispose();
                    }

                    SymmetricAlgorithm valueAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false);
                    try
                    {
                        valueAlgorithm.IV = new byte[16];
                        valueAlgorithm.Key = key;
                        byte[] encoded = ArgumentGuard.Decode(value, StringLookup.GetString(1159788393));
                        decrypted = valueAlgorithm.CreateDecryptor().TransformFinalBlock(encoded, 0, encoded.Length);
                    }
                    finally
                    {
                        if (valueAlgorithm != null)
                            valueAlgorithm.Dispose();
                    }

                    // Only an 8-byte result is read, as a tick count in UTC.
                    if (decrypted == null || decrypted.Length != 8)
                        return;

                    // A time still in the future marks the settings as activated; a past time
                    // changes nothing.
                    if (new DateTime(BitConverter.ToInt64(decrypted, 0), DateTimeKind.Utc) > DateTime.UtcNow)
                    {
                        GetLicenseSettings().MarkActivated();
                    }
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
    }

    /// <summary>
    /// Reverses the whole array, then reverses its first (last byte % (length - 2)) bytes, reading
    /// the last byte after the first reversal. Example: 7 2 3 4 5 6 becomes 6 5 4 3 2 7, and 7 % 4
    /// = 3 turns it into 4 5 6 3 2 7.
    /// </summary>
    byte[] DecodeSimple(byte[] data, LicenseSession session)
    {
        Array.Reverse(data);
        Array.Reverse(data, 0, data[data.Length - 1] % (data.Length - 2));
        return data;
    }

    /// <summary>
    /// XORs data with the decrypted primary key, cycling through the key bytes. passes is 1, so the
    /// adjustment of k after the loop never affects the result.
    /// </summary>
    byte[] DecodeBasic(byte[] data, LicenseSession session)
    {
        int k = 0;
        byte[] key;
        using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
        {
            algorithm.IV = new byte[16];
            algorithm.Key = sessionKey;
            key = algorithm.CreateDecryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
        }
        int passes = 1;
        for (int pass = 0; pass < passes; pass++)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= key[k++];
                if (k == key.Length)
                    k = 0;
            }
            if (key.Length % data.Length == 0)
                k++;
        }
        Array.Clear(key, 0, key.Length);
        return data;
    }

    /// <summary>
    /// Decrypts data with the primary key and a zero IV through a CryptoStream; FlushFinalBlock
    /// completes the last block before the bytes are read.
    /// </summary>
    byte[] DecodeAdvanced(byte[] data, LicenseSession session)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
            {
                using (SymmetricAlgorithm keyAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
                {
                    keyAlgorithm.IV = new byte[16];
                    keyAlgorithm.Key = sessionKey;
                    algorithm.Key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(primaryKey, 0, primaryKey.Length);
                }
                algorithm.IV = new byte[16];
                using (CryptoStream crypto = new CryptoStream(stream, algorithm.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                    crypto.Flush();
                    crypto.FlushFinalBlock();
                    stream.Flush();
                    algorithm.Clear();
                    crypto.Clear();
                }
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// XORs data with the decrypted serial key, cycling over all but its last byte, so byte 31 uses
    /// key byte 0 again. Byte 0 and the last byte then form a two-byte seed, and the middle bytes
    /// are XOR-ed with it backwards over ten rounds.
    /// </summary>
    byte[] DecodeSerialNumber(byte[] data, LicenseSession session)
    {
        byte[] key;
        using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
        {
            algorithm.IV = new byte[16];
            algorithm.Key = sessionKey;
            key = algorithm.CreateDecryptor().TransformFinalBlock(serialKey, 0, serialKey.Length);
        }
        for (int i = 0; i < data.Length; i++)
        {
            data[i] ^= key[i % (key.Length - 1)];
        }
        Array.Clear(key, 0, key.Length);

        byte[] seed = new byte[2];
        byte[] result = new byte[data.Length - 3];
        Array.Copy(data, 1, result, 0, result.Length);
        seed[1] = data[0];
        seed[0] = data[data.Length - 1];
        // The second-to-last byte gives the seed index to start from, and 255 means the last seed
        // byte. An index outside the checked range returns the whole XOR-ed array instead of the
        // middle part.
        int index = data[data.Length - 2];
        if (index == 255)
        {
            index = seed.Length - 1;
        }
        if (index < 0 || index > seed.Length)
        {
            return data;
        }
        // Each round walks the result from its end, wrapping the seed index. When the middle
        // length is a multiple of the seed length, the index moves back one extra step before the
        // next round.
        for (int round = 0; round < 10; round++)
        {
            if (index == -1)
            {
                index = seed.Length - 1;
            }
            for (int i = result.Length - 1; i >= 0; i--)
            {
                result[i] ^= seed[index--];
                if (index == -1)
                {
                    index = seed.Length - 1;
                }
            }
            if ((data.Length - 3) % seed.Length == 0)
            {
                index--;
            }
        }
        return result;
    }

    /// <summary>
    /// Decrypts data with the activation key and a zero IV; padding is removed by
    /// TransformFinalBlock.
    /// </summary>
    byte[] DecodeActivationCode(byte[] data, LicenseSession session)
    {
        using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
        {
            using (SymmetricAlgorithm keyAlgorithm = SecurityConfig.CreateSymmetricAlgorithm(false))
            {
                keyAlgorithm.IV = new byte[16];
                keyAlgorithm.Key = sessionKey;
                algorithm.Key = keyAlgorithm.CreateDecryptor().TransformFinalBlock(activationKey, 0, activationKey.Length);
            }
            algorithm.IV = new byte[16];
            return algorithm.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
        }
    }

    #endregion

    /// <summary>
    /// Runs one component's validation on its own thread. It reports a non-Valid result or an
    /// exception to the owning session, then removes itself from the owner's workers. The last
    /// worker to finish wraps up the batch and disposes the session.
    /// </summary>
    sealed class ValidationWorker
    {
        public IValidatableComponent component;
        public Thread thread;
        public LicenseSession owner;

        /// <summary>
        /// Entry point for the worker thread, started by Resume. It doesn't check cancelRequested
        /// itself; cancellation depends on what component.Validate does with the session.
        /// </summary>
        public void RunValidation()
        {
            try
            {
                if (component.Validate(owner) != ValidationResult.Valid)
                {
                    owner.ReportError(StringLookup.GetString(1159779844), component, null, ErrorSeverity.Normal, Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                owner.ReportError(StringLookup.GetString(1159779844), component, ex, ErrorSeverity.High, Array.Empty<object>());
            }
            finally
            {
                bool finished = false;
                ActivationLicense license = component.Owner;
                lock (owner)
                {
                    owner.workers.Remove(component.GetIdentifier());
                    if (owner.workers.Count == 0)
                    {
                        if (!owner.paused)
                        {
                            component.Owner.PersistRecord(owner, false);
                            LicenseCache.RaiseLicenseChange(owner, new ResultEventArgs(owner));
                        }
                        else
                        {
                            LicenseCache.RaiseLicenseUsage(owner, new ResultEventArgs(component.Owner, owner, owner.summaryError));
                            // Not paused: the record is persisted and a license change raised.
                            // Paused: a usage event carries the summary error, then
                            // WaitForValidations runs with the map already empty, so it returns
                            // after its argument checks. It throws when lastValidationError is
                            // null.
                            owner.WaitForValidations(10000, owner.lastValidationError, component);
                        }
                        finished = true;
                    }
                }
                if (finished)
                {
                    // pendingChanges is changed under SyncRoot, as in StartValidation, and the
                    // session is disposed in the same locked section.
                    lock (LicenseCache.SyncRoot)
                    {
                        lock (owner)
                        {
                            license.pendingChanges.Remove(owner);
                            owner.Dispose();
                        }
                    }
                }
            }
        }
    }
}

/*
 * Finds, validates, caches and releases ActivationLicense objects for licensed component types,
 * and delivers license events to registered handlers. A request from GetLicense or one of the
 * public entry points goes through RunValidation, which builds a LicenseSession, and then through
 * RunValidationLocked. That method runs a LicenseValidator delegate under SyncRoot while the
 * session is installed as both the active and the current session. The default validator,
 * ResolveDefaultLicense, tries several license sources in a fixed order, and each candidate must
 * pass SelectLicense, VerifyLicenseFile and AcceptLicense. Accepted licenses are stored in
 * cacheTable under keys built from assembly and type names, and the release and flush methods
 * remove them there before purging. Usage and change events raised with a session are queued to
 * one background thread; the other events run on the caller's thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using ZaltaVex.Licensing.v5;

#pragma warning disable 0067, 0169, 436, 1591

[DebuggerStepThrough()]
internal sealed class LicenseCache : LicenseProvider
{
    /// <summary>
    /// Maps a string key (an optional instance-assembly prefix plus either the target type's full
    /// name or an assembly-wide key) to the ActivationLicense accepted for it; AcceptLicense writes
    /// it and GetCachedLicense, the release methods and the flush methods read or remove it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static Hashtable cacheTable = new Hashtable();
    /// <summary>
    /// Auto-reset signal that wakes FireQueueCallbacks after QueueCallback enqueues work; several
    /// Set calls before the thread wakes collapse into one wake-up, which is why the thread drains
    /// the whole queue each time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static AutoResetEvent queueEvent = new AutoResetEvent(false);
    /// <summary>
    /// Licenses supplied through RegisterTypeLicense, keyed by the type's full name; each list
    /// holds the newest registration first.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static Dictionary<string, List<ActivationLicense>> registeredLicenses = new Dictionary<string, List<ActivationLicense>>();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static ProgressChangedHandler licenseUsageHandlers;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static ProgressChangedHandler licenseChangeHandlers;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static ProgressChangedHandler licenseDisposedHandlers;
    /// <summary>
    /// Created once by EnsureQueueThread together with the thread that drains it; holds
    /// PendingCallback values.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static Queue pendingQueueCalls;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static LicenseErrorHandler licenseErrorHandlers;
    /// <summary>
    /// Guards cacheTable, registeredLicenses creation and resourceCache fills, and serializes the
    /// body of every validation in RunValidationLocked; Monitor is reentrant, so a thread already
    /// inside a validation can take it again.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public static readonly object SyncRoot = new object();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public static readonly object ContextLock = new object();
    /// <summary>
    /// Set once by HandleAppDomainExit and read by IsShutdownStarted; nothing resets it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static bool exitingApp;
    /// <summary>
    /// Keyed by assembly CodeBase: a Hashtable means the embedded license dictionary was read, and
    /// a plain object marks an assembly already known to have no usable dictionary.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] static Hashtable resourceCache = new Hashtable();

    [EditorBrowsable(EditorBrowsableState.Never)]
    public LicenseCache()
    {
    }

    /// <summary>
    /// Runs before any static member is used, so the exit hooks and the callback thread exist
    /// before the first license request.
    /// </summary>
    static LicenseCache()
    {
        // Both process exit and domain unload lead to the same flush, so cached licenses are saved
        // and disposed whichever event the runtime raises.
        AppDomain.CurrentDomain.ProcessExit += new EventHandler(HandleAppDomainExit);
        AppDomain.CurrentDomain.DomainUnload += new EventHandler(HandleAppDomainExit);
        EnsureQueueThread();
    }

    /// <summary>
    /// Lock-free add: it reads the current handler list, builds a combined copy and publishes it
    /// only if no other thread replaced the field in between; otherwise it retries with the fresh
    /// value. The same pattern is used for every handler list below.
    /// </summary>
    public static void AddLicenseUsageHandler(ProgressChangedHandler value)
    {
        ProgressChangedHandler tryAddLogger;
        ProgressChangedHandler newLoggerList;

        do
        {
            tryAddLogger = licenseUsageHandlers;
            newLoggerList = (ProgressChangedHandler)Delegate.Combine(tryAddLogger, value);
        }
        while (Interlocked.CompareExchange(ref licenseUsageHandlers, newLoggerList, tryAddLogger) != tryAddLogger);
    }

    /// <summary>
    /// Delegate.Remove returns the list unchanged when the handler is absent and null when the last
    /// handler is removed, so after removals licenseUsageHandlers may be null again and raisers
    /// check for that.
    /// </summary>
    public static void RemoveLicenseUsageHandler(ProgressChangedHandler value)
    {
        ProgressChangedHandler tryRemoveLogger;
        ProgressChangedHandler tryUpdateLoggers;

        do
        {
            tryRemoveLogger = licenseUsageHandlers;
            tryUpdateLoggers = (ProgressChangedHandler)Delegate.Remove(tryRemoveLogger, value);
        }
        while (Interlocked.CompareExchange(ref licenseUsageHandlers, tryUpdateLoggers, tryRemoveLogger) != tryRemoveLogger);
    }

    /// <summary>
    /// With a session the call is queued and runs later on the callback thread, using the handler
    /// list as it stood at queue time; without a session the handlers run synchronously on the
    /// caller's thread with a null sender.
    /// </summary>
    public static void RaiseLicenseUsage(LicenseSession context, ResultEventArgs arg)
    {
        if (LicenseCache.licenseUsageHandlers != null)
        {
            if (context != null)
            {
                // The params array receives the two trailing values, so the queued Arguments are
                // [null, arg], a null sender followed by the event data, which matches what
                // DynamicInvoke passes to each handler.
                QueueCallback(new LicenseCache.PendingCallback(context, LicenseCache.licenseUsageHandlers, null, arg));
                return;
            }
            LicenseCache.licenseUsageHandlers(null, arg);
        }
    }

    /// <summary>
    /// Refuses new work once more than 1024 callbacks are waiting: with 1024 queued the next one is
    /// still accepted, so the queue tops out at 1025 entries and every later call throws
    /// LicensingException until the thread drains it.
    /// </summary>
    static void QueueCallback(LicenseCache.PendingCallback task)
    {
        EnsureQueueThread();
        if (pendingQueueCalls.Count > 1024)
        {
            throw new LicensingException(StringLookup.GetString(1159735296));
        }
        pendingQueueCalls.Enqueue(task);
        queueEvent.Set();
    }

    /// <summary>
    /// Double-checked creation: the unlocked test keeps the common path cheap, and the test
    /// repeated inside SyncRoot makes sure only one queue and one draining thread are ever created
    /// even when two threads race here.
    /// </summary>
    static void EnsureQueueThread()
    {
        if (pendingQueueCalls == null)
        {
            lock (SyncRoot)
            {
                if (pendingQueueCalls == null)
                {
                    pendingQueueCalls = new Queue();
                    Thread thread = new Thread(new ThreadStart(FireQueueCallbacks));
                    thread.IsBackground = true;       // ensure that thread doesn't prevent application exit
                    thread.Start();
                }
            }
        }
    }

    public static void AddLicenseChangeHandler(ProgressChangedHandler value)
    {
        ProgressChangedHandler tryAddLogger;
        ProgressChangedHandler newLoggerList;

        do
        {
            tryAddLogger = licenseChangeHandlers;
            newLoggerList = (ProgressChangedHandler)Delegate.Combine(tryAddLogger, value);
        }
        while (Interlocked.CompareExchange(ref licenseChangeHandlers, newLoggerList, tryAddLogger) != tryAddLogger);
    }

    public static void RemoveLicenseChangeHandler(ProgressChangedHandler value)
    {
        ProgressChangedHandler tryRemoveLogger;
        ProgressChangedHandler tryUpdateLoggers;

        do
        {
            tryRemoveLogger = licenseChangeHandlers;
            tryUpdateLoggers = (ProgressChangedHandler)Delegate.Remove(tryRemoveLogger, value);
        }
        while (Interlocked.CompareExchange(ref licenseChangeHandlers, tryUpdateLoggers, tryRemoveLogger) != tryRemoveLogger);
    }

    /// <summary>
    /// Same queued-or-direct dispatch as RaiseLicenseUsage, but for the change handler list.
    /// </summary>
    internal static void RaiseLicenseChange(LicenseSession context, ResultEventArgs arg)
    {
        if (LicenseCache.licenseChangeHandlers != null)
        {
            if (context != null)
            {
                QueueCallback(new LicenseCache.PendingCallback(context, LicenseCache.licenseChangeHandlers, null, arg));
                return;
            }
            LicenseCache.licenseChangeHandlers(null, arg);
        }
    }

    public static void AddLicenseDisposedHandler(ProgressChangedHandler value)
    {
        ProgressChangedHandler tryAddLogger;
        ProgressChangedHandler newLoggerList;

        do
        {
            tryAddLogger = licenseDisposedHandlers;
            newLoggerList = (ProgressChangedHandler)Delegate.Combine(tryAddLogger, value);
        }
        while (Interlocked.CompareExchange(ref licenseDisposedHandlers, newLoggerList, tryAddLogger) != tryAddLogger);
    }

    public static void RemoveLicenseDisposedHandler(ProgressChangedHandler value)
    {
        ProgressChangedHandler tryRemoveLogger;
        ProgressChangedHandler tryUpdateLoggers;

        do
        {
            tryRemoveLogger = licenseDisposedHandlers;
            tryUpdateLoggers = (ProgressChangedHandler)Delegate.Remove(tryRemoveLogger, value);
        }
        while (Interlocked.CompareExchange(ref licenseDisposedHandlers, tryUpdateLoggers, tryRemoveLogger) != tryRemoveLogger);
    }

    /// <summary>
    /// Disposed and error events never go through the queue; their handlers run synchronously on
    /// whatever thread raises them.
    /// </summary>
    internal static void RaiseLicenseDisposed(ResultEventArgs arg)
    {
        if (LicenseCache.licenseDisposedHandlers != null)
        {
            LicenseCache.licenseDisposedHandlers(null, arg);
        }
    }

    /// <summary>
    /// Endless loop on the background thread: it waits for a signal, then dequeues and invokes
    /// callbacks until the queue is empty. For a multicast delegate, Target is the target of its
    /// last handler, so a list whose last handler is a static method is not invoked at all.
    /// </summary>
    static void FireQueueCallbacks()
    {
        while (true)
        {
            queueEvent.WaitOne(-1, false);
            while (pendingQueueCalls.Count > 0)
            {
                PendingCallback task = (LicenseCache.PendingCallback)pendingQueueCalls.Dequeue();
                if (task.Callback != null && task.Callback.Target != null)
                {
                    try
                    {
                        // DynamicInvoke wraps an exception thrown by a handler in
                        // TargetInvocationException, which is dropped here so one failing handler
                        // does not stop later callbacks; an exception of any other type escapes
                        // the loop.
                        task.Callback.DynamicInvoke(task.Arguments);
                    }
                    catch (TargetInvocationException)
                    {
                    }
                }
            }
        }
    }

    public static void AddLicenseErrorHandler(LicenseErrorHandler value)
    {
        LicenseErrorHandler addLoggerList;
        LicenseErrorHandler combinedList;

        do
        {
            addLoggerList = licenseErrorHandlers;
            combinedList = (LicenseErrorHandler)Delegate.Combine(addLoggerList, value);
        }
        while (Interlocked.CompareExchange(ref licenseErrorHandlers, combinedList, addLoggerList) != addLoggerList);
    }

    public static void RemoveLicenseErrorHandler(LicenseErrorHandler value)
    {
        LicenseErrorHandler removeLoggerList;
        LicenseErrorHandler combinedList;

        do
        {
            removeLoggerList = licenseErrorHandlers;
            combinedList = (LicenseErrorHandler)Delegate.Remove(removeLoggerList, value);
        }
        while (Interlocked.CompareExchange(ref licenseErrorHandlers, combinedList, removeLoggerList) != removeLoggerList);
    }

    internal static void RaiseLicenseError(PayloadEventArgs arg)
    {
        if (LicenseCache.licenseErrorHandlers != null)
        {
            LicenseCache.licenseErrorHandlers(null, arg);
        }
    }

    /// <summary>
    /// Marks shutdown before flushing so code that checks IsShutdownStarted during the flush
    /// already sees true.
    /// </summary>
    static void HandleAppDomainExit(object sender, EventArgs e)
    {
        exitingApp = true;
        FlushLicenseCache();
    }

    /// <summary>
    /// Reports whether at least one usage handler can still receive events. A static handler (null
    /// Target) counts if it has a method; a handler whose target is a WeakReference counts only
    /// while the referenced object is alive and non-null; any other non-null target counts.
    /// </summary>
    public static bool HasActiveUsageHandlers()
    {
        if (licenseUsageHandlers == null)
            return false;

        foreach (Delegate handler in licenseUsageHandlers.GetInvocationList())
        {
            if (handler.Target == null)
            {
                if (handler.Method != null)
                    return true;
            }
            else
            {
                object target = handler.Target;
                WeakReference weakTarget = target as WeakReference;
                if (weakTarget != null)
                {
                    if (!weakTarget.IsAlive)
                        continue;
                    target = weakTarget.Target;
                }
                if (target != null)
                    return true;
            }
        }
        return false;
    }

    public static LicenseSession GetCurrentLicenseContext()
    {
        return LicenseSession.ActiveSession;
    }

    public static bool IsShutdownStarted()
    {
        return exitingApp;
    }

    /// <summary>
    /// StackTrace(1, false) skips this frame and collects no file information; the trace becomes
    /// the session's creation trace, which GetEmbeddedLicense walks to find the calling assembly.
    /// </summary>
    [DebuggerStepThrough]
    public static ActivationLicense RequestLicense(Object instance, Type type, ActivationState2 state)
    {
        return RequestLicense(instance, type, state, null, new StackTrace(1, false));
    }

    [DebuggerStepThrough]
    private static ActivationLicense RequestLicense(Object instance, Type type, ActivationState2 state,
        LicenseContext runtimeContext, StackTrace stackTrace)
    {
        return RunValidation(instance, type, state, runtimeContext, stackTrace, new LicenseValidator(ResolveDefaultLicense), null);
    }

    /// <summary>
    /// Default validator: tries license sources in this order and stops at the first accepted
    /// license: the cache, the license document held by the session settings, licenses registered
    /// per type, a dictionary embedded in the calling assembly, license files in the search
    /// folders, a license embedded for the target type, and finally the licenses set aside in
    /// badLicenses. A locked session ends the search early with whatever has been found.
    /// </summary>
    private static ActivationLicense ResolveDefaultLicense(LicenseSession context, Object[] extraArgs)
    {
        ActivationLicense result = null;
        ArrayList badLicenses = new ArrayList();

        // The cache is consulted only when the settings do not report IsCachedMode; AcceptLicense
        // uses the same condition when deciding whether to store a result.
        if (!context.GetLicenseSettings().IsCachedMode())
            result = GetCachedLicense(context);
        if (result != null || context.IsLocked())
            return result;

        if (context.GetLicenseSettings().GetLicense() != null)
        {
            // Licenses that SelectLicense set aside in badLicenses on this first pass get one more
            // try below with deferTrials set and no list, so they are verified rather than put
            // aside again.
            result = AcceptLicense(context, SelectLicense(context,
                context.GetLicenseSettings().GetLicense().GetItems(), false, badLicenses));

            if (result == null && badLicenses.Count > 0)
                result = AcceptLicense(context, SelectLicense(context, badLicenses, true, null));
        }
        if (result != null || context.IsLocked())
            return result;

        // When the settings require validation, none of the remaining sources is searched: only an
        // error is reported and the method returns null.
        if (context.GetLicenseSettings().RequiresValidation())
        {
            context.ReportError(StringLookup.GetString(1159735339), null, null, ErrorSeverity.Low,
                new object[] { Formatter.FormatMessage(StringLookup.GetString(1159784041), new object[0]) });
        }
        else
        {
            if (result == null)
                result = AcceptLicense(context, GetRegisteredLicense(context, badLicenses));

            if (result == null)
                result = AcceptLicense(context, GetEmbeddedLicense(context, badLicenses));

            if (result == null)
            {
                foreach (string folder in GetSearchFolders(context))
                {
                    EntryCollection2 licenseFiles = null;
                    // A folder that cannot be listed is reported with its exception and skipped;
                    // an existing folder with no license files is reported separately, and both
                    // cases move on to the next folder.
                    try { licenseFiles = GetLicenseFiles(folder); }
                    catch (Exception licenseFileException)
                    {
                        context.ReportError(StringLookup.GetString(1159735347), folder, licenseFileException,
                            ErrorSeverity.NotSet, new object[] { folder });
                        continue;
                    }
                    if (licenseFiles.Count == 0)
                    {
                        context.ReportError(StringLookup.GetString(1159735339), folder, null, ErrorSeverity.NotSet,
                            new object[] { folder });
                        continue;
                    }
                    foreach (string licenseFileName in licenseFiles)
                    {
                        // Each file gets its own document; on success the document stays with the
                        // returned license, and on failure it is disposed in the catch block.
                        LicenseDocument selectedDocument = null;
                        try
                        {
                            selectedDocument = new LicenseDocument(licenseFileName);
                            result = AcceptLicense(context, SelectLicense(context,
                                selectedDocument.GetItems(), false, badLicenses));
                            if (result != null)
                                break;
                        }
                        catch (Exception exc)
                        {
                            bool badSignature = false;
                            bool skipped = false;
                            Exception innerException;
                            // Walks the whole inner-exception chain and compares each
                            // LicensingException's raw message with two known messages to classify
                            // the failure: skipped is reported at Low severity without the
                            // exception, badSignature at Low with it, and any other failure at
                            // NotSet with it.
                            for (innerException = exc.InnerException; innerException != null;
                                innerException = innerException.InnerException)
                            {
                                LicensingException licensingException = innerException as LicensingException;
                                if (licensingException != null)
                                {
                                    if (licensingException.GetRawMessage() == StringLookup.GetString(1159774918))
                                        badSignature = true;
                                    else if (licensingException.GetRawMessage() == StringLookup.GetString(1159775626))
                                        skipped = true;
                                }
                            }
                            if (skipped)
                            {
                                context.ReportError(StringLookup.GetString(1159735381), licenseFileName, null,
                                    ErrorSeverity.Low, new object[] { licenseFileName });
                            }
                            else if (badSignature)
                            {
                                context.ReportError(StringLookup.GetString(1159735392), licenseFileName, exc,
                                    ErrorSeverity.Low, new object[] { licenseFileName });
                            }
                            else
                            {
                                context.ReportError(StringLookup.GetString(1159735392), licenseFileName, exc,
                                    ErrorSeverity.NotSet, new object[] { licenseFileName });
                            }
                            if (selectedDocument != null)
                                selectedDocument.Dispose();
                        }
                    }
                    // A license found in one file also ends the folder loop, so later folders are
                    // never opened.
                    if (result != null)
                        break;
                }
            }

            if (result == null)
            {
                try
                {
                    // Falls back to the license resource of the target type itself; a missing
                    // resource is reported at Low severity, while an exception while loading it is
                    // reported at High severity.
                    LicenseDocument typeDocument = LoadTypeLicense(context.GetTargetType());
                    if (typeDocument != null)
                        result = AcceptLicense(context,
                            SelectLicense(context, typeDocument.GetItems(), false, badLicenses));
                    else
                        context.ReportError(StringLookup.GetString(1159735339), null, null, ErrorSeverity.Low,
                            new object[] { Formatter.FormatMessage(StringLookup.GetString(1159784041), new object[0]) });
                }
                catch (Exception exc)
                {
                    context.ReportError(StringLookup.GetString(1159735339), null, exc, ErrorSeverity.High,
                        new object[] { Formatter.FormatMessage(StringLookup.GetString(1159784041), new object[0]) });
                }
            }

            // Last resort: candidates set aside earlier in this call are retried with deferTrials
            // set, and because no list is passed they cannot be set aside again.
            if (result == null)
                result = AcceptLicense(context, SelectLicense(context, badLicenses, true, null));
            if (result != null)
                return result;
        }

        return null;
    }

    /// <summary>
    /// Needs an instance or a type. An existing LicenseSession passed as the context is reused as
    /// is; otherwise a new session wraps the given context, or LicenseManager.CurrentContext when
    /// none is given.
    /// </summary>
    private static ActivationLicense RunValidation(Object instance, Type type, ActivationState2 state,
        LicenseContext runtimeContext, StackTrace stackTrace, LicenseValidator validator, object[] args)
    {
        if (instance == null && type == null)
            throw new ArgumentNullException(StringLookup.GetString(1159735424));

        LicenseSession session = runtimeContext as LicenseSession;
        if (session == null)
            session = new LicenseSession(runtimeContext ?? LicenseManager.CurrentContext, type, instance, state, stackTrace);

        // The handle named after the session's encoded public key is disposed when the using block
        // ends, after RunValidationLocked returns or throws.
        using (AcquireContextMutex(session.GetEncodedPublicKey()))
        {
            return RunValidationLocked(session, instance, type, state, runtimeContext, stackTrace, validator, args);
        }
    }

    /// <summary>
    /// Builds a system-wide semaphore name from the key's hash code, opens an existing semaphore
    /// with that name, or creates one with count 1 of 1 and an access rule that grants Modify and
    /// Synchronize to the world SID so processes under other accounts can open it too. If another
    /// process creates the same name first, the constructor opens that one, so createdNew is not
    /// needed.
    /// </summary>
    internal static IDisposable AcquireContextMutex(string key)
    {
        string name = string.Format(StringLookup.GetString(1159735451), key.GetHashCode());
        Semaphore semaphore = null;
        Semaphore.TryOpenExisting(name, SemaphoreRights.Modify | SemaphoreRights.Synchronize, out semaphore);
        if (semaphore == null)
        {
            SemaphoreSecurity security = new SemaphoreSecurity();
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            security.SetAccessRule(new SemaphoreAccessRule(everyone, SemaphoreRights.Modify | SemaphoreRights.Synchronize,
                AccessControlType.Allow));
            bool createdNew;
            semaphore = new Semaphore(1, 1, name, out createdNew, security);
        }
        return semaphore;
    }

    private static ActivationLicense RunValidationLocked(LicenseSession session, Object instance, Type type,
        ActivationState2 state, LicenseContext runtimeContext, StackTrace stackTrace, LicenseValidator validator, object[] args)
    {
        ActivationLicense result;

        // On a thread that is not STA, unless the process is non-interactive or the reserved flag
        // is set, the whole call is handed to a LicenseValidationWorker: it runs RunValidation
        // again from its own Execute, this thread waits for it, then rethrows its exception or
        // returns its result.
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA && !SecurityConfig.IsNonInteractive() &&
            !SecurityConfig.IsReservedFlag())
        {
            LicenseValidationWorker worker = new LicenseValidationWorker(instance, type, state, runtimeContext, stackTrace, validator, args);
            worker.RunAndWait();
            if (worker.GetFailure() != null)
                throw worker.GetFailure();
            return worker.GetResult();
        }

        lock (SyncRoot)
        {
            result = null;
            LicenseSession previousActiveSession = null;
            LicenseSession previousCurrentSession = null;
            try
            {
                // Lock is called on the caller-supplied state before validation, so a single
                // ActivationState2 cannot be used for a second request.
                if (state != null)
                    state.Lock();
                // The previous active and current sessions are saved here and restored in the
                // finally block, so a validation nested inside another one leaves its caller's
                // session in place when it ends.
                previousActiveSession = LicenseSession.ActiveSession;
                LicenseSession.ActiveSession = session;
                previousCurrentSession = LicenseSession.GetCurrentSession();
                LicenseSession.SetCurrentSession(session);
                // Passes whether any error handler is registered at this moment; handlers added
                // later do not change this session.
                session.MarkFactoryCreated(licenseErrorHandlers != null);
                session.CheckRegistryTime();
                result = validator(session, args);
            }
            catch (Exception exc)
            {
                // Any exception from the validator becomes a High severity session error and a
                // null result, so the null-result handling in the finally block applies to
                // failures too.
                result = null;
                if (session != null)
                {
                    session.GetLicenseSettings().GetHost();
                    session.ReportError(StringLookup.GetString(1159762817), null, exc, ErrorSeverity.High, new object[0]);
                }
                else
                    throw;
            }
            finally
            {
                if (session != null)
                {
                    // With no license the session may start its background work (any failure there
                    // is ignored), and a non-silent, active session in an unsafe environment
                    // throws ComponentHost when the state allows offline use.
                    if (result == null)
                    {
                        if (session.IsLocked())
                            session.ReportError(StringLookup.GetString(1159735456), null, null, ErrorSeverity.Low, new object[0]);
                        try
                        {
                            session.StartBackgroundThread();
                        }
                        catch
                        {
                        }
                        if (!session.IsSilent() && session.GetLicenseSettings().IsActive() && session.IsEnvironmentUnsafe() &&
                            state != null && state.AllowOffline)
                            throw new ComponentHost(session);
                    }
                    // An activated license outside design mode prints a notice: in yellow when a
                    // console cursor is available (the previous colour is restored), else as plain
                    // text unless the process is non-interactive or a debugger is attached. The
                    // trailing null selects the format overload of WriteLine.
                    if (session.GetLicenseSettings().IsActivated() && !session.GetLicenseSettings().IsDesignMode())
                    {
                        if (SecurityConfig.HasConsoleCursor())
                        {
                            ConsoleColor oldColor = Console.ForegroundColor;
                            Console.ForegroundColor = ConsoleColor.Yellow;
                            Console.WriteLine(Formatter.FormatMessage(StringLookup.GetString(1159735503), new object[0]));
                            Console.ForegroundColor = oldColor;
                        }
                        else if (!SecurityConfig.IsNonInteractive() && !Debugger.IsAttached)
                        {
                            Console.WriteLine(Formatter.FormatMessage(StringLookup.GetString(1159735503), new object[0]), null);
                        }
                    }
                    // The state's error reporter gets a report built from the session's error log;
                    // exceptions from the reporter and from VerifyComponents are swallowed so they
                    // cannot replace the result or the error already in flight.
                    try
                    {
                        if (state != null && state.GetErrorReporter() != null)
                            state.GetErrorReporter()(session, SecurityConfig.BuildErrorReport(null, session.GetErrorLog(), session));
                    }
                    catch
                    {
                    }
                    try
                    {
                        session.VerifyComponents();
                    }
                    catch
                    {
                    }
                }
                LicenseSession.ActiveSession = previousActiveSession;
                LicenseSession.SetCurrentSession(previousCurrentSession);
                // A session holding a last message always throws here, even with a license; a null
                // result throws only when the session was never marked ready, which is how
                // ActivateComponentLicense and ValidateActivation avoid it by setting IsReady.
                if (session.HasLastMessage() || result == null && session != null && !session.IsReady)
                    throw new ComponentHost(session);
            }
            return result;
        }
    }

    /// <summary>
    /// Runs the component activation through the normal validation pipeline, passing the component
    /// and key as the validator's arguments; the session, when given, is reused as the validation
    /// context.
    /// </summary>
    public static ActivationLicense RequestComponentLicense(ILicensed component, string key, object instance, Type type,
        ActivationState2 state, LicenseSession session)
    {
        if (component == null)
            throw new ArgumentNullException(StringLookup.GetString(1159735506));

        return RunValidation(instance, type, state, session, new StackTrace(1, false),
            new LicenseValidator(ActivateComponentLicense), new object[] { component, key });
    }

    /// <summary>
    /// Unlocks every item of the document owning the component's license, switches the settings to
    /// inactive and marks the session ready. Properties of the license are copied into the settings
    /// only when the settings hold none, and existing keys are never overwritten. It always returns
    /// null; IsReady keeps the final null check in RunValidationLocked from throwing.
    /// </summary>
    private static ActivationLicense ActivateComponentLicense(LicenseSession session, object[] args)
    {
        ILicensed component = args[0] as ILicensed;
        ActivationLicense license = ((LicenseComponent2)component).Owner;
        foreach (ActivationLicense item in license.GetDocument().GetItems())
        {
            session.TryUnlockComponent(item);
        }
        session.GetLicenseSettings().SetActive(false);
        session.IsReady = true;
        session.SetCurrentComponent(license);
        if (session.GetLicenseSettings().GetProperties().Count == 0)
        {
            foreach (DictionaryEntry entry in license.GetProperties())
            {
                if (!session.GetLicenseSettings().GetProperties().ContainsKey(entry.Key as string))
                    session.GetLicenseSettings().GetProperties()[entry.Key as string] = entry.Value as string;
            }
        }
        return null;
    }

    /// <summary>
    /// Like ValidateLicense but also returns the keys the session issued during validation; errors
    /// is an empty array when validation produced no keys or failed.
    /// </summary>
    public static bool ValidateLicenseWithErrors(ActivationLicense license, object instance, Type type, ActivationState2 state,
        out string[] errors)
    {
        List<string> keys = new List<string>();
        license = RunValidation(instance, type, state, null, new StackTrace(1, false),
            new LicenseValidator(ValidateActivation), new object[] { license, keys });
        errors = keys.ToArray();
        LicenseSession.WriteLog(StringLookup.GetString(1159735525), new object[] { errors, ActivationLicense.MaskKey(license) });
        return license != null;
    }

    /// <summary>
    /// Returns true only when ValidateActivation hands back the license; the log entry masks the
    /// key, and a null license is passed to MaskKey when validation fails.
    /// </summary>
    public static bool ValidateLicense(ActivationLicense license, object instance, Type type, ActivationState2 state)
    {
        List<string> keys = new List<string>();
        license = RunValidation(instance, type, state, null, new StackTrace(1, false),
            new LicenseValidator(ValidateActivation), new object[] { license, keys });
        LicenseSession.WriteLog(StringLookup.GetString(1159735059), new object[] { ActivationLicense.MaskKey(license) });
        return license != null;
    }

    /// <summary>
    /// Validates and commits an activated license. It returns null when the license holds no
    /// LicenseItem components, when none of them is both active and has activated records, or when
    /// any such item fails a commit stage. On success the license is deactivated, its files are
    /// deleted, its cached copies are released and the issued keys are appended to the caller's
    /// list.
    /// </summary>
    private static ActivationLicense ValidateActivation(LicenseSession session, object[] args)
    {
        session.IsReady = true;
        session.GetLicenseSettings().SetActive(false);
        ActivationLicense license = args[0] as ActivationLicense;
        LicenseSession.WriteLog(true, StringLookup.GetString(1159735109),
            new object[] { ActivationLicense.MaskKey(license), license.GetDocument().GetLocation() });
        List<string> keys = args[1] as List<string>;
        LicenseComponent2[] items = license.GetLicenses().GetAllOfType(typeof(LicenseItem), true);
        if (items == null || items.Length == 0)
            return null;

        bool activated = false;
        foreach (LicenseItem item in items)
        {
            activated |= item.HasActivatedRecords() && item.GetIsActive();
        }
        session.LogMessage(StringLookup.GetString(1159735165), new object[] { activated });
        if (!activated)
            return null;

        session.SetCurrentComponent(license);
        // In an unsafe environment each item is only logged and the commit passes are skipped;
        // control still continues to the deactivation steps below.
        if (session.IsEnvironmentUnsafe())
        {
            foreach (LicenseItem item in items)
            {
                session.LogMessage(StringLookup.GetString(1159735209), new object[] { item });
            }
        }
        else
        {
            // Two passes over the same items: pass 0 runs every eligible item at CheckPermission
            // and pass 1 at Commit. Any non-Valid result returns null at once, so no item reaches
            // the Commit stage unless every eligible item passed the permission check.
            PermissionStage stage = PermissionStage.CheckPermission;
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (LicenseItem item in items)
                {
                    if (item.HasActivatedRecords() && item.GetIsActive())
                    {
                        session.LogMessage(StringLookup.GetString(1159735240), new object[] { item, stage });
                        if (item.Commit(session, true, stage) != ValidationResult.Valid)
                        {
                            session.LogMessage(StringLookup.GetString(1159735273), new object[0]);
                            return null;
                        }
                    }
                }
                stage = PermissionStage.Commit;
            }
        }
        license.Deactivate(false);
        license.GetDocument().DeleteFiles(true, true);
        ReleaseLicense(license);
        keys.AddRange(session.IssuedKeys.Values);
        session.LogMessage(StringLookup.GetString(1159734790), new object[0]);
        return license;
    }

    /// <summary>
    /// Final gate for a candidate: it must pass CheckLicense, then it is stored in cacheTable
    /// (unless the settings report IsCachedMode), its key is saved at design time, and its document
    /// is unlocked for the session.
    /// </summary>
    static ActivationLicense AcceptLicense(LicenseSession context, ActivationLicense result)
    {
        String className = null;
        String keyName = null;

        if (result == null)
            return null;

        context.LogMessage(StringLookup.GetString(1159734820),
            new object[] { ActivationLicense.MaskKey(result), result.GetDocument().GetLocation() });

        if (CheckLicense(context, result) != ValidationResult.Valid)
            return null;

        // The prefix is the short assembly name of the instance's runtime type when that type
        // differs from the target type; otherwise null, which concatenates as an empty string.
        className = context.GetTargetInstance() != null && context.GetTargetInstance().GetType() != context.GetTargetType() ?
            TypeResolver.ShortName(context.GetTargetInstance().GetType().Assembly) : null;
        // A license with no trusted assemblies, or one listing the special entry, is cached under
        // an assembly-wide key: for target type N.T in assembly A with a matching instance, the
        // key is A plus a fixed suffix; otherwise the key is N.T, the type's full name.
        // GetCachedLicense and _ReleaseLicensesForType rebuild the same keys.
        if (result.GetTrustedAssemblies().Contains(StringLookup.GetString(1159767720)) ||
            result.GetTrustedAssemblies().Count == 0)
        {
            keyName = className + TypeResolver.ShortName(context.GetTargetType().Assembly) + StringLookup.GetString(1159734849);
        }
        else
            keyName = className + context.GetTargetType().FullName;

        if (!context.GetLicenseSettings().IsCachedMode())
        {
            result.isCached = true;
            ActivationLicense currentLicense = cacheTable[keyName] as ActivationLicense;
            // The old entry is disposed only when it is a different license from a different
            // document, so replacing a license with a sibling from the same document does not
            // dispose the shared document.
            if (currentLicense != null && currentLicense != result && currentLicense.GetDocument() != result.GetDocument())
                currentLicense.Dispose();
            if (currentLicense != result)
            {
                cacheTable[keyName] = result;
                result.GetLicenses().ResetValidation();
            }
        }
        if (context.UsageMode == LicenseUsageMode.Designtime)
            context.SetSavedLicenseKey(context.GetTargetType(), result.SerializeToString());
        result.GetLicenses().ResetValidation();
        context.TryUnlockComponent(result.GetDocument());
        return result;
    }

    /// <summary>
    /// Runs the full validation of one license. The current component is set for the whole check
    /// and cleared in the finally block on every exit, including exceptions.
    /// </summary>
    static ValidationResult CheckLicense(LicenseSession context, ActivationLicense license)
    {
        context.SetCurrentComponent(license);
        try
        {
            ExceptionInformation failure = new ExceptionInformation(StringLookup.GetString(1159734874), license, null,
                ErrorSeverity.High, new object[0]);
            if (!license.IsDisposed())
                ((IEventSource)license).Clear2();
            context.SetRootComponent(license);
            license.GetLicenses().ResetValidation();
            // An activated license whose stored key data cannot be read fails as Invalid without
            // reporting an error; only a failed ValidateAll reports the High severity failure
            // prepared above.
            if (license.IsActivated() && !license.TryReadKeyData(context, license.GetStoredKey()))
                return ValidationResult.Invalid;

            ValidationResult result = license.GetLicenses().ValidateAll(context);
            if (result != ValidationResult.Valid)
            {
                context.ReportError(failure);
                return result;
            }
            // Saving, persisting the record and resuming the session happen only after every check
            // passed.
            license.SaveIfNeeded();
            license.PersistRecord(context, false);
            context.Resume();
            return ValidationResult.Valid;
        }
        finally
        {
            context.SetCurrentComponent(null);
        }
    }

    /// <summary>
    /// Builds the ordered, de-duplicated list of folders to search for license files. Settings
    /// entries come first, then the folder of the AppDomain license file, folders taken from host
    /// services through reflection, design-time assembly folders, the target and entry assembly
    /// folders, AppDomain base and probing paths, and the settings storage path. AddLocation drops
    /// duplicates, so an earlier source keeps its position.
    /// </summary>
    static EntryCollection2 GetSearchFolders(LicenseSession context)
    {
        if (context == null)
            throw new ArgumentNullException(StringLookup.GetString(1159734880));

        context.GetTargetInstance();
        Type licenseType = context.GetTargetType();
        EntryCollection2 locations = new EntryCollection2();
        ITypeResolutionService typeres;

        if (context.GetLicenseSettings().GetEntries() != null && context.GetLicenseSettings().GetEntries().Length != 0)
        {
            foreach (string includeDir in context.GetLicenseSettings().GetEntries())
            {
                AddLocation(locations, includeDir);
            }
        }

        if (AppDomain.CurrentDomain.SetupInformation.LicenseFile != null)
            AddLocation(locations, Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.LicenseFile));

        object container = null;
        String file = null;
        String virtualPath = null;
        String appRelativeVirtualPath = null;
        // The reflection probing below reads non-public members of host services whose names come
        // from the string table; any exception ends the probing silently and the folders already
        // added are kept.
        try
        {
            object vr = context.GetService(Type.GetType(StringLookup.GetString(1159734907)));
            if (vr != null)
            {
                object vrbpm = vr.GetType().InvokeMember(StringLookup.GetString(1159734972),
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, vr, null);
                if (vrbpm != null)
                {
                    string binFolder = vrbpm.GetType().InvokeMember(StringLookup.GetString(1159735015),
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, vrbpm, null) as string;
                    AddLocation(locations, binFolder);
                    AddLocation(locations, Path.Combine(binFolder, StringLookup.GetString(1159734568)));
                }
            }

            object tryGetType = context.GetService(typeof(ITypeResolutionService));
            if (tryGetType != null)
            {
                // When the resolution service's runtime type name ends with a given suffix, the
                // object is replaced by the value of one of its non-public fields before the
                // container property is read.
                if (tryGetType.GetType().Name.EndsWith(StringLookup.GetString(1159734562)))
                    tryGetType = tryGetType.GetType().InvokeMember(StringLookup.GetString(1159734623),
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
                        null, tryGetType, new object[] { });
                try
                {
                    container = tryGetType.GetType().InvokeMember(StringLookup.GetString(1159734635),
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                        null, tryGetType, new object[] { });
                }
                catch { }
                if (container != null)
                {
                    file = container.GetType().InvokeMember(StringLookup.GetString(1159734649),
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                        null, container, new object[] { }) as string;
                    object desProp = container.GetType().InvokeMember(StringLookup.GetString(1159734664),
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                        null, container, new object[] { });
                    if (desProp != null)
                    {
                        object siteProp = desProp.GetType().InvokeMember(StringLookup.GetString(1159734675),
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                            null, desProp, new object[] { });
                        if (siteProp != null)
                        {
                            object componentsProp = siteProp.GetType().InvokeMember(StringLookup.GetString(1159776006),
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                                null, siteProp, new object[] { });
                            if (componentsProp != null)
                            {
                                object getcompsByTypeMeth = componentsProp.GetType().InvokeMember(StringLookup.GetString(1159734709),
                                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                    null, componentsProp, new object[] { StringLookup.GetString(1159734728) });
                                if (getcompsByTypeMeth != null)
                                {
                                    virtualPath = getcompsByTypeMeth.GetType().InvokeMember(StringLookup.GetString(1159790425),
                                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                                        null, getcompsByTypeMeth, new object[] { }) as string;
                                }
                                getcompsByTypeMeth = componentsProp.GetType().InvokeMember(StringLookup.GetString(1159734709),
                                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                    null, componentsProp, new object[] { StringLookup.GetString(1159734745) });
                                if (getcompsByTypeMeth != null)
                                {
                                    appRelativeVirtualPath = getcompsByTypeMeth.GetType().InvokeMember(StringLookup.GetString(1159790425),
                                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                                        null, getcompsByTypeMeth, new object[] { }) as string;
                                }
                            }
                        }
                    }
                }
            }

            // The folder of the host file found above, a fixed subfolder of it, and the two
            // virtual paths when they are non-empty are all resolved relative to that folder.
            if (file != null)
            {
                AddLocation(locations, Path.GetDirectoryName(file));
                AddLocation(locations, Path.Combine(Path.GetDirectoryName(file), StringLookup.GetString(1159734781)));
                if (virtualPath != null && virtualPath.Length > 0)
                    AddLocation(locations, Path.Combine(Path.GetDirectoryName(file), virtualPath));
                if (appRelativeVirtualPath != null && appRelativeVirtualPath.Length > 0)
                    AddLocation(locations, Path.Combine(Path.GetDirectoryName(file), appRelativeVirtualPath));
            }
        }
        catch (Exception) { }

        // At design time the paths of the target, entry and calling assemblies are asked from the
        // type resolution service, which can differ from the folders the runtime loaded them from.
        if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
        {
            typeres = context.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
            if (typeres != null)
            {
                AddLocation(locations, Path.GetDirectoryName(typeres.GetPathOfAssembly(licenseType.Assembly.GetName())));
                if (Assembly.GetEntryAssembly() != null)
                    AddLocation(locations, Path.GetDirectoryName(typeres.GetPathOfAssembly(Assembly.GetEntryAssembly().GetName())));
                if (Assembly.GetCallingAssembly() != null)
                    AddLocation(locations, Path.GetDirectoryName(typeres.GetPathOfAssembly(Assembly.GetCallingAssembly().GetName())));
            }
        }
        // Assemblies emitted at run time, and assemblies of a runtime type with one special name,
        // are skipped because they have no file location to search.
        if (licenseType != null && !(licenseType.Assembly is AssemblyBuilder) &&
            !(licenseType.Assembly.GetType().Name == StringLookup.GetString(1159734768)))
            AddLocation(locations, Path.GetDirectoryName(GetAssemblyLocation(licenseType.Assembly)));
        if (Assembly.GetEntryAssembly() != null)
            AddLocation(locations, Path.GetDirectoryName(GetAssemblyLocation(Assembly.GetEntryAssembly())));

        AppDomain domain = AppDomain.CurrentDomain;

        AddLocation(locations, domain.BaseDirectory);
        AddLocation(locations, domain.RelativeSearchPath);
        AddLocation(locations, domain.SetupInformation.ApplicationBase);
        // PrivateBinPath and PrivateBinPathProbe are semicolon-separated lists; each trimmed entry
        // goes through AddLocation, so relative entries resolve against the base directory.
        if (domain.SetupInformation.PrivateBinPath != null)
            foreach (string path in domain.SetupInformation.PrivateBinPath.Split(';'))
                AddLocation(locations, path.Trim());
        if (domain.SetupInformation.PrivateBinPathProbe != null)
            foreach (string path in domain.SetupInformation.PrivateBinPathProbe.Split(';'))
                AddLocation(locations, path.Trim());
        AddLocation(locations, SettingsCache.GetStoragePath());
        return locations;
    }

    /// <summary>
    /// Uri puts a '#' in a file path into Fragment, so the unescaped fragment is appended back to
    /// LocalPath before Path.GetFullPath normalises the result; Fragment is empty when the path has
    /// no '#'.
    /// </summary>
    static string GetAssemblyLocation(Assembly assembly)
    {
        Uri u = new Uri(assembly.CodeBase);
        string path = u.LocalPath;
        if (u.Fragment != null)
            path += Uri.UnescapeDataString(u.Fragment);
        return Path.GetFullPath(path);
    }

    /// <summary>
    /// Adds a folder only when it exists and is not yet in the list. Blank values, values
    /// containing '*' and anything under the temp directory (a case-insensitive prefix match) are
    /// ignored, and any exception from path handling is swallowed.
    /// </summary>
    static void AddLocation(EntryCollection2 locations, string location)
    {
        if (location == null || location.Trim().Length == 0 || location.IndexOf('*') != -1)
            return;
        try
        {
            string tempPath = Path.GetTempPath();
            if (String.Compare(location, 0, tempPath, 0, tempPath.Length, true) == 0)       // don't get files from the temp directory for security
                return;
            // Path.Combine returns a rooted location unchanged, so only relative ones resolve
            // against the base directory: "lic" with base "C:\app\" becomes "C:\app\lic".
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, location);
            // For a location starting with a given prefix, everything up to one of two markers
            // (and a slash right after it) is cut off; when neither marker is found c stays -1 and
            // the whole location is kept.
            if (location.StartsWith(StringLookup.GetString(1159734294)))
            {
                int c = location.IndexOf(StringLookup.GetString(1159778859));
                if (c == -1)
                    c = location.IndexOf(StringLookup.GetString(1159787804));
                if (location.Length > 1)
                {
                    if (location[c + 1] == '/' || location[c + 1] == '\\')
                        c++;
                }
                dir = location.Substring(c + 1);
            }
            if (dir.IndexOf(Path.AltDirectorySeparatorChar) > -1)
                dir = dir.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // A single trailing separator is removed, so "C:\app\lic\" and "C:\app\lic" end up as
            // the same entry after the case-insensitive comparison below.
            if (dir.EndsWith(new String(Path.DirectorySeparatorChar, 1)))
                dir = dir.Substring(0, dir.Length - 1);
            if (!Directory.Exists(dir))
                return;
            dir = Path.GetFullPath(dir);
            foreach (string s in locations)
            {
                if (String.Compare(s, dir, true, CultureInfo.InvariantCulture) == 0)
                    return;
            }
            locations.Add(dir);
        }
        catch { }
    }

    /// <summary>
    /// Lists candidate license files for one folder. Each disk file is replaced by its temp
    /// placeholder when one exists, isolated-storage copies are put first with a prefix and replace
    /// any plain entry for the same path, and finally only names with one of two extensions are
    /// kept.
    /// </summary>
    static EntryCollection2 GetLicenseFiles(string folder)
    {
        EntryCollection2 files = new EntryCollection2();
        files.AddEntries(Directory.GetFiles(folder, StringLookup.GetString(1159734314)));

        for (int i = 0; i < files.Count; i++)
        {
            string placeHolderFile = LicenseDocument.GetTempFilePath(files[i]);
            if (File.Exists(placeHolderFile))
            {
                files[i] = placeHolderFile;
            }
        }

        try
        {
            // Isolated storage is searched only when SecurityConfig does not report Rijndael as
            // unavailable; every failure in this block is ignored and the disk list stays as it
            // was.
            if (!SecurityConfig.IsRijndaelUnavailable())
            {
                IsolatedStorageFile file = LicenseDocument.GetStorage();
                try
                {
                    // The storage directory is looked up from the folder's parent directory, while
                    // each file found is joined back onto the folder itself.
                    string filepattern = Path.Combine(LicenseDocument.GetStorageDirectory(Path.GetDirectoryName(folder)),
                        StringLookup.GetString(1159734314));
                    if (LicenseDocument.StorageDirectoryExists(Path.GetDirectoryName(folder)))
                    {
                        foreach (string iFileName in file.GetFileNames(filepattern))
                        {
                            string abspath = Path.Combine(folder, iFileName);
                            if (files.Contains(abspath))
                                files.RemoveEntry(abspath);
                            files.InsertEntry(0, StringLookup.GetString(1159783723) + abspath);
                        }
                    }
                }
                finally
                {
                    if (file != null)
                        ((IDisposable)file).Dispose();
                }
            }
        }
        catch { }

        // Extension filtering is case-insensitive through the invariant lower-case copy; i is
        // decremented after RemoveAt so the entry that moved into slot i is not skipped.
        for (int i = 0; i < files.Count; i++)
        {
            String lower = files[i].ToLower(CultureInfo.InvariantCulture);
            if (!lower.EndsWith(StringLookup.GetString(1159783848)) && !lower.EndsWith(StringLookup.GetString(1159734334)))
            {
                files.RemoveAt(i);
                i--;
            }
        }
        return files;
    }

    /// <summary>
    /// Picks the first license that passes verification from a document's items or from a plain
    /// list. With deferTrials false and a badLicenses list, licenses for which CheckValidity
    /// returns true, and licenses with a license check, are set aside in the list; a later call
    /// with deferTrials true and no list verifies them. Licenses with a license check can also be
    /// held back until every other candidate was verified.
    /// </summary>
    static ActivationLicense SelectLicense(LicenseSession context, ICollection licenses, bool deferTrials, ArrayList badLicenses)
    {
        if (context.IsLocked())
            return null;
        ActivationLicenseCollection licenseList = licenses as ActivationLicenseCollection;
        ArrayList masterPluginLicensesToVerify = new ArrayList();

        context.SetCurrentComponent(null);
        // The session keeps a list of document locations already read, so each document is
        // examined once per session; DecideLicenseValidity removes the list to allow a second
        // look.
        EntryCollection2 loadedDocuments = context.GetCustomData()[StringLookup.GetString(1159734349)] as EntryCollection2;
        if (loadedDocuments == null)
        {
            loadedDocuments = new EntryCollection2();
            context.GetCustomData()[StringLookup.GetString(1159734349)] = loadedDocuments;
        }

        if (licenseList != null)
        {
            context.LogMessage(StringLookup.GetString(1159734357), new object[] { licenseList.Owner.location });
            if (loadedDocuments.Contains(licenseList.Owner.location))
                return null;
            loadedDocuments.Add(licenseList.Owner.location);
            context.Track(licenseList.GetOwner());

            // A document with an alternate path is compared with the primary document stored
            // there: a missing file is accepted only when its name ends with the type-license
            // suffix, in which case the type's embedded license is loaded instead.
            String licenseFile = licenseList.GetOwner().GetAlternatePath();
            if (licenseFile != null)
            {
                context.LogMessage(StringLookup.GetString(1159734395), new object[] { licenseFile });
                try
                {
                    LicenseDocument primaryDocument = null;
                    if (!File.Exists(licenseFile))
                    {
                        if (!licenseFile.EndsWith(StringLookup.GetString(1159734424)))
                            return null;
                        primaryDocument = LoadTypeLicense(context.GetTargetType());
                    }
                    else
                        primaryDocument = new LicenseDocument(licenseFile, false);

                    // The primary document replaces the current one when it is missing, has a
                    // different identifier or a higher revision: for revision 4 against a current
                    // revision 3 the items of the primary document are used. An identical or older
                    // primary document is disposed and the current items stay.
                    if (primaryDocument == null || primaryDocument.GetIdentifier() != licenseList.GetOwner().GetIdentifier() ||
                        primaryDocument.GetRevision() > licenseList.GetOwner().GetRevision())
                    {
                        context.ReportError(StringLookup.GetString(1159734444), primaryDocument, null, ErrorSeverity.Low,
                            new object[] { licenseFile });
                        if (primaryDocument != null)
                        {
                            licenseList = primaryDocument.GetItems();
                            if (loadedDocuments.Contains(licenseList.Owner.location))
                                return null;
                            loadedDocuments.Add(licenseList.Owner.location);
                        }
                    }
                    else
                        primaryDocument.Dispose();
                }
                catch (Exception exc)
                {
                    context.ReportError(null, licenseList, exc, ErrorSeverity.High, new object[0]);
                    return null;
                }
            }
            // Only items for the target type's full name are considered; a document with none
            // reports a Low error and yields null.
            licenses = licenseList.GetOwner().FindItems(context.GetTargetType().FullName);
            if (licenses.Count == 0)
            {
                context.ReportError(StringLookup.GetString(1159775110), licenseList, null, ErrorSeverity.Low,
                    new object[] { context.GetTargetType().FullName, licenseList.GetOwner().GetDisplayName() });
                return null;
            }
        }

        foreach (ActivationLicense license in licenses)
        {
            if (context.IsLocked())
                return null;
            if (license.IsReadOnly())
                continue;
            context.SetCurrentComponent(null);
            LicenseCheckState result = context.ValidateObject(license);
            // A Mismatch from ValidateObject is reported at High severity with the license's
            // instance id; any other non-Valid result at Low severity with the target type name,
            // and the loop moves on to the next license.
            if (result != LicenseCheckState.Valid)
            {
                if (result == LicenseCheckState.Mismatch)
                {
                    context.ReportError(StringLookup.GetString(1159734452), license, null, ErrorSeverity.High,
                        new object[] { license.GetInstanceId(), license.GetDocument().GetDisplayName() });
                }
                else
                {
                    context.ReportError(StringLookup.GetString(1159734493), license, null, ErrorSeverity.Low,
                        new object[] { context.GetTargetType().FullName, license.GetDocument().GetDisplayName() });
                }
                continue;
            }
            if (!context.TryUnlockComponent(license))
                continue;

            // A license with a license check is rejected while a global settings flag is on or the
            // settings are in trial mode.
            if (license.HasLicenseCheck())
            {
                if (SettingsCache.IsFlagEnabled() || context.GetLicenseSettings().IsTrialMode())
                {
                    context.ReportError(StringLookup.GetString(1159734502), license, null, ErrorSeverity.Low,
                        new object[] { license, license.GetDocument().GetDisplayName() });
                    continue;
                }
            }
            // && binds tighter than ||, so this reads (CheckValidity and not deferTrials) or
            // HasLicenseCheck. A license with a mismatched key is never set aside; it falls
            // through to the verification below.
            if (license.CheckValidity(context) && !deferTrials || license.HasLicenseCheck())
            {
                if (badLicenses != null && !license.IsKeyMismatched())
                {
                    if (deferTrials && license.HasLicenseCheck())
                    {
                        masterPluginLicensesToVerify.Add(license);
                        continue;
                    }
                    badLicenses.Add(license);
                    continue;
                }
            }
            // On a deferTrials pass, licenses with a license check and a matching key wait for the
            // second loop, so every other candidate is verified first.
            if (license.HasLicenseCheck() && deferTrials && !license.IsKeyMismatched())
            {
                masterPluginLicensesToVerify.Add(license);
            }
            else
            {
                ActivationLicense validLicense = VerifyLicenseFile(license, context, true);
                if (validLicense != null)
                    return validLicense;
            }
        }

        if (deferTrials && masterPluginLicensesToVerify.Count > 0)
        {
            foreach (ActivationLicense license in masterPluginLicensesToVerify)
            {
                if (context.IsLocked())
                    break;
                ActivationLicense validLicense = VerifyLicenseFile(license, context, true);
                if (validLicense != null)
                    return validLicense;
            }
        }
        context.SetCurrentComponent(null);
        return null;
    }

    // verify actual license data
    static ActivationLicense VerifyLicenseFile(ActivationLicense license, LicenseSession context, bool alreadyChecked)
    {
        // Set once the properties snapshot has been pushed, so the finally block pops it exactly
        // once and never pops one that was not pushed.
        Boolean listedHashValue = false;
        ActivationLicense validLicense = null;

        try
        {
            // Licenses already registered with the session and read-only licenses return null
            // without any checks.
            if (context.IsComponentRegistered(license))
                return null;
            if (license.IsReadOnly())
                return null;

            context.SetCurrentComponent(license);
            // The native hook check runs before validation, but its result only matters at the
            // success test: a Valid license is accepted only when the check also passed.
            bool hooksClean = context.CheckNativeHooks();
            // SelectLicense already ran ValidateObject and passes true; DecideLicenseValidity
            // passes false, so the object check is repeated with the same reporting.
            if (!alreadyChecked)
            {
                LicenseCheckState result = context.ValidateObject(license);
                if (result != LicenseCheckState.Valid)
                {
                    if (result == LicenseCheckState.Mismatch)
                    {
                        context.ReportError(StringLookup.GetString(1159734452), license, null, ErrorSeverity.High,
                            new object[] { license.GetInstanceId(), license.GetDocument().GetDisplayName() });
                    }
                    else
                    {
                        context.ReportError(StringLookup.GetString(1159734493), license, null, ErrorSeverity.Low,
                            new object[] { context.GetTargetType().FullName, license.GetDocument().GetDisplayName() });
                    }
                    return null;
                }
            }

            if (context.GetLicenseSettings().GetFilter() != null &&
                !context.GetLicenseSettings().GetFilter()(license, context))
                return null;

            listedHashValue = true;

            context.GetLicenseSettings().GetProperties().PushSnapshot();
            ValidationResult valid = license.ValidateLicense(context);
            if (valid == ValidationResult.Valid && hooksClean)
            {
                validLicense = license;
                return license;
            }
            // A license that did not validate goes through DecideLicenseValidity when the session
            // has an active document or validation asked for a retry; otherwise the method falls
            // through to return null.
            if (context.ActiveDocument != null || valid == ValidationResult.Retry)
            {
                return DecideLicenseValidity(context);
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged in full, reported at High severity and turned into a null
            // result.
            context.LogMessage(ex.ToString(), new object[0]);
            context.ReportError(StringLookup.GetString(1159762817), license, ex, ErrorSeverity.High, new object[0]);
        }
        finally
        {
            context.SetCurrentComponent(null);
            if (listedHashValue)
                context.GetLicenseSettings().GetProperties().PopSnapshot();
            // Reads as not acknowledged, or (save allowed and no license accepted). The first
            // enabled ILicensed component acknowledges the session, and when the license allows
            // saving it also locks the session, which makes later SelectLicense and
            // ResolveDefaultLicense calls return null.
            if (!context.IsAcknowledged() || license.GetAllowSave() && validLicense == null)
            {
                LicenseComponent2[] attrList = license.GetLicenses().GetAllOfType(typeof(ILicensed), true);
                if (attrList != null)
                {
                    foreach (LicenseComponent2 component in attrList)
                    {
                        if (((ILicensed)component).IsEnabled())
                        {
                            context.Acknowledge(true);
                            if (!license.GetAllowSave())
                                break;
                            context.SetLocked(true);
                            break;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Retries a license decision. Each call raises the session's pending count, and the seventh
    /// call on the same session throws because nothing here lowers the count. The session is
    /// unlocked and its list of loaded documents dropped, so documents already examined may be read
    /// again.
    /// </summary>
    static ActivationLicense DecideLicenseValidity(LicenseSession context)
    {
        context.SetPendingCount(context.GetPendingCount() + 1);
        if (context.GetPendingCount() > 6)
            throw new LicensingException(StringLookup.GetString(1159734512));

        context.SetLocked(false);
        context.GetCustomData().Remove(StringLookup.GetString(1159734349));
        // Without a selected component or active document the current component is verified again
        // with the full object check; reached from VerifyLicenseFile, that is still the license
        // being verified, because its finally block has not yet cleared it.
        if (context.SelectedComponent == null && context.ActiveDocument == null)
        {
            return VerifyLicenseFile(context.GetCurrentComponent(), context, false);
        }
        else if (context.SelectedComponent != null)
        {
            ActivationLicense selectedLicense = context.SelectedComponent;
            context.SelectedComponent = null;
            // An activated selection is verified with diagnostic mode switched off; the previous
            // mode is restored in the finally block even when verification throws.
            if (selectedLicense.IsActivated())
            {
                bool oldCommitEnabled = context.GetLicenseSettings().IsDiagnosticsEnabled();
                try
                {
                    context.GetLicenseSettings().SetDiagnosticMode(false);
                    return VerifyLicenseFile(selectedLicense, context, false);
                }
                finally
                {
                    context.GetLicenseSettings().SetDiagnosticMode(oldCommitEnabled);
                }
            }
            else
                return VerifyLicenseFile(selectedLicense, context, false);
        }
        else
        {
            // With an active document its items are searched like any other document, set-aside
            // candidates are retried, and the document is committed once a license is found.
            ArrayList badLicenses = new ArrayList();
            LicenseDocument document = context.ActiveDocument;
            ActivationLicense result = SelectLicense(context, document.GetItems(), false, badLicenses);
            if (result == null)
                result = SelectLicense(context, badLicenses, true, null);
            if (result != null)
                result.GetDocument().Commit(context, true);
            return result;
        }
    }

    internal static ActivationLicense ResolveLicense(LicenseSession context)
    {
        ActivationLicense license = DecideLicenseValidity(context);
        return AcceptLicense(context, license);
    }

    /// <summary>
    /// Loads the license resource embedded for a type. A license file, storage file or temp
    /// placeholder found at the derived path wins when its revision is the same or higher: embedded
    /// revision 3 against file revision 3 returns the file, against file revision 2 returns the
    /// embedded document. Without a resource the method returns null, and the resource stream is
    /// disposed on every path.
    /// </summary>
    public static LicenseDocument LoadTypeLicense(Type type)
    {
        string resourceName;
        Stream stream = SecurityConfig.FindResourceStream(type, StringLookup.GetString(1159734036), out resourceName);
        try
        {
            if (stream != null)
            {
                LicenseDocument embeddedDocument = new LicenseDocument();
                embeddedDocument.LoadStream(stream);
                embeddedDocument.ApplyCapabilityFlag();
                string path = null;
                // At design time the path comes from the type resolution service; otherwise from
                // the assembly's own file location plus the suffix, which is also where the
                // document records its location.
                if (LicenseManager.CurrentContext != null)
                {
                    ITypeResolutionService typeres = LicenseManager.CurrentContext.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                    if (typeres != null)
                    {
                        string assemblyPath = typeres.GetPathOfAssembly(type.Assembly.GetName());
                        if (assemblyPath != null)
                            path = Path.Combine(assemblyPath, type.Assembly.GetName().Name + StringLookup.GetString(1159734424));
                    }
                }
                if (path == null)
                    path = GetAssemblyLocation(type.Assembly) + StringLookup.GetString(1159734424);
                embeddedDocument.location = path;
                string placeHolderFile = LicenseDocument.GetTempFilePath(path);
                if (File.Exists(path) || LicenseDocument.StorageFileExists(path) || File.Exists(placeHolderFile))
                {
                    LicenseDocument fileDocument = new LicenseDocument(path, true);
                    fileDocument.ApplyCapabilityFlag();
                    if (embeddedDocument.GetRevision() <= fileDocument.GetRevision())
                        return fileDocument;
                }
                return embeddedDocument;
            }
        }
        finally
        {
            if (stream != null)
                ((IDisposable)stream).Dispose();
        }
        return null;
    }

    /// <summary>
    /// Looks for a license in a dictionary embedded in the assembly that created the session. It
    /// walks the creation stack past this library and the core library, gives up on a frame without
    /// a method or type and on emitted assemblies, and stops at the first assembly whose name has
    /// none of three prefixes and is not the target type's assembly; if no frame stops it, the last
    /// frame's assembly is used.
    /// </summary>
    static ActivationLicense GetEmbeddedLicense(LicenseSession context, ArrayList badLicenses)
    {
        if (context == null)
            return null;
        CallerGuard.ThrowIfNull(badLicenses, StringLookup.GetString(1159734054));

        StackTrace listeners = context.GetCreationTrace();

        Assembly assembly = null;
        ActivationLicense license = null;

        try
        {
            for (int i = 0; i < listeners.FrameCount; i++)
            {
                MethodBase mtd = listeners.GetFrame(i).GetMethod();
                if (mtd == null)
                    return null;
                Type vtype = mtd.DeclaringType;
                if (vtype == null || vtype.Assembly == null)
                    return null;
                assembly = mtd.DeclaringType.Assembly;
                if (assembly == typeof(ActivationLicense).Assembly || assembly == typeof(object).Assembly)
                    continue;
                if (assembly is AssemblyBuilder || assembly.GetType().Name == StringLookup.GetString(1159734768))       // stop if emitted
                    return null;
                string name = assembly.FullName;
                if (!name.StartsWith(StringLookup.GetString(1159734066)) && !name.StartsWith(StringLookup.GetString(1159734080)) &&
                    !name.StartsWith(StringLookup.GetString(1159734103)) && assembly != context.GetTargetType().Assembly)
                    break;
            }
            if (assembly == null)
                return null;
            Hashtable resourceHash = null;
            // The resource name is the file name of the assembly's CodeBase URI, unescaped, plus a
            // fixed suffix; the upper-cased file name must also match the name stored inside the
            // dictionary.
            string resourceName = Uri.UnescapeDataString(assembly.CodeBase.Substring(assembly.CodeBase.LastIndexOf('/') + 1));
            object hashValue = resourceCache[assembly.CodeBase];
            resourceHash = hashValue as Hashtable;
            if (resourceHash == null)
            {
                // A non-Hashtable cache value is the negative sentinel, so assemblies already
                // known to lack a dictionary are not read again.
                if (hashValue != null)
                    return null;
                lock (LicenseCache.SyncRoot)
                {
                    if (resourceHash == null)
                    {
                        Stream result = assembly.GetManifestResourceStream(resourceName + StringLookup.GetString(1159734117));
                        if (result == null)
                        {
                            resourceCache[assembly.CodeBase] = new object();   // flag used as sigil even if no resource is there
                            return null;
                        }
                        using (result)
                        {
                            resourceHash = ReadLicenseDictionary(result, resourceName.ToUpper(CultureInfo.InvariantCulture));
                            resourceCache[assembly.CodeBase] = resourceHash == null ? new object() : resourceHash;       // return negative result too
                        }
                        if (resourceHash == null)
                            return null;
                    }
                }
            }
            // Exact match on the assembly-qualified name first, then a case-insensitive match with
            // assembly version details removed from both names.
            string pluginText = resourceHash[context.GetTargetType().AssemblyQualifiedName] as string;
            // sometimes names look different with no version numbers or so on
            if (pluginText == null)
                pluginText = LookupStorableTypeName(resourceHash, context.GetTargetType().AssemblyQualifiedName);
            if (pluginText == null)
                return null;
            LicenseDocument document = new LicenseDocument();
            document.FromXml(pluginText);
            // The document's location is the assembly path, a suffix and the stable hash of the
            // type name formatted with a fixed format string, so each type in the assembly gets
            // its own location; a file or storage copy found there is loaded over the embedded
            // XML.
            document.location = GetAssemblyLocation(assembly) + StringLookup.GetString(1159734133) +
                ArgumentGuard.GetStableHash(context.GetTargetType().AssemblyQualifiedName).ToString(StringLookup.GetString(1159783295),
                    CultureInfo.InvariantCulture);
            if (File.Exists(document.GetLocation()) || LicenseDocument.StorageFileExists(document.GetLocation()))
                document.LoadWithFallback(document.GetLocation(), true);
            else
                document.ApplyCapabilityFlag();
            license = SelectLicense(context, document.GetItems(), false, badLicenses);
        }
        finally
        {
            // Runs on success, on null and on exceptions alike, so a missing embedded license is
            // always reported at Low severity before the exception or null reaches the caller.
            if (license == null)
                context.ReportError(StringLookup.GetString(1159734150), null, null, ErrorSeverity.Low, new object[0]);
        }
        return license;
    }

    /// <summary>
    /// Linear, case-insensitive scan that returns the value of the first key whose shortened name
    /// matches the shortened requested name, or null.
    /// </summary>
    static string LookupStorableTypeName(Hashtable hash, string typeName)
    {
        typeName = ShortenTypeName(typeName);
        foreach (string loresTypeName in hash.Keys)
        {
            if (String.Compare(ShortenTypeName(loresTypeName), typeName, true, CultureInfo.InvariantCulture) == 0)
                return hash[loresTypeName] as string;
        }
        return null;
    }

    // removes assembly version information for loose type name comparison
    static string ShortenTypeName(string typeName)
    {
        // With the marker at index s and the next comma after it at e, e - s + 2 characters are
        // removed starting at s - 2: for s = 20 and e = 35 indexes 18 to 34 go and the comma at 35
        // stays. Without a later comma the name is cut off at s - 2.
        int startAssemblyName = typeName.IndexOf(StringLookup.GetString(1159778027));
        if (startAssemblyName == -1)
            return typeName;

        int endAssemblyName = typeName.IndexOf(',', startAssemblyName);
        if (endAssemblyName == -1)
            return typeName.Substring(0, startAssemblyName - 2);
        return typeName.Remove(startAssemblyName - 2, endAssemblyName - startAssemblyName + 2);
    }

    /// <summary>
    /// Expects an object[] whose first element is the expected upper-cased resource name and whose
    /// second is the Hashtable; any other shape returns null, and the binder limits which types may
    /// be read at all.
    /// </summary>
    private static Hashtable ReadLicenseDictionary(Stream stream, string resourceName)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new LicenseDictionaryBinder();
        object[] tokenLicenseDictionary = formatter.Deserialize(stream) as object[];
        if (tokenLicenseDictionary != null && tokenLicenseDictionary[0] is string && (string)tokenLicenseDictionary[0] == resourceName)
            return tokenLicenseDictionary[1] as Hashtable;
        return null;
    }

    /// <summary>
    /// Joins two report sections, each a formatted heading, a fixed separator line, a blank line
    /// and a report from SecurityConfig: the environment first, then the loaded assemblies.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static string GetLicenseInfo()
    {
        StringBuilder s = new StringBuilder();
        s.Append(Formatter.FormatMessage(StringLookup.GetString(1159734185), new object[0]));
        s.Append(Environment.NewLine);
        s.Append(StringLookup.GetString(1159734196));
        s.Append(Environment.NewLine);
        s.Append(Environment.NewLine);
        s.Append(SecurityConfig.BuildEnvironmentReport());
        s.Append(Environment.NewLine);
        s.Append(Environment.NewLine);
        s.Append(Formatter.FormatMessage(StringLookup.GetString(1159734269), new object[0]));
        s.Append(Environment.NewLine);
        s.Append(StringLookup.GetString(1159734196));
        s.Append(Environment.NewLine);
        s.Append(Environment.NewLine);
        s.Append(SecurityConfig.BuildAssemblyReport());
        return s.ToString();
    }

    /// <summary>
    /// TryEnter only checks whether SyncRoot is free: when another thread holds it, for example
    /// during a validation, the flush is skipped entirely rather than waiting; when this thread
    /// already holds it, the reentrant monitor lets the flush go ahead.
    /// </summary>
    public static void FlushLicenseCache()
    {
        if (Monitor.TryEnter(SyncRoot))
        {
            Monitor.Exit(SyncRoot);
            _FlushLicenseCache();
        }
    }

    /// <summary>
    /// Entries are copied and the table cleared under the lock; PurgeCache_Internal then saves and
    /// disposes the copied licenses.
    /// </summary>
    static void _FlushLicenseCache()
    {
        ArrayList cacheMeasure = new ArrayList();
        lock (SyncRoot)
        {
            cacheMeasure.AddRange(cacheTable);
            cacheTable.Clear();
        }
        PurgeCache_Internal(cacheMeasure);
    }

    /// <summary>
    /// When SyncRoot is busy, the release runs on a thread-pool thread through the delegate's
    /// BeginInvoke instead of blocking the caller, so the cache is updated later.
    /// </summary>
    public static void ReleaseLicensesForType(Type t)
    {
        if (!Monitor.TryEnter(SyncRoot))
        {
            new TypeLicenseCallback(_ReleaseLicensesForType).BeginInvoke(t, null, null);
            return;
        }
        Monitor.Exit(SyncRoot);
        _ReleaseLicensesForType(t);
    }

    /// <summary>
    /// Removes every cache entry whose key starts with the type's full name, with the assembly
    /// short name plus full name, or with the assembly-wide key prefixed by the assembly name: for
    /// type N.T in assembly A that is N.T, AN.T and AA plus the suffix. Matches are collected first
    /// because a Hashtable cannot be changed while it is enumerated.
    /// </summary>
    static void _ReleaseLicensesForType(Type t)
    {
        if (t == null)
            return;
        string assemblyID = TypeResolver.ShortName(t.Assembly);
        ArrayList refreshList;

        String className = assemblyID + t.FullName;
        String className2 = assemblyID + assemblyID + StringLookup.GetString(1159734849);
        String className3 = t.FullName;
        refreshList = new ArrayList();
        lock (SyncRoot)
        {
            foreach (DictionaryEntry entry in cacheTable)
            {
                string cacheM = entry.Key as string;
                if (cacheM.StartsWith(className3) || cacheM.StartsWith(className) || cacheM.StartsWith(className2))
                    refreshList.Add(entry);
            }
            foreach (DictionaryEntry entry in refreshList)
                cacheTable.Remove(entry.Key);
        }
        PurgeCache_Internal(refreshList);
    }

    /// <summary>
    /// Expects DictionaryEntry items whose values are ActivationLicense. For each one it saves the
    /// license, clears its cached entries, waits up to 10000 ms (10 seconds) for every session
    /// listed in its pending changes, then disposes it; the pending list is copied and cleared
    /// first so the waits run on a snapshot.
    /// </summary>
    static void PurgeCache_Internal(ArrayList list)
    {
        lock (SyncRoot)
        {
            ActivationLicense license;

            foreach (DictionaryEntry entry in list)
            {
                license = entry.Value as ActivationLicense;
                license.SaveToStore(false);
                license.ClearCachedEntries();
                if (license.pendingChanges != null)
                {
                    ArrayList disposals = new ArrayList();
                    lock (SyncRoot)
                    {
                        disposals.AddRange(license.pendingChanges);
                        license.pendingChanges.Clear();
                    }
                    foreach (LicenseSession session in disposals)
                    {
                        session.WaitForValidations(10000, new ExceptionInformation(StringLookup.GetString(1159733768), null, null,
                            ErrorSeverity.Low, new object[] { }), null);
                    }
                }
                license.Dispose();
            }
            return;
        }
    }

    /// <summary>
    /// Same busy-lock handling as ReleaseLicensesForType: the release is deferred to a thread-pool
    /// thread when SyncRoot is held elsewhere.
    /// </summary>
    public static void ReleaseLicense(ActivationLicense license)
    {
        if (!Monitor.TryEnter(SyncRoot))
        {
            new LicenseReleaseCallback(_ReleaseLicense).BeginInvoke(license, null, null);
            return;
        }
        Monitor.Exit(SyncRoot);
        _ReleaseLicense(license);
    }

    static void _ReleaseLicense(ActivationLicense license)
    {
        ArrayList refreshList;

        refreshList = new ArrayList();
        lock (SyncRoot)
        {
            foreach (DictionaryEntry entry in cacheTable)
            {
                ActivationLicense cacheRecord = entry.Value as ActivationLicense;
                // && binds tighter than ||: an entry is released when it has the same stored key
                // and the same document location, or when it has the same instance id.
                if (cacheRecord.GetStoredKey() == license.GetStoredKey() &&
                    cacheRecord.GetDocument().GetLocation() == license.GetDocument().GetLocation()
                    || cacheRecord.GetInstanceId() == license.GetInstanceId())
                {
                    refreshList.Add(entry);
                }
            }
            foreach (DictionaryEntry entry in refreshList)
                cacheTable.Remove(entry.Key);
        }
        PurgeCache_Internal(refreshList);
    }

    /// <summary>
    /// Looks up the type-specific key first and then the assembly-wide key, with the same prefix
    /// rule as AcceptLicense. A hit without a user key, or one being disposed, is ignored, and a
    /// hit that no longer passes AcceptLicense is disposed and removed from the cache.
    /// </summary>
    static ActivationLicense GetCachedLicense(LicenseSession context)
    {
        ActivationLicense license = null;
        string className = null;
        string keyName = null;

        className = context.GetTargetInstance() != null && context.GetTargetInstance().GetType() != context.GetTargetType() ?
            TypeResolver.ShortName(context.GetTargetInstance().GetType().Assembly) : null;
        keyName = className + context.GetTargetType().FullName;
        lock (SyncRoot)
        {
            license = cacheTable[keyName] as ActivationLicense;
            if (license == null)
            {
                keyName = className + TypeResolver.ShortName(context.GetTargetType().Assembly) + StringLookup.GetString(1159734849);
                license = cacheTable[keyName] as ActivationLicense;
            }
        }

        if (license == null || license.GetUserKey() == null || license.IsDisposing())
            return null;
        try
        {
            ActivationLicense newLicense = AcceptLicense(context, license);
            if (newLicense == null)
            {
                license.isCached = false;
                license.Dispose();
                // keyName is whichever key produced the hit: the type key when it was found first,
                // the assembly-wide key only after the first lookup missed.
                cacheTable.Remove(keyName);
            }
            return newLicense;
        }
        catch
        {
            lock (SyncRoot)
            {
                license.isCached = false;
                license.Dispose();
                cacheTable.Remove(keyName);
            }
            return null;
        }
    }

    /// <summary>
    /// Both arguments are required. The per-type list is created under SyncRoot with a repeated
    /// check, and the new license goes to the front, so the latest registration is the first one
    /// SelectLicense tries.
    /// </summary>
    public static void RegisterTypeLicense(Type type, ActivationLicense license)
    {
        if (type == null)
            throw new ArgumentNullException(StringLookup.GetString(1159733787));

        if (license == null)
            throw new ArgumentNullException(StringLookup.GetString(1159733806));

        String className = type.FullName;
        List<ActivationLicense> licenses;

        if (!registeredLicenses.TryGetValue(className, out licenses))
        {
            lock (SyncRoot)
            {
                if (!registeredLicenses.TryGetValue(className, out licenses))
                    registeredLicenses.Add(className, licenses = new List<ActivationLicense>());
            }
        }
        licenses.Insert(0, license);
    }

    /// <summary>
    /// A type without registrations, or whose registrations all fail selection, reports a Low error
    /// and returns null; registrations are selected with deferTrials set, so their licenses with a
    /// license check are verified last.
    /// </summary>
    static ActivationLicense GetRegisteredLicense(LicenseSession context, ArrayList badLicenses)
    {
        if (context == null)
            throw new ArgumentNullException(StringLookup.GetString(1159733793));

        string typeId = context.GetTargetType().FullName;
        List<ActivationLicense> licenses;

        if (!registeredLicenses.TryGetValue(typeId, out licenses))
        {
            context.ReportError(StringLookup.GetString(1159735339), null, null, ErrorSeverity.Low,
                new object[] { Formatter.FormatMessage(StringLookup.GetString(1159733812), new object[0]) });
            return null;
        }

        ActivationLicense license = SelectLicense(context, licenses, true, badLicenses);
        if (license == null)
            context.ReportError(StringLookup.GetString(1159735339), null, null, ErrorSeverity.Low,
                new object[] { Formatter.FormatMessage(StringLookup.GetString(1159733812), new object[0]) });
        return license;
    }

    /// <summary>
    /// Entry point used by the component model: allowExceptions is not passed on, and failures
    /// surface as whatever RunValidationLocked throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
    {
        return RequestLicense(instance, type, null, context, new StackTrace(1, false));
    }

    public static bool IsLicenseValidForAssembly(Assembly asm, string publicKey)
    {
        return Formatter.GetInstance().VerifyAssembly(asm, publicKey);
    }

    /// <summary>
    /// Throws NotSupportedException for any arguments.
    /// </summary>
    public static void ThrowUnsupportedCodeAlgorithm(Assembly asm, CodeAlgorithm scheme, object privateKey, string forceKey, string publicKey)
    {
        throw new NotSupportedException(StringLookup.GetString(1159733852));
    }

    /// <summary>
    /// Restricts deserialization of the embedded dictionary to string, object[] and non-generic
    /// System.Collections types from the core library; a type name containing '[' (a generic or
    /// array name) is refused. The assembly name is ignored, and any other type throws
    /// SerializationException, which ends deserialization.
    /// </summary>
    private sealed class LicenseDictionaryBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(string).FullName || typeName == typeof(object[]).FullName ||
                (typeName.StartsWith("System.Collections.", StringComparison.Ordinal) && typeName.IndexOf('[') == -1))
            {
                Type type = typeof(object).Assembly.GetType(typeName, false);
                if (type != null)
                    return type;
            }
            throw new SerializationException(typeName);
        }
    }

    /// <summary>
    /// Carries the arguments of one validation to another thread and brings back its result or
    /// exception; RunValidationLocked reads GetFailure before GetResult and rethrows a captured
    /// failure.
    /// </summary>
    private sealed class LicenseValidationWorker : ThreadWorker
    {
        private object instance;
        private Type type;
        private ActivationState2 state;
        private LicenseContext runtimeContext;
        private StackTrace stackTrace;
        private object[] args;
        private LicenseValidator validator;
        private Exception failure;
        private ActivationLicense result;

        public LicenseValidationWorker(object instance, Type type, ActivationState2 state, LicenseContext runtimeContext,
            StackTrace stackTrace, LicenseValidator validator, object[] args)
        {
            this.instance = instance;
            this.type = type;
            this.state = state;
            this.runtimeContext = runtimeContext;
            this.stackTrace = stackTrace;
            this.args = args;
            this.validator = validator;
            SetThrowOnError(true);
        }

        protected override void Execute()
        {
            try
            {
                // Catches everything so the waiting thread receives the exception through
                // GetFailure instead of losing it on the worker thread.
                result = LicenseCache.RunValidation(instance, type, state, runtimeContext, stackTrace, validator, args);
            }
            catch (Exception exc)
            {
                failure = exc;
            }
        }

        public Exception GetFailure()
        {
            return failure;
        }

        public ActivationLicense GetResult()
        {
            return result;
        }
    }

    /// <summary>
    /// One queued event call: the handler list captured when the event was raised, plus the sender
    /// and event arguments passed to DynamicInvoke.
    /// </summary>
    private struct PendingCallback
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LicenseSession Context;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Delegate Callback;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public object[] Arguments;

        public PendingCallback(LicenseSession context, Delegate callback, params object[] arguments)
        {
            Context = context;
            Callback = callback;
            Arguments = arguments;
        }
    }

    private delegate void TypeLicenseCallback(Type type);
    private delegate void LicenseReleaseCallback(ActivationLicense license);
    /// <summary>
    /// Contract for every validator run by RunValidationLocked: it returns the accepted license or
    /// null and receives the active session plus the caller's argument array, which may be null.
    /// </summary>
    private delegate ActivationLicense LicenseValidator(LicenseSession session, object[] args);
}

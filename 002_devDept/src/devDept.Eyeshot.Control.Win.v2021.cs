/// <summary>
/// Resolves a ProductLicense for a component type or instance, keeps resolved licenses in a static
/// cache, and routes licensing notifications to registered handlers. Every public request
/// (RequestLicense, GetLicense, RequestLicenseFromProvider, TryGetLicense) goes through RunLocked,
/// which builds or reuses a LicenseValidator and opens a named semaphore. It then calls
/// RunWithContext, which installs that validator as the active one under syncRoot, runs a resolver
/// delegate and restores the previous validator afterwards. ResolveLicense tries the cache, an
/// options template, registered licenses, assembly resource tables, license files in a list of
/// search directories, a manifest resource and finally deferred candidates. Each hit passes through
/// CommitLicense, which validates it and stores it in licenseCache. Error and message notifications
/// that carry a validator are queued to a background dispatch thread, and process, domain or
/// application exit flushes the cache.
/// </summary>
[System.Diagnostics.DebuggerStepThrough]
internal sealed class CachingLicenseProvider : System.ComponentModel.LicenseProvider
{
	/// <summary>
	/// Cache of committed licenses, keyed as built in CommitLicense and GetCachedLicense: an
	/// optional prefix with the instance type's assembly name, then either the target type's full
	/// name or the target assembly's name plus a fixed suffix. Values are ProductLicense instances,
	/// and the flush and invalidate paths dispose them on eviction.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static System.Collections.Hashtable licenseCache;

	/// <summary>
	/// Auto-reset signal that EnqueueCall sets and DispatchLoop waits on. Because the loop drains
	/// the whole queue after each wake-up, several Set calls made before it wakes cost only one
	/// pass.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static System.Threading.AutoResetEvent queueSignal;

	/// <summary>
	/// Licenses registered through RegisterLicense, keyed by the type's full name. Each list is
	/// kept newest first, and FindRegisteredLicense reads it in that order.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ProductLicense>> registeredLicenses;

	/// <summary>
	/// Multicast error handlers. Add and remove use a compare-exchange loop instead of a lock, so
	/// subscribing never blocks on syncRoot.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static ChangeHandler errorHandlers;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static ChangeHandler messageHandlers;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static ChangeHandler statusHandlers;

	/// <summary>
	/// Queue of handler calls waiting for the dispatch thread. EnsureDispatcher creates it lazily.
	/// EnqueueCall refuses new calls once it holds more than 1024 entries.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static System.Collections.Queue pendingCalls;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static ProgressHandler usageHandlers;

	/// <summary>
	/// Main monitor of the class. It guards cache reads and writes, dispatcher start-up, resource
	/// table loading, creation of registered lists and the whole body of RunWithContext, so license
	/// resolution in one domain runs one request at a time.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly object syncRoot;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly object guard;

	/// <summary>
	/// Set by OnShutdown and reported by IsShuttingDown. Nothing shown resets it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static bool shuttingDown;

	/// <summary>
	/// Resource tables read from calling assemblies, keyed by the assembly's CodeBase. A plain
	/// object stored as the value marks an assembly already probed without a usable table, so its
	/// resource is not read again.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static System.Collections.Hashtable resourceTables;

	/// <summary>
	/// All state is static, so instances created through this parameterless constructor carry no
	/// data of their own. The GetLicense override works the same for any instance.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public CachingLicenseProvider()
	{
	}

	/// <summary>
	/// Creates the shared collections and locks before hooking the exit events and starting the
	/// dispatcher, because those callbacks use them. OnShutdown is subscribed to three events and
	/// can run more than once. After the first flush the cache is empty, so later runs dispose
	/// nothing.
	/// </summary>
	static CachingLicenseProvider()
	{
		CachingLicenseProvider.licenseCache = new System.Collections.Hashtable();
		CachingLicenseProvider.queueSignal = new System.Threading.AutoResetEvent(false);
		CachingLicenseProvider.registeredLicenses = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ProductLicense>>();
		CachingLicenseProvider.syncRoot = new object();
		CachingLicenseProvider.guard = new object();
		CachingLicenseProvider.resourceTables = new System.Collections.Hashtable();
		System.AppDomain.CurrentDomain.ProcessExit += new System.EventHandler(CachingLicenseProvider.OnShutdown);
		System.AppDomain.CurrentDomain.DomainUnload += new System.EventHandler(CachingLicenseProvider.OnShutdown);
		System.Windows.Forms.Application.ApplicationExit += new System.EventHandler(CachingLicenseProvider.OnShutdown);
		CachingLicenseProvider.EnsureDispatcher();
	}

	/// <summary>
	/// Combines the handler into the current delegate and publishes the result only if no other
	/// thread changed the field in between; otherwise it retries with the newer value. Example:
	/// thread A reads null and builds h1. Thread B installs h2 first. A's compare-exchange returns
	/// h2, which differs from null, so A loops and installs Combine(h2, h1).
	/// </summary>
	public static void AddErrorHandler(ChangeHandler handler)
	{
		ChangeHandler current = CachingLicenseProvider.errorHandlers;
		ChangeHandler previous;
		do
		{
			previous = current;
			ChangeHandler value = (ChangeHandler)System.Delegate.Combine(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref CachingLicenseProvider.errorHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Same retry loop as AddErrorHandler, using Delegate.Remove, which drops the last occurrence
	/// of the handler's invocation list. Removing a handler that was never added leaves the field
	/// unchanged.
	/// </summary>
	public static void RemoveErrorHandler(ChangeHandler handler)
	{
		ChangeHandler current = CachingLicenseProvider.errorHandlers;
		ChangeHandler previous;
		do
		{
			previous = current;
			ChangeHandler value = (ChangeHandler)System.Delegate.Remove(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref CachingLicenseProvider.errorHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// With a validator, the call is queued with the handler set as it is now and runs later on the
	/// dispatch thread with a null sender, so handlers added afterwards are not called for this
	/// event. Without a validator, the handlers run at once on the caller's thread, and their
	/// exceptions reach the caller.
	/// </summary>
	public static void RaiseError(LicenseValidator validator, PayloadEventArgs args)
	{
		if (CachingLicenseProvider.errorHandlers != null)
		{
			if (validator != null)
			{
				CachingLicenseProvider.EnqueueCall(new CachingLicenseProvider.PendingCall(validator, CachingLicenseProvider.errorHandlers, new object[2]
				{
					null,
					args
				}));
			}
			else
			{
				CachingLicenseProvider.errorHandlers(null, args);
			}
		}
	}

	/// <summary>
	/// Starts the dispatcher if needed, so the queue exists before it is used. A LicensingException
	/// is thrown when more than 1024 calls are waiting. The check allows enqueuing while Count is
	/// at most 1024, so the queue can reach 1025 entries.
	/// </summary>
	private static void EnqueueCall(CachingLicenseProvider.PendingCall call)
	{
		CachingLicenseProvider.EnsureDispatcher();
		if (CachingLicenseProvider.pendingCalls.Count > 1024)
		{
			throw new LicensingException(StringTable.GetString(-908969741));
		}
		CachingLicenseProvider.pendingCalls.Enqueue(call);
		CachingLicenseProvider.queueSignal.Set();
	}

	/// <summary>
	/// Double-checked start: the unlocked test keeps later calls cheap, and the test inside
	/// syncRoot makes sure only one queue and one thread are created. The thread is a background
	/// thread, so it does not keep the process alive.
	/// </summary>
	private static void EnsureDispatcher()
	{
		if (CachingLicenseProvider.pendingCalls == null)
		{
			lock (CachingLicenseProvider.syncRoot)
			{
				if (CachingLicenseProvider.pendingCalls == null)
				{
					CachingLicenseProvider.pendingCalls = new System.Collections.Queue();
					new System.Threading.Thread(new System.Threading.ThreadStart(CachingLicenseProvider.DispatchLoop))
					{
						IsBackground = true
					}.Start();
				}
			}
		}
	}

	/// <summary>
	/// Lock-free add for message handlers, with the same compare-exchange retry as AddErrorHandler.
	/// </summary>
	public static void AddMessageHandler(ChangeHandler handler)
	{
		ChangeHandler current = CachingLicenseProvider.messageHandlers;
		ChangeHandler previous;
		do
		{
			previous = current;
			ChangeHandler value = (ChangeHandler)System.Delegate.Combine(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref CachingLicenseProvider.messageHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Lock-free remove for message handlers. Delegate.Remove drops the last matching occurrence.
	/// </summary>
	public static void RemoveMessageHandler(ChangeHandler handler)
	{
		ChangeHandler current = CachingLicenseProvider.messageHandlers;
		ChangeHandler previous;
		do
		{
			previous = current;
			ChangeHandler value = (ChangeHandler)System.Delegate.Remove(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref CachingLicenseProvider.messageHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Mirrors RaiseError for message handlers: the call is queued when a validator is given and is
	/// synchronous otherwise.
	/// </summary>
	internal static void RaiseMessage(LicenseValidator validator, PayloadEventArgs args)
	{
		if (CachingLicenseProvider.messageHandlers != null)
		{
			if (validator != null)
			{
				CachingLicenseProvider.EnqueueCall(new CachingLicenseProvider.PendingCall(validator, CachingLicenseProvider.messageHandlers, new object[2]
				{
					null,
					args
				}));
			}
			else
			{
				CachingLicenseProvider.messageHandlers(null, args);
			}
		}
	}

	/// <summary>
	/// Lock-free add for status handlers, using the same retry loop as the other handler lists.
	/// </summary>
	public static void AddStatusHandler(ChangeHandler handler)
	{
		ChangeHandler current = CachingLicenseProvider.statusHandlers;
		ChangeHandler previous;
		do
		{
			previous = current;
			ChangeHandler value = (ChangeHandler)System.Delegate.Combine(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref CachingLicenseProvider.statusHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Lock-free remove for status handlers, using the same retry loop.
	/// </summary>
	public static void RemoveStatusHandler(ChangeHandler handler)
	{
		ChangeHandler current = CachingLicenseProvider.statusHandlers;
		ChangeHandler previous;
		do
		{
			previous = current;
			ChangeHandler value = (ChangeHandler)System.Delegate.Remove(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref CachingLicenseProvider.statusHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Status handlers are invoked synchronously on the caller's thread with a null sender. An
	/// exception from a handler propagates to the caller.
	/// </summary>
	internal static void RaiseStatus(PayloadEventArgs args)
	{
		if (CachingLicenseProvider.statusHandlers != null)
		{
			CachingLicenseProvider.statusHandlers(null, args);
		}
	}

	/// <summary>
	/// Runs for the life of the domain on the background thread. It waits without timeout, then
	/// dequeues until the queue is empty. A call whose delegate has no Target is skipped; for a
	/// multicast delegate, Target is that of its last entry, so delegates ending in a static method
	/// are not invoked. The array {null, args} becomes the handler's (sender, e).
	/// </summary>
	private static void DispatchLoop()
	{
		while (true)
		{
			CachingLicenseProvider.queueSignal.WaitOne(-1, false);
			while (CachingLicenseProvider.pendingCalls.Count > 0)
			{
				CachingLicenseProvider.PendingCall call = (CachingLicenseProvider.PendingCall)CachingLicenseProvider.pendingCalls.Dequeue();
				if (call.Handler != null && call.Handler.Target != null)
				{
					try
					{
						// DynamicInvoke wraps exceptions thrown inside a handler in
						// TargetInvocationException, which is swallowed so one bad handler does
						// not stop later calls. Other exception types are not caught here.
						call.Handler.DynamicInvoke(call.Arguments);
					}
					catch (System.Reflection.TargetInvocationException)
					{
					}
				}
			}
		}
	}

	/// <summary>
	/// Lock-free add for usage handlers. Whether this field is non-null also decides the flag that
	/// RunWithContext passes to SetCommitted.
	/// </summary>
	public static void AddUsageHandler(ProgressHandler handler)
	{
		ProgressHandler current = CachingLicenseProvider.usageHandlers;
		ProgressHandler previous;
		do
		{
			previous = current;
			ProgressHandler value = (ProgressHandler)System.Delegate.Combine(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref CachingLicenseProvider.usageHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Lock-free remove for usage handlers. Removing the last one makes the field null again, which
	/// changes the value RunWithContext passes to SetCommitted.
	/// </summary>
	public static void RemoveUsageHandler(ProgressHandler handler)
	{
		ProgressHandler current = CachingLicenseProvider.usageHandlers;
		ProgressHandler previous;
		do
		{
			previous = current;
			ProgressHandler value = (ProgressHandler)System.Delegate.Remove(previous, handler);
			current = System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref CachingLicenseProvider.usageHandlers, value, previous);
		}
		while ((object)current != (object)previous);
	}

	/// <summary>
	/// Usage notifications are raised synchronously on the caller's thread; they are never queued.
	/// </summary>
	internal static void RaiseUsage(ValidationEventArgs args)
	{
		if (CachingLicenseProvider.usageHandlers != null)
		{
			CachingLicenseProvider.usageHandlers(null, args);
		}
	}

	/// <summary>
	/// The flag is set before flushing, so code that checks IsShuttingDown during the flush already
	/// sees true.
	/// </summary>
	private static void OnShutdown(object sender, System.EventArgs e)
	{
		CachingLicenseProvider.shuttingDown = true;
		CachingLicenseProvider.FlushLicenseCache();
	}

	/// <summary>
	/// Walks the error handler invocation list. A delegate to a static method (null Target with a
	/// Method) counts as live. A target that is a WeakReference counts only while it is alive and
	/// its Target is not null. Any other non-null target counts. Returns false when the list is
	/// empty or only dead weak targets remain.
	/// </summary>
	public static bool HasLiveHandlers()
	{
		if (CachingLicenseProvider.errorHandlers == null)
		{
			return false;
		}
		System.Delegate[] array = CachingLicenseProvider.errorHandlers.GetInvocationList();
		for (int i = 0; i < array.Length; i++)
		{
			System.Delegate @delegate = array[i];
			if (@delegate.Target == null)
			{
				if (@delegate.Method != null)
				{
					return true;
				}
			}
			else
			{
				object target = @delegate.Target;
				System.WeakReference weakReference = target as System.WeakReference;
				if (weakReference != null)
				{
					if (!weakReference.IsAlive)
					{
						continue;
					}
					target = weakReference.Target;
				}
				if (target != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the validator that RunWithContext installs for the duration of a request. Outside a
	/// request it is whatever value was restored after the last one.
	/// </summary>
	public static LicenseValidator GetCurrentSession()
	{
		return LicenseValidator.activeValidator;
	}

	public static bool IsShuttingDown()
	{
		return CachingLicenseProvider.shuttingDown;
	}

	/// <summary>
	/// StackTrace(1, false) skips this frame and captures no file information. The trace therefore
	/// starts at the caller, and FindEmbeddedLicense walks it to find the calling assembly. A null
	/// context makes RunLocked fall back to LicenseManager.CurrentContext.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	public static ProductLicense RequestLicense(object instance, System.Type type, ElementSettings settings)
	{
		return CachingLicenseProvider.RequestLicenseCore(instance, type, settings, null, new System.Diagnostics.StackTrace(1, false));
	}

	/// <summary>
	/// Binds ResolveLicense as the resolver with no arguments. Both RequestLicense and the
	/// GetLicense override funnel through here.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	private static ProductLicense RequestLicenseCore(object instance, System.Type type, ElementSettings settings, System.ComponentModel.LicenseContext context, System.Diagnostics.StackTrace stackTrace)
	{
		return CachingLicenseProvider.RunLocked(instance, type, settings, context, stackTrace, new CachingLicenseProvider.LicenseResolver(CachingLicenseProvider.ResolveLicense), null);
	}

	/// <summary>
	/// Searches the license sources in a fixed order and returns the first license that
	/// CommitLicense accepts. The deferred list collects candidates set aside by first-pass
	/// FindLicense calls across all sources; they are retried together at the end. An aborted
	/// validator stops the search at each checkpoint.
	/// </summary>
	private static ProductLicense ResolveLicense(LicenseValidator validator, object[] arguments)
	{
		ProductLicense license = null;
		System.Collections.ArrayList deferred = new System.Collections.ArrayList();
		// Pinned options bypass the cache here, and CommitLicense also skips storing for them, so
		// a pinned request always re-resolves.
		if (!validator.GetOptions().IsPinned())
		{
			license = CachingLicenseProvider.GetCachedLicense(validator);
		}
		// A cache hit, or a validator already aborted, ends the search before any file is touched.
		if (license != null || validator.IsAborted())
		{
			return license;
		}
		// Template items are tried first in a normal pass. If that finds nothing, only the
		// candidates it set aside are retried with includeDeferred set.
		if (validator.GetOptions().GetTemplate() != null)
		{
			license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindLicense(validator, validator.GetOptions().GetTemplate().GetItems(), false, deferred));
			if (license == null && deferred.Count > 0)
			{
				license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindLicense(validator, deferred, true, null));
			}
		}
		if (license != null || validator.IsAborted())
		{
			return license;
		}
		// When the options mark the license as required, none of the fallback sources below are
		// searched. An error is logged and null returned, which later makes RunWithContext throw
		// unless hasLicenseLoaded was set.
		if (validator.GetOptions().IsRequired())
		{
			validator.ReportError(StringTable.GetString(-908969770), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
			{
				ResourceFormatter.Format(StringTable.GetString(-908920477), new object[0])
			});
		}
		else
		{
			if (license == null)
			{
				// Registered licenses come first because callers put them there explicitly. The
				// license resource table of the calling assembly is tried next.
				license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindRegisteredLicense(validator, deferred));
			}
			if (license == null)
			{
				license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindEmbeddedLicense(validator, deferred));
			}
			if (license == null)
			{
				// Directories are scanned in the order GetSearchPaths builds them, and the search
				// stops at the first directory that yields a license. A directory that cannot be
				// listed is logged and skipped, and an empty one is logged too.
				foreach (string directory in CachingLicenseProvider.GetSearchPaths(validator))
				{
					StringList files = null;
					try
					{
						files = CachingLicenseProvider.GetLicenseFiles(directory);
					}
					catch (System.Exception ex)
					{
						validator.ReportError(StringTable.GetString(-908968130), directory, ex, ZaltaVex.Licensing.v5.ErrorSeverity.NotSet, new object[]
						{
							directory
						});
						continue;
					}
					if (files.Count == 0)
					{
						validator.ReportError(StringTable.GetString(-908969770), directory, null, ZaltaVex.Licensing.v5.ErrorSeverity.NotSet, new object[]
						{
							directory
						});
					}
					else
					{
						foreach (string file in files)
						{
							SecureDocument document = null;
							try
							{
								// Each file is loaded as its own document and searched in a normal
								// pass, so its activation or deferrable candidates are added to
								// the shared deferred list.
								document = new SecureDocument(file);
								license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindLicense(validator, document.GetItems(), false, deferred));
								if (license != null)
								{
									break;
								}
							}
							catch (System.Exception ex2)
							{
								// The inner exception chain is scanned for LicensingException
								// instances with two specific message templates. The skip template
								// wins when both occur and is logged without the exception object.
								// The other template lowers the severity to Low. Any other failure
								// is logged with severity NotSet, and the document is disposed.
								bool isLowSeverity = false;
								bool isSkipped = false;
								System.Exception inner = ex2.InnerException;
								while (inner != null)
								{
									LicensingException licensingException = inner as LicensingException;
									if (licensingException != null)
									{
										if (licensingException.GetMessageTemplate() == StringTable.GetString(-908929753))
										{
											isLowSeverity = true;
										}
										else if (licensingException.GetMessageTemplate() == StringTable.GetString(-908930643))
										{
											isSkipped = true;
										}
									}
									inner = inner.InnerException;
								}
								if (isSkipped)
								{
									validator.ReportError(StringTable.GetString(-908968160), file, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
									{
										file
									});
								}
								else if (isLowSeverity)
								{
									validator.ReportError(StringTable.GetString(-908968173), file, ex2, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
									{
										file
									});
								}
								else
								{
									validator.ReportError(StringTable.GetString(-908968173), file, ex2, ZaltaVex.Licensing.v5.ErrorSeverity.NotSet, new object[]
									{
										file
									});
								}
								if (document != null)
								{
									document.Dispose();
								}
							}
						}
						if (license != null)
						{
							break;
						}
					}
				}
			}
			if (license == null)
			{
				try
				{
					// Last file-based source: a license document embedded as a manifest resource
					// of the target type. An exception while loading it is logged as High and does
					// not end resolution.
					SecureDocument embeddedDocument = CachingLicenseProvider.LoadLicenseFromType(validator.GetTargetType());
					if (embeddedDocument != null)
					{
						license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindLicense(validator, embeddedDocument.GetItems(), false, deferred));
					}
					else
					{
						validator.ReportError(StringTable.GetString(-908969770), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
						{
							ResourceFormatter.Format(StringTable.GetString(-908920477), new object[0])
						});
					}
				}
				catch (System.Exception ex4)
				{
					validator.ReportError(StringTable.GetString(-908969770), null, ex4, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[]
					{
						ResourceFormatter.Format(StringTable.GetString(-908920477), new object[0])
					});
				}
			}
			if (license == null)
			{
				// Final pass over every candidate set aside by the earlier passes, now with
				// includeDeferred set and no further deferral.
				license = CachingLicenseProvider.CommitLicense(validator, CachingLicenseProvider.FindLicense(validator, deferred, true, null));
			}
			if (license != null)
			{
				return license;
			}
		}
		// Reached after the required-license branch or when every source failed. RunWithContext
		// turns this null into a LicenseDeniedException unless the validator says a license was
		// loaded.
		return null;
	}

	/// <summary>
	/// Needs at least an instance or a type. A context that is already a LicenseValidator is reused
	/// as is, which is how RequestLicenseFromProvider passes its own validator. Otherwise a new
	/// validator wraps the given context, or LicenseManager.CurrentContext when none is given. The
	/// semaphore handle returned for the validator's lock name is disposed in finally whether the
	/// request succeeds or throws.
	/// </summary>
	private static ProductLicense RunLocked(object instance, System.Type type, ElementSettings settings, System.ComponentModel.LicenseContext context, System.Diagnostics.StackTrace stackTrace, CachingLicenseProvider.LicenseResolver resolver, object[] arguments)
	{
		if (instance == null && type == null)
		{
			throw new System.ArgumentNullException(StringTable.GetString(-908968077));
		}
		LicenseValidator created = context as LicenseValidator;
		if (!(context is LicenseValidator))
		{
			created = new LicenseValidator((context == null) ? System.ComponentModel.LicenseManager.CurrentContext : context, type, instance, settings, stackTrace);
		}
		LicenseValidator validator = created;
		System.IDisposable disposable = CachingLicenseProvider.EnterNamedLock(validator.GetLockName());
		ProductLicense result;
		try
		{
			result = CachingLicenseProvider.RunWithContext(validator, instance, type, settings, context, stackTrace, resolver, arguments);
		}
		finally
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return result;
	}

	/// <summary>
	/// The semaphore name comes from a format string and the hash code of the lock name. An
	/// existing semaphore is opened with Modify and Synchronize rights. If none exists, one is
	/// created with count 1 of 1 and an access rule that grants those rights to the World SID, so
	/// processes under other accounts can open it too. The Semaphore is returned as IDisposable for
	/// the caller to close.
	/// </summary>
	internal static System.IDisposable EnterNamedLock(string lockName)
	{
		string name = string.Format(StringTable.GetString(-908968090), lockName.GetHashCode());
		System.Threading.Semaphore semaphore = null;
		System.Threading.Semaphore.TryOpenExisting(name, System.Security.AccessControl.SemaphoreRights.Modify | System.Security.AccessControl.SemaphoreRights.Synchronize, out semaphore);
		if (semaphore == null)
		{
			System.Security.AccessControl.SemaphoreSecurity semaphoreSecurity = new System.Security.AccessControl.SemaphoreSecurity();
			System.Security.Principal.SecurityIdentifier identity = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
			semaphoreSecurity.SetAccessRule(new System.Security.AccessControl.SemaphoreAccessRule(identity, System.Security.AccessControl.SemaphoreRights.Modify | System.Security.AccessControl.SemaphoreRights.Synchronize, System.Security.AccessControl.AccessControlType.Allow));
			bool createdNew;
			// If another process creates the same name between the failed open and this call, the
			// constructor opens that existing semaphore and createdNew comes back false.
			semaphore = new System.Threading.Semaphore(1, 1, name, out createdNew, semaphoreSecurity);
		}
		return semaphore;
	}

	/// <summary>
	/// Runs one resolution with this validator installed as both LicenseValidator.activeValidator
	/// and the current validator, then restores both. Failures are logged instead of thrown until
	/// the finally block, which may show UI, write a notice, run the settings callback and validate
	/// all items. It then decides whether to throw LicenseDeniedException.
	/// </summary>
	private static ProductLicense RunWithContext(LicenseValidator validator, object instance, System.Type type, ElementSettings settings, System.ComponentModel.LicenseContext context, System.Diagnostics.StackTrace stackTrace, CachingLicenseProvider.LicenseResolver resolver, object[] arguments)
	{
		// On a thread that is not STA, in an interactive host that is not disabled, the whole
		// RunLocked call is repeated on a LicenseCreationTask and this thread waits for it. An
		// exception captured on that worker is rethrown here.
		if (System.Threading.Thread.CurrentThread.ApartmentState != System.Threading.ApartmentState.STA && !SupportUtilities.IsNonInteractive() && !SupportUtilities.IsDisabledHost())
		{
			CachingLicenseProvider.LicenseCreationTask task = new CachingLicenseProvider.LicenseCreationTask(instance, type, settings, context, stackTrace, resolver, arguments);
			task.RunAndWait();
			if (task.GetError() != null)
			{
				throw task.GetError();
			}
			return task.GetResult();
		}
		ProductLicense result;
		// Holding syncRoot for the entire resolution keeps the cache, the active validator and the
		// current validator consistent. A nested request on the same thread re-enters the monitor
		// and later restores the outer validator.
		lock (CachingLicenseProvider.syncRoot)
		{
			ProductLicense license = null;
			LicenseValidator previousActive = null;
			LicenseValidator previousCurrent = null;
			try
			{
				if (settings != null)
				{
					// Settings are sealed before resolution starts, so callbacks made during
					// resolution see fixed values.
					settings.Seal();
				}
				previousActive = LicenseValidator.activeValidator;
				LicenseValidator.activeValidator = validator;
				previousCurrent = LicenseValidator.GetCurrent();
				LicenseValidator.SetCurrent(validator);
				// The committed flag depends on whether any usage handler is subscribed at this
				// moment, and it is checked again in finally before any dialog is shown.
				validator.SetCommitted(CachingLicenseProvider.usageHandlers != null);
				ErrorLogger.Configure(validator.GetProperties().GetLogSettings());
				validator.LoadStoredLicense();
				// The resolver is the only step that varies between request kinds: ResolveLicense,
				// ResolveFromProvider or DeactivateLicense, with the arguments array passed
				// through unchanged.
				license = resolver(validator, arguments);
			}
			catch (System.Exception ex)
			{
				license = null;
				if (validator == null)
				{
					throw;
				}
				validator.GetOptions().GetParent();
				// Any exception from the steps above is logged as High and leaves license null, so
				// the failure path in finally runs.
				validator.ReportError(StringTable.GetString(-908947168), null, ex, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[0]);
			}
			finally
			{
				if (validator != null)
				{
					// Failure path: an abort is logged, a background check is started with its
					// errors ignored, and a dialog is shown only when the validator is not
					// committed, the options are enabled and the validator can show UI. Hidden
					// settings turn that dialog case into an immediate LicenseDeniedException.
					if (license == null)
					{
						if (validator.IsAborted())
						{
							validator.ReportError(StringTable.GetString(-908968109), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[0]);
						}
						try
						{
							validator.StartBackgroundCheck();
						}
						catch
						{
						}
						if (!validator.IsCommitted() && validator.GetOptions().IsEnabled() && validator.CanShowUi())
						{
							if (settings != null && settings.Hidden)
							{
								throw new LicenseDeniedException(validator);
							}
							try
							{
								validator.ShowFormDialog(StringTable.GetString(-908968006), StringTable.GetString(-908968039), ResourceFormatter.Format(StringTable.GetString(-908934364), new object[]
								{
									validator.GetProperties().GetProductName(),
									validator.GetProperties().GetProductVersion()
								}), validator.GetErrorLog());
							}
							catch
							{
							}
						}
					}
					// A visible, non-compact notice is written in yellow to the console when a
					// console cursor is available, and the previous colour is restored. Otherwise
					// it is shown by ErrorLogger, but only in an interactive host with no debugger
					// attached.
					if (validator.GetOptions().IsVisible() && !validator.GetOptions().IsCompact())
					{
						if (SupportUtilities.HasConsoleCursor())
						{
							System.ConsoleColor foregroundColor = System.Console.ForegroundColor;
							System.Console.ForegroundColor = System.ConsoleColor.Yellow;
							System.Console.WriteLine(ResourceFormatter.Format(StringTable.GetString(-908967941), new object[0]));
							System.Console.ForegroundColor = foregroundColor;
						}
						else if (!SupportUtilities.IsNonInteractive() && !System.Diagnostics.Debugger.IsAttached)
						{
							ErrorLogger.Show(ResourceFormatter.Format(StringTable.GetString(-908967941), new object[0]), null);
						}
					}
					try
					{
						// The settings style callback receives a diagnostic report built from the
						// error log. Its exceptions are ignored so they cannot replace the result.
						if (settings != null && settings.GetStyle() != null)
						{
							settings.GetStyle()(validator, SupportUtilities.BuildDiagnosticReport(null, validator.GetErrorLog(), validator));
						}
					}
					catch
					{
					}
					try
					{
						validator.ValidateAll();
					}
					catch
					{
					}
				}
				LicenseValidator.activeValidator = previousActive;
				LicenseValidator.SetCurrent(previousCurrent);
				// A null license is returned without throwing only when the resolver set
				// hasLicenseLoaded, as ResolveFromProvider and DeactivateLicense do. Every other
				// null result throws here.
				if (license == null && validator != null && !validator.hasLicenseLoaded)
				{
					throw new LicenseDeniedException(validator);
				}
			}
			result = license;
		}
		return result;
	}

	/// <summary>
	/// The store is required. The validator is passed as the context so RunLocked reuses it; a null
	/// validator makes RunLocked build a new one. The store and provider name travel to
	/// ResolveFromProvider in the arguments array.
	/// </summary>
	public static ProductLicense RequestLicenseFromProvider(ISettingsStore store, string providerName, object instance, System.Type type, ElementSettings settings, LicenseValidator validator)
	{
		if (store == null)
		{
			throw new System.ArgumentNullException(StringTable.GetString(-908967970));
		}
		return CachingLicenseProvider.RunLocked(instance, type, settings, validator, new System.Diagnostics.StackTrace(1, false), new CachingLicenseProvider.LicenseResolver(CachingLicenseProvider.ResolveFromProvider), new object[]
		{
			store,
			providerName
		});
	}

	/// <summary>
	/// Loads the license held by the store, validates every item of its file, disables the options
	/// and marks the validator as loaded, so a null return does not throw in RunWithContext. The
	/// store is cast to LicenseComponent, so a store of another type fails with an
	/// InvalidCastException, which RunWithContext logs.
	/// </summary>
	private static ProductLicense ResolveFromProvider(LicenseValidator validator, object[] arguments)
	{
		ISettingsStore store = arguments[0] as ISettingsStore;
		string providerName = arguments[1] as string;
		// A missing provider name falls back to a fixed name from the string table.
		if (providerName == null)
		{
			providerName = StringTable.GetString(-908947912);
		}
		ProductLicense license = ((LicenseComponent)store).GetLicense();
		foreach (ProductLicense item in license.GetLicenseFile().GetItems())
		{
			validator.ValidateItem(item);
		}
		validator.GetOptions().SetEnabled(false);
		validator.hasLicenseLoaded = true;
		validator.SetPendingLicense(license);
		// Inputs are seeded from the license notices only when the options have no inputs yet, and
		// existing keys are never overwritten.
		if (validator.GetOptions().GetInputs().Count == 0)
		{
			foreach (System.Collections.DictionaryEntry dictionaryEntry in license.GetNotices())
			{
				if (!validator.GetOptions().GetInputs().ContainsKey(dictionaryEntry.Key as string))
				{
					validator.GetOptions().GetInputs()[dictionaryEntry.Key as string] = (dictionaryEntry.Value as string);
				}
			}
		}
		// Success commits the license read from the store again after the provider has run. Retry
		// restarts resolution through ResolveLicenseRetried. Any other result returns null.
		ResultCode resultCode = validator.RunProvider(store, providerName);
		if (resultCode == ResultCode.Success)
		{
			return CachingLicenseProvider.CommitLicense(validator, ((LicenseComponent)store).GetLicense());
		}
		if (resultCode == ResultCode.Retry)
		{
			return CachingLicenseProvider.ResolveLicenseRetried(validator);
		}
		return null;
	}

	/// <summary>
	/// Runs DeactivateLicense for the given license. The local license parameter is replaced by the
	/// result, which does not affect the caller's variable. codes receives the activation codes
	/// gathered during a completed deactivation, and the method returns true only when deactivation
	/// finished.
	/// </summary>
	public static bool TryGetLicense(ProductLicense license, object instance, System.Type type, ElementSettings settings, out string[] codes)
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		license = CachingLicenseProvider.RunLocked(instance, type, settings, null, new System.Diagnostics.StackTrace(1, false), new CachingLicenseProvider.LicenseResolver(CachingLicenseProvider.DeactivateLicense), new object[]
		{
			license,
			list
		});
		codes = list.ToArray();
		LicenseValidator.WriteTrace(StringTable.GetString(-908967983), new object[]
		{
			codes,
			ProductLicense.Describe(license)
		});
		return license != null;
	}

	/// <summary>
	/// Same as the overload above, except the gathered activation codes are discarded. Only the
	/// trace message differs.
	/// </summary>
	public static bool TryGetLicense(ProductLicense license, object instance, System.Type type, ElementSettings settings)
	{
		System.Collections.Generic.List<string> codes = new System.Collections.Generic.List<string>();
		license = CachingLicenseProvider.RunLocked(instance, type, settings, null, new System.Diagnostics.StackTrace(1, false), new CachingLicenseProvider.LicenseResolver(CachingLicenseProvider.DeactivateLicense), new object[]
		{
			license,
			codes
		});
		LicenseValidator.WriteTrace(StringTable.GetString(-908968417), new object[]
		{
			ProductLicense.Describe(license)
		});
		return license != null;
	}

	/// <summary>
	/// Deactivates a license that has at least one active ActivationLicense component with
	/// credentials. With UI allowed, the settings provider of every component must return Success.
	/// Without UI, every active component is first checked in the CheckPermission phase and then
	/// deactivated in the Commit phase. Any failure returns null before the license files are
	/// touched. The license argument must not be null, because its file is read for the trace.
	/// </summary>
	private static ProductLicense DeactivateLicense(LicenseValidator validator, object[] arguments)
	{
		validator.hasLicenseLoaded = true;
		validator.GetOptions().SetEnabled(false);
		ProductLicense license = arguments[0] as ProductLicense;
		LicenseValidator.WriteTrace(true, StringTable.GetString(-908968335), new object[]
		{
			ProductLicense.Describe(license),
			license.GetLicenseFile().GetLocation()
		});
		System.Collections.Generic.List<string> list = arguments[1] as System.Collections.Generic.List<string>;
		LicenseComponent[] array = license.GetComponents().FindComponents(typeof(ActivationLicense), true);
		// A license with no activation components cannot be deactivated here, so null is returned.
		// Because hasLicenseLoaded is already set, no denial exception follows.
		if (array == null || array.Length == 0)
		{
			return null;
		}
		bool isActive = false;
		for (int i = 0; i < array.Length; i++)
		{
			ActivationLicense activation = (ActivationLicense)array[i];
			// OR-accumulates over all components, so one active component with credentials is
			// enough to continue.
			isActive |= (activation.HasCredentials() && activation.GetIsActive());
		}
		validator.Trace(StringTable.GetString(-908968375), new object[]
		{
			isActive
		});
		if (!isActive)
		{
			return null;
		}
		validator.SetPendingLicense(license);
		if (validator.CanShowUi())
		{
			for (int j = 0; j < array.Length; j++)
			{
				ActivationLicense activation2 = (ActivationLicense)array[j];
				validator.Trace(StringTable.GetString(-908968299), new object[]
				{
					activation2
				});
				if (validator.RunProvider((ISettingsStore)activation2, StringTable.GetString(-908948047)) != ResultCode.Success)
				{
					validator.Trace(StringTable.GetString(-908968204), new object[0]);
					return null;
				}
			}
		}
		else
		{
			ZaltaVex.Licensing.v5.DeactivationPhase deactivationPhase = ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission;
			// Two passes over the same components. Pass 0 runs CheckPermission on each active one,
			// and pass 1 runs Commit. With components A and B, the order is check A, check B,
			// commit A, commit B; if checking B fails, null is returned before A is committed.
			for (int k = 0; k < 2; k++)
			{
				for (int l = 0; l < array.Length; l++)
				{
					ActivationLicense activation3 = (ActivationLicense)array[l];
					if (activation3.HasCredentials() && activation3.GetIsActive())
					{
						validator.Trace(StringTable.GetString(-908968235), new object[]
						{
							activation3,
							deactivationPhase
						});
						if (activation3.Deactivate(validator, true, deactivationPhase) != ZaltaVex.Licensing.v5.ValidationResult.Valid)
						{
							validator.Trace(StringTable.GetString(-908968650), new object[0]);
							return null;
						}
					}
				}
				deactivationPhase = ZaltaVex.Licensing.v5.DeactivationPhase.Commit;
			}
		}
		// After all components succeed, the license itself is deactivated, its files are deleted
		// and every cache entry for it is evicted. The validator's activation codes are then
		// appended to the caller's list.
		license.Deactivate(false);
		license.GetLicenseFile().DeleteFiles(true, true);
		CachingLicenseProvider.InvalidateLicense(license);
		list.AddRange((System.Collections.Generic.IEnumerable<string>)validator.activationCodes.Values);
		validator.Trace(StringTable.GetString(-908968685), new object[0]);
		return license;
	}

	/// <summary>
	/// Validates the license and, on success, records it in the cache and attaches its components.
	/// A null license passes straight through as null, so callers can chain it after a FindLicense
	/// that found nothing.
	/// </summary>
	private static ProductLicense CommitLicense(LicenseValidator validator, ProductLicense license)
	{
		if (license == null)
		{
			return null;
		}
		validator.Trace(StringTable.GetString(-908968591), new object[]
		{
			ProductLicense.Describe(license),
			license.GetLicenseFile().GetLocation()
		});
		if (CachingLicenseProvider.ValidateLicense(validator, license) != ZaltaVex.Licensing.v5.ValidationResult.Valid)
		{
			return null;
		}
		string prefix = null;
		// The prefix separates instances whose runtime type differs from the target type. Example:
		// an instance of a type from assembly "App" licensed against target "Lib.Grid" gets key
		// "AppLib.Grid", while a plain Lib.Grid instance gets "Lib.Grid".
		if (validator.GetInstance() != null && validator.GetInstance().GetType() != validator.GetTargetType())
		{
			prefix = TypeNameResolver.ToSimpleName(validator.GetInstance().GetType().Assembly);
		}
		string key;
		// A license that names a fixed marker among its target types, or names no target types, is
		// stored under an assembly-wide key (prefix + target assembly name + suffix). Any other
		// license is stored under the target type's key.
		if (license.GetTargetTypes().ContainsString(StringTable.GetString(-908943050)) || license.GetTargetTypes().Count == 0)
		{
			key = prefix + TypeNameResolver.ToSimpleName(validator.GetTargetType().Assembly) + StringTable.GetString(-908968626);
		}
		else
		{
			key = prefix + validator.GetTargetType().FullName;
		}
		if (!validator.GetOptions().IsPinned())
		{
			license.isCached = true;
			ProductLicense existing = CachingLicenseProvider.licenseCache[key] as ProductLicense;
			// A different license already under the key is disposed only when it comes from
			// another license file. The new license then replaces it and its components are
			// attached.
			if (existing != null && existing != license && existing.GetLicenseFile() != license.GetLicenseFile())
			{
				existing.Dispose();
			}
			if (existing != license)
			{
				CachingLicenseProvider.licenseCache[key] = license;
				license.GetComponents().Attach();
			}
		}
		// In design-time mode the license key is also saved against the target type.
		if (validator.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
		{
			validator.SetSavedLicenseKey(validator.GetTargetType(), license.GetLicenseKey());
		}
		license.GetComponents().Attach();
		validator.ValidateItem(license.GetLicenseFile());
		return license;
	}

	/// <summary>
	/// Sets the pending license for the duration of validation and clears it in finally on every
	/// exit. Activated licenses must first load their validation data with their key; a failure
	/// there returns Invalid without logging. A component failure logs the prepared error and
	/// returns that result. Only a fully valid license is saved when dirty, stored, and has the
	/// validator's workers resumed.
	/// </summary>
	private static ZaltaVex.Licensing.v5.ValidationResult ValidateLicense(LicenseValidator validator, ProductLicense license)
	{
		validator.SetPendingLicense(license);
		ZaltaVex.Licensing.v5.ValidationResult result;
		try
		{
			LicenseError error = new LicenseError(StringTable.GetString(-908968633), license, null, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[0]);
			// Change tracking is reset only for a license that is not being disposed.
			if (!license.GetIsDisposing())
			{
				((IChangeNotifier)license).Reset();
			}
			validator.SetLicense(license);
			license.GetComponents().PrepareValidation();
			if (license.GetIsActivated() && !license.LoadValidationData(validator, license.GetKeyValue()))
			{
				result = ZaltaVex.Licensing.v5.ValidationResult.Invalid;
			}
			else
			{
				ZaltaVex.Licensing.v5.ValidationResult validationResult = license.GetComponents().ValidateComponents(validator);
				if (validationResult != ZaltaVex.Licensing.v5.ValidationResult.Valid)
				{
					validator.ReportError(error);
					result = validationResult;
				}
				else
				{
					license.SaveIfDirty();
					license.ValidateAndStore(validator, false);
					validator.ResumeWorkers();
					result = ZaltaVex.Licensing.v5.ValidationResult.Valid;
				}
			}
		}
		finally
		{
			validator.SetPendingLicense(null);
		}
		return result;
	}

	/// <summary>
	/// Builds the ordered, de-duplicated list of directories that ResolveLicense scans for license
	/// files; earlier entries are scanned first. The order is: option items, the AppDomain license
	/// file folder, folders found through design-time services, design-time assembly folders, the
	/// target assembly's folder, the entry assembly's folder, and then the domain's base, relative,
	/// application base, private bin and probe paths, and the shared directory.
	/// </summary>
	private static StringList GetSearchPaths(LicenseValidator validator)
	{
		if (validator == null)
		{
			throw new System.ArgumentNullException(StringTable.GetString(-908968531));
		}
		validator.GetInstance();
		StringList paths = new StringList();
		System.Type type = validator.GetTargetType();
		if (validator.GetOptions().GetItems() != null && validator.GetOptions().GetItems().Length != 0)
		{
			string[] array = validator.GetOptions().GetItems();
			for (int i = 0; i < array.Length; i++)
			{
				CachingLicenseProvider.AddSearchPath(paths, array[i]);
			}
		}
		if (System.AppDomain.CurrentDomain.SetupInformation.LicenseFile != null)
		{
			CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(System.AppDomain.CurrentDomain.SetupInformation.LicenseFile));
		}
		object projectItem = null;
		string projectPath = null;
		string firstFolder = null;
		string secondFolder = null;
		try
		{
			// A service whose type name comes from the string table is queried, and a non-public
			// property and method on it are read by reflection to get a path. That path and one
			// fixed subfolder of it are added.
			object service = validator.GetService(System.Type.GetType(StringTable.GetString(-908968544)));
			if (service != null)
			{
				object container = service.GetType().InvokeMember(StringTable.GetString(-908968471), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, service, null);
				if (container != null)
				{
					string path = container.GetType().InvokeMember(StringTable.GetString(-908968916), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod, null, container, null) as string;
					CachingLicenseProvider.AddSearchPath(paths, path);
					CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.Combine(path, StringTable.GetString(-908968843)));
				}
			}
			// The type resolution service may be a wrapper, recognised by the end of its type
			// name; in that case the real resolver is read from a non-public field. A project item
			// is then read from it, and from that a project path and a chain of three public
			// properties leading to two folder names.
			object resolver = validator.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService));
			if (resolver != null)
			{
				if (resolver.GetType().Name.EndsWith(StringTable.GetString(-908968849)))
				{
					resolver = resolver.GetType().InvokeMember(StringTable.GetString(-908968892), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField, null, resolver, new object[0]);
				}
				try
				{
					projectItem = resolver.GetType().InvokeMember(StringTable.GetString(-908968784), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, resolver, new object[0]);
				}
				catch
				{
				}
				if (projectItem != null)
				{
					projectPath = projectItem.GetType().InvokeMember(StringTable.GetString(-908968794), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, projectItem, new object[0]) as string;
					object level1 = projectItem.GetType().InvokeMember(StringTable.GetString(-908968811), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, projectItem, new object[0]);
					if (level1 != null)
					{
						object level2 = level1.GetType().InvokeMember(StringTable.GetString(-908968712), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, level1, new object[0]);
						if (level2 != null)
						{
							object level3 = level2.GetType().InvokeMember(StringTable.GetString(-908933706), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, level2, new object[0]);
							if (level3 != null)
							{
								object property = level3.GetType().InvokeMember(StringTable.GetString(-908968734), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, level3, new object[]
								{
									StringTable.GetString(-908968747)
								});
								if (property != null)
								{
									firstFolder = property.GetType().InvokeMember(StringTable.GetString(-908922184), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, property, new object[0]) as string;
								}
								property = level3.GetType().InvokeMember(StringTable.GetString(-908968734), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, level3, new object[]
								{
									StringTable.GetString(-908968762)
								});
								if (property != null)
								{
									secondFolder = property.GetType().InvokeMember(StringTable.GetString(-908922184), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, property, new object[0]) as string;
								}
							}
						}
					}
				}
			}
			// The project's folder, one fixed subfolder and the two folder names read above, all
			// relative to the project folder. Any failure in this reflection block is swallowed
			// and skips the rest of it, but not the paths added after it.
			if (projectPath != null)
			{
				CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(projectPath));
				CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(projectPath), StringTable.GetString(-908971222)));
				if (firstFolder != null && firstFolder.Length > 0)
				{
					CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(projectPath), firstFolder));
				}
				if (secondFolder != null && secondFolder.Length > 0)
				{
					CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(projectPath), secondFolder));
				}
			}
		}
		catch (System.Exception)
		{
		}
		// In design-time mode the resolution service's paths for the target, entry and calling
		// assemblies are added. When it has no path for an assembly, GetDirectoryName gets null
		// and AddSearchPath ignores it.
		if (validator != null && validator.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
		{
			System.ComponentModel.Design.ITypeResolutionService typeResolutionService = validator.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService)) as System.ComponentModel.Design.ITypeResolutionService;
			if (typeResolutionService != null)
			{
				CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(typeResolutionService.GetPathOfAssembly(type.Assembly.GetName())));
				if (System.Reflection.Assembly.GetEntryAssembly() != null)
				{
					CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(typeResolutionService.GetPathOfAssembly(System.Reflection.Assembly.GetEntryAssembly().GetName())));
				}
				if (System.Reflection.Assembly.GetCallingAssembly() != null)
				{
					CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(typeResolutionService.GetPathOfAssembly(System.Reflection.Assembly.GetCallingAssembly().GetName())));
				}
			}
		}
		// Dynamic assemblies, either AssemblyBuilder or a runtime type matched by name, are
		// skipped because they have no file to take a folder from.
		if (type != null && !(type.Assembly is System.Reflection.Emit.AssemblyBuilder) && !(type.Assembly.GetType().Name == StringTable.GetString(-908923133)))
		{
			CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(CachingLicenseProvider.GetAssemblyPath(type.Assembly)));
		}
		if (System.Reflection.Assembly.GetEntryAssembly() != null)
		{
			CachingLicenseProvider.AddSearchPath(paths, System.IO.Path.GetDirectoryName(CachingLicenseProvider.GetAssemblyPath(System.Reflection.Assembly.GetEntryAssembly())));
		}
		System.AppDomain currentDomain = System.AppDomain.CurrentDomain;
		CachingLicenseProvider.AddSearchPath(paths, currentDomain.BaseDirectory);
		CachingLicenseProvider.AddSearchPath(paths, currentDomain.RelativeSearchPath);
		CachingLicenseProvider.AddSearchPath(paths, currentDomain.SetupInformation.ApplicationBase);
		// Private bin and probe paths are semicolon-separated lists, so each trimmed part is added
		// on its own.
		if (currentDomain.SetupInformation.PrivateBinPath != null)
		{
			string[] array2 = currentDomain.SetupInformation.PrivateBinPath.Split(new char[]
			{
				';'
			});
			for (int j = 0; j < array2.Length; j++)
			{
				CachingLicenseProvider.AddSearchPath(paths, array2[j].Trim());
			}
		}
		if (currentDomain.SetupInformation.PrivateBinPathProbe != null)
		{
			string[] array3 = currentDomain.SetupInformation.PrivateBinPathProbe.Split(new char[]
			{
				';'
			});
			for (int k = 0; k < array3.Length; k++)
			{
				CachingLicenseProvider.AddSearchPath(paths, array3[k].Trim());
			}
		}
		CachingLicenseProvider.AddSearchPath(paths, DirectoryLocator.GetSharedDirectory());
		return paths;
	}

	private static string GetAssemblyPath(System.Reflection.Assembly assembly)
	{
		System.Uri uri = new System.Uri(assembly.CodeBase);
		string str = uri.LocalPath;
		if (uri.Fragment != null)
		{
			str += System.Uri.UnescapeDataString(uri.Fragment);
		}
		return System.IO.Path.GetFullPath(str);
	}

	/// <summary>
	/// Adds a directory only if it exists, in normalised full form, and is not already present.
	/// Null, blank and wildcard paths are ignored, and any exception drops the path without an
	/// error.
	/// </summary>
	private static void AddSearchPath(StringList paths, string path)
	{
		if (path == null || path.Trim().Length == 0 || path.IndexOf('*') != -1)
		{
			return;
		}
		try
		{
			string tempPath = System.IO.Path.GetTempPath();
			// Paths under the user's temp folder are rejected by a case-insensitive prefix
			// compare.
			if (System.String.Compare(path, 0, tempPath, 0, tempPath.Length, true) == 0)
			{
				return;
			}
			// Relative paths are resolved against the domain's base directory; Path.Combine
			// returns a rooted path unchanged.
			string text = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, path);
			// Paths starting with a fixed prefix from the string table are cut after a separator
			// marker (one of two, with the second tried when the first is absent). A following
			// slash is dropped as well, and the remainder is used as the directory.
			if (path.StartsWith(StringTable.GetString(-908971235)))
			{
				int num = path.IndexOf(StringTable.GetString(-908975457));
				if (num == -1)
				{
					num = path.IndexOf(StringTable.GetString(-908951051));
				}
				if (path.Length > 1 && (path[num + 1] == '/' || path[num + 1] == '\\'))
				{
					num++;
				}
				text = path.Substring(num + 1);
			}
			// Example: base "C:\app\" and path "lic/" combine to "C:\app\lic/". That becomes
			// "C:\app\lic\" after the separator swap and "C:\app\lic" after trimming, and it is
			// added only if that directory exists.
			if (text.IndexOf(System.IO.Path.AltDirectorySeparatorChar) > -1)
			{
				text = text.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
			}
			if (text.EndsWith(new string(System.IO.Path.DirectorySeparatorChar, 1)))
			{
				text = text.Substring(0, text.Length - 1);
			}
			if (!System.IO.Directory.Exists(text))
			{
				return;
			}
			text = System.IO.Path.GetFullPath(text);
			// Comparison is case-insensitive with invariant culture, so the first spelling of a
			// directory wins and keeps its position.
			foreach (string existing in paths)
			{
				if (System.String.Compare(existing, text, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return;
				}
			}
			paths.AddString(text);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Lists the candidate license files of one directory in the order ResolveLicense tries them.
	/// Directory.GetFiles errors propagate, and ResolveLicense logs them. A file is replaced by its
	/// temp-file counterpart when that exists.
	/// </summary>
	private static StringList GetLicenseFiles(string directory)
	{
		StringList files = new StringList();
		files.AddRange(System.IO.Directory.GetFiles(directory, StringTable.GetString(-908971247)));
		for (int i = 0; i < files.Count; i++)
		{
			string text = SecureDocument.GetTempFilePath(files[i]);
			if (System.IO.File.Exists(text))
			{
				files[i] = text;
			}
		}
		// When the block check allows it, files in the isolated storage folder tied to the
		// directory's parent are inserted at the front under a fixed prefix, removing the plain
		// disk entry for the same path. They are therefore tried before disk files, in reverse of
		// the order GetFileNames returned them. Storage errors are ignored.
		try
		{
			if (!SupportUtilities.IsRijndaelBlocked())
			{
				using (System.IO.IsolatedStorage.IsolatedStorageFile isolatedStorageFile = SecureDocument.GetStorage())
				{
					string searchPattern = System.IO.Path.Combine(SecureDocument.GetStorageDirectory(System.IO.Path.GetDirectoryName(directory)), StringTable.GetString(-908971247));
					if (SecureDocument.StorageDirectoryExists(System.IO.Path.GetDirectoryName(directory)))
					{
						string[] fileNames = isolatedStorageFile.GetFileNames(searchPattern);
						for (int k = 0; k < fileNames.Length; k++)
						{
							string fileName = fileNames[k];
							string fullPath = System.IO.Path.Combine(directory, fileName);
							if (files.ContainsString(fullPath))
							{
								files.RemoveString(fullPath);
							}
							files.InsertAt(0, StringTable.GetString(-908920822) + fullPath);
						}
					}
				}
			}
		}
		catch
		{
		}
		// Only names ending in one of two extensions, compared in invariant lower case, are kept.
		// The index is stepped back after each removal so the entry shifted into that slot is not
		// skipped. The storage prefix sits at the start of a name, so it does not affect the
		// check.
		for (int j = 0; j < files.Count; j++)
		{
			string lower = files[j].ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (!lower.EndsWith(StringTable.GetString(-908920689)) && !lower.EndsWith(StringTable.GetString(-908971259)))
			{
				files.RemoveAt(j);
				j--;
			}
		}
		return files;
	}

	/// <summary>
	/// Picks the first candidate that validates. candidates is either a whole document (a
	/// LicenseCollection) or a plain list such as the deferred or registered licenses. In a normal
	/// pass, deferrable and activation licenses are added to deferred instead of being tried. With
	/// includeDeferred set, activation licenses are held back and tried only after all the others.
	/// </summary>
	private static ProductLicense FindLicense(LicenseValidator validator, System.Collections.ICollection candidates, bool includeDeferred, System.Collections.ArrayList deferred)
	{
		if (validator.IsAborted())
		{
			return null;
		}
		LicenseCollection collection = candidates as LicenseCollection;
		System.Collections.ArrayList activationCandidates = new System.Collections.ArrayList();
		validator.SetPendingLicense(null);
		// Locations already searched are recorded in the validator's state, so a document reached
		// twice during one resolution, for example through a fallback, is skipped. ResolveRetry
		// clears this list.
		StringList visited = validator.GetState()[StringTable.GetString(-908971148)] as StringList;
		if (visited == null)
		{
			visited = new StringList();
			validator.GetState()[StringTable.GetString(-908971148)] = visited;
		}
		if (collection != null)
		{
			validator.Trace(StringTable.GetString(-908971172), new object[]
			{
				collection.licenseFile.location
			});
			if (visited.ContainsString(collection.licenseFile.location))
			{
				return null;
			}
			visited.AddString(collection.licenseFile.location);
			validator.SetDocument(collection.GetDocument());
			// A document may name a fallback: a file on disk or, when the path ends in a fixed
			// suffix, the target type's embedded license. A fallback with a different identifier
			// or a higher revision is logged, and if it loaded, its items are searched instead.
			// Otherwise the fallback is disposed and the original document is kept. A missing
			// fallback file without that suffix ends the search with null.
			string fallbackPath = collection.GetDocument().GetFallbackPath();
			if (fallbackPath != null)
			{
				validator.Trace(StringTable.GetString(-908971198), new object[]
				{
					fallbackPath
				});
				try
				{
					SecureDocument document = null;
					if (System.IO.File.Exists(fallbackPath))
					{
						document = new SecureDocument(fallbackPath, false);
					}
					else if (fallbackPath.EndsWith(StringTable.GetString(-908971097)))
					{
						document = CachingLicenseProvider.LoadLicenseFromType(validator.GetTargetType());
					}
					else
					{
						return null;
					}
					if (document == null || document.GetIdentifier() != collection.GetDocument().GetIdentifier() || document.GetRevision() > collection.GetDocument().GetRevision())
					{
						validator.ReportError(StringTable.GetString(-908971109), document, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
						{
							fallbackPath
						});
						if (document != null)
						{
							collection = document.GetItems();
							if (visited.ContainsString(collection.licenseFile.location))
							{
								return null;
							}
							visited.AddString(collection.licenseFile.location);
						}
					}
					else
					{
						document.Dispose();
					}
				}
				catch (System.Exception ex)
				{
					validator.ReportError(null, collection, ex, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[0]);
					return null;
				}
			}
			// Only items in the document that match the target type's full name are considered.
			// None is logged as Low and returns null.
			candidates = collection.GetDocument().FindItems(validator.GetTargetType().FullName);
			if (candidates.Count == 0)
			{
				validator.ReportError(StringTable.GetString(-908929049), collection, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
				{
					validator.GetTargetType().FullName,
					collection.GetDocument().GetDisplayName()
				});
				return null;
			}
		}
		foreach (ProductLicense license in candidates)
		{
			if (validator.IsAborted())
			{
				return null;
			}
			// Trial licenses are skipped in every pass.
			if (license.GetIsTrial())
			{
				continue;
			}
			validator.SetPendingLicense(null);
			ValidationLevel level = validator.GetValidationLevel(license);
			if (level != ValidationLevel.Valid)
			{
				if (level == ValidationLevel.Invalid)
				{
					validator.ReportError(StringTable.GetString(-908971133), license, null, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[]
					{
						license.GetInstanceId(),
						license.GetLicenseFile().GetDisplayName()
					});
				}
				else
				{
					validator.ReportError(StringTable.GetString(-908971036), license, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
					{
						validator.GetTargetType().FullName,
						license.GetLicenseFile().GetDisplayName()
					});
				}
			}
			else if (validator.ValidateItem(license))
			{
				// Activation licenses are refused in a restricted environment or when the options
				// are marked, and the search moves on to the next candidate.
				if (license.HasActivationComponent() && (DirectoryLocator.IsRestrictedEnvironment() || validator.GetOptions().IsMarked()))
				{
					validator.ReportError(StringTable.GetString(-908971059), license, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
					{
						license,
						license.GetLicenseFile().GetDisplayName()
					});
					continue;
				}
				// In a normal pass (deferred list given, includeDeferred false), a license that
				// can run without validation or has an activation component, and needs no
				// activation check, goes to deferred. Example with [L1 plain, L2 activation]: L2
				// is deferred and L1 is tried. If L1 fails, the later pass over [L2] runs with
				// includeDeferred set and a null list, so L2 is held as an activation candidate
				// and tried at the end.
				if (((license.CanRunWithoutValidation(validator) && !includeDeferred) || license.HasActivationComponent()) && deferred != null && !license.NeedsActivationCheck())
				{
					if (includeDeferred && license.HasActivationComponent())
					{
						activationCandidates.Add(license);
						continue;
					}
					deferred.Add(license);
					continue;
				}
				if (license.HasActivationComponent() && includeDeferred && !license.NeedsActivationCheck())
				{
					activationCandidates.Add(license);
				}
				else
				{
					// Candidates that are not set aside are tried immediately, and the first valid
					// one ends the search.
					ProductLicense found = CachingLicenseProvider.TryLicense(license, validator, true);
					if (found != null)
					{
						return found;
					}
				}
			}
		}
		if (includeDeferred && activationCandidates.Count > 0)
		{
			foreach (ProductLicense candidate in activationCandidates)
			{
				if (validator.IsAborted())
				{
					break;
				}
				ProductLicense found2 = CachingLicenseProvider.TryLicense(candidate, validator, true);
				if (found2 != null)
				{
					return found2;
				}
			}
		}
		validator.SetPendingLicense(null);
		return null;
	}

	/// <summary>
	/// Validates one license against the validator and returns it, or returns the result of a
	/// retry, or null. Licenses the validator already holds, and trial licenses, are rejected at
	/// once. The hook check is taken before validation, and a Valid result counts only when the
	/// hooks were intact at that point.
	/// </summary>
	private static ProductLicense TryLicense(ProductLicense license, LicenseValidator validator, bool skipLevelCheck)
	{
		bool suspended = false;
		ProductLicense validated = null;
		try
		{
			if (validator.ContainsLicense(license))
			{
				return null;
			}
			if (license.GetIsTrial())
			{
				return null;
			}
			validator.SetPendingLicense(license);
			bool hooksIntact = validator.AreHooksIntact();
			// FindLicense passes true because it has already checked the validation level.
			// ResolveRetry passes false, so the level is checked and logged here.
			if (!skipLevelCheck)
			{
				ValidationLevel level = validator.GetValidationLevel(license);
				if (level != ValidationLevel.Valid)
				{
					if (level == ValidationLevel.Invalid)
					{
						validator.ReportError(StringTable.GetString(-908971133), license, null, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[]
						{
							license.GetInstanceId(),
							license.GetLicenseFile().GetDisplayName()
						});
					}
					else
					{
						validator.ReportError(StringTable.GetString(-908971036), license, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
						{
							validator.GetTargetType().FullName,
							license.GetLicenseFile().GetDisplayName()
						});
					}
					return null;
				}
			}
			// An optional layout callback in the options can veto the license before validation.
			if (validator.GetOptions().GetLayout() != null && !validator.GetOptions().GetLayout()(license, validator))
			{
				return null;
			}
			// Input change events are suspended only from this point, and finally resumes them
			// only if this flag was set, so the suspend and resume calls stay paired.
			suspended = true;
			validator.GetOptions().GetInputs().SuspendEvents();
			ZaltaVex.Licensing.v5.ValidationResult validationResult = license.Validate(validator);
			if (validationResult == ZaltaVex.Licensing.v5.ValidationResult.Valid && hooksIntact)
			{
				validated = license;
				return license;
			}
			// A document selected during validation, or a Retry result, restarts the choice
			// through ResolveRetry. ResolveRetry's counter bounds this recursion.
			if (validator.licenseDocument != null || validationResult == ZaltaVex.Licensing.v5.ValidationResult.Retry)
			{
				return CachingLicenseProvider.ResolveRetry(validator);
			}
		}
		catch (System.Exception ex)
		{
			validator.Trace(ex.ToString(), new object[0]);
			validator.ReportError(StringTable.GetString(-908947168), license, ex, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[0]);
		}
		finally
		{
			validator.SetPendingLicense(null);
			if (suspended)
			{
				validator.GetOptions().GetInputs().ResumeEvents();
			}
			// On every exit, if no provider has handled the request yet, or the license needs a
			// signature and was not validated, the first enabled settings-store component marks
			// the provider as handled. A license that needs a signature also requests a retry.
			if (!validator.IsProviderHandled() || (license.GetRequireSignature() && validated == null))
			{
				LicenseComponent[] providers = license.GetComponents().FindComponents(typeof(ISettingsStore), true);
				if (providers != null)
				{
					for (int i = 0; i < providers.Length; i++)
					{
						LicenseComponent component = providers[i];
						if (((ISettingsStore)component).IsEnabled())
						{
							validator.SetProviderHandled(true);
							if (license.GetRequireSignature())
							{
								validator.SetRetryRequested(true);
							}
							break;
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Restarts the choice after a provider or validation asked for it. Each call increments the
	/// validator's counter; calls 1 to 6 proceed and the 7th throws LicensingException. The retry
	/// flag and the visited locations are cleared first, so documents can be searched again.
	/// </summary>
	private static ProductLicense ResolveRetry(LicenseValidator validator)
	{
		validator.SetRetryCount(validator.GetRetryCount() + 1);
		if (validator.GetRetryCount() > 6)
		{
			throw new LicensingException(StringTable.GetString(-908971457));
		}
		validator.SetRetryRequested(false);
		validator.GetState().Remove(StringTable.GetString(-908971148));
		// With nothing selected and no document, the validator's default license is tried with a
		// full level check.
		if (validator.selectedLicense == null && validator.licenseDocument == null)
		{
			return CachingLicenseProvider.TryLicense(validator.GetDefaultLicense(), validator, false);
		}
		if (validator.selectedLicense != null)
		{
			ProductLicense selected = validator.selectedLicense;
			validator.selectedLicense = null;
			// A selected license that is already activated is tried with the Expanded option
			// forced off, and the previous value is restored in finally even if TryLicense throws.
			if (selected.GetIsActivated())
			{
				bool expanded = validator.GetOptions().IsExpanded();
				ProductLicense result;
				try
				{
					validator.GetOptions().SetExpanded(false);
					result = CachingLicenseProvider.TryLicense(selected, validator, false);
				}
				finally
				{
					validator.GetOptions().SetExpanded(expanded);
				}
				return result;
			}
			return CachingLicenseProvider.TryLicense(selected, validator, false);
		}
		// Otherwise the document chosen on the validator is searched in two passes, as
		// ResolveLicense does, and a hit commits the license file.
		System.Collections.ArrayList deferred = new System.Collections.ArrayList();
		SecureDocument document = validator.licenseDocument;
		ProductLicense license = CachingLicenseProvider.FindLicense(validator, document.GetItems(), false, deferred);
		if (license == null)
		{
			license = CachingLicenseProvider.FindLicense(validator, deferred, true, null);
		}
		if (license != null)
		{
			license.GetLicenseFile().Commit(validator, true);
		}
		return license;
	}

	/// <summary>
	/// Retries the choice and commits the result. A null from ResolveRetry passes through
	/// CommitLicense as null.
	/// </summary>
	internal static ProductLicense ResolveLicenseRetried(LicenseValidator validator)
	{
		ProductLicense license = CachingLicenseProvider.ResolveRetry(validator);
		return CachingLicenseProvider.CommitLicense(validator, license);
	}

	/// <summary>
	/// Loads the license document embedded in the type's assembly as a manifest resource and
	/// returns null when there is none. Its location is set beside the assembly: a design-time
	/// resolved path when available, otherwise the assembly file path plus a fixed suffix.
	/// </summary>
	public static SecureDocument LoadLicenseFromType(System.Type type)
	{
		string resourceName;
		using (System.IO.Stream stream = SupportUtilities.FindManifestResource(type, StringTable.GetString(-908971485), out resourceName))
		{
			if (stream != null)
			{
				SecureDocument document = new SecureDocument();
				document.LoadStream(stream);
				document.ApplyCapabilityFlag();
				string text = null;
				if (System.ComponentModel.LicenseManager.CurrentContext != null)
				{
					System.ComponentModel.Design.ITypeResolutionService typeResolutionService = System.ComponentModel.LicenseManager.CurrentContext.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService)) as System.ComponentModel.Design.ITypeResolutionService;
					if (typeResolutionService != null)
					{
						string pathOfAssembly = typeResolutionService.GetPathOfAssembly(type.Assembly.GetName());
						if (pathOfAssembly != null)
						{
							text = System.IO.Path.Combine(pathOfAssembly, type.Assembly.GetName().Name + StringTable.GetString(-908971097));
						}
					}
				}
				if (text == null)
				{
					text = CachingLicenseProvider.GetAssemblyPath(type.Assembly) + StringTable.GetString(-908971097);
				}
				document.location = text;
				string tempPath = SecureDocument.GetTempFilePath(text);
				// A stored copy at that location, on disk, in isolated storage or as a temp file,
				// wins unless the embedded revision is higher. Example: embedded 3 and stored 3
				// return the stored copy; embedded 4 and stored 3 return the embedded one.
				if (System.IO.File.Exists(text) || SecureDocument.StorageFileExists(text) || System.IO.File.Exists(tempPath))
				{
					SecureDocument stored = new SecureDocument(text, true);
					stored.ApplyCapabilityFlag();
					if (document.GetRevision() <= stored.GetRevision())
					{
						return stored;
					}
				}
				return document;
			}
		}
		return null;
	}

	/// <summary>
	/// Finds a license in a resource table of the first calling assembly that is not part of the
	/// licensing or framework code. It walks the validator's captured stack trace and looks up the
	/// target type in the table. The finally block logs a Low error for every null result,
	/// including early returns, and an exception still propagates after that log.
	/// </summary>
	private static ProductLicense FindEmbeddedLicense(LicenseValidator validator, System.Collections.ArrayList deferred)
	{
		if (validator == null)
		{
			return null;
		}
		ArgumentGuard.NotNull(deferred, StringTable.GetString(-908971507));
		System.Reflection.Assembly assembly = null;
		ProductLicense license = null;
		System.Diagnostics.StackTrace stackTrace = validator.GetStackTrace();
		try
		{
			// Frames from this library's assembly and the core library are skipped. A frame
			// without method or declaring type, or one in a dynamic assembly, ends the search with
			// null. The walk stops at the first assembly whose full name has none of three fixed
			// prefixes and which is not the target assembly.
			for (int i = 0; i < stackTrace.FrameCount; i++)
			{
				System.Reflection.MethodBase method = stackTrace.GetFrame(i).GetMethod();
				if (method == null)
				{
					return null;
				}
				System.Type declaringType = method.DeclaringType;
				if (declaringType == null || declaringType.Assembly == null)
				{
					return null;
				}
				assembly = declaringType.Assembly;
				if (assembly == typeof(ProductLicense).Assembly || assembly == typeof(object).Assembly)
				{
					continue;
				}
				if (assembly is System.Reflection.Emit.AssemblyBuilder || assembly.GetType().Name == StringTable.GetString(-908923133))
				{
					return null;
				}
				string fullName = assembly.FullName;
				if (!fullName.StartsWith(StringTable.GetString(-908971399)) && !fullName.StartsWith(StringTable.GetString(-908923082)) && !fullName.StartsWith(StringTable.GetString(-908971409)) && !(assembly == validator.GetTargetType().Assembly))
				{
					break;
				}
			}
			if (assembly == null)
			{
				return null;
			}
			System.Collections.Hashtable table = null;
			string name = System.Uri.UnescapeDataString(assembly.CodeBase.Substring(assembly.CodeBase.LastIndexOf('/') + 1));
			// Tables are cached per CodeBase. A non-table object marks an assembly with no usable
			// resource and makes the method return null at once. Loading happens under syncRoot,
			// and both outcomes are stored so the resource stream is read at most once per
			// assembly.
			object cached = CachingLicenseProvider.resourceTables[assembly.CodeBase];
			table = (cached as System.Collections.Hashtable);
			if (table == null)
			{
				if (cached != null)
				{
					return null;
				}
				lock (CachingLicenseProvider.syncRoot)
				{
					using (System.IO.Stream manifestResourceStream = assembly.GetManifestResourceStream(name + StringTable.GetString(-908971427)))
					{
						if (manifestResourceStream == null)
						{
							CachingLicenseProvider.resourceTables[assembly.CodeBase] = new object();
							return null;
						}
						// The table must be stamped with the assembly's file name in invariant
						// upper case. A table stamped with another name counts as absent.
						table = CachingLicenseProvider.ReadLicenseTable(manifestResourceStream, name.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
						CachingLicenseProvider.resourceTables[assembly.CodeBase] = (table ?? new object());
					}
					if (table == null)
					{
						return null;
					}
				}
			}
			// Exact lookup by assembly-qualified name first, then a case-insensitive lookup that
			// ignores the version part.
			string text = table[validator.GetTargetType().AssemblyQualifiedName] as string;
			if (text == null)
			{
				text = CachingLicenseProvider.FindByLooseName(table, validator.GetTargetType().AssemblyQualifiedName);
			}
			if (text == null)
			{
				return null;
			}
			SecureDocument document = new SecureDocument();
			document.FromXml(text);
			// The document's location is the assembly path plus a fixed marker and a hash of the
			// type's assembly-qualified name. A stored copy found there is loaded with fallback;
			// otherwise the embedded XML is used as is.
			document.location = CachingLicenseProvider.GetAssemblyPath(assembly) + StringTable.GetString(-908971443) + ClipboardHelper.ComputeHash(validator.GetTargetType().AssemblyQualifiedName).ToString(StringTable.GetString(-908919118), System.Globalization.CultureInfo.InvariantCulture);
			if (System.IO.File.Exists(document.GetLocation()) || SecureDocument.StorageFileExists(document.GetLocation()))
			{
				document.LoadWithFallback(document.GetLocation(), true);
			}
			else
			{
				document.ApplyCapabilityFlag();
			}
			license = CachingLicenseProvider.FindLicense(validator, document.GetItems(), false, deferred);
		}
		finally
		{
			if (license == null)
			{
				validator.ReportError(StringTable.GetString(-908971330), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[0]);
			}
		}
		return license;
	}

	/// <summary>
	/// Returns the first key that matches once both sides have their version part removed, compared
	/// case-insensitively with invariant culture. When several keys match, which one comes first
	/// depends on the Hashtable's enumeration order.
	/// </summary>
	private static string FindByLooseName(System.Collections.Hashtable table, string typeName)
	{
		typeName = CachingLicenseProvider.StripVersion(typeName);
		foreach (string key in table.Keys)
		{
			if (System.String.Compare(CachingLicenseProvider.StripVersion(key), typeName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return table[key] as string;
			}
		}
		return null;
	}

	/// <summary>
	/// Removes a segment that starts two characters before a marker from the string table and ends
	/// just before the next comma, keeping that comma. Example: marker at index 20 and next comma
	/// at 35 gives Remove(18, 17), which deletes indices 18 to 34. With no comma after the marker,
	/// the string is cut at index 18. A name without the marker is returned unchanged.
	/// </summary>
	private static string StripVersion(string typeName)
	{
		int num = typeName.IndexOf(StringTable.GetString(-908933464));
		if (num == -1)
		{
			return typeName;
		}
		int num2 = typeName.IndexOf(',', num);
		if (num2 == -1)
		{
			return typeName.Substring(0, num - 2);
		}
		return typeName.Remove(num - 2, num2 - num + 2);
	}

	/// <summary>
	/// Deserialises an object[] through a binder that limits the allowed types. The result is used
	/// only when element 0 is a string equal to expectedName; element 1 is then returned as a
	/// Hashtable, or null if it is not one. Deserialisation errors propagate to the caller.
	/// </summary>
	private static System.Collections.Hashtable ReadLicenseTable(System.IO.Stream stream, string expectedName)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		formatter.Binder = new CachingLicenseProvider.LicenseTableBinder();
		object[] array = formatter.Deserialize(stream) as object[];
		if (array != null && array[0] is string && (string)array[0] == expectedName)
		{
			return array[1] as System.Collections.Hashtable;
		}
		return null;
	}

	/// <summary>
	/// Two sections, each made of a formatted heading, a separator line, a blank line, and either
	/// the environment report or the assembly report.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static string GetDiagnosticsReport()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append(ResourceFormatter.Format(StringTable.GetString(-908971359), new object[0]));
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(StringTable.GetString(-908971380));
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(SupportUtilities.BuildEnvironmentReport());
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(ResourceFormatter.Format(StringTable.GetString(-908971307), new object[0]));
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(StringTable.GetString(-908971380));
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(System.Environment.NewLine);
		stringBuilder.Append(SupportUtilities.BuildAssemblyReport());
		return stringBuilder.ToString();
	}

	/// <summary>
	/// TryEnter only probes syncRoot. When another thread holds it, the flush is started
	/// asynchronously instead of blocking, for example during exit while a resolution is running.
	/// Otherwise the monitor is released at once and the flush runs on this thread, which locks
	/// again. A thread that already holds syncRoot succeeds the probe because Monitor is
	/// re-entrant.
	/// </summary>
	public static void FlushLicenseCache()
	{
		if (!System.Threading.Monitor.TryEnter(CachingLicenseProvider.syncRoot))
		{
			new System.Windows.Forms.MethodInvoker(CachingLicenseProvider.FlushLicenseCacheCore).BeginInvoke(null, null);
			return;
		}
		System.Threading.Monitor.Exit(CachingLicenseProvider.syncRoot);
		CachingLicenseProvider.FlushLicenseCacheCore();
	}

	/// <summary>
	/// Entries are copied and the cache is cleared under the lock, so new requests miss at once.
	/// Disposal then happens in DisposeEntries.
	/// </summary>
	private static void FlushLicenseCacheCore()
	{
		System.Collections.ArrayList entries = new System.Collections.ArrayList();
		lock (CachingLicenseProvider.syncRoot)
		{
			entries.AddRange(CachingLicenseProvider.licenseCache);
			CachingLicenseProvider.licenseCache.Clear();
		}
		CachingLicenseProvider.DisposeEntries(entries);
	}

	/// <summary>
	/// Same probe pattern as FlushLicenseCache: asynchronous when syncRoot is busy, synchronous
	/// otherwise.
	/// </summary>
	public static void InvalidateTypeLicenses(System.Type type)
	{
		if (!System.Threading.Monitor.TryEnter(CachingLicenseProvider.syncRoot))
		{
			new CachingLicenseProvider.TypeAction(CachingLicenseProvider.InvalidateTypeLicensesCore).BeginInvoke(type, null, null);
			return;
		}
		System.Threading.Monitor.Exit(CachingLicenseProvider.syncRoot);
		CachingLicenseProvider.InvalidateTypeLicensesCore(type);
	}

	/// <summary>
	/// Evicts cache entries whose key starts with the type's full name, with its assembly name
	/// followed by the full name, or with the assembly-wide key prefixed by the assembly name.
	/// Example: type Lib.Grid in assembly "Lib" matches keys starting "Lib.Grid", "LibLib.Grid" or
	/// "LibLib" plus the suffix. A null type does nothing.
	/// </summary>
	private static void InvalidateTypeLicensesCore(System.Type type)
	{
		if (type == null)
		{
			return;
		}
		string assemblyName = TypeNameResolver.ToSimpleName(type.Assembly);
		string typeKey = assemblyName + type.FullName;
		string assemblyKey = assemblyName + assemblyName + StringTable.GetString(-908968626);
		string fullName = type.FullName;
		System.Collections.ArrayList entries = new System.Collections.ArrayList();
		lock (CachingLicenseProvider.syncRoot)
		{
			foreach (System.Collections.DictionaryEntry entry in CachingLicenseProvider.licenseCache)
			{
				string key = entry.Key as string;
				if (key.StartsWith(fullName) || key.StartsWith(typeKey) || key.StartsWith(assemblyKey))
				{
					entries.Add(entry);
				}
			}
			// Matching entries are collected first and removed afterwards, because a Hashtable
			// cannot be changed while it is being enumerated.
			foreach (System.Collections.DictionaryEntry dictionaryEntry in entries)
			{
				CachingLicenseProvider.licenseCache.Remove(dictionaryEntry.Key);
			}
		}
		CachingLicenseProvider.DisposeEntries(entries);
	}

	/// <summary>
	/// For each evicted entry, the license is flushed and its cache cleared. Its active validators
	/// are copied and the list is emptied, then each one is stopped with a Low error, and finally
	/// the license is disposed. Every value is treated as a ProductLicense, which holds for entries
	/// taken from licenseCache.
	/// </summary>
	private static void DisposeEntries(System.Collections.ArrayList entries)
	{
		lock (CachingLicenseProvider.syncRoot)
		{
			foreach (System.Collections.DictionaryEntry dictionaryEntry in entries)
			{
				ProductLicense license = dictionaryEntry.Value as ProductLicense;
				license.Flush(false);
				license.ClearCache();
				if (license.activeValidators != null)
				{
					System.Collections.ArrayList validators = new System.Collections.ArrayList();
					lock (CachingLicenseProvider.syncRoot)
					{
						validators.AddRange(license.activeValidators);
						license.activeValidators.Clear();
					}
					foreach (LicenseValidator validator in validators)
					{
						validator.StopWorkers(10000, new LicenseError(StringTable.GetString(-908971328), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[0]), null);
					}
				}
				license.Dispose();
			}
		}
	}

	/// <summary>
	/// Same probe pattern as FlushLicenseCache: asynchronous when syncRoot is busy, synchronous
	/// otherwise.
	/// </summary>
	public static void InvalidateLicense(ProductLicense license)
	{
		if (!System.Threading.Monitor.TryEnter(CachingLicenseProvider.syncRoot))
		{
			new CachingLicenseProvider.LicenseAction(CachingLicenseProvider.InvalidateLicenseCore).BeginInvoke(license, null, null);
			return;
		}
		System.Threading.Monitor.Exit(CachingLicenseProvider.syncRoot);
		CachingLicenseProvider.InvalidateLicenseCore(license);
	}

	/// <summary>
	/// An entry matches when its key value and license file location both equal those of the given
	/// license, or when its instance id is the same. Every match is evicted and disposed, so one
	/// license stored under several keys is removed from all of them.
	/// </summary>
	private static void InvalidateLicenseCore(ProductLicense license)
	{
		System.Collections.ArrayList entries = new System.Collections.ArrayList();
		lock (CachingLicenseProvider.syncRoot)
		{
			foreach (System.Collections.DictionaryEntry dictionaryEntry in CachingLicenseProvider.licenseCache)
			{
				ProductLicense cached = dictionaryEntry.Value as ProductLicense;
				if ((cached.GetKeyValue() == license.GetKeyValue() && cached.GetLicenseFile().GetLocation() == license.GetLicenseFile().GetLocation()) || cached.GetInstanceId() == license.GetInstanceId())
				{
					entries.Add(dictionaryEntry);
				}
			}
			foreach (System.Collections.DictionaryEntry dictionaryEntry2 in entries)
			{
				CachingLicenseProvider.licenseCache.Remove(dictionaryEntry2.Key);
			}
		}
		CachingLicenseProvider.DisposeEntries(entries);
	}

	/// <summary>
	/// Looks up the type key first, then the assembly-wide key, using the same prefix rule as
	/// CommitLicense, and re-validates a hit through CommitLicense before returning it.
	/// ResolveLicense runs inside syncRoot in RunWithContext, so the lock here re-enters that
	/// monitor.
	/// </summary>
	private static ProductLicense GetCachedLicense(LicenseValidator validator)
	{
		ProductLicense license = null;
		string prefix = null;
		string key = null;
		if (validator.GetInstance() != null && validator.GetInstance().GetType() != validator.GetTargetType())
		{
			prefix = TypeNameResolver.ToSimpleName(validator.GetInstance().GetType().Assembly);
		}
		key = prefix + validator.GetTargetType().FullName;
		object lockObject = CachingLicenseProvider.syncRoot;
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(lockObject, ref lockTaken);
			license = (CachingLicenseProvider.licenseCache[key] as ProductLicense);
			if (license == null)
			{
				key = prefix + TypeNameResolver.ToSimpleName(validator.GetTargetType().Assembly) + StringTable.GetString(-908968626);
				license = (CachingLicenseProvider.licenseCache[key] as ProductLicense);
			}
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		// Entries that are disposed or have no product id are ignored without being evicted.
		if (license == null || license.GetProductId() == null || license.GetIsDisposed())
		{
			return null;
		}
		ProductLicense result;
		try
		{
			// A cached license that fails re-validation, or throws while being re-validated, is
			// marked as not cached, disposed and evicted. The exception is swallowed and null
			// returned, so resolution continues with the other sources.
			ProductLicense committed = CachingLicenseProvider.CommitLicense(validator, license);
			if (committed == null)
			{
				license.isCached = false;
				license.Dispose();
				CachingLicenseProvider.licenseCache.Remove(key);
			}
			result = committed;
		}
		catch
		{
			lockObject = CachingLicenseProvider.syncRoot;
			lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				license.isCached = false;
				license.Dispose();
				CachingLicenseProvider.licenseCache.Remove(key);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Registers a license for a type's full name. Both arguments are required. Newer registrations
	/// are inserted at index 0, so registering L1 and then L2 for the same type yields [L2, L1],
	/// and L2 is tried first.
	/// </summary>
	public static void RegisterLicense(System.Type type, ProductLicense license)
	{
		if (type == null)
		{
			throw new System.ArgumentNullException(StringTable.GetString(-908971725));
		}
		if (license == null)
		{
			throw new System.ArgumentNullException(StringTable.GetString(-908971738));
		}
		string fullName = type.FullName;
		System.Collections.Generic.List<ProductLicense> list;
		if (!CachingLicenseProvider.registeredLicenses.TryGetValue(fullName, out list))
		{
			lock (CachingLicenseProvider.syncRoot)
			{
				if (!CachingLicenseProvider.registeredLicenses.TryGetValue(fullName, out list))
				{
					list = new System.Collections.Generic.List<ProductLicense>();
					CachingLicenseProvider.registeredLicenses[fullName] = list;
				}
			}
		}
		list.Insert(0, license);
	}

	/// <summary>
	/// Searches the licenses registered for the target type's full name. The pass runs with
	/// includeDeferred set and the shared deferred list, so activation licenses are tried at the
	/// end of this call and deferrable licenses can still be added to deferred. A missing
	/// registration and a failed search are both logged as Low.
	/// </summary>
	private static ProductLicense FindRegisteredLicense(LicenseValidator validator, System.Collections.ArrayList deferred)
	{
		if (validator == null)
		{
			throw new System.ArgumentNullException(StringTable.GetString(-908971751));
		}
		string fullName = validator.GetTargetType().FullName;
		System.Collections.Generic.List<ProductLicense> candidates;
		if (!CachingLicenseProvider.registeredLicenses.TryGetValue(fullName, out candidates))
		{
			validator.ReportError(StringTable.GetString(-908969770), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
			{
				ResourceFormatter.Format(StringTable.GetString(-908971764), new object[0])
			});
			return null;
		}
		ProductLicense license = CachingLicenseProvider.FindLicense(validator, candidates, true, deferred);
		if (license == null)
		{
			validator.ReportError(StringTable.GetString(-908969770), null, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[]
			{
				ResourceFormatter.Format(StringTable.GetString(-908971764), new object[0])
			});
		}
		return license;
	}

	/// <summary>
	/// Entry point used by LicenseManager. allowExceptions is not consulted, so a failed resolution
	/// throws LicenseDeniedException from RunWithContext unless the resolver marked a license as
	/// loaded.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
	{
		return CachingLicenseProvider.RequestLicenseCore(instance, type, null, context, new System.Diagnostics.StackTrace(1, false));
	}

	/// <summary>
	/// Delegates the trust check to the ResourceFormatter instance.
	/// </summary>
	public static bool IsAssemblyTrusted(System.Reflection.Assembly assembly, string publicKey)
	{
		return ResourceFormatter.GetInstance().IsTrusted(assembly, publicKey);
	}

	/// <summary>
	/// Throws NotSupportedException for every input.
	/// </summary>
	public static void RejectCodeAlgorithm(System.Reflection.Assembly assembly, ZaltaVex.Licensing.v5.CodeAlgorithm algorithm, object state, string code, string value)
	{
		throw new System.NotSupportedException(StringTable.GetString(-908971660));
	}

	/// <summary>
	/// Queued handler call: the validator, a snapshot of the handler delegate, and the argument
	/// array (sender, args) passed to DynamicInvoke.
	/// </summary>
	private struct PendingCall
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public LicenseValidator Context;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public System.Delegate Handler;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public object[] Arguments;

		public PendingCall(LicenseValidator context, System.Delegate handler, params object[] arguments)
		{
			this.Context = context;
			this.Handler = handler;
			this.Arguments = arguments;
		}
	}

	/// <summary>
	/// Carries the arguments of one RunLocked call to a ThreadWorker and keeps its result or
	/// exception. RunWithContext waits for it and then reads both.
	/// </summary>
	private sealed class LicenseCreationTask : ThreadWorker
	{
		private object instance;

		private System.Type type;

		private ElementSettings settings;

		private System.ComponentModel.LicenseContext context;

		private System.Diagnostics.StackTrace stackTrace;

		private object[] arguments;

		private CachingLicenseProvider.LicenseResolver resolver;

		private System.Exception error;

		private ProductLicense result;

		public LicenseCreationTask(object instance, System.Type type, ElementSettings settings, System.ComponentModel.LicenseContext context, System.Diagnostics.StackTrace stackTrace, CachingLicenseProvider.LicenseResolver resolver, object[] arguments)
		{
			this.instance = instance;
			this.type = type;
			this.settings = settings;
			this.context = context;
			this.stackTrace = stackTrace;
			this.arguments = arguments;
			this.resolver = resolver;
			this.SetThrowOnError(true);
		}

		/// <summary>
		/// Any exception from RunLocked is stored rather than thrown, so the waiting caller can
		/// rethrow it on its own thread.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				this.result = CachingLicenseProvider.RunLocked(this.instance, this.type, this.settings, this.context, this.stackTrace, this.resolver, this.arguments);
			}
			catch (System.Exception ex)
			{
				this.error = ex;
			}
		}

		public System.Exception GetError()
		{
			return this.error;
		}

		public ProductLicense GetResult()
		{
			return this.result;
		}
	}

	/// <summary>
	/// Restricts deserialisation to core-library types: object[], string, Hashtable and non-generic
	/// types in System.Collections. The assembly name is ignored and every type is looked up in the
	/// core library. Any other type throws SerializationException and aborts ReadLicenseTable.
	/// </summary>
	private sealed class LicenseTableBinder : System.Runtime.Serialization.SerializationBinder
	{
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			System.Type type = typeof(object).Assembly.GetType(typeName, false);
			if (type != null && (type == typeof(object[]) || type == typeof(string) || type == typeof(System.Collections.Hashtable) || (typeName.StartsWith("System.Collections.", System.StringComparison.Ordinal) && typeName.IndexOf("Generic", System.StringComparison.Ordinal) == -1)))
			{
				return type;
			}
			throw new System.Runtime.Serialization.SerializationException("Unexpected type in license table.");
		}
	}

	/// <summary>
	/// Work item for the asynchronous InvalidateTypeLicenses path.
	/// </summary>
	private delegate void TypeAction(System.Type type);

	/// <summary>
	/// Work item for the asynchronous InvalidateLicense path.
	/// </summary>
	private delegate void LicenseAction(ProductLicense license);

	/// <summary>
	/// Strategy that RunWithContext runs while the validator is installed. It receives the
	/// arguments array given to RunLocked unchanged and returns null when no license results.
	/// </summary>
	private delegate ProductLicense LicenseResolver(LicenseValidator validator, object[] arguments);
}

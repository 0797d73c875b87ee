/*
 * Groups several small internal types: a labeled bookmark node, two exporters that pass one
 * drawing command to an IPdfDrawingContext or write it to a stream, a singleton gray color space,
 * a logger with empty methods, a license record, an orientation sampler, a template text
 * formatter, and two readers for binary record blocks. The license record carries the most logic.
 * Its setters check editability and raise change notices. ValidateCore keeps per-path state in the
 * validator's shared table and falls back to server checks through ValidateCodes. For time-limited
 * records it accepts a local token until expiry and starts a background refresh when the stored
 * refresh date is older than today.
 */
#pragma warning disable 0162, 1522, 612, 618, 660, 661, 1591, 169
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using ZaltaVex.Licensing.v5;
using devDept.Geometry;

internal sealed class LabeledNode : BookmarkNode {
	
	private readonly string name;
	
	public LabeledNode (
		string parameterName,
		int order,
		string name,
		IReadOnlyList<BookmarkNode> children
	) : base (
		parameterName,
		order,
		children
	) 
	=>
		this.name = name ?? throw new ArgumentNullException (StringTable.plg (-909068392));
	
	public string GetLabel () => name;
	
	public override string ToString () 
	=>
		string.Format (StringTable.plg (-909068397), GetLabel (), GetLevel (), GetName ());
}

internal sealed class Quantity : IReportExporter {
	
	public const string Symbol = "w";
	
	private readonly decimal amount;
	
	public Quantity (decimal x) => amount = x;
	
	public string GetName () => StringTable.plg (-908904347);

	public decimal GetAmount () => amount;

	/// <summary>
	/// Both output paths use the same stored decimal: Render hands it to the context as the miter
	/// limit, and WriteTo writes it under the string that GetName also returns.
	/// </summary>
	public void Render (IPdfDrawingContext visitor) => visitor.SetMiterLimit (GetAmount ());

	public void WriteTo (Stream stream) => StreamWriterExtensions.WriteNamedDecimal (stream, GetAmount (), StringTable.plg (-908904347));

	public override string ToString () => string.Format (StringTable.plg (-908942817), GetAmount (), StringTable.plg (-908904347));
}

internal sealed class GrayColorSpace : ColorSpace {
	
	/// <summary>
	/// The constructor is private, so Instance is the only object of this type and all callers
	/// share it.
	/// </summary>
	private GrayColorSpace () : base (ColorSpaceKind.DeviceGray) {
	}
	
	public static readonly GrayColorSpace Instance = new GrayColorSpace ();
}

internal static class DefaultSettings2 {
	
	public static readonly byte DefaultSpacing = 12;
	
	public static readonly byte? OptionalLevel = 33;
	
	private static readonly bool enabled = true;
	
	private static readonly bool visible = true;
	
	/// <summary>
	/// Static initializers run in textual order, so enabled and visible are already set when setup
	/// is built; the action only refers to the static ApplyOptions method.
	/// </summary>
	private static readonly NamedAction setup = new NamedAction (
		StringTable.plg (-908896086),
		new Action<OperationContext> (ApplyOptions)
	);
	
	public static bool GetEnabled () => enabled;

	public static bool GetVisible () => visible;

	public static NamedAction GetSetup () => setup;

	public static void ApplyOptions (OperationContext context) {
		context.iys ().yqi ();
		context.iys ().yqi ();
		context.iys ().yql ();
	}
}

/// <summary>
/// Every method has an empty body, so messages and exceptions passed to this ILogger are dropped.
/// </summary>
internal sealed class SilentLogger : ILogger {
	
	public SilentLogger () {
	}
	
	public void LogInfo (string s) {
	}
	
	public void LogInfo (string s, Exception e) {
	}
	
	public void LogDebug (string s) {
	}
	
	public void LogWarning (string s) {
	}
	
	public void LogWarning (string s, Exception e) {
	}
}

/// <summary>
/// Stateless singleton: Render closes the current figure, and WriteTo writes the same name text
/// that GetName returns, followed by a terminator.
/// </summary>
internal sealed class EmcSentinel : IReportExporter {
	
	public const string Symbol = "EMC";
	
	private EmcSentinel () {
	}
	
	public static readonly EmcSentinel Instance = new EmcSentinel ();
	
	public string GetName () => StringTable.plg (-909074336);

	public void Render (IPdfDrawingContext visitor) => visitor.CloseFigure ();

	public void WriteTo (Stream stream)
	{
		StreamWriterExtensions.WriteText (stream, StringTable.plg (-909074336), false);
		StreamWriterExtensions.WriteTerminator (stream);
	}

	public override string ToString () => StringTable.plg (-909074336);
}

/// <summary>
/// Each setter below follows one pattern: EnsureEditable runs first, then the field changes and
/// albp is called with a property name only when the new value differs, so setting an equal value
/// raises nothing.
/// </summary>
internal sealed class LicenseRecord : LicenseRuleBase, IVersionedItem {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly DelimitedStringList codes;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int version;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int edition;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isTimeLimited;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string activationToken;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly List<string> warnings;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string notes;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int graceHours = 24;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime expiryDate = DateTime.MinValue;
	
	public LicenseRecord () {
		codes = new DelimitedStringList ();
		codes.amdb (new ResultEventHandler (OnCodesChanged));
	}
	
	static LicenseRecord () {
		warnings = new List<string> ();
		warnings.Add (StringTable.plg (-908919374));
		warnings.Add (StringTable.plg (-908919391));
		warnings.Add (StringTable.plg (-908919402));
	}
	
	public int GetEdition () => edition;

	public void SetEdition (int value) {
		EnsureEditable ();
		if (edition != value) {
			edition = value;
			albp (StringTable.plg (-908919423));
		}
	}

	public DateTime GetExpiryDate () => expiryDate;

	public void SetExpiryDate (DateTime value) {
		EnsureEditable ();
		if (expiryDate != value) {
			expiryDate = value;
			albp (StringTable.plg (-908919313));
		}
	}

	public int GetGraceHours () => graceHours;

	public void SetGraceHours (int value) {
		EnsureEditable ();
		if (graceHours != value) {
			graceHours = value;
			albp (StringTable.plg (-908919344));
		}
	}

	public override string GetTypeTag () => ResourceFormatter.vmg (StringTable.plg (-908919752), Array.Empty<object> ());

	public override IList<string> GetWarnings () => warnings;

	/// <summary>
	/// A null note reads as the third warning string, so callers always get a non-null value.
	/// </summary>
	public override string GetNotes () => notes ?? StringTable.plg (-908919402);

	public bool GetIsTimeLimited () => isTimeLimited;

	public void SetIsTimeLimited (bool value) {
		EnsureEditable ();
		if (isTimeLimited != value) {
			isTimeLimited = value;
			albp (StringTable.plg (-908919786));
		}
	}

	public override string GetName2 () => StringTable.plg (-908919801);

	/// <summary>
	/// Returns the version field despite the method name; SetVersion is the matching setter.
	/// </summary>
	public int GetCount () => version;

	public void SetVersion (int value) {
		EnsureEditable ();
		if (version != value) {
			version = value;
			albp (StringTable.plg (-908938904));
		}
	}

	public DelimitedStringList GetRevision () => codes;

	public string GetActivationToken () => activationToken;

	public void SetActivationToken (string value) {
		EnsureEditable ();
		if (activationToken != value) {
			activationToken = value;
			albp (StringTable.plg (-908919700));
		}
	}
	
	/// <summary>
	/// Resets the base state first, then the code list.
	/// </summary>
	protected internal override void Reset () {
		base.Reset ();
		codes.Reset ();
	}
	
	/// <summary>
	/// Synchronous validation with no feature list; ValidateAsync wraps the same ValidateCodes
	/// delegate in a ValidationWorker and passes it the completion handler.
	/// </summary>
	public ValidationResult ValidateOnline (LicenseValidator context, bool throwException) => ValidateCodes (context, throwException, null);

	public ValidationWorker ValidateAsync (LicenseValidator context, bool throwException, EventHandler handler) {
		return new ValidationWorker (new LicenseValidator3 (ValidateCodes), context, throwException, null, handler);
	}
	
	/// <summary>
	/// Only time-limited records with a non-null id can be activated, and EnsureEditable runs
	/// before that check. The expiry is the base time plus graceHours, where the base time is the
	/// details' expiry date or the current UTC time. Example: with no details, 24 grace hours and
	/// 10:00 UTC now, the expiry is 10:00 UTC the next day. Both setters raise change notices.
	/// </summary>
	public bool Activate (string id, ILicenseDetails data) {
		EnsureEditable ();
		if (!isTimeLimited || id == null) {
			return false;
		}
		DateTime time = data == null ? DateTime.UtcNow : data.GetExpiryDate ();
		SetExpiryDate (time.AddHours (graceHours));
		SetActivationToken (id);
		return true;
	}
	
	public bool Activate (string id) => Activate (id, (ILicenseDetails) null);

	/// <summary>
	/// The entry BuildPath() plus a suffix in context.ogl() marks this record as visited in the
	/// current validation. When it is already present and notes is set, the answer comes from notes
	/// without a server call: the first warning string means valid; any other note is valid only if
	/// the children's alwt accepts it.
	/// </summary>
	protected internal override ValidationResult ValidateCore (LicenseValidator context) {
		bool validate = true;
		bool isValid = false;
		if (context.ogl ()[BuildPath () + StringTable.plg (-908919717)] != null && notes != null) {
			if (notes != StringTable.plg (-908919374) && !GetChildren ().alwt (notes)) {
				return ValidationResult.Invalid;
			}
			return ValidationResult.Valid;
		}
		// The path is marked and notes set to the in-progress string before any server work, so a
		// reentrant call for the same path takes the cached branch above.
		context.ogl ()[BuildPath () + StringTable.plg (-908919717)] = this;
		notes = StringTable.plg (-908919391);

		// Records without time limits depend only on the server result. Retry, Invalid and Valid
		// pass through as the server returns them.
		if (!isTimeLimited) {
			ValidationResult result = ValidateWithServer (context);
			if (result == ValidationResult.Valid && GetChildren ().alwt (notes)) {
				return ValidationResult.Valid;
			}
			return result;
		}

		// The local token is accepted without a server call only when all three hold: a token
		// exists, the expiry date is later than the context's expiry time, and the txg comparison
		// returns 0.
		if (activationToken != null
		&& expiryDate > context.GetExpiryTime ()
		&& ExtendedDiagnostics.txg (activationToken, ExtendedDiagnostics.twi (), false) == 0) {
			validate = false;
			isValid = true;
			notes = StringTable.plg (-908919374);
		}

		// Retry returns at once, so a transient server state is never turned into Invalid by the
		// children fallback.
		if (validate) {
			ValidationResult trialTest = ValidateWithServer (context);
			if (trialTest == ValidationResult.Retry) {
				return trialTest;
			}
			isValid = trialTest == ValidationResult.Valid;
		}
		else {
			// With the local token accepted, a refresh is scheduled if the stored tick count is
			// missing or its date is before today. The flag in alta() under this path lets only
			// the first such call start ValidateAsync. Example: a stored time from yesterday
			// triggers one refresh, and OnRefreshCompleted then stores today's ticks.
			object registryTrial = alct (StringTable.plg (-908919736), null, SettingsScope.SharedOrUser);
			if (registryTrial == null || new DateTime ((long) registryTrial).Date < DateTime.Now.Date) {
				if (__nd45f736fabbba7db4fae70d3 ().alta ()[BuildPath () + StringTable.plg (-908919628)] == null) {
					__nd45f736fabbba7db4fae70d3 ().alta ()[BuildPath () + StringTable.plg (-908919628)] = true;
					// New time period, refresh
					ValidateAsync (context, false, new EventHandler (OnRefreshCompleted));
				}
			}
		}

		// Invalid only when both this record's own result and the children's check on the current
		// notes fail.
		if (!isValid && !GetChildren ().alwt (notes)) {
			return ValidationResult.Invalid;
		}
		return ValidationResult.Valid;
	}

	protected override ValidationResult ValidateExtra (LicenseValidator context) {
		ValidationResult result = ValidateCore (context);
		if (result != ValidationResult.Valid) {
			return result;
		}
		return ValidationResult.Valid;
	}
	
	/// <summary>
	/// Runs ValidateOnline with exceptions recorded. A Valid result sets notes to the first warning
	/// string, which ValidateCore's cached branch later treats as valid.
	/// </summary>
	private ValidationResult ValidateWithServer (LicenseValidator context) {
		ValidationResult result = ValidateOnline (context, true);
		if (result == ValidationResult.Retry) {
			return result;
		}
		if (result == ValidationResult.Valid) {
			notes = StringTable.plg (-908919374);
		}
		return result;
	}
	
	/// <summary>
	/// Fields are assigned directly, not through the setters, so reading raises no change notices
	/// and skips EnsureEditable. Edition and version become 0 when absent. isTimeLimited is true
	/// only for one exact attribute value, and the grace, expiry and token attributes are read only
	/// in that case; otherwise those fields keep their prior values.
	/// </summary>
	protected override bool ReadXml (XmlReader reader) {
		if (!base.ReadXml (reader)) {
			return false;
		}

		// Clearing first means a repeated read replaces the codes instead of appending to them.
		codes.Clear ();
		string s = reader.GetAttribute (StringTable.plg (-908919644));
		if (s != null) {
			edition = SupportUtilities.ParseDigits (s);
		}
		else {
			edition = 0;
		}

		s = reader.GetAttribute (StringTable.plg (-908948269));
		if (s != null) {
			version = SupportUtilities.ParseDigits (s);
		}
		else {
			version = 0;
		}

		isTimeLimited = reader.GetAttribute (StringTable.plg (-908919662)) == StringTable.plg (-908947495);

		if (isTimeLimited) {
			s = reader.GetAttribute (StringTable.plg (-908919677));
			if (s != null) {
				graceHours = SupportUtilities.ParseDigits (s);
			}
			else {
				graceHours = 24;
			}
			s = reader.GetAttribute (StringTable.plg (-908919573));
			if (s != null) {
				expiryDate = SupportUtilities.ParseUtcTimestamp (s);
			}
			else {
				expiryDate = DateTime.MinValue;
			}
			activationToken = reader.GetAttribute (StringTable.plg (-908919604));
		}

		// A self-closing element has no children: it is consumed and read as success with no
		// codes.
		if (reader.IsEmptyElement) {
			reader.Read ();
			return true;
		}

		// Item validation is off while codes are added in bulk and is turned back on after the
		// loop.
		codes.SetValidateItems (false);

		// Code elements must carry the value attribute, or the read fails. Child elements go to
		// ReadChild, and other elements are skipped whole. The first non-start node, normally the
		// end tag, is consumed and ends the loop.
		reader.Read ();
		while (!reader.EOF) {
			if (reader.IsStartElement ()) {
				string name = reader.Name;
				if (name != null && name == StringTable.plg (-908950667)) {
					s = reader.GetAttribute (StringTable.plg (-908950678));
					if (s == null) {
						return false;
					}
					codes.AddItem (s);
					reader.Read ();
				}
				else if (name != null && name == StringTable.plg (-908950644)) {
					if (!ReadChild (reader)) {
						return false;
					}
				}
				else {
					reader.Skip ();
				}
			}
			else {
				reader.Read ();
				break;
			}
		}
		codes.SetValidateItems (true);
		return true;
	}
	
	/// <summary>
	/// Writes only values that differ from ReadXml's defaults: edition when nonzero, version when
	/// positive, and the time-limit attributes only for time-limited records. Codes become child
	/// elements last, because XmlWriter attributes must come before any child element.
	/// </summary>
	protected override bool WriteXml (XmlWriter writer, IXmlContext d) {
		base.WriteXml (writer, d);
	
		if (edition != 0) {
			writer.WriteAttributeString (StringTable.plg (-908919644), edition.ToString ());
		}
	
		if (isTimeLimited) {
			writer.WriteAttributeString (StringTable.plg (-908919662), StringTable.plg (-908947495));
			if (graceHours != 24) {
				writer.WriteAttributeString (StringTable.plg (-908919677), graceHours.ToString ());
			}
			if (activationToken != null) {
				writer.WriteAttributeString (StringTable.plg (-908919604), activationToken);
			}
			if (expiryDate != DateTime.MinValue) {
				writer.WriteAttributeString (StringTable.plg (-908919573), SupportUtilities.FormatTimestamp (expiryDate));
			}
		}

		if (version > 0) {
			writer.WriteAttributeString (StringTable.plg (-908948269), version.ToString ());
		}
	
		foreach (string tmpKey in codes) {
			writer.WriteStartElement (StringTable.plg (-908950667));
			writer.WriteAttributeString (StringTable.plg (-908950678), tmpKey);
			writer.WriteEndElement ();
		}

		return true;
	}
	
	private void OnCodesChanged (object sender, CollectionChangedArgs e) {
		OnChildChanged (sender, StringTable.plg (-908938542), e);
	}

	/// <summary>
	/// Stores the current local ticks; ValidateCore compares the date of this value with today to
	/// decide whether to refresh again.
	/// </summary>
	private void OnRefreshCompleted (object sender, EventArgs e) {
		alcu (StringTable.plg (-908919736), DateTime.Now.Ticks);
	}

	/// <summary>
	/// Dispatches each code in order, and the first success decides the result. A transient reply
	/// returns Retry. A reply without detail returns Valid. A detail holding a LicenseRecord with
	/// this Id has its expiry and token copied here. Any other detail is applied through
	/// ApplyLicense. Failures add entries under se and the loop moves to the next code.
	/// </summary>
	private ValidationResult ValidateCodes (
		LicenseValidator context,
		bool throwException,
		object[] features
	) {
		dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd se = new dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd (StringTable.plg (-908922053), this, null, ErrorSeverity.Normal, Array.Empty<object> ());

		// No codes means no server call: one low-severity entry and Invalid.
		if (codes.Count == 0) {
			se.GetChildren ().alax (StringTable.plg (-908947953), this, null, ErrorSeverity.Low, Array.Empty<object> ());
			return ValidationResult.Invalid;
		}
		try {
			bool offline = false;
			foreach (string tmpCode in codes) {
				ActivationOutcome requestInfo = context.Dispatch (StringTable.plg (-908922086), tmpCode, this, null, null, false);
				if (requestInfo.Succeeded ()) {
					if (requestInfo.IsTransient ()) {
						return ValidationResult.Retry;
					}
					if (requestInfo.Detail () == null) {
						return ValidationResult.Valid;
					}
					LicenseRecord tmpP = requestInfo.Detail ().alrv ().alwp (Id ()) as LicenseRecord;
					if (tmpP != null) {
						// Copying both fields and updating alrg under CachingLicenseProvider.guard
						// keeps them consistent for other code that locks the same object. A
						// Denied level leaves the lock and returns Valid without applying the
						// license.
						lock (CachingLicenseProvider.guard) {
							expiryDate = tmpP.expiryDate;
							activationToken = tmpP.activationToken;
							__nd45f736fabbba7db4fae70d3 ().alrg (requestInfo.Detail ().alrf ());
							if (context.oje (__nd45f736fabbba7db4fae70d3 ()) != ValidationLevel.Denied) {
								return context.ApplyLicense (requestInfo.Detail ().alro (), requestInfo.Detail ().alrt ());
							}
						}
						return ValidationResult.Valid;
					}
					else {
						return context.ApplyLicense (requestInfo.Detail ().alro (), requestInfo.Detail ().alrt ());
					}
				}
				else {
					// Failures are classified. A specific message template or an inner
					// WebException marks the failure pending. An inner SoapException, or a
					// LicensingException without an inner exception, marks a partial message.
					// Offline is set only when the failure is partial and not pending. Example: a
					// LicensingException with another template and no inner exception sets
					// offline.
					bool forcePending = false;
					bool partialMessage = false;
					
					LicensingException se2 = requestInfo.Error () as LicensingException;
					
					WebException webException = null;
					if (requestInfo.Error () != null) {
						if (se2 != null && se2.GetMessageTemplate () == StringTable.plg (-908922103)) {
							forcePending = true;
						}
						else {
							if (requestInfo.Error ().InnerException is WebException) {
								forcePending = true;
								webException = (WebException) requestInfo.Error ().InnerException;
							}
							if (requestInfo.Error ().InnerException is SoapException
							|| requestInfo.Error () is LicensingException && requestInfo.Error ().InnerException == null) {
								partialMessage = true;
							}
						}
					}

					if (!forcePending && partialMessage) {
						offline = true;
					}

					// Each failed code adds one high-severity entry carrying that code. A
					// non-licensing error, or a true qvi() option, gives the generic message with
					// the raw error. Otherwise the entry uses the exception's own template with
					// the WebException, which is null unless the inner exception was one.
					if (throwException) {
						if (se2 == null || context.GetOptions ().qvi ()) {
							se.GetChildren ().alax (StringTable.plg (-908947816), this, requestInfo.Error (),
								ErrorSeverity.High, new object[] { tmpCode });
						}
						else {
							se.GetChildren ().alax (se2.GetMessageTemplate (), this, webException, ErrorSeverity.High, new object[] { tmpCode });
						}
					}
				}
			}

			// Errors are reported only after every code has failed, so one oiq call receives all
			// entries.
			if (throwException) {
				context.oiq (se);
			}

			// If any code looked offline, notes gets the in-progress string; otherwise it gets the
			// default string.
			notes = offline ? StringTable.plg (-908919391) : StringTable.plg (-908919402);
			
			return ValidationResult.Invalid;
		} catch (ThreadAbortException abort) {
			se.GetChildren ().alax (StringTable.plg (-908947718), this, abort, ErrorSeverity.Low, Array.Empty<object> ());
			return ValidationResult.Invalid;
		}
	}
	
	public sealed class Marker {
		
		public Marker () {
		}
	}
}

internal sealed class OrientationSampler {
	
	private long shift;
	
	private static AngleLookupTable table;
	
	/// <summary>
	/// The lookup table is static and built on first construction, so all samplers share one
	/// instance.
	/// </summary>
	public OrientationSampler (long precisionShift) {
		if (table == null) {
			table = new AngleLookupTable ();
		}
		shift = precisionShift;
	}
	
	/// <summary>
	/// Adds the low bit of normalDir to q, looks up a pair at (q, r, shift) and builds three
	/// values. normalDir from 0 to 5 permutes those values onto the axes, and sign bits 4, 2 and 1
	/// keep x, y and z positive when set. Example: sign 5 (binary 101) keeps x and z and negates y.
	/// </summary>
	public Point3D SamplePoint (long normalDir, long sign, long q, long r) {
		q += normalDir & 1;
		double x, y, z;
		SinCosPair lengths = table.LookupSinCos (q, r, shift);
		// Base layout, used unchanged for normalDir 0 or values outside 0–5: x is delta, y is
		// maxExtent and z is minExtent.
		double delta = x = lengths.__nc7c3074129a203038dd30c82 () * lengths.__nb8ae6ad901baaa16ee259223 ();
		double maxExtent = y = lengths.__nba842b7338c2d943bb04c74c ();
		double minExtent = z = lengths.__n388d739f15a8c9c547bde520 () * lengths.__nb8ae6ad901baaa16ee259223 ();
		switch ((int) normalDir) {
			case 1: z = delta; x = minExtent; break;
			case 2: z = delta; x = maxExtent; y = minExtent; break;
			case 3: y = delta; x = maxExtent; break;
			case 4: y = delta; z = maxExtent; x = minExtent; break;
			case 5: z = maxExtent; y = minExtent; break;
			case 0: break;
			}
		if ( ( sign & 4 ) == 0) {
			x = -x;
		}
		if ( ( sign & 2 ) == 0 ) {
			y = -y;
		}
		if ( ( sign & 1 ) == 0) {
			z = -z;
		}
		return new Point3D (x, y, z);
	}
}

internal sealed class TextFormatter {
	
	private TextFormatter () {}
	
	/// <summary>
	/// Returns null for null input, and input containing an underscore is first looked up as a
	/// resource. Each {name} is matched case-insensitively against tokens and replaced by the value
	/// at the same index. Example: "Hi {NAME}" with tokens {"name"} and values {"Al"} gives "Hi
	/// Al". Unmatched placeholders stay as written.
	/// </summary>
	public static string FormatTemplate (string parameter, string[] tokens, string[] values) {
		if (parameter == null) {
			return null;
		}
		if (parameter.IndexOf ('_') > -1) {
			parameter = ResourceFormatter.vmg (parameter, Array.Empty<object> ());
		}
		StringBuilder builder = new StringBuilder (parameter);
		string temp=builder.ToString ();
		int start = temp.IndexOf ('{');
		while (start > - 1) {
			// "{{" is an escape: one brace is removed and the search resumes after the kept brace,
			// so "{{a}" becomes "{a}" left as literal text.
			if (start < temp.Length - 1 && temp[start + 1] == '{') {
				builder.Remove (start, 1);
				temp = builder.ToString ();
				start = temp.IndexOf ('{', start + 1);
				continue;
			}
			int end = temp.IndexOf ('}', start);
			if (end == -1) {
				break;
			}
			// Repeated closing braces after a placeholder collapse one at a time until only one
			// remains.
			while (end < temp.Length - 1 && temp[end + 1] == '}') {
				builder.Remove (end, 1);
				temp = builder.ToString ();
				end = temp.IndexOf ('}', end);
			}
			if (end == -1) {
				break;
			}
			if (end > start + 1) {
				string value = string.Empty;
				bool isMatch = false;
				if (tokens != null && tokens.Length != 0) {
					for (int j =0; j < tokens.Length; j++) {
						if (tokens[j] != null
						&& tokens[j].Length == end - start - 1
						&& string.Compare (temp, start + 1, tokens[j], 0, end - start - 1, true) == 0) {
							isMatch = true;
							value = values[j];
							// A null value, or a value equal to its token, is replaced by a
							// resource lookup when the token starts with the prefix string. A
							// value that is still null becomes empty.
							if (value == null || value == tokens[j]) {
								if (tokens[j].StartsWith (StringTable.plg (-908983716))) {
									value = ResourceFormatter.vmg (tokens[j], Array.Empty<object> ());
								}
							}
							if (value != null) {
								break;
							}
							value = string.Empty;
							break;
						}
					}
				}
				if (isMatch) {
					builder.Remove (start, end - start + 1);
					builder.Insert (start, value);
					// Scanning resumes after the inserted text, so braces inside a substituted
					// value are never expanded.
					end = start + value.Length;
					temp = builder.ToString ();
				}
				else {
					// For an unmatched name the search restarts just inside the braces, which
					// catches a nested "{" between them.
					end = start + 1; // Continue looking from inside the { }
				}
			}
			if (end >= temp.Length) {
				break;
			}
			start = temp.IndexOf ('{', end);
		}
		return temp;
	}
	
	/// <summary>
	/// Cuts from the start marker through the end marker, plus one extra character, with the end
	/// clamped to the string length. A missing end marker truncates at the start marker, and a
	/// missing start marker or a null argument returns the input unchanged.
	/// </summary>
	public static string RemoveSection (string parameter, string tokenName) {
		if (parameter == null || tokenName == null) {
			return parameter;
		}
		int start = parameter.IndexOf (
			string.Format (StringTable.plg (-908983722), tokenName)
		);
		if (start == -1) {
			return parameter;
		}
		string c = string.Format (StringTable.plg (-908983617), tokenName);
		int end = parameter.IndexOf (c, start);
		if (end == -1) {
			return parameter.Substring (0, start);
		}
		return parameter.Substring (0, start) + parameter.Substring (Math.Min (end + c.Length + 1, parameter.Length));
	}
	
	/// <summary>
	/// Keeps its counter in the validator's ogl() table: it reads the stored number, writes back
	/// the next one and returns a number as text. A null context throws ArgumentNullException.
	/// </summary>
	public static string NextSequenceNumber (LicenseValidator context) {
		if (context == null) {
			throw new ArgumentNullException (StringTable.plg (-908983642));
		}
		object tmpNumber;
		int tmpInt;
		
		tmpNumber = context.ogl ()[StringTable.plg (-908983655)];
		if (tmpNumber == null) {
			tmpNumber = 1;
			tmpInt = 1;
		}
		else {
			tmpInt = (int) tmpNumber;
			tmpNumber = tmpInt + 1;
		}
		context.ogl ()[StringTable.plg (-908983655)] = tmpNumber;
		
		return tmpInt.ToString ();
	}
}

internal sealed class RecordEnvelope {
	
	private CurveDataTable metadata;
	
	private GeometryData attributes;
	
	private bdp extra;
	
	public RecordEnvelope (long flags, SeriesKind kind, int count) : this (flags, kind, count, -1, (CurveDataTable) null, (GeometryData) null, (bdp) null, (ColorSamples[]) null, (bmb) null) {
	}
	
	public RecordEnvelope (long flags, SeriesKind kind, int count, int size, CurveDataTable table, GeometryData data, bdp block, ColorSamples[] samples, bmb record) {
		metadata = table;
		attributes = data;
		extra = block;
	}
	
	public CurveDataTable GetMetadata () {
		return metadata;
	}
	
	public GeometryData GetAttributes () {
		return attributes;
	}
	
	public bdp GetExtra () {
		return extra;
	}
	
	/// <summary>
	/// Reads flags, kind and count. A count of 0 or less stops there and gives an envelope with no
	/// sections. Otherwise the size and then the optional sections follow in fixed stream order,
	/// each read only when its flag bits are set: 7 for the table, 8 for the data, 48 for the block
	/// and 64 for the record. Example: flags 9 reads the table and data only.
	/// </summary>
	public static RecordEnvelope ReadFrom (DataSource source) {
		BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34 ();
		long flags = reader.wxn ();
		SeriesKind kind = SeriesKind.vzf (source);
		int count = reader.wxl ();
		if (count <= 0) {
			return new RecordEnvelope (flags, kind, count);
		}
		int size = reader.wxl ();
		CurveDataTable table = null;
		if ((flags & 7) != 0) {
			table = CurveDataTable.Read (source);
		}
		GeometryData data = null;
		if ((flags & 8) != 0) {
			data = GeometryData.Read (source);
		}
		bdp block = null;
		if ((flags & 48) != 0) {
			block = bdp.rge (source);
		}
		ColorSamples[] samples = new ColorSamples[8];
		bmb record = null;
		if ((flags & 64) != 0) {
			record = bmb.ReadRecord (source);
		}
		return new RecordEnvelope (flags, kind, count, size, table, data, block, samples, record);
	}
}

internal sealed class ExtensionBlock {
	
	private bbs source;
	
	private int mode;
	
	private int first;
	
	private int second;
	
	private SeriesKind kind;
	
	public ExtensionBlock (bbs source, int mode, int first, int second, SeriesKind kind) {
		this.source = source;
		this.mode = mode;
		this.first = first;
		this.second = second;
		this.kind = kind;
	}
	
	/// <summary>
	/// Only source and kind are stored here; mode, first and second stay at their default of 0.
	/// </summary>
	public ExtensionBlock (bbs source, int mode, long offset, SeriesKind kind, long length) {
		this.source = source;
		this.kind = kind;
	}
	
	public int GetLength () {
		return source.__nceea74903f47e916cd254066 ();
	}
	
	public int[] GetIndices () {
		return source.__nb0e2c965ad102c5a3155e963 ();
	}
	
	public int[] GetOffsets () {
		return source.__n6fa2446db74ac40f256feab7 ();
	}
	
	/// <summary>
	/// Copies the source through its own copy method, and the kind too when it is not null.
	/// </summary>
	public ExtensionBlock Clone () {
		return new ExtensionBlock (source.__n238cba3ca4bf0a51f65e695a (), mode, first, second, kind != null ? kind.__n238cba3ca4bf0a51f65e695a () : null);
	}
	
	/// <summary>
	/// For stream versions from 9 on, the mode must be between 0 and 2 and the length is read
	/// unless the mode is 1. For older versions, the long form reads three values that must each be
	/// between 0 and 3, plus a kind. The short form reads nothing more and leaves -1 and null. Any
	/// out-of-range value throws ArgumentException with that value appended.
	/// </summary>
	public static ExtensionBlock Read (DataSource data, bool shortForm) {
		BinaryReader2 reader = data.__nf763dc8f4f2d6ebe4c0b7b34 ();
		bbs block = bbs.qpi (data);
		if (data.__ne24f2a08112132f91ca6d135 () >= 9d) {
			int readMode = reader.wxm ();
			if (readMode < 0 || readMode > 2) {
				throw new ArgumentException (StringTable.plg (-908867492) + readMode.ToString ());
			}
			long offset = reader.wxn ();
			SeriesKind readKind = SeriesKind.vzf (data);
			long length = -1;
			if (readMode != 1) {
				length = reader.wxn ();
			}
			return new ExtensionBlock (block, readMode, offset, readKind, length);
		}
		int a = -1;
		int b = -1;
		int c = -1;
		SeriesKind k = null;
		if (!shortForm) {
			a = reader.wxl ();
			if (a < 0 || a > 3) {
				throw new ArgumentException (StringTable.plg (-908865836) + a.ToString ());
			}
			b = reader.wxl ();
			if (b < 0 || b > 3) {
				throw new ArgumentException (StringTable.plg (-908866255) + b.ToString ());
			}
			c = reader.wxl ();
			if (c < 0 || c > 3) {
				throw new ArgumentException (StringTable.plg (-908866302) + c.ToString ());
			}
			k = SeriesKind.vzf (data);
		}
		return new ExtensionBlock (block, a, b, c, k);
	}
}

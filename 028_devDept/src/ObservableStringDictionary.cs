/*
 * Wraps StringDictionary so that changes made through the indexer, Add, Remove, Clear or
 * RemoveByPrefix first pass a read-only check and then feed a notification chain: the added or
 * removed handler, then the item-changed handler, then the change-observable handler. After Clear2
 * runs, those changes throw. The contents persist as one XML string, which serialization also
 * uses. PushState and PopState save and restore snapshots on a stack, bypassing both the lock and
 * the events.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Xml;

[Serializable]
internal sealed class ObservableStringDictionary: StringDictionary, ISerializable, IDictionary, ICollection, IEnumerable, IChangeObservable
	{
	/// <summary>
	/// Set to true only by Clear2, and nothing in this class sets it back, so from then on every
	/// method that calls CheckReadOnly throws.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool m_bReadOnly ;

	/// <summary>
	/// Holds the DictionaryEntry[] snapshots from PushState, newest on top; it stays null until the
	/// first push.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Stack m_Stack ;

	// Constructors

	public ObservableStringDictionary() : base()
		{
		}
	// Serialization

	private ObservableStringDictionary(SerializationInfo info, StreamingContext context)
        {
		// Stored as a single string of XML

		string s = info.GetString ( StringResolver.GetString( -436483448 ) ) ;
		// Rebuilds the entries from the XML that GetObjectData stored under the same name; no
		// handlers exist yet, so these adds raise nothing.
		LoadFromXml ( s ) ;
		}
	// Events

	[NonSerialized]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
	private ItemEventHandler itemAdded ;

	public void AddItemAddedHandler( ItemEventHandler value )
		{
		lock ( this )	
			{
			itemAdded += value ;
			}
		}

	public void RemoveItemAddedHandler( ItemEventHandler value )
		{
		lock ( this )
			{
			itemAdded -= value ;
			}
		}
	/// <summary>
	/// Nothing is raised when e.ika() returns null; otherwise the added handler runs and
	/// OnItemChanged continues the chain, so one new key yields up to three notifications.
	/// </summary>
	private void OnItemAdded( CollectionChangeArgs e ) {
		if ( e.ika () == null ) return ;

		if ( itemAdded != null )
			itemAdded ( this, e ) ;
		OnItemChanged( e ) ;
		}

	[NonSerialized]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
	private ItemEventHandler itemRemoved ;

	public void AddItemRemovedHandler( ItemEventHandler value )
		{
		lock ( this )	
			{
			itemRemoved += value ;
			}
		}

	public void RemoveItemRemovedHandler( ItemEventHandler value )
		{
		lock ( this )
			{
			itemRemoved -= value ;
			}
		}

	private void OnItemRemoved( CollectionChangeArgs e ) {
		if ( e.ika () == null ) return ;

		if ( itemRemoved != null )
			itemRemoved ( this, e ) ;
		OnItemChanged( e ) ;
		}

	[NonSerialized]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] 
	private ItemEventHandler itemChanged ;

	public void AddItemChangedHandler( ItemEventHandler value )
		{
		lock ( this )	
			{
			itemChanged += value ;
			}
		}

	public void RemoveItemChangedHandler( ItemEventHandler value )
		{
		lock ( this )
			{
			itemChanged -= value ;
			}
		}

	private void OnItemChanged( CollectionChangeArgs e ) {
		if ( e.ika () == null ) return ;
		if ( itemChanged != null ) itemChanged ( this, e ) ;
		OnChanged ( e ) ;
		}

    [NonSerialized]
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private SenderEventHandler changed ;

    void IChangeObservable.Add2( SenderEventHandler value ) {
        lock ( this ) {
            changed += value ;
            }
        }

    void IChangeObservable.__ncbe6551d36648508e2733233( SenderEventHandler value ) {
        lock ( this ) {
            changed -= value ;
            }
        }

    /// <summary>
    /// Repackages the change for the change-observable handler, passing null as the first argument,
    /// this dictionary as the source and the two values read from e.
    /// </summary>
    private void OnChanged( CollectionChangeArgs e ) {
        if ( e.ika() == null ) return ;

        if ( changed != null )
            changed( this, new ChangedEventArgs( null, this, e.ika(), e.ikc() ) );
        }

    // Substitute the type safe methods

    public override string this[string key]
		{
		get 
			{
			return ( string ) base[key] ;
			}
		set
			{
			CheckReadOnly () ;
			// Checked before the assignment, because afterwards the key always exists. A new key
			// raises the added chain; an existing key has its action switched to Refresh and
			// raises only the changed chain, so setting "a" twice gives added, changed,
			// observable, then changed, observable.
			bool exists = ContainsKey( key );
			base[key] = value;
			CollectionChangeArgs e = new CollectionChangeArgs( CollectionChangeAction.Add, new DictionaryEntry( key, value ) ) ;
			if ( !exists )
				OnItemAdded( e ) ;
			else
				{
				e.ikd ( CollectionChangeAction.Refresh ) ;
				OnItemChanged( e ) ;
				}
			}
		}

	private void CheckReadOnly() {
		if ( m_bReadOnly ) 
			throw new bdj( StringResolver.GetString( -436490488 ) );
		}

	public override void Add(string key, string value)
		{
		CheckReadOnly();
		// A duplicate key makes the base throw here, before any event; the args are built only
		// when some handler would receive them.
		base.Add ( key, value ) ;
		if ( itemAdded != null || itemChanged != null || changed != null ) 
			OnItemAdded( new CollectionChangeArgs( CollectionChangeAction.Add, new DictionaryEntry( key, value ) ) ) ;
		}

	public override void Clear()
		{
		CheckReadOnly();
		if ( Count == 0 ) return ;

		// Make a copy so events can occur after the collection is modified

		ArrayList a = new ArrayList() ;
		// Entries are copied out first so each removed pair can still be reported after the base
		// is already empty.
		foreach( DictionaryEntry de in this ) a.Add ( de ) ;
		base.Clear() ;
		if ( itemRemoved != null || itemChanged != null )
			for ( int i = 0 ; i < a.Count ; i++ ) 
				{
				CollectionChangeArgs e = new CollectionChangeArgs( CollectionChangeAction.Remove, a[i] ) ;
				OnItemRemoved( e ) ;
				}
		}

	internal void ClearEntries()
		{
		// Empties the entries without the read-only check and without raising any event.
		base.Clear() ;
		}

	public override void Remove(string key)
		{
		CheckReadOnly();
		// The value is read before removal so the removed notification can carry it.
		string value = this[key] ;
		base.Remove ( key ) ;
		if ( itemRemoved != null || itemChanged != null ) 
			OnItemRemoved( new CollectionChangeArgs( CollectionChangeAction.Remove, new DictionaryEntry( key, value ) ) ) ;
		}

	public void RemoveByPrefix(string prefix)
		{
		ArgumentCheck.tgt( prefix, StringResolver.GetString( -436483397 ) ) ;
		ArrayList removela = new ArrayList () ;
		// The comparison ignores case and skips keys shorter than the prefix, so "ab" removes "ab"
		// and "abc" but keeps "a". Matches are collected first, because removing while enumerating
		// Keys would break the enumeration, and each goes through Remove.
		foreach( string key in Keys )
			{
			if ( key.Length >= prefix.Length )
				if ( string.Compare ( prefix, 0, key, 0, prefix.Length, true ) == 0 )
					removela.Add ( key ) ;
			}
		foreach( string key in removela ) 
			Remove( key );
		}

	void IChangeObservable.Clear2() {
		// Locks the dictionary rather than clearing it; the entries are left untouched.
		m_bReadOnly = true ;
		}

	// Xml persistence

	public void WriteXml(XmlWriter w, string tag)
		{
		ArgumentCheck.tgt( w, StringResolver.GetString( -436494277 ) ) ;
		if ( Count == 0 ) return ;

		ArgumentCheck.tgt( w, StringResolver.GetString( -436494277 ) ) ;

		if ( tag == null ) tag = StringResolver.GetString( -436483418 ) ;
		w.WriteStartElement( tag ) ;

		// Store sorted so the output order is stable

		string[] a = new string[Keys.Count] ;
		Keys.CopyTo ( a, 0 ) ;
		Array.Sort ( a ) ;
		for ( int i = 0 ; i < a.Length ; i++ )
			{
			string key = a[i];
			// Each entry becomes one element, with the key as an attribute and the value as CDATA;
			// StringDictionary hands back lower-cased keys, so "Name" is written as "name".
			w.WriteStartElement( StringResolver.GetString( -436483499 ) ) ;
			w.WriteAttributeString( StringResolver.GetString( -436494078 ), key ) ;
			w.WriteCData ( this[key] ) ;
			w.WriteEndElement();
			}
		w.WriteEndElement() ;
		}
	public void ReadXml(XmlReader r)
		{
		ArgumentCheck.tgt( r, StringResolver.GetString( -436494057 ) ) ;

		// Existing entries are cleared through Clear, so the read-only check and removal events
		// apply before anything loads.
		if ( Count > 0 ) Clear();
		r.MoveToContent();

		string parent = r.Name ;
		r.Read();
		while( ! r.EOF )
			{
			if ( r.IsStartElement() )
				{
				string key = r.GetAttribute( StringResolver.GetString( -436494078 ) );

				// A value given as an attribute is used directly; otherwise the element text is
				// read. An entry with empty text or an empty key is dropped, and a repeated key
				// makes Add throw.
				string value = r.GetAttribute( StringResolver.GetString( -436483519 ) );
				if ( key != null && key.Length > 0 )
					{
					if ( value == null ) 
						{
						r.Read();
						value = r.ReadString();
						r.Read();
						if ( value == null || value.Length == 0 ) continue;
						}
					Add( key, value );
					}
				r.Skip(); // skip value;
				} 
			else 
				{
				if ( r.Name == parent ) 
					{
					r.Read();
					break;
					}
				r.Read();
				}
			}
		}

	public string ToXmlString()
		{
		// Serialise to a string

		using ( MemoryStream m = new MemoryStream( 512 ) )
			{
			XmlTextWriter w = new XmlTextWriter( m, new UTF8Encoding ( false ) ) ;

			w.WriteStartDocument();
			w.Indentation = 1 ;
			w.IndentChar = '\t' ;
			w.Formatting = System.Xml.Formatting.Indented;

			WriteXml ( w, StringResolver.GetString( -436483418 ) ) ;

			// Use close rather than flush so the end of document is written too

			w.Close();
			m.Flush();
			return Encoding.UTF8.GetString( m.ToArray() ) ;
			}
		}

	public void LoadFromXml(string value)
		{
		// Read as a fragment, so the text of an empty dictionary, which has no root element,
		// loads as an empty dictionary.
		XmlTextReader r = new XmlTextReader( value, XmlNodeType.Element, null ) ;
		// DTDs are ignored and no resolver is set, so loading fetches no external resources.
		r.DtdProcessing = DtdProcessing.Ignore ;
		r.XmlResolver = null ;

		ReadXml( r ) ;
		r.Close();
		}

	// Not exposed so the enumerations are only used internally

	internal void PushState()
		{
		// Create stacks if needed

		if ( m_Stack == null ) m_Stack = new Stack ();

		// Store current state

		DictionaryEntry[] de = new DictionaryEntry[this.Count] ;
		CopyTo ( de, 0 ) ;
		m_Stack.Push ( de );
		}

	internal void PopState()
		{
		// Popping with no earlier push throws InvalidOperationException, from the null check or
		// from the empty stack.
		if ( m_Stack == null ) throw new InvalidOperationException() ;
		if ( !( m_Stack.Pop() is DictionaryEntry[] de ) ) throw new InvalidOperationException() ;

		// Restore current state from stack

		base.Clear() ;
		foreach( DictionaryEntry de2 in de )
			{
			base.Add ( de2.Key as string, de2.Value as string ) ;
			}
		}

	// IDictionary - just a wrapper to the type-safe methods (which also forces syncronization)

	void IDictionary.Add(object key, object value) => Add ( key as string, value as string );

    void IDictionary.Clear() => Clear();

    bool IDictionary.Contains(object key) => ContainsKey ( key as string );

    IDictionaryEnumerator IDictionary.GetEnumerator() => GetEnumerator ( ) as IDictionaryEnumerator;

    bool IDictionary.IsFixedSize => false;

    bool IDictionary.IsReadOnly => false;

    ICollection IDictionary.Keys => this.Keys;

    void IDictionary.Remove(object key) => Remove ( key as string );

    ICollection IDictionary.Values => this.Values;

    object IDictionary.this[object key]
		{
		get
			{
			return this[key as string] ;
			}
		set
			{
			this[key as string] = value as string ;
			}
        }
	[EditorBrowsable( EditorBrowsableState.Never )]
	public void ReservedOperation( string z ) {
		throw new NotSupportedException();
		}

	// ISerializable 

	[SecurityCritical]
	[SecurityPermissionAttribute ( SecurityAction.LinkDemand,Flags = SecurityPermissionFlag.SerializationFormatter)]
	void ISerializable.GetObjectData ( SerializationInfo info, StreamingContext context)
		{
		// Only the XML text is stored, so the read-only flag, saved states and handlers do not
		// carry over into the deserialized copy.
		info.AddValue ( StringResolver.GetString( -436483448 ) , this.ToXmlString() ) ;
		}
	}

/*
 * Holds either a single CachedValue or a dictionary of named CachedValues, depending on which
 * constructor was used, leaving the other field null. GetKeys returns an empty collection for a
 * single-value instance, and Get throws both for such an instance and for an unknown key, listing
 * the available keys in the message.
 */
using System;
using System.Collections.Generic;

internal sealed class NamedValueProvider
{
	private readonly IDictionary<string, CachedValue> values;

	private readonly CachedValue singleValue;

	internal NamedValueProvider( CachedValue value )
	{
		singleValue = value;
	}

	internal NamedValueProvider( IDictionary<string, CachedValue> entries )
	{
		values = entries;
	}

	/// <summary>
	/// True only when the single-value constructor was given a non-null value; a null there makes
	/// every query behave like an empty provider.
	/// </summary>
	public bool HasSingleEntry()
	{
		return singleValue != null;
	}

	public ICollection<string> GetKeys()
	{
		if( values == null )
		{
			return new string[ 0 ];
		}
		return values.Keys;
	}

	public CachedValue Get( string key )
	{
		if( values == null )
		{
			throw new Exception( StringTable.GetString( 873906452 ) );
		}
		// An unknown key raises ArgumentOutOfRangeException whose message includes the requested
		// key and all existing keys joined together.
		if( !values.ContainsKey( key ) )
		{
			throw new ArgumentOutOfRangeException( StringTable.GetString( 873906500 ), StringTable.GetString( 873906611 ) + key + StringTable.GetString( 873906589 ) + string.Join( StringTable.GetString( 873906681 ), values.Keys ) + StringTable.GetString( 873896033 ) );
		}
		return values[ key ];
	}
}

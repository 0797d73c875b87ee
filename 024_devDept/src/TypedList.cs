/*
 * Gives the aen list base a T-typed view. The indexer casts what kzj returns and passes writes to
 * kzl. Enumeration wraps the non-generic enumerator of kzf in a struct that casts each Current, so
 * an item that is not a T throws InvalidCastException when read. IndexerName changes the indexer's
 * metadata name from the default Item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal sealed class TypedList<T>: aen, IEnumerable<T>, IEnumerable where T: ComObjectBase {
  public TypedList( int capacity ):
    base( capacity ) {
  }

  [IndexerName( "ajgd" )]
  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  public T this[ int index ] {
    get => ( T ) this.kzj( index );
    set => this.kzl( index, value );
  }

  public IEnumerator<T> GetEnumerator() {
    return new TypedList<T>.TypedEnumerator<T>( this.kzf.GetEnumerator() );
  }

  private struct TypedEnumerator<TItem>: IEnumerator<TItem> where TItem: ComObjectBase {
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private readonly IEnumerator inner;

    public TypedEnumerator( IEnumerator inner ) {
      this.inner = inner;
    }

    public void Dispose() {
    }

    public bool MoveNext() {
      return this.inner.MoveNext();
    }

    public void Reset() {
      this.inner.Reset();
    }

    public TItem Current => ( TItem ) this.inner.Current;

    object IEnumerator.Current => this.Current;
  }
}

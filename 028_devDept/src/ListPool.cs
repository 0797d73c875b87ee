/*
 * Holds a four-byte value type whose ToString formats its bytes through a resolved format string,
 * and a lock-guarded pool of reusable generic lists. ListPool fills a stack with capacity lists up
 * front. Take pops a list, or creates a fresh one when the stack is empty. Return clears a list
 * and pushes it back only while the stack holds fewer than capacity lists.
 */
using System;
using System.Text;

internal struct ByteQuad {
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly byte first;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly byte second;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly byte third;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly byte fourth;

  public ByteQuad(byte first, byte second, byte third, byte fourth) {
    this.first = first;
    this.second = second;
    this.third = third;
    this.fourth = fourth;
  }

  public byte First() {
    return first;
  }

  public byte Second() {
    return second;
  }

  public byte Third() {
    return third;
  }

  public byte Fourth() {
    return fourth;
  }

  public override string ToString() {
    return string.Format(StringResolver.GetString(-436580283), First(), Second(), Third(), Fourth());
  }
}

internal sealed class ListPool<T> {
  private readonly int capacity;

  private readonly object syncRoot = new object();

  private readonly System.Collections.Generic.Stack<System.Collections.Generic.List<T>> pool = new System.Collections.Generic.Stack<System.Collections.Generic.List<T>>();

  /// <summary>
  /// Pre-filling lets the first capacity calls to Take reuse lists; the default of 5 creates five
  /// lists, each with room for 10 items. A capacity of zero or less pushes nothing, and Return then
  /// never keeps a list.
  /// </summary>
  public ListPool(int capacity = 5) {
    this.capacity = capacity;
    for (int i = 0; i < capacity; i++) {
      pool.Push(new System.Collections.Generic.List<T>(10));
    }
  }

  public System.Collections.Generic.List<T> Take() {
    lock (syncRoot) {
      // An empty pool never makes the caller wait: it gets a new list, which Return may later
      // keep.
      if (pool.Count == 0) {
        return new System.Collections.Generic.List<T>();
      }
      else {
        return pool.Pop();
      }
    }
  }

  public void Return(System.Collections.Generic.List<T> list) {
    if (list == null) {
      return;
    }
    // Clearing runs before the lock, so the lock is held only for the count check and the push; a
    // list refused because the pool is full is simply not kept.
    list.Clear();
    lock (syncRoot) {
      if (pool.Count < capacity) {
        pool.Push(list);
      }
    }
  }
}

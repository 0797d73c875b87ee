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

  public ListPool(int capacity = 5) {
    this.capacity = capacity;
    for (int i = 0; i < capacity; i++) {
      pool.Push(new System.Collections.Generic.List<T>(10));
    }
  }

  /// <summary>
  /// Hands out a pooled list when one is available and otherwise a new empty one, so callers never
  /// get null.
  /// </summary>
  public System.Collections.Generic.List<T> Take() {
    lock (syncRoot) {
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
    // Lists are cleared outside the lock, so a returned list must no longer be in use by its
    // caller.
    list.Clear();
    lock (syncRoot) {
      // Lists beyond the capacity are dropped so the pool never holds more than it was created
      // with.
      if (pool.Count < capacity) {
        pool.Push(list);
      }
    }
  }
}

internal sealed class LzwDecoder : IByteEncoder {
  private readonly bool complete = true;

  public LzwDecoder() {
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool IsComplete() {
    return complete;
  }

  public byte[] Encode(System.Collections.Generic.IReadOnlyList<byte> data, LinkRecord parameters, int index) {
    LinkRecord decodeParams = ced.ywz(parameters, index);
    int predictor = ckq.aasu(decodeParams, Binding.ujs, -1);
    int earlyChange = ckq.aasu(decodeParams, Binding.ubi, 1);
    // Predictor values above 1 need a second pass over the decompressed bytes; colors is capped at
    // 32 before that pass.
    if (predictor > 1) {
      byte[] decoded = Decompress(data, earlyChange == 1);
      int colors = Math.Min(ckq.aasu(decodeParams, Binding.tys, 1), 32);
      int bitsPerComponent = ckq.aasu(decodeParams, Binding.twq, 8);
      int columns = ckq.aasu(decodeParams, Binding.tyu, 1);
      return xs.ixr(decoded, predictor, colors, bitsPerComponent, columns);
    }
    return Decompress(data, earlyChange == 1);
  }

  /// <summary>
  /// Decodes variable-width LZW codes: 256 resets the table, 257 ends the stream, and any code that
  /// is neither in the table nor the next free slot stops decoding and returns what was produced so
  /// far.
  /// </summary>
  private static byte[] Decompress(System.Collections.Generic.IReadOnlyList<byte> data, bool earlyChange) {
    System.Collections.Generic.Dictionary<int, byte[]> table = CreateTable();
    int codeWidth = 9;
    // The starting capacity of 1.5 times the input is only a size hint; the list still grows as
    // needed.
    System.Collections.Generic.List<byte> output = new System.Collections.Generic.List<byte>((int)(data.Count * 1.5));
    // Offset 1 delays each width step by one entry when early change is off.
    int offset = earlyChange ? 0 : 1;
    bei reader = new bei(data);
    int previous = -1;
    while (true) {
      int code = reader.ric(codeWidth);
      if (code == 257) {
        break;
      }
      if (code == 256) {
        table = CreateTable();
        previous = -1;
        codeWidth = 9;
      }
      else {
        if (table.TryGetValue(code, out byte[] entry) && entry != null) {
          output.AddRange(entry);
          // The table never grows past 4096 entries, the most that 12-bit codes can address.
          if (previous >= 0 && table.Count < MaxTableSize) {
            byte[] prior = table[previous];
            byte[] extended = new byte[prior.Length + 1];
            Array.Copy(prior, extended, prior.Length);
            extended[prior.Length] = entry[0];
            table[table.Count] = extended;
          }
        } else if (previous >= 0 && code == table.Count && table.Count < MaxTableSize) {
          byte[] prior = table[previous];
          byte[] extended = new byte[prior.Length + 1];
          Array.Copy(prior, extended, prior.Length);
          extended[prior.Length] = prior[0];
          output.AddRange(extended);
          table[table.Count] = extended;
        } else {
          break;
        }
        previous = code;
        // With early change (offset 0) the width grows one code sooner; for example at 511 entries
        // the next code is read as 10 bits instead of waiting for 512.
        if (table.Count >= 2047 + offset) {
          codeWidth = 12;
        }
        else if (table.Count >= 1023 + offset) {
          codeWidth = 11;
        }
        else if (table.Count >= 511 + offset) {
          codeWidth = 10;
        }
        else {
          codeWidth = 9;
        }
      }
    }
    return output.ToArray();
  }

  private const int MaxTableSize = 4096;

  private static System.Collections.Generic.Dictionary<int, byte[]> CreateTable() {
    System.Collections.Generic.Dictionary<int, byte[]> table = new System.Collections.Generic.Dictionary<int, byte[]>();
    for (int i = 0; i < 256; i++) {
      table[i] = new byte[] { (byte)i };
    }
    // Slots 256 and 257 hold null so the lookup in Decompress fails for control codes, and new
    // entries start at index 258.
    table[256] = null;
    table[257] = null;
    return table;
  }
}

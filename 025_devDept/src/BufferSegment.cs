/*
 * Represents a window of count items that starts at offset inside a BufferList, and several
 * segments can share that list. The copy constructor, slicing and CopyFrom pass on the same list
 * and do not duplicate elements. Set, Get, Fill and the copy loops take indexes relative to
 * offset. The indexer, First and Last take absolute list positions. Growth goes through Reserve
 * and Resize, which ask the list for room and then clamp count to the reported capacity, so
 * callers learn of a shortfall from the bool results rather than from an exception.
 */
using System;



using devDept.Eyeshot;

using devDept;

using devDept.Eyeshot.Entities;



using System.Text;

using System.Drawing.Design;

using System.Linq;

using devDept.Geometry;

using System.Drawing;

sealed class BufferSegment
{
  /// <summary>
  /// Backing list, which other segments may hold too; a write through Set in one segment is visible
  /// to every segment holding the same list.
  /// </summary>
  private BufferList<BufferTypes.BufferItem> items;
  /// <summary>
  /// count is the number of items in view and offset is the absolute list position of item 0; End()
  /// is their sum.
  /// </summary>
  private uint count;
  private uint offset;

  public BufferSegment(BufferSegment other)
  {
     items = other.items;
     count = other.count;
     offset = other.offset;
  }

  /// <summary>
  /// start is relative to source, so a slice at start 2 of a segment at offset 3 begins at absolute
  /// position 5; length is taken as given and is not checked against source's count.
  /// </summary>
  public BufferSegment(BufferSegment source,uint start,uint length)
  {
     items = source.items;
     count = length;
     offset = source.offset + start;
  }

  public BufferSegment()
  {
     items = new BufferList<BufferTypes.BufferItem>();
     count = 0;
     offset = 0;
  }

  /// <summary>
  /// Asks for size items, then clamps count to items.vni() when the list reports less, so a short
  /// allocation gives a shorter segment instead of a failure.
  /// </summary>
  public BufferSegment(uint size)
  {
     items = new BufferList<BufferTypes.BufferItem>(size);
     count = size;
     offset = 0;
     if (items.vni() < size)
     {
        count = items.vni();
     }
  }

  /// <summary>
  /// Clamps count in the same way as the size-only constructor.
  /// </summary>
  public BufferSegment(uint size,BufferTypes.BufferItem value)
  {
     items = new BufferList<BufferTypes.BufferItem>(size,value);
     count = size;
     offset = 0;
     if (items.vni() < size)
     {
        count = items.vni();
     }
  }

  public void Set(uint index,BufferTypes.BufferItem value)
  {
     items.vne(index + offset,value);
  }

  public uint Offset()
  {
     return offset;
  }

  public uint Start()
  {
     return offset;
  }

  public uint BeginIndex()
  {
     return Start();
  }

  public uint End()
  {
     return offset + count;
  }

  public uint EndIndex()
  {
     return End();
  }

  /// <summary>
  /// Writes value into relative positions 0 to Length()-1 through Set, so only this window of the
  /// shared list changes, and returns value.
  /// </summary>
  public BufferTypes.BufferItem Fill(BufferTypes.BufferItem value)
  {
     for (uint i = 0; i < Length(); i++)
     {
        Set(i,value);
     }

     return value;
  }

  public BufferSegment Assign(BufferSegment other)
  {
     CopyFrom(other);
     return this;
  }

  /// <summary>
  /// Adopts other's list, offset and count without copying items, so afterwards both segments view
  /// and write the same storage.
  /// </summary>
  public void CopyFrom(BufferSegment other)
  {
     items = other.items;
     offset = other.offset;
     count = other.count;
  }

  /// <summary>
  /// Copies other's items one by one: it resets count, resizes to other's length, then copies with
  /// Get and Set. It returns false when Resize cannot reach that length, which leaves a shorter
  /// segment. Copying onto itself returns true at once.
  /// </summary>
  public bool TryCopyFrom(BufferSegment other)
  {
     bool result = true;

     if (ReferenceEquals(this,other))
     {
        return result;
     }

     if (ReferenceEquals(items,other.items))
     {
        CopyFrom(other);
     }

     Clear();

     if (!other.IsEmpty())
     {
        result = Resize(other.Length());
        if (result)
        {
           for (uint i = 0; i < other.Length(); i++)
           {
              Set(i,other.Get(i));
           }
        }
     }

     return result;
  }

  /// <summary>
  /// Relative read: with offset 4, index 1 reads list position 5; at offset 0 the index is used as
  /// it is, which gives the same position.
  /// </summary>
  public BufferTypes.BufferItem Get(uint index)
  {
     if (offset != 0)
     {
        return items[offset + index];
     }
     else
     {
        return items[index];
     }
  }

  /// <summary>
  /// The indexer takes absolute list positions, so First and Last pass Start() and End()-1 instead
  /// of 0 and Length()-1.
  /// </summary>
  public BufferTypes.BufferItem First()
  {
     return this[Start()];
  }

  public BufferTypes.BufferItem Last()
  {
     return this[End() - 1];
  }

  public uint Size()
  {
     return count;
  }

  public uint Length()
  {
     return count;
  }

  public bool IsEmpty()
  {
     return Length() == 0;
  }

  /// <summary>
  /// Reports the capacity of the whole backing list, measured from list position 0 and not from
  /// offset.
  /// </summary>
  public uint Capacity()
  {
     return items.vnh();
  }

  /// <summary>
  /// Inserts at the absolute position just past the window and raises count only when items.vnk
  /// reports success, so a failed append leaves the segment unchanged; the overloads with two,
  /// three and four items follow the same rule and add 2, 3 or 4.
  /// </summary>
  public bool Append(BufferTypes.BufferItem a)
  {

     bool added = items.vnk(offset + count,a);
     if (added)
     {
        count++;
     }
     return added;
  }

  public bool Append(BufferTypes.BufferItem a,BufferTypes.BufferItem b)
  {

     bool added = items.vnk(offset + count,a,b);
     if (added)
     {
        count += 2;
     }
     return added;
  }

  public bool Append(BufferTypes.BufferItem a,BufferTypes.BufferItem b,BufferTypes.BufferItem c)
  {

     bool added = items.vnk(offset + count,a,b,c);
     if (added)
     {
        count += 3;
     }
     return added;
  }

  public bool Append(BufferTypes.BufferItem a,BufferTypes.BufferItem b,BufferTypes.BufferItem c,BufferTypes.BufferItem d)
  {

     bool added = items.vnk(offset + count,a,b,c,d);
     if (added)
     {
        count += 4;
     }
     return added;
  }

  /// <summary>
  /// Reserves Length()+extra with growth argument 2, then fills the new tail through ResizeFilled;
  /// for example, length 3 with extra 2 reserves 5 and writes value at relative positions 3 and 4.
  /// Nothing is filled when the reserve fails.
  /// </summary>
  public bool Extend(BufferTypes.BufferItem value,uint extra)
  {
     bool reserved = Reserve(Length() + extra,2);
     if (reserved)
     {
        ResizeFilled(Length() + extra,value);
     }
     return reserved;
  }

  /// <summary>
  /// With merge, the work and the result come from ContourOps.lmr(other, this); otherwise this
  /// segment takes other's list and count rises by one while offset stays as it was.
  /// </summary>
  public bool AppendSegment(BufferSegment other,bool merge)
  {
     if (merge)
     {
        return ContourOps.lmr(other,this);
     }
     else
     {
        items = other.items;
        count += 1;
        return true;
     }
  }

  public void Pop()
  {
     if (count > 0)
     {
        count--;
     }
  }

  /// <summary>
  /// Drops amount items from the end and clamps at zero: count 3 with amount 5 gives 0, and count
  /// equal to amount also gives 0.
  /// </summary>
  public void Pop(uint amount)
  {
     if (count > amount)
     {
        count -= amount;
     }
     else
     {
        count = 0;
     }
  }

  /// <summary>
  /// Calls items.vnj only when size exceeds the current capacity, and passes absolute targets
  /// offset+size and offset+count; the result tells whether capacity now reaches size.
  /// </summary>
  public bool Reserve(uint size,uint growth)
  {
     if (size > Capacity())
     {
        items.vnj(offset + size,offset + count,growth);
     }

     return Capacity() >= size;
  }

  /// <summary>
  /// Grows with growth argument 1 when needed, then sets count to the smaller of size and capacity.
  /// If capacity stays at 8 and size is 10, count becomes 8 and the result is false. Any size
  /// within capacity returns true.
  /// </summary>
  public bool Resize(uint size)
  {
     if (size > Capacity())
     {
        Reserve(size,1);
     }
     count = System.Math.Min(size,Convert.ToUInt32(Capacity()));
     return count == size;
  }

  /// <summary>
  /// The old length is read before Resize so that only the new tail is filled: old length 3 and
  /// size 5 at offset 2 fill two items from absolute position 5 through ArrayCopier.aavj. Shrinking
  /// or a failed resize writes nothing.
  /// </summary>
  public bool ResizeFilled(uint size,BufferTypes.BufferItem value)
  {
     uint oldLength = Length();

     bool resized = Resize(size);
     uint start = Start();
     if (resized && size > oldLength)
     {
        ArrayCopier.aavj(value,start + oldLength,this,size - oldLength);
     }

     return resized;
  }

  /// <summary>
  /// Resets only count; the list and offset are kept, so the old items stay in storage and other
  /// segments that share it see no change.
  /// </summary>
  public void Clear()
  {
     count = 0;
  }

  /// <summary>
  /// Unlike Clear, this also sets offset back to 0 and drops this segment's reference to the old
  /// list.
  /// </summary>
  public void Reset()
  {
     // Release shared memory with empty array
     CopyFrom(new BufferSegment());
  }

  public BufferTypes.BufferItem this[uint index]
  {
     get
     {
        return items[index];
     }
     set
     {
        items[index] = value;
     }
  }

  /// <summary>
  /// start is relative to this segment, and the slice shares the list, so writes through the slice
  /// show up here too.
  /// </summary>
  public BufferSegment Slice(uint start,uint length)
  {
     return new BufferSegment(this,start,length);
  }

  protected BufferList<BufferTypes.BufferItem> GetBuffer()
  {
     return items;
  }

  public uint BaseOffset()
  {
     return offset;
  }

  /// <summary>
  /// count is the only value formatted into the looked-up text.
  /// </summary>
  public override string ToString()
  {
     return string.Format(StringLookup.GetString(1159831142),count);
  }
}

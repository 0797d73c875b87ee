/// <summary>
/// Six sealed wrappers derive from the generic base tl&lt;T&gt;, one per element type, and each
/// takes a native nint handle. Each one's explicit conversion from nint yields null for a zero
/// handle and otherwise builds the wrapper. NativeHandleSs also has convenience overloads that
/// build arrays and pass them to the three-argument Allocate and SetItems overloads.
/// </summary>
[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]

public sealed class NativeHandleRf : tl<rf> 
{
     public NativeHandleRf(nint handle) : base(handle) { }
     public static explicit operator NativeHandleRf(nint handle)
     {
          // A zero handle becomes null rather than a wrapper around nothing, so callers must
          // null-check the converted result.
          if (handle == System.IntPtr.Zero) return null ;
          return new NativeHandleRf(handle) ;
     }
}

[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]

public sealed class NativeHandleSk : tl<sk> 
{
     public NativeHandleSk(nint handle) : base(handle) { }
     public static explicit operator NativeHandleSk(nint handle)
     {
          if (handle == System.IntPtr.Zero) return null ;
          return new NativeHandleSk(handle) ;
     }
}

[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]

public sealed class NativeHandleAmo : tl<amo> 
{
     public NativeHandleAmo(nint handle) : base(handle) { }
     public static explicit operator NativeHandleAmo(nint handle)
     {
          if (handle == System.IntPtr.Zero) return null ;
          return new NativeHandleAmo(handle) ;
     }
}

[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]

public sealed partial class NativeHandleSs : tl<ss> 
{
     public NativeHandleSs(nint handle) : base(handle) { }
     public vi[] Allocate(int index, int count)
     {
          // The array is sized by count and filled in place by the three-argument overload; a
          // count of zero returns an empty array, and a negative count throws OverflowException
          // here.
          vi[] items = new vi[count] ;
          Allocate(index, count, items) ;
          return items ;
     }
     /// <summary>
     /// SetItem is SetItemAt with position -1, the same value SetItems(index, items) gives every
     /// item.
     /// </summary>
     public void SetItem(int index, vi item) { SetItemAt(index, item, - 1) ; }
     public void SetItemAt(int index, vi item, int position)
     {
          // The single item and its position are wrapped in one-element arrays so that the two
          // arrays passed on stay the same length.
          SetItems(index, new vi[] {item}, new int[] {position}) ;
     }
     public void SetItems(int index, vi[] items)
     {
          // Positions pair one for one with items, so three items send {-1, -1, -1}; a null items
          // array throws at items.Length.
          int[] positions = new int[items.Length] ;
          for (int i = 0 ; i < items.Length ; i++)
          {
               positions[i] = - 1 ;
          }
          SetItems(index, items, positions) ;
     }
     public static explicit operator NativeHandleSs(nint handle)
     {
          if (handle == System.IntPtr.Zero) return null ;
          return new NativeHandleSs(handle) ;
     }
}

[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]

public sealed class NativeHandleLw : tl<lw> 
{
     public NativeHandleLw(nint handle) : base(handle) { }
     public static explicit operator NativeHandleLw(nint handle)
     {
          if (handle == System.IntPtr.Zero) return null ;
          return new NativeHandleLw(handle) ;
     }
}

[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]

public sealed class NativeHandleOt : tl<ot> 
{
     public NativeHandleOt(nint handle) : base(handle) { }
     public static explicit operator NativeHandleOt(nint handle)
     {
          // The conversion follows the same zero-to-null rule as the other wrappers.
          if (handle == System.IntPtr.Zero) return null ;
          return new NativeHandleOt(handle) ;
     }
}

#region Module NodeContext
public sealed class NamedItemRegistry: NodeStore<feu>
{
/// <summary>
///     Sets the owner of the list.
/// </summary>
/// <param name="owner">The specified owner.</param>
internal NamedItemRegistry(NodeContext owner)
:this(owner,(string)null)
{
}
/// <summary>
///     Sets the owner and the name of the list.
/// </summary>
/// <param name="owner">The specified owner.</param>
/// <param name="name">The specified name.</param>
internal NamedItemRegistry(NodeContext owner,string name)
:base(owner,MessageCatalog.vgo(-1628267148),name)
{
}
/// <summary>
/// Returns the registered item with the same aqea() key instead of adding a duplicate; otherwise it
/// names the item if needed, records it under that key in aqob and aqoc, makes this registry its
/// owner, hooks renames and adds it to aqoh().xwb under its name.
/// </summary>
internal override feu AddOrGetItem(feu item,bool generateName)
{
if(item==null)
throw new System.ArgumentNullException(MessageCatalog.vgo(-1628054977));
if(aqob.TryGetValue(item.aqea(),out feu existing))
return existing;
// A name is generated when the caller asks for one or when aern() is null or empty.
if(generateName||string.IsNullOrEmpty(item.aern()))
aqoh().xxa(item.__n8be0948bf3ca44aa6ac93ec0(aqoh().xwz()));
aqob.Add(item.aqea(),item);
// Each new item starts with an empty list, and Remove refuses while that list has entries.
aqoc.Add(item.aqea(),new System.Collections.Generic.List<byu>());
item.bccw(this);
// This subscription keeps both dictionaries keyed correctly after a rename; Remove unsubscribes
// it.
item.aqdy(new NamedItem2.RenameHandler(OnItemRenamed));
aqoh().xwb.Add(item.aern(),item);
return item;
}
/// <inheritdoc/>
public override bool Remove(string name)
{
// If the lookup yields null, the overload below returns false.
return Remove(this[name]);
}
/// <summary>
/// Returns false without changing anything for null, for unregistered items, when aqec() is true or
/// while the item's list is non-empty; otherwise it undoes each step of AddOrGetItem.
/// </summary>
public override bool Remove(feu item)
{
if(item==null)
return false;
if(!aqol(item))
return false;
if(item.aqec())
return false;
if(aqoc[item.aqea()].Count!=0)
return false;
// This runs while the item still has its name, before aero(null) below.
aqoh().xwb.Remove(item.aern());
aqoc.Remove(item.aqea());
aqob.Remove(item.aqea());
item.aqdz(new NamedItem2.RenameHandler(OnItemRenamed));
item.aero(null);
item.bccw(null);
return true;
}
/// <summary>
/// Throws if the new key is already taken, before anything changes, so both dictionaries stay
/// consistent.
/// </summary>
private void OnItemRenamed(NamedItem2 sender,RenameEventArgs<string> e)
{
// If there is already an object with the same name than throw an exception
if(aqol(e.axtq()))
throw new System.ArgumentException(MessageCatalog.vgo(-1628054998));
// This relies on sender.aqea() still giving the old key while the handler runs.
aqob.Remove(sender.aqea());
aqob.Add(e.axtq(),(feu)sender);
// The existing list moves to the new key with its entries intact.
System.Collections.Generic.List<byu> references=aqoc[sender.aqea()];
aqoc.Remove(sender.aqea());
aqoc.Add(e.axtq(),references);
}
}
#endregion Module NodeContext
#region Module SessionBase
internal abstract class SessionBase<T>: fak<T>
where T:struct, IValueKey<T>
{
protected SessionBase(BaseContext context,yk<T> source,AnimationOptions options)
:base(context,source,options)
{
}
protected override void Prepare(yk<T> source)
{
// dkd.aodn runs on the source before the base preparation.
dkd.aodn(source);
base.Prepare(source);
}
}
#endregion Module SessionBase
#region Module PooledBufferSource
internal sealed partial class PooledBufferSource<T>: kz<T>
where T:struct, IValueKey<T>
{
public PooledBufferSource(BaseContext context,int count,bool isShared,int stride,yk<T> source,AnimationOptions options)
:base(context,count,isShared,stride,source,options)
{
}
private readonly partial struct InitialState: aox
{
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
public InitialState(AnimationOptions owner,System.Buffers.IMemoryOwner<int> positions,dzl<T> values,int count)
{
ahjx=owner;
ahjy=positions;
ahjz=values;
ahka=count;
}
}
private readonly partial struct ScaledState: aox
{
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
public ScaledState(AnimationOptions owner,System.Buffers.IMemoryOwner<int> positions,dzl<T> values,int count,float scale)
{
ahkb=owner;
ahkc=positions;
ahkd=values;
ahke=count;
ahkf=scale;
}
}
}
#endregion Module PooledBufferSource
#region Module ColoredRenderer
internal sealed partial class ColoredRenderer<T>: czp<T>
where T:struct, IValueKey<T>
{
public ColoredRenderer(BaseContext context,cyw source,yk<T> data,AnimationOptions options)
:base(context,source,data,options)
{
this.ajwn=source;
}
static ColoredRenderer()
{
// A static constructor sets this once for each closed generic type.
ColoredRenderer<T>.outlineColor=Anchor.atxx(0,10,0,255);
}
protected override void Render()
{
// The PivotOperation with the outline colour is issued before the base rendering.
fne.bett(new PivotOperation(ajwn.alok(),ColoredRenderer<T>.outlineColor),amfm(),amfk(),amfl());
base.Render();
}
}
#endregion Module ColoredRenderer

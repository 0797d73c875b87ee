internal sealed class ModelRecord
{
  public ItemGroup Header;

  public string Name;

  public char Kind;

  public double Weight;

  public Vec3Store Origin;

  public ushort Count;

  public BlockInfo[] Blocks;

  public ushort Slots;

  public uint Flags;

  public ushort Reserved;

  public string[] Tags;

  public char Tag;

  public BlockInfo Item;

  public ushort Index;
}

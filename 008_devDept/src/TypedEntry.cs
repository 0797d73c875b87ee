/// <summary>
///     A named entry pointing to a member reference.
/// </summary>
internal sealed class TypedEntry : EntryBase
{
    /// <summary>
    /// Stored by reference as given. The setters do no validation, so each field may be null or
    /// default.
    /// </summary>
    private MemberReference target;
    private string name;
    private bool enabled;

    public TypedEntry()
    {
    }

    public MemberReference Target()
    {
        return target;
    }

    public void SetTarget(MemberReference value)
    {
        target = value;
    }

    public string Name()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public bool Enabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    /// <summary>
    /// Every TypedEntry reports kind 1, whatever its fields hold.
    /// </summary>
    public override byte Kind
    {
        get
        {
            return 1;
        }
    }
}

/// <summary>
/// Mutable record of a member's name, static and read-only flags, MemberReference parameters and
/// two indexes, reported as entry kind 0; setters store values without validation.
/// </summary>
internal sealed class MemberEntry : EntryBase {
    private string name;

    private bool isStatic;

    private bool isReadOnly;

    private MemberReference[] parameters;

    /// <summary>
    /// Both indexes start at -1 until a setter assigns them, which lets an unset index be told
    /// apart from index 0.
    /// </summary>
    private int paramIndex = -1;

    private int extraIndex = -1;

    public MemberEntry() {
    }

    public string GetName() {
        return name;
    }

    public void SetName(string value) {
        name = value;
    }

    public bool GetIsStatic() {
        return isStatic;
    }

    public void SetIsStatic(bool value) {
        isStatic = value;
    }

    public bool GetIsReadOnly() {
        return isReadOnly;
    }

    public void SetIsReadOnly(bool value) {
        isReadOnly = value;
    }

    public MemberReference[] GetParameters() {
        return parameters;
    }

    /// <summary>
    /// The array reference is stored as passed, so later changes to its elements by the caller show
    /// through GetParameters.
    /// </summary>
    public void SetParameters(MemberReference[] value) {
        parameters = value;
    }

    public int GetParamIndex() {
        return paramIndex;
    }

    public void SetParamIndex(int value) {
        paramIndex = value;
    }

    public int GetExtraIndex() {
        return extraIndex;
    }

    public void SetExtraIndex(int value) {
        extraIndex = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override byte GetKind() {
        return 0;
    }
}

/// <summary>
/// Holds a counter and an on/off flag behind plain getters and setters, with no other logic.
/// </summary>
internal sealed class RetryState
{
    private int count;
    private bool active;

    public RetryState()
    {
    }

    public int GetCount() => count;

    public void SetCount(int value) => count = value;

    public bool IsActive() => active;

    public void SetActive(bool value) => active = value;
}

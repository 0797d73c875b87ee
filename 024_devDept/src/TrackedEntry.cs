/*
 * Records a timestamp and label alongside a weak reference to a ComObjectBase, so the entry does
 * not keep the object alive. ToString formats the handle, type name, timestamp and label only
 * while the target can still be reached.
 */
using System;
using System.Globalization;
using System.Text;

internal sealed class TrackedEntry
{
    private DateTime timestamp;
    private WeakReference reference;
    private string label;
    public TrackedEntry(DateTime time, ComObjectBase target, string text)
    {
        SetTimestamp(time);
        // With trackResurrection true, the reference keeps tracking the object through
        // finalization, so IsAlive can still report true after finalization has begun.
        SetReference(new WeakReference(target, trackResurrection: true));
        SetLabel(text);
    }

    public DateTime GetTimestamp()
    {
        return timestamp;
    }

    private void SetTimestamp(DateTime value)
    {
        timestamp = value;
    }

    public WeakReference GetReference()
    {
        return reference;
    }

    private void SetReference(WeakReference value)
    {
        reference = value;
    }

    public string GetLabel()
    {
        return label;
    }

    private void SetLabel(string value)
    {
        label = value;
    }

    public bool IsAlive()
    {
        return GetReference().IsAlive;
    }

    public override string ToString()
    {
        // Returns an empty string once the target has been collected.
        if (!(GetReference().Target is ComObjectBase comObject))
        {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringTable.GetString(873900518), comObject.GetHandle().ToInt64(), comObject.GetType().FullName, GetTimestamp(), GetLabel()).AppendLine();
        return stringBuilder.ToString();
    }
}

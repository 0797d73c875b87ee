/*
 * Wraps one float that callers read with GetValue and write with SetValue; a new instance holds 0.
 */
using devDept.Eyeshot.Entities;

internal sealed class LengthValue
{
    private float value;

    public LengthValue()
    {
    } // constructor

    public float GetValue()
    {
        return this.value;
    }

    public void SetValue(float newValue)
    {
        this.value = newValue;
    }
} // internal sealed class LengthValue

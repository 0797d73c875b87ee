/*
 * Holds a label and an enabled flag behind get and set methods; the constructor routes its name
 * and wireframe arguments through SetLabel and SetEnabled.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

internal sealed class SettingRecord
{
    private string label;
    private bool enabled;

    public SettingRecord(string name, bool wireframe)
    {
        this.SetLabel(name);
        this.SetEnabled(wireframe);
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }
}

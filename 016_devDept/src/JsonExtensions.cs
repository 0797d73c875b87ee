using System.Collections.Generic;
using System.Text.Json;

internal sealed class ToolBarSettings : LayerProperties {
    private string position;
    private List<ToolBarButtonSettings> buttons;

    public ToolBarSettings() : base()
    {
    }

    public string Position
    {
        get { return this.position; }
        set { this.position = value; }
    }

    public List<ToolBarButtonSettings> Buttons
    {
        get { return this.buttons; }
        set { this.buttons = value; }
    }
}

internal static class JsonExtensions {
	/// <summary>
	/// Converts a JSON string to its original C# object
	/// </summary>
	/// <param name="a">a serialized string</param>
	/// <returns>the deserialized snapshot</returns>
    internal static DesignSnapshot FromJson( this string a) {
      	return JsonSerializer.Deserialize<DesignSnapshot>(a);
    }

    /// <summary>
    /// Returns a serialized JSON string of the object given.
    /// </summary>
    /// <param name="a">a snapshot</param>
    /// <returns>a serialized version of the snapshot</returns>
    internal static string ToJson( this DesignSnapshot a )
    {
        return JsonSerializer.Serialize<DesignSnapshot>(a);        
    }
}

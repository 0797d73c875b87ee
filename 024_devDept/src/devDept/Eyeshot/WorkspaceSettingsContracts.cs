namespace devDept.Eyeshot
{
    /// <summary>The display mode settings a workspace hands to the library's drawing code.</summary>
    internal interface IDisplayModeSettings
    {
        /// <summary>Whether the edges of faces are drawn.</summary>
        bool ShowEdges { get; }

        /// <summary>Whether the inner wires of faces are shown.</summary>
        bool ShowInternalWires { get; }
    }

    /// <summary>The settings of the rendered display mode, as the library's drawing code sees them.</summary>
    internal interface IDisplayModeSettingsRendered : IDisplayModeSettings
    {
    }

    /// <summary>The hidden lines settings, as the library's drawing code sees them.</summary>
    internal interface IHiddenLinesSettings
    {
        /// <summary>How the hidden lines view is coloured.</summary>
        hiddenLinesColorMethodType ColorMethod { get; }
    }

    /// <summary>The bounding box settings, as the library's drawing code sees them.</summary>
    internal interface IBoundingBoxSettings
    {
    }

    /// <summary>The object manipulator of a workspace, as the library sees it.</summary>
    internal interface IObjectManipulator
    {
    }
}

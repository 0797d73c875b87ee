using System;
using System.Collections.Generic;

/// <summary>
/// Adds a title and description pair to the level counter contract.
/// </summary>
internal interface IDisplayInfo : ILevelCounter
{
    string GetTitle();

    void SetTitle(string title);

    string GetDescription();

    void SetDescription(string description);
}

internal interface IConverter3
{
    IReader Convert(ValueDictionary values);
}

internal interface IStateBinder
{
    void SetState(SourceState state);

    int GetSlot();
}

/// <summary>
/// The per-frame counterpart of IStateBinder: a constant-buffer struct filled from a PointSource,
/// whose marshalled size GetProcessedCount gives.
/// </summary>
internal interface IItemProcessor
{
    void CopyFrom(PointSource source);

    int GetProcessedCount();
}

/// <summary>
/// Combines two colour values into a four-component float vector.
/// </summary>
internal delegate FloatVector4 CompareHandler(SharpDX.Mathematics.Interop.RawVector3 first, SharpDX.Mathematics.Interop.RawVector3 second);

using System;

/// <summary>
/// Read-only item giving a timestamp, kind, title and description, and Registry3 requires it of its
/// items.
/// </summary>
internal interface IStampedItem
{
  DateTime GetTimestamp();
  NodeKind GetKind();
  string GetTitle();
  string GetDescription();
}

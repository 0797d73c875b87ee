/*
 * Attribute carrying one tag string that only its constructor sets, and it may be applied
 * repeatedly to properties, fields or an assembly.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Assembly, AllowMultiple = true)]
sealed class MetadataTagAttribute : Attribute
{
    #region Tag

    string tag;

    [NonLocalized]
    public string Tag
    {
        get
        {
            return this.tag;
        }

        private set
        {
            this.tag = value;
        }
    }

    #endregion

    public MetadataTagAttribute([NonLocalized] String tag)
    {
        this.tag = tag;
    }
}

using System;
using System.Collections.Generic;

internal sealed class HeaderMetadata {
    private string value1;
    private string value2;
    private string value3;
    private string value4;
    private string value5;
    private string value6;
    private string value7;
    private string value8;
    /// <summary>
    /// A key that appears more than once keeps its last value. Keys that match nothing are ignored,
    /// and the eighth value is only set through its setter.
    /// </summary>
    internal HeaderMetadata(System.Collections.Generic.List<MetadataEntry> entries) {
        foreach (MetadataEntry entry in entries) {
            if (entry.title == StringResources.GetString(923171861)) {
                SetMetadataValue1(entry.description);
            }
            if (entry.title == StringResources.GetString(923171848)) {
                SetMetadataValue2(entry.description);
            }
            if (entry.title == StringResources.GetString(923171809)) {
                SetMetadataValue3(entry.description);
            }
            if (entry.title == StringResources.GetString(923171656)) {
                SetMetadataValue4(entry.description);
            }
            if (entry.title == StringResources.GetString(923171716)) {
                SetMetadataValue5(entry.description);
            }
            if (entry.title == StringResources.GetString(923171787)) {
                SetMetadataValue6(entry.description);
            }
            if (entry.title == StringResources.GetString(923171752)) {
                SetMetadataValue7(entry.description);
            }
        }
    }
    public string GetMetadataValue1() {
        return value1;
    }
    public void SetMetadataValue1(string value) {
        value1 = value;
    }
    public string GetMetadataValue2() {
        return value2;
    }
    public void SetMetadataValue2(string value) {
        value2 = value;
    }
    public string GetMetadataValue3() {
        return value3;
    }
    public void SetMetadataValue3(string value) {
        value3 = value;
    }
    public string GetMetadataValue4() {
        return value4;
    }
    public void SetMetadataValue4(string value) {
        value4 = value;
    }
    public string GetMetadataValue5() {
        return value5;
    }
    public void SetMetadataValue5(string value) {
        value5 = value;
    }
    public string GetMetadataValue6() {
        return value6;
    }
    public void SetMetadataValue6(string value) {
        value6 = value;
    }
    public string GetMetadataValue7() {
        return value7;
    }
    public void SetMetadataValue7(string value) {
        value7 = value;
    }
    public string GetMetadataValue8() {
        return value8;
    }
    public void SetMetadataValue8(string value) {
        value8 = value;
    }
}

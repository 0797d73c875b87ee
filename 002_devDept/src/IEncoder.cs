/*
 * Turns a ModelContext, a double key and HashOptions into bytes.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface IEncoder {
    byte[] Encode(ModelContext data, double key, HashOptions options);
}

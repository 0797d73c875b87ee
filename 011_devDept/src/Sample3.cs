/// <summary>
/// Plain record tying an owner to an id, a label and a Frame2 payload.
/// </summary>
internal sealed class Sample3 {
    public ElementRecord Owner;
    public uint Id;
    public string Label;
    public Frame2 Payload;
    public Sample3() {
    }
}

using System;

/// <summary>
/// Thrown for a failed COM result code; the ErrorInfo registered for the code supplies the message.
/// </summary>
internal class CodedException : Exception
{
    private readonly ErrorInfo descriptor;

    public CodedException(ComInterface2 code) : this(ErrorInfo.FromCode(code))
    {
    }

    public CodedException(ErrorInfo descriptor) : base(descriptor.ToString())
    {
        this.descriptor = descriptor;
        HResult = descriptor.GetCode().aitm();
    }

    public CodedException(string format, params object[] args) : base(args == null || args.Length == 0 ? format : string.Format(format, args))
    {
        descriptor = new ErrorInfo(new ComInterface2(-2147467259), "General", "E_FAIL", "Unspecified error", Message);
        HResult = descriptor.GetCode().aitm();
    }

    public ComInterface2 GetErrorCode()
    {
        return descriptor.GetCode();
    }

    public ErrorInfo GetDescriptor()
    {
        return descriptor;
    }
}

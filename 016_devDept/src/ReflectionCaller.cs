/// <summary>
/// Invokes a member through ReflectionHost with one string argument and returns the result as a
/// string.
/// </summary>
static class ReflectionCaller
{
    public static string CallMethod(string value)
    {
        return (string)ReflectionHost.dje_zYYLX49QTVAFASBCT4JWU8EFHR6L5JA3G9KPAFUEJXBN4RCV9LV39SRV4NY8Q_ejd().jnw(ReflectionHost.cjr(), "hnm4Fa2Z*_", new object[1] { value });
    }
}

internal sealed class LayoutSpec
{
    private DeviceKey m_Config;

    private int m_X;

    private int m_Y;

    public LayoutSpec(DeviceKey config, int x, int y, int z)
    {
        m_Config = config;
        m_X = x;
        m_Y = y;
    }

    public DeviceKey GetConfig()
    {
        return m_Config;
    }

    public int GetWidth()
    {
        return m_X;
    }

    public int GetHeight()
    {
        return m_Y;
    }

    public static LayoutSpec Create(EntitySnapshot val)
    {
        ByteBuffer buffer = val.GetSource();
        // Arguments are read left to right as x, y, z. The third count is consumed from the buffer
        // but not stored.
        return new LayoutSpec(DeviceKey.Read(val), buffer.ReadCount(), buffer.ReadCount(), buffer.ReadCount());
    }
}

/*
 * Holds seven public unsigned offsets and a private OwnerRef settings reference, which the
 * explicit BindableBase members expose as the root node by forwarding to GetSettings and
 * SetSettings.
 */
#pragma warning disable 1591

internal sealed class ChannelOffsets : BindableBase
{
	private OwnerRef m_settings;

	public uint FirstOffset;
	public uint SecondOffset;
	public uint ThirdOffset;

	public uint FourthOffset;
	public uint FifthOffset;
	public uint SixthOffset;
	public uint SeventhOffset;

	public OwnerRef GetSettings()
	{
		return m_settings;
	}

	public void SetSettings(OwnerRef value)
	{
		m_settings = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetSettings(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetSettings(value); }
}

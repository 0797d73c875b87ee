internal sealed class AssemblyDescriptor
{
	private string name;
	private string version;
	private string culture;
	private string publicKey;
	private string hashAlgorithm;

	public AssemblyDescriptor(string a, string b, string c, string d, string e)
	{
		SetName(a);
		SetVersion(b);
		SetCulture(c);
		SetPublicKey(d);
		SetHashAlgorithm(e);
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string a)
	{
		name = a;
	}

	public string GetVersion()
	{
		return version;
	}

	public void SetVersion(string a)
	{
		version = a;
	}

	public string GetCulture()
	{
		return culture;
	}

	public void SetCulture(string a)
	{
		culture = a;
	}

	public string GetPublicKey()
	{
		return publicKey;
	}

	public void SetPublicKey(string a)
	{
		publicKey = a;
	}

	public string GetHashAlgorithm()
	{
		return hashAlgorithm;
	}

	public void SetHashAlgorithm(string a)
	{
		hashAlgorithm = a;
	}
}

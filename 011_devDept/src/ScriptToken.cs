using devDept;
internal sealed class ScriptToken
{
	public ParseState source;
	public short code;
	public char symbol;
	public TextStyle2 cache = new TextStyle2();
	public ScriptToken()
	{
	}
}

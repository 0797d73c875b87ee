/// <summary>
/// Abstract base that passes its context to ResourceHolder2 and keeps one Destination style, fixed
/// for the object's lifetime and read through GetStyle.
/// </summary>
internal abstract class StyledElementBase : ResourceHolder2
{

	protected StyledElementBase(ElementContext context, Destination style) : base(context)
	{
		this.style = style;
	}

	public Destination GetStyle()
	{
		return this.style;
	}


	private readonly Destination style;
}

/// <summary>
/// Holds a 2D rectangle as minX, minY, maxX and maxY, which can be taken from a Triangle2's Owner.
/// X comes from ejz and Y from ejy. orgView 0 uses ean to eao, orgView 1 uses eao to eap, and any
/// other value uses ean to eap. CreateBounds passes the four values to BoundingBox2 in the order
/// minX, maxX, minY, maxY.
/// </summary>
internal sealed class BoundsSelection : BaseVisitor
{
	public double minX;

	public double minY;

	public double maxX;

	public double maxY;

	public Triangle2 source;

	public object tag;

	public BoundsSelection()
	{
	}

	public BoundsSelection(Triangle2 entity, int orgView)
	{
		switch (orgView) {
		case 0:
			this.minX = entity.Owner.ejz.ean;
			this.minY = entity.Owner.ejy.ean;
			this.maxX = entity.Owner.ejz.eao;
			this.maxY = entity.Owner.ejy.eao;
			break;
		case 1:
			this.minX = entity.Owner.ejz.eao;
			this.minY = entity.Owner.ejy.eao;
			this.maxX = entity.Owner.ejz.eap;
			this.maxY = entity.Owner.ejy.eap;
			break;
		default:
			this.minX = entity.Owner.ejz.ean;
			this.minY = entity.Owner.ejy.ean;
			this.maxX = entity.Owner.ejz.eap;
			this.maxY = entity.Owner.ejy.eap;
			break;
		}
		this.source = entity;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public BoundingBox2 CreateBounds()
	{
		return new BoundingBox2(this.minX, this.maxX, this.minY, this.maxY);
	}
}

internal sealed partial class EntityRecord {

	#region Fields

	/// <summary>
	/// The setters store values exactly as received, with no trimming, validation or null check.
	/// </summary>
	private string fileName;

	private string handle;

	private string layer;

	private string entityType;

	/// <summary>
	/// The attribute string is kept whole; the record neither splits nor parses it.
	/// </summary>
	private string attributeString;

	#endregion

	#region Constructors

	/// <summary>
	/// Every value goes through its setter, so construction and later updates follow one path. The
	/// entityHandle and entityLayer arguments feed the handle and layer fields.
	/// </summary>
	public EntityRecord(string fileName, string entityHandle, string entityLayer, string entityType, string attributeString) {
		SetFileName(fileName);
		SetHandle(entityHandle);
		SetLayer(entityLayer);
		SetEntityType(entityType);
		SetAttributeString(attributeString);
	}

	#endregion

	#region Properties

	/// <summary>
	/// Indicates file name where the entity is located.
	/// </summary>
	public string GetFileName() {
		return fileName;
	}

	/// <summary>
	/// Indicates file name where the entity is located.
	/// </summary>
	public void SetFileName(string value) {
		fileName = value;
	}

	/// <summary>
	/// Entity handle or id.
	/// </summary>
	public string GetHandle() {
		return handle;
	}

	/// <summary>
	/// Entity handle or id.
	/// </summary>
	public void SetHandle(string value) {
		handle = value;
	}

	/// <summary>
	/// Entity Layer.
	/// </summary>
	public string GetLayer() {
		return layer;
	}

	/// <summary>
	/// Entity Layer.
	/// </summary>
	public void SetLayer(string value) {
		layer = value;
	}

	/// <summary>
	/// Entity type.
	/// </summary>
	public string GetEntityType() {
		return entityType;
	}

	/// <summary>
	/// Entity type.
	/// </summary>
	public void SetEntityType(string value) {
		entityType = value;
	}

	/// <summary>
	/// Attribute string of the entity.
	/// </summary>
	public string GetAttributeString() {
		return attributeString;
	}

	/// <summary>
	/// Attribute string of the entity.
	/// </summary>
	public void SetAttributeString(string value) {
		attributeString = value;
	}

	#endregion
}

/// <summary>
/// Creates a shape for a license component and property, returning a ResultCode.
/// </summary>
internal interface IShapeFactory
{
	ResultCode CreateShape(LicenseValidator validator, LicenseComponent component, string propertyName);
}

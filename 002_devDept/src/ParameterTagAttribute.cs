using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute : Attribute {
	
	public ParameterTagAttribute () {
	}
}

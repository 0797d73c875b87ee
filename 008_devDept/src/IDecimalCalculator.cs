/*
 * Interface over decimal arguments that extends js of itself. GetZero and GetOne return
 * ChannelMapperBase values. ApplyAll, Scale, Lerp and Blend each have an InPlace twin with the
 * same parameters, and Apply and Apply2 share one signature.
 */
using System.Collections.Generic;

internal interface IDecimalCalculator : js<IDecimalCalculator>
{
	ChannelMapperBase GetZero();

	ChannelMapperBase GetOne();

	void Apply(ComponentTypes types, ValueDictionary values);

	void Apply2(ComponentTypes types, ValueDictionary values);

	void ApplyAll(IReadOnlyList<decimal> values, ComponentTypes types);

	void Scale(decimal factor);

	void Lerp(decimal first, decimal second, decimal third);

	void Blend(decimal first, decimal second, decimal third, decimal fourth);

	void ApplyAllInPlace(IReadOnlyList<decimal> values, ComponentTypes types);

	void ScaleInPlace(decimal factor);

	void LerpInPlace(decimal first, decimal second, decimal third);

	void BlendInPlace(decimal first, decimal second, decimal third, decimal fourth);
}

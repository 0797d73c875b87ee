/*
 * Generic ShaderProgram subclass that adds no behaviour of its own. Both constructors pass every
 * argument unchanged to the base, one with a patch constant function name and one without. TData
 * must be a struct implementing IRenderItem and TLayout a struct implementing IRenderTarget, and
 * derivativeOfHullForClipping defaults to true in both constructors.
 */
using SharpDX.Direct3D11;
using SharpDX.Direct3D;

internal sealed class LayoutShaderProgram<TData, TLayout> : ShaderProgram<TData, TLayout>
    where TData : struct, IRenderItem
    where TLayout : struct, IRenderTarget
{
    public LayoutShaderProgram(Device device, FeatureLevel version, string shaderCode, InputElement[] vertexLayout,
        ConstantBufferSlots maxNumInstances, ConstantBufferSlots maxNumPatches, bool derivativeOfHullForClipping = true) :
        base(device, version, shaderCode, vertexLayout, maxNumInstances, maxNumPatches, derivativeOfHullForClipping)
    {
    }

    public LayoutShaderProgram(Device device, FeatureLevel version, string shaderCode, string patchConstantFunction,
        InputElement[] vertexLayout, ConstantBufferSlots maxNumInstances, ConstantBufferSlots maxNumPatches, bool derivativeOfHullForClipping = true) :
        base(device, version, shaderCode, patchConstantFunction, vertexLayout, maxNumInstances, maxNumPatches, derivativeOfHullForClipping)
    {
    }

}

/// <summary>
/// State a resource is sampled with; a ModelState starts at Linear.
/// </summary>
internal enum SamplerState
{
    Linear
}

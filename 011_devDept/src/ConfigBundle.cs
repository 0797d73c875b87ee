/*
 * Plain holder grouping a profile, a weight, a source handle and fresh text-style options.
 */
using devDept.Geometry;

internal sealed class ConfigBundle
{
	public dje_z9SEDPRXCTT6W8KTRJ3E55LSF57DA8SMEMV3BDMR7_ejd profile;

	public double weight;

	public TaggedHandle source;

	public TextStyle2 options = new TextStyle2();
}

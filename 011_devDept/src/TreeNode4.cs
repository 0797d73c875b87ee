/// <summary>
/// Links nodes upward through a Parent reference and a short Level. Each node owns a newly created
/// NodeDetails, whose Weights array holds three doubles and whose Code array holds eight chars.
/// </summary>
internal sealed class TreeNode4
{
    public short Level;

    public TreeNode4 Parent;

    public TreeNode4.NodeDetails Details = new TreeNode4.NodeDetails();

    public sealed class NodeDetails
    {
        public char Symbol;

        public short Kind;

        public int Weight;

        public ulong Key;

        public ulong Hash;

        public double Ratio;

        public double[] Weights = new double[3];

        public char[] Code = new char[8];

        public TaggedValue Matrix = new TaggedValue();

        public NodeAttributes Attributes = new NodeAttributes();
    }
}

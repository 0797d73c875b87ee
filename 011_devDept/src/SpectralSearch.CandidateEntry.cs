internal sealed partial class SpectralSearch
{
    internal sealed class CandidateEntry
    {
        public System.Tuple<double, uint> Candidate;
        public CandidateEntry()
        {
        }
        public CandidateEntry(System.Tuple<double, uint> yq1)
        {
            Candidate = yq1;
        }
    }
}

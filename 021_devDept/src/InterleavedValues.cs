/*
 * Turns three quantized integer lists into one list of doubles, ordered first, second, third for
 * each item. Each list is dequantized with its own range from the TripleSource and with the shared
 * count, and Create builds these inputs from an entity snapshot.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;

internal sealed class InterleavedValues {

    #region Fields

    private TripleSource                source;
    private IList<int>                  firstValues;
    private IList<int>                  secondValues;
    private IList<int>                  thirdValues;

    #endregion

    #region Constructors

    public InterleavedValues(TripleSource source, int count, IList<int> firstValues, IList<int> secondValues, IList<int> thirdValues) {
        this.source = source;
        this.firstValues = firstValues;
        this.secondValues = secondValues;
        this.thirdValues = thirdValues;
    }

    #endregion

    #region Methods

    public IList<double> Interleave() {
        int index;
        IList<double> result;
        IList<double> first = DataConversion.DequantizeValues(firstValues, source.FirstRange(), source.SharedCount());
        IList<double> second = DataConversion.DequantizeValues(secondValues, source.SecondRange(), source.SharedCount());
        IList<double> third = DataConversion.DequantizeValues(thirdValues, source.ThirdRange(), source.SharedCount());

        result = new List<double>();
        // The loop runs over firstValues.Count, so the second and third lists must hold at least
        // as many items; three items per list yield nine results.
        for (index = 0; index < firstValues.Count; index++) {
            result.Add(first[index]);
            result.Add(second[index]);
            result.Add(third[index]);
        }

        return result;
    }

    #endregion

    #region Static Methods

    public static InterleavedValues Create(EntitySnapshot snapshot) {
        return new InterleavedValues(TripleSource.FromSource(snapshot), snapshot.GetSource().GetLength(), SequenceDecoder.DecodeValues(snapshot, ElementKind2.None), SequenceDecoder.DecodeValues(snapshot, ElementKind2.None), SequenceDecoder.DecodeValues(snapshot, ElementKind2.None));
    }

    #endregion
}

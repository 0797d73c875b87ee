/*
 * Picks a spread-out random subset of the integer keys in a GlyphMap's Entries. It splits a cached
 * snapshot of the keys into equal bins and draws one key per bin. RefreshKeys must run before
 * Sample can return anything, and the fixed seed makes the draw sequence repeat across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;

sealed class RandomKeySampler 
{
    private Random _rand;
    private int[] _possibleIndexes;
    private int _numBins = 1;
    private int _numHatchElements = 0;

    public RandomKeySampler() {
        _rand = new Random(110503);
    }

    public void Reset() {
        _numBins = 1;
        _numHatchElements = 0;
    }

    public void Refresh(GlyphMap map) {
        RefreshKeys(map, false);
    }

    public void RefreshKeys(GlyphMap map, bool force) {
        int numElements = map.Entries.Count;
        bool shouldRecompute = (_numHatchElements != numElements) || force;
        if (shouldRecompute) {
            _numHatchElements = numElements;
            // The bin count grows until 11 times its cube reaches the key count and never shrinks
            // until Reset; e.g. 100 keys give 3 bins, since 11*27 = 297 >= 100.
            while (11 * _numBins * _numBins * _numBins < numElements) {
                _numBins++;
            }

            _possibleIndexes = map.Entries.Keys.ToArray();
        }
    }

    public int[] Sample(GlyphMap map) {
        List<int> result = new List<int>(_numBins);
        // Integer division leaves trailing keys out: 100 keys in 3 bins give width 33, so index 99
        // is never drawn. With no refresh yet, or fewer keys than bins, the width is 0 and the
        // result is empty.
        int binWidth = _numHatchElements / _numBins;

        for (int i = 0; i < _numBins && binWidth > 0; i++)
        {
            int randomIndex = _rand.Next(i * binWidth, (i + 1) * binWidth);

            // A snapshot key that has left the map forces a refresh and a retry of the same bin
            // with the new width.
            if (!map.Entries.ContainsKey(_possibleIndexes[randomIndex]))
            {
                RefreshKeys(map, force: true);
                binWidth = _numHatchElements / _numBins;
                i--;
                continue;
            }

            result.Add(_possibleIndexes[randomIndex]);
        }

        int[] built = result.ToArray();
        return built;
    }
}

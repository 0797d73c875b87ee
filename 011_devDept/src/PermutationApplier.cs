/*
 * Reorders the columns of a column-major matrix in place by a 1-based permutation, swapping whole
 * columns of length rows while following each cycle of the permutation. Entries are negated up
 * front and flipped back as they are visited, so the sign marks which positions are still pending
 * and no extra array is needed. Once the cycles are done, the permutation entries have their
 * original signs again.
 */
using System;

internal sealed class PermutationApplier
{
    public PermutationApplier()
    {
    }

    /// <summary>
    /// With forward true, column i ends up holding the old column permutation[i]; with forward
    /// false, old column i moves to column permutation[i]. Example with count 3, permutation [2, 3,
    /// 1] and columns A, B, C: forward gives B, C, A and backward gives C, A, B. The entries must
    /// form a permutation of 1..count.
    /// </summary>
    public void ApplyPermutation(bool forward, int rows, int count, ref double[] matrix, int matrixOffset, int leadingDimension, ref int[] permutation, int permutationOffset)
    {
        int index = 0;
        int permutationBase ;
        int row = 0;
        int current ;
        int next = 0;
        current = 0;
        int columnA ;
        double temp = 0d;
        columnA = 0;
        int matrixBase ;
        int columnB = 0;
        int columnStart = 0;
        matrixBase = -1 - leadingDimension + matrixOffset;
        permutationBase = -1 + permutationOffset;
        // Zero or one column needs no reordering, and returning here also leaves the permutation
        // unchanged.
        if (count <= 1)
        {
            return;
        }

        index = 1;
        while (index <= count)
        {
            permutation[index + permutationBase] = -permutation[index + permutationBase];
            index = (int)Math.Round(index + 1d);
        }

        if (forward)
        {
            index = 1;
            while (index <= count)
            {
                // A non-positive entry starts a cycle not yet handled. The walk swaps the current
                // column with the next one and stops at an entry already turned positive, which is
                // the cycle's start.
                if (permutation[index + permutationBase] <= 0)
                {
                    current = index;
                    permutation[current + permutationBase] = -permutation[current + permutationBase];
                    next =  permutation[current + permutationBase];
                    while (true)
                    {
                        if (permutation[next + permutationBase] > 0)
                        {
                            break;
                        }

                        columnA =  current * leadingDimension + matrixBase;
                        columnB =  next * leadingDimension + matrixBase;
                        row = 1;
                        while (row <= rows)
                        {
                            temp = matrix[row + columnA];
                            matrix[row + columnA] = matrix[row + columnB];
                            matrix[row + columnB] = temp;
                            row = (int)Math.Round(row + 1d);
                        }

                        permutation[next + permutationBase] = -permutation[next + permutationBase];
                        current = next;
                        next =  permutation[next + permutationBase];
                    }
                }

                index = (int)Math.Round(index + 1d);
            }
        }
        else
        {
            index = 1;
            while (index <= count)
            {
                // The backward walk keeps swapping column index with the column the cycle points
                // to, until the cycle returns to index, restoring signs as it goes.
                if (permutation[index + permutationBase] <= 0)
                {
                    permutation[index + permutationBase] = -permutation[index + permutationBase];
                    current =  permutation[index + permutationBase];
                    while (current != index)
                    {
                        columnStart =  index * leadingDimension + matrixBase;
                        columnA =  current * leadingDimension + matrixBase;
                        row = 1;
                        while (row <= rows)
                        {
                            temp = matrix[row + columnStart];
                            matrix[row + columnStart] = matrix[row + columnA];
                            matrix[row + columnA] = temp;
                            row = (int)Math.Round(row + 1d);
                        }

                        permutation[current + permutationBase] = -permutation[current + permutationBase];
                        current =  permutation[current + permutationBase];
                    }
                }

                index = (int)Math.Round(index + 1d);
            }
        }
    }
}

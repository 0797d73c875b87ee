using System;

    /// <summary>
    /// a class with BLAS equivalent methods.
    /// </summary>
    internal sealed class MatrixMultiplier2
    {
        private FirstLetterComparer comparer;
        private ErrorSink errorSink;

        public MatrixMultiplier2(FirstLetterComparer comparer, ErrorSink errorSink)
        {
            this.comparer = comparer;
            this.errorSink = errorSink;
        }

        public MatrixMultiplier2()
        {
            this.comparer = new FirstLetterComparer();
            this.errorSink = new ErrorSink();
        }

        /// <summary>
        /// performs one of the following matrix-matrix operations:
        /// DSYR2K  performs one of the symmetric rank 2k operations
        ///
        ///    C := alpha*A*B' + alpha*B*A' + beta*C,
        ///
        /// or
        ///
        ///    C := alpha*A'*B + alpha*B'*A + beta*C,
        ///
        /// where  alpha and beta  are scalars, C is an  n by n  symmetric matrix
        /// and  A and B  are  n by k  matrices  in the first case and  k by n
        /// matrices in the second case.
        /// </summary>
        /// <param name="uplo">specifies whether the upper or lower triangular part of the array C is to be referenced.</param>
        /// <param name="trans">specifies the operation to be performed.</param>
        /// <param name="n">specifies the order of the matrix C.  N must be at least zero.</param>
        /// <param name="k">the number of columns of the matrices A and B for the first operation, and the number of rows for the second. K must be at least zero.</param>
        /// <param name="alpha">on entry, ALPHA specifies the scalar alpha.</param>
        /// <param name="a">the matrix A.</param>
        /// <param name="aIndex">the starting number for index at <paramref name="a"/></param>
        /// <param name="lda">on entry, LDA specifies the first dimension of A.</param>
        /// <param name="b">the matrix B.</param>
        /// <param name="bIndex">the starting number for index at <paramref name="b"/></param>
        /// <param name="ldb">on entry, LDB specifies the first dimension of B.</param>
        /// <param name="beta">on entry, BETA specifies the scalar beta.</param>
        /// <param name="c">
        /// the symmetric matrix C; on exit the referenced triangular part is overwritten by
        /// the updated matrix.
        /// </param>
        /// <param name="cIndex">the starting number for index at <paramref name="c"/></param>
        /// <param name="ldc">on entry, LDC specifies the first dimension of C. LDC must be at least max( 1, n ).</param>
        public void MultiplyMatrices(string uplo, string trans, int n, int k, double alpha, double[] a, int aIndex, int lda, double[] b, int bIndex, int ldb, double beta, ref double[] c, int cIndex, int ldc)
        {
            int i, j, l, info, nrowa, first, last;
            double temp1, temp2;
            int aColumn, bColumn, aColumn2, bColumn2, cColumn;

            // These offsets let the 1-based loops address column-major arrays: element (i, j) of A
            // is a[aIndex + (i - 1) + (j - 1) * lda]. With aIndex 0 and lda 3, (2, 2) gives 2 + 6
            // - 4 = 4.
            var aOffset = -1 - lda + aIndex;
            var bOffset = -1 - ldb + bIndex;
            var cOffset = -1 - ldc + cIndex;

            // Only the first character of each option is compared; an empty string makes Substring
            // throw.
            uplo = uplo.Substring(0, 1);
            trans = trans.Substring(0, 1);

            // A and B have n rows in the first form and k rows in the transposed one, and the
            // leading dimensions are checked against that count.
            if (this.comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508)))
            {
                nrowa = n;
            }
            else
            {
                nrowa = k;
            }

            var upper = this.comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492));

            // Only the first failing check is reported, and C is left untouched when any check
            // fails.
            info = 0;
            if (!upper && !this.comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
            {
                info = 1;
            }
            else if (!this.comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508))
                && !this.comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766264))
                && !this.comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766256)))
            {
                info = 2;
            }
            else if (n < 0)
            {
                info = 3;
            }
            else if (k < 0)
            {
                info = 4;
            }
            else if (lda < System.Math.Max(1, nrowa))
            {
                info = 7;
            }
            else if (ldb < System.Math.Max(1, nrowa))
            {
                info = 9;
            }
            else if (ldc < System.Math.Max(1, n))
            {
                info = 12;
            }

            if (info != 0)
            {
                this.errorSink.ReportIllegalValue(StringLookup.GetString(1159772647), info);
                return;
            }

            // quick return if possible.
            if (n == 0 || ((alpha == 0 || k == 0) && beta == 1))
            {
                // With n zero, or nothing to add and beta one, C would come out unchanged.
                return;
            }

            // when alpha is zero only C is scaled.
            if (alpha == 0)
            {
                for (j = 1; j <= n; j++)
                {
                    cColumn = j * ldc + cOffset;
                    // Only the triangle chosen by uplo is read or written: rows 1..j of column j
                    // for upper, rows j..n for lower. The other triangle keeps its values.
                    first = upper ? 1 : j;
                    last = upper ? j : n;
                    for (i = first; i <= last; i++)
                    {
                        // A zero beta assigns zeros instead of multiplying, so NaN or infinity
                        // already in C does not survive.
                        if (beta == 0)
                        {
                            c[i + cColumn] = 0;
                        }
                        else
                        {
                            c[i + cColumn] *= beta;
                        }
                    }
                }

                return;
            }

            if (this.comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508)))
            {
                // form  C := alpha*A*B' + alpha*B*A' + beta*C.
                for (j = 1; j <= n; j++)
                {
                    cColumn = j * ldc + cOffset;
                    first = upper ? 1 : j;
                    last = upper ? j : n;

                    if (beta == 0)
                    {
                        for (i = first; i <= last; i++)
                        {
                            c[i + cColumn] = 0;
                        }
                    }
                    else if (beta != 1)
                    {
                        for (i = first; i <= last; i++)
                        {
                            c[i + cColumn] *= beta;
                        }
                    }

                    // Column l adds a(i,l)*alpha*b(j,l) + b(i,l)*alpha*a(j,l) to c(i,j); when
                    // a(j,l) and b(j,l) are both zero that term is zero and the column is skipped.
                    for (l = 1; l <= k; l++)
                    {
                        aColumn = l * lda + aOffset;
                        bColumn = l * ldb + bOffset;
                        if ((a[j + aColumn] != 0) || (b[j + bColumn] != 0))
                        {
                            temp1 = alpha * b[j + bColumn];
                            temp2 = alpha * a[j + aColumn];
                            for (i = first; i <= last; i++)
                            {
                                c[i + cColumn] += a[i + aColumn] * temp1 + b[i + bColumn] * temp2;
                            }
                        }
                    }
                }
            }
            else
            {
                // form  C := alpha*A'*B + alpha*B'*A + beta*C.
                for (j = 1; j <= n; j++)
                {
                    first = upper ? 1 : j;
                    last = upper ? j : n;
                    for (i = first; i <= last; i++)
                    {
                        // temp1 becomes the dot product of column i of A with column j of B, temp2
                        // that of column i of B with column j of A, both over k entries.
                        temp1 = 0;
                        temp2 = 0;
                        aColumn = i * lda + aOffset;
                        bColumn = j * ldb + bOffset;
                        bColumn2 = i * ldb + bOffset;
                        aColumn2 = j * lda + aOffset;

                        for (l = 1; l <= k; l++)
                        {
                            temp1 += a[l + aColumn] * b[l + bColumn];
                            temp2 += b[l + bColumn2] * a[l + aColumn2];
                        }

                        cColumn = j * ldc + cOffset;
                        // With a zero beta the old entry is never read, so whatever it held does
                        // not reach the result.
                        if (beta == 0)
                        {
                            c[i + cColumn] = (alpha * temp1) + (alpha * temp2);
                        }
                        else
                        {
                            c[i + cColumn] = (beta * c[i + cColumn]) + (alpha * temp1) + (alpha * temp2);
                        }
                    }
                }
            }
        }
    }

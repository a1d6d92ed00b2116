using System;

namespace MXFExport
{
    /// <summary>
    /// A 4x4 transformation of points as row vectors with w = 1 (p * M), so that
    /// Multiply(a, b) applies a first and then b.
    /// </summary>
    public class Matrix4
    {
        /// <summary>
        /// Entries are m[row, column]. Column 3 is only ever 0 apart from m[3,3] = 1, because
        /// SetRow never writes it. Transform ignores that column.
        /// </summary>
        private float[,] m = new float[4, 4];

        /// <summary>
        /// Scales x, y and z by scale.
        /// </summary>
        public Matrix4(float scale)
        {
            m[0, 0] = m[1, 1] = m[2, 2] = scale;
            m[3, 3] = 1;
        }

        /// <summary>
        /// Translation by origin.
        /// </summary>
        public Matrix4(Vector4 origin) : this(1f)
        {
            // This starts from the identity, so the axes stay unit and only row 3 moves points.
            SetRow(3, origin);
        }

        /// <summary>
        /// Local to world system: the three axes as the first three rows, the origin as the fourth.
        /// </summary>
        public Matrix4(Vector4 xAxis, Vector4 yAxis, Vector4 zAxis, Vector4 origin) : this(1f)
        {
            SetRow(0, xAxis);
            SetRow(1, yAxis);
            SetRow(2, zAxis);
            SetRow(3, origin);
        }

        private void SetRow(int row, Vector4 v)
        {
            m[row, 0] = v.X;
            m[row, 1] = v.Y;
            m[row, 2] = v.Z;
        }

        /// <summary>
        /// Transform a point (w = 1).
        /// </summary>
        public Vector4 Transform(Vector4 p)
        {
            // Row 3 is added as a translation. Example: a translation by (5,0,0) takes (1,2,3) to
            // (6,2,3).
            return new Vector4(
                p.X * m[0, 0] + p.Y * m[1, 0] + p.Z * m[2, 0] + m[3, 0],
                p.X * m[0, 1] + p.Y * m[1, 1] + p.Z * m[2, 1] + m[3, 1],
                p.X * m[0, 2] + p.Y * m[1, 2] + p.Z * m[2, 2] + m[3, 2]);
        }

        /// <summary>
        /// a * b: transforming by it applies a first and then b.
        /// </summary>
        public static Matrix4 Multiply(Matrix4 a, Matrix4 b)
        {
            // Scale 0 only provides storage; every entry is overwritten below.
            Matrix4 product = new Matrix4(0f);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        // Row i of a times column j of b. Example: Multiply(scale 2, translate
                        // (1,0,0)) sends (1,0,0) to (3,0,0); the reverse order gives (4,0,0).
                        sum += a.m[i, k] * b.m[k, j];
                    }
                    product.m[i, j] = sum;
                }
            }
            return product;
        }

        /// <summary>
        /// The inverse, by Gauss-Jordan elimination with partial pivoting.
        /// </summary>
        public Matrix4 Inverse()
        {
            // The work is done on a copy so this matrix stays unchanged. r starts as the identity
            // and receives the same row operations, which turn a into the identity and r into the
            // inverse.
            float[,] a = (float[,])m.Clone();
            Matrix4 inverse = new Matrix4(1f);
            float[,] r = inverse.m;

            for (int col = 0; col < 4; col++)
            {
                // The largest magnitude is chosen as pivot to limit rounding. A singular matrix
                // leaves a zero diagonal, and float division then gives infinities or NaN rather
                // than an exception.
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = row;
                    }
                }

                // Rows of a and r must be swapped together, or r stops tracking a.
                for (int j = 0; j < 4; j++)
                {
                    float t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t;
                    t = r[col, j]; r[col, j] = r[pivot, j]; r[pivot, j] = t;
                }

                float diagonal = a[col, col];
                for (int j = 0; j < 4; j++)
                {
                    a[col, j] /= diagonal;
                    r[col, j] /= diagonal;
                }

                // Every other row, above as well as below, is cleared in this column. Rows already
                // zero are skipped.
                for (int row = 0; row < 4; row++)
                {
                    float factor = a[row, col];
                    if (row != col && factor != 0)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            a[row, j] -= factor * a[col, j];
                            r[row, j] -= factor * r[col, j];
                        }
                    }
                }
            }

            return inverse;
        }
    }
}

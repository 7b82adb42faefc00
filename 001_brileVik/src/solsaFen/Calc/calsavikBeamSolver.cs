/*
 * Solves bending moment, shear, deflection and support reactions for one continuous beam on point
 * supports. The constructor validates the input and meshes the member with nodes at its ends, its
 * supports, its stiffness changes and any break points, splitting long gaps into shorter elements.
 * It then assembles a banded stiffness matrix, pins the vertical freedom of each support node in a
 * copy, and Cholesky-factorises that copy. Solve turns UDLs and point loads into nodal forces,
 * solves against the stored factor, and recovers reactions from the unpinned matrix and element
 * actions by statics. Results of several load sets can be summed with AddScaled and read at any
 * position with EffectAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace solsaFen.Calc
{
    /// <summary>Uniform load (N/mm, downward positive) from X0 to X1 (mm).</summary>
    internal struct calsavikBeamUDL
    {
        public double X0;
        public double X1;
        public double W;
        public calsavikBeamUDL(double x0, double x1, double w)
        {
            // Reversed ends are swapped so X0 <= X1, which the strict midpoint test in Solve
            // relies on.
            X0 = Math.Min(x0, x1);
            X1 = Math.Max(x0, x1);
            W = w;
        }
    }

    /// <summary>Point load (N, downward positive) at X (mm).</summary>
    internal struct calsavikBeamPoint
    {
        public double X;
        public double P;
        public calsavikBeamPoint(double x, double p)
        {
            X = x;
            P = p;
        }
    }

    /// <summary>Flexural rigidity EI (N mm²) from X0 to X1; later segments override earlier ones.</summary>
    internal struct calsavikEISegment
    {
        public double X0;
        public double X1;
        public double EI;
        public calsavikEISegment(double x0, double x1, double ei)
        {
            X0 = x0;
            X1 = x1;
            EI = ei;
        }
    }

    /// <summary>
    /// Action effects of one load set. Stations are the two ends of every element (a node is listed
    /// twice, so jumps in shear show). Deflections are at the nodes and element midpoints.
    /// </summary>
    internal sealed class calsavikBeamResult
    {
        public double[] M;   // N mm, sagging positive, per station
        public double[] V;   // N, per station
        public double[] D;   // mm, downward positive, per deflection point
        public double[] R;   // N, upward positive, per support

        public calsavikBeamResult(int stations, int points, int supports)
        {
            M = new double[stations]; V = new double[stations]; D = new double[points]; R = new double[supports];
        }

        /// <summary>
        /// Adds factor times another result of the same mesh, entry by entry; both results must
        /// have been sized by the same solver, or indexing fails; a zero factor returns at once.
        /// </summary>
        public void AddScaled(calsavikBeamResult other, double factor)
        {
            if (factor == 0)
            {
                return;
            }
            for (int i = 0; i < M.Length; i++)
            {
                M[i] += factor * other.M[i];
                V[i] += factor * other.V[i];
            }
            for (int i = 0; i < D.Length; i++)
            {
                D[i] += factor * other.D[i];
            }
            for (int i = 0; i < R.Length; i++)
            {
                R[i] += factor * other.R[i];
            }
        }
    }

    /// <summary>
    /// Continuous beam on rigid point supports solved by the stiffness method (Euler-Bernoulli
    /// elements, two degrees of freedom a node). The mesh and the factorised stiffness matrix are
    /// built once, so any number of load sets can be solved on the same beam.
    /// </summary>
    internal sealed class calsavikBeamSolver
    {
        /// <summary>
        /// Half-bandwidth: each element couples four consecutive freedoms, so no nonzero entry lies
        /// more than 3 off the diagonal.
        /// </summary>
        private const int BAND = 3;
        private readonly double[] mNodeX;
        private readonly double[] mElemEI;
        private readonly int[] mSupportNode;
        /// <summary>
        /// Lower band of the unpinned global matrix: mK[i, k] holds K[i, i - k]; freedom 2n is node
        /// n's upward displacement and 2n + 1 its rotation.
        /// </summary>
        private readonly double[,] mK;
        /// <summary>
        /// Banded Cholesky factor of mK with the support displacements pinned; every Solve reuses
        /// it.
        /// </summary>
        private readonly double[,] mL;

        public double Length { get; }
        public int ElementCount => mElemEI.Length;
        public int StationCount => 2 * mElemEI.Length;
        /// <summary>
        /// Each node plus each element midpoint, e.g. 4 elements give 9 deflection points.
        /// </summary>
        public int PointCount => 2 * mElemEI.Length + 1;
        public double[] SupportX { get; }

        public calsavikBeamSolver(double length, IList<double> supportX, IList<calsavikEISegment> rigidity, IEnumerable<double> breakPoints, double maxElement = 100)
        {
            if (length <= 0)
            {
                throw new calsavikCS_Exception("The member length must be greater than zero", "calsavikBeamSolver");
            }
            if (supportX == null || supportX.Count < 2)
            {
                throw new calsavikCS_Exception("A member needs at least two supports", "calsavikBeamSolver");
            }
            Length = length;
            SupportX = supportX.OrderBy(x => x).ToArray();
            if (SupportX[0] < 0 || SupportX[SupportX.Length - 1] > length)
            {
                throw new calsavikCS_Exception("A support lies outside the member", "calsavikBeamSolver");
            }
            for (int i = 1; i < SupportX.Length; i++)
            {
                // Supports closer than 1 mm are rejected here, before node merging could fold them
                // onto one node.
                if (SupportX[i] - SupportX[i - 1] < 1)
                {
                    throw new calsavikCS_Exception("A span of zero length was entered", "calsavikBeamSolver");
                }
            }

            // Candidate node positions; keys outside 0..length are filtered out below.
            var keys = new List<double> { 0, length };
            keys.AddRange(SupportX);
            foreach (var s in rigidity)
            {
                keys.Add(s.X0);
                keys.Add(s.X1);
            }
            if (breakPoints != null)
            {
                keys.AddRange(breakPoints);
            }
            var sorted = keys.Where(x => x >= 0 && x <= length).OrderBy(x => x).ToList();
            var nodes = new List<double>();
            foreach (double x in sorted)
            {
                // Keys within 0.5 mm of the last kept node are dropped, so duplicate or near-equal
                // keys give no zero-length element.
                if (nodes.Count > 0 && x - nodes[nodes.Count - 1] < 0.5)
                {
                    continue;
                }
                if (nodes.Count > 0)
                {
                    double prev = nodes[nodes.Count - 1];
                    // The gap is split into equal parts no longer than maxElement: from 0 to 250
                    // with maxElement 100, n = 3 adds nodes at 83.3 and 166.7 before 250.
                    int n = (int)Math.Ceiling((x - prev) / maxElement);
                    for (int k = 1; k < n; k++)
                    {
                        nodes.Add(prev + (x - prev) * k / n);
                    }
                }
                nodes.Add(x);
            }
            // If length itself was dropped as within 0.5 mm of the previous node, that node is
            // moved to length so the mesh ends exactly at the member's end.
            nodes[nodes.Count - 1] = length;
            mNodeX = nodes.ToArray();

            int ne = mNodeX.Length - 1;
            mElemEI = new double[ne];
            for (int e = 0; e < ne; e++)
            {
                double xm = 0.5 * (mNodeX[e] + mNodeX[e + 1]);
                double ei = 0;
                // The loop does not break, so the last segment covering the element midpoint sets
                // its EI; an element no segment covers keeps 0 and throws below.
                foreach (var s in rigidity)
                {
                    if (xm >= s.X0 && xm <= s.X1)
                    {
                        ei = s.EI;
                    }
                }
                if (ei <= 0)
                {
                    throw new calsavikCS_Exception("The member has no stiffness at " + xm.ToString("0") + " mm", "calsavikBeamSolver");
                }
                mElemEI[e] = ei;
            }

            // Supports are keys, so each normally sits on a node; NodeAt maps any merged one to
            // the nearest node.
            mSupportNode = SupportX.Select(NodeAt).ToArray();
            int nd = 2 * mNodeX.Length;
            mK = new double[nd, BAND + 1];
            for (int e = 0; e < ne; e++)
            {
                double[,] k = ElementStiffness(e);
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        // Only the lower triangle is stored: local (i, j) goes to global row 2e +
                        // i at band offset i - j, summing shared nodes of neighbouring elements.
                        mK[2 * e + i, i - j] += k[i, j];
                    }
                }
            }
            mL = (double[,])mK.Clone();
            foreach (int n in mSupportNode)
            {
                // Restraining a copy leaves mK unpinned, which Solve needs to compute reactions.
                Restrain(mL, 2 * n);
            }
            Factorise(mL);
        }

        /// <summary>
        /// Linear search for the nearest node; on a tie the lower index wins because the comparison
        /// is strict.
        /// </summary>
        public int NodeAt(double x)
        {
            int best = 0;
            for (int i = 1; i < mNodeX.Length; i++)
            {
                if (Math.Abs(mNodeX[i] - x) < Math.Abs(mNodeX[best] - x))
                {
                    best = i;
                }
            }
            return best;
        }

        /// <summary>Position (mm) of station s (two per element: its start and its end).</summary>
        public double StationX(int s) => mNodeX[s / 2 + (s % 2)];
        /// <summary>
        /// Station 5 is the end of element 2, so StationElement gives 2 and StationX gives node 3.
        /// </summary>
        public int StationElement(int s) => s / 2;
        /// <summary>Position (mm) of deflection point p (nodes and element midpoints alternately).</summary>
        public double PointX(int p) => p % 2 == 0 ? mNodeX[p / 2] : 0.5 * (mNodeX[p / 2] + mNodeX[p / 2 + 1]);
        public double ElementMidX(int e) => 0.5 * (mNodeX[e] + mNodeX[e + 1]);

        /// <summary>Moment and shear at x, interpolated within the element holding x.</summary>
        public void EffectAt(calsavikBeamResult r, double x, out double m, out double v)
        {
            int e = 0;
            // Stops at the first element whose end is at or past x; at a node x stays in the left
            // element, so the left-hand value of a shear jump is returned.
            while (e < mElemEI.Length - 1 && mNodeX[e + 1] < x)
            {
                e++;
            }
            double h = mNodeX[e + 1] - mNodeX[e];
            // t is clamped to 0..1, so x beyond either end returns the end station's value.
            double t = Math.Max(0, Math.Min(1, (x - mNodeX[e]) / h));
            m = r.M[2 * e] + t * (r.M[2 * e + 1] - r.M[2 * e]);
            v = r.V[2 * e] + t * (r.V[2 * e + 1] - r.V[2 * e]);
        }

        public calsavikBeamResult Solve(IEnumerable<calsavikBeamUDL> udls, IEnumerable<calsavikBeamPoint> points)
        {
            int ne = mElemEI.Length;
            int nd = 2 * mNodeX.Length;
            // q is the upward load per element; a downward W is subtracted, and overlapping UDLs
            // add up.
            double[] q = new double[ne];
            if (udls != null)
            {
                foreach (var ld in udls)
                {
                    for (int e = 0; e < ne; e++)
                    {
                        double xm = ElementMidX(e);
                        // Loads are assigned whole elements by midpoint, so UDL ends between nodes
                        // are rounded to the mesh.
                        if (xm > ld.X0 && xm < ld.X1)
                        {
                            q[e] -= ld.W;
                        }
                    }
                }
            }
            double[] f = new double[nd];
            for (int e = 0; e < ne; e++)
            {
                double h = mNodeX[e + 1] - mNodeX[e];
                // Consistent nodal loads of a uniform load: q h / 2 at each end, and moments of q
                // h² / 12 with opposite signs.
                f[2 * e] += q[e] * h / 2; f[2 * e + 1] += q[e] * h * h / 12;
                f[2 * e + 2] += q[e] * h / 2; f[2 * e + 3] -= q[e] * h * h / 12;
            }
            if (points != null)
            {
                foreach (var p in points)
                {
                    if (p.X < -0.5 || p.X > Length + 0.5)
                    {
                        throw new calsavikCS_Exception("A point load lies outside the member", "calsavikBeamSolver");
                    }
                    // A point load is moved to its nearest node and applied to its displacement
                    // freedom, negated for downward.
                    f[2 * NodeAt(p.X)] -= p.P;
                }
            }
            double[] u0 = (double[])f.Clone();
            foreach (int n in mSupportNode)
            {
                // Pinned rows of the factorised matrix are identity rows, so a zero right-hand
                // side there keeps those displacements zero.
                u0[2 * n] = 0;
            }
            double[] u = SolveFactorised(u0);

            var res = new calsavikBeamResult(StationCount, PointCount, mSupportNode.Length);
            for (int s = 0; s < mSupportNode.Length; s++)
            {
                int dof = 2 * mSupportNode[s];
                // Reaction from the unpinned matrix: K u minus the applied load at the support
                // freedom, upward positive.
                res.R[s] = KTimes(u, dof) - f[dof];
            }
            for (int e = 0; e < ne; e++)
            {
                double h = mNodeX[e + 1] - mNodeX[e];
                double[,] k = ElementStiffness(e);
                double f1 = 0;
                double m1 = 0;
                for (int j = 0; j < 4; j++)
                {
                    f1 += k[0, j] * u[2 * e + j];
                    m1 += k[1, j] * u[2 * e + j];
                }
                // Element end forces are k u minus the fixed-end loads; f1 is the shear and m1 the
                // end moment at the element's start.
                f1 -= q[e] * h / 2; m1 -= q[e] * h * h / 12;
                res.M[2 * e] = -m1; res.V[2 * e] = f1;
                // Statics on a free body from the element's start: M(x) = -m1 + f1 x + q x² / 2
                // and V(x) = f1 + q x, evaluated at x = h.
                res.M[2 * e + 1] = f1 * h + q[e] * h * h / 2 - m1; res.V[2 * e + 1] = f1 + q[e] * h;
                res.D[2 * e] = -u[2 * e];
                // Cubic Hermite value at mid-element, (w1 + w2)/2 + h/8 (θ1 - θ2), plus the
                // fixed-ended uniform-load term q h⁴ / (384 EI).
                double mid = 0.5 * (u[2 * e] + u[2 * e + 2]) + h / 8 * (u[2 * e + 1] - u[2 * e + 3]) + q[e] * h * h * h * h / (384 * mElemEI[e]);
                res.D[2 * e + 1] = -mid;
            }
            res.D[2 * ne] = -u[2 * ne];
            return res;
        }

        /// <summary>
        /// Euler-Bernoulli element matrix in freedom order (w1, θ1, w2, θ2) with c = EI / h³.
        /// </summary>
        private double[,] ElementStiffness(int e)
        {
            double h = mNodeX[e + 1] - mNodeX[e];
            double c = mElemEI[e] / (h * h * h);
            return new double[,]
            {
                { 12 * c, 6 * h * c, -12 * c, 6 * h * c },
                { 6 * h * c, 4 * h * h * c, -6 * h * c, 2 * h * h * c },
                { -12 * c, -6 * h * c, 12 * c, -6 * h * c },
                { 6 * h * c, 2 * h * h * c, -6 * h * c, 4 * h * h * c }
            };
        }

        private double KTimes(double[] u, int i)
        {
            int n = u.Length;
            double s = 0;
            for (int j = Math.Max(0, i - BAND); j <= Math.Min(n - 1, i + BAND); j++)
            {
                // Entries above the diagonal are read from their transposed position, as only the
                // lower band is stored.
                s += (j <= i ? mK[i, i - j] : mK[j, j - i]) * u[j];
            }
            return s;
        }

        /// <summary>
        /// Zeros the freedom's row and column inside the band and puts 1 on the diagonal, leaving
        /// the matrix symmetric positive definite.
        /// </summary>
        private static void Restrain(double[,] b, int dof)
        {
            int n = b.GetLength(0);
            for (int k = 0; k <= BAND; k++)
            {
                b[dof, k] = 0;
                if (dof + k < n)
                {
                    b[dof + k, k] = 0;
                }
            }
            b[dof, 0] = 1;
        }

        /// <summary>Banded Cholesky: b[i, k] holds A[i, i - k]; it is replaced by the factor.</summary>
        private static void Factorise(double[,] b)
        {
            int n = b.GetLength(0);
            for (int i = 0; i < n; i++)
            {
                for (int j = Math.Max(0, i - BAND); j <= i; j++)
                {
                    double sum = b[i, i - j];
                    for (int k = Math.Max(0, i - BAND); k < j; k++)
                    {
                        sum -= b[i, i - k] * b[j, j - k];
                    }
                    if (i == j)
                    {
                        // A pivot of zero or less means the pinned matrix is not positive
                        // definite, and the solver refuses the beam.
                        if (sum <= 0)
                        {
                            throw new calsavikCS_Exception("The member is unstable on its supports", "calsavikBeamSolver");
                        }
                        b[i, 0] = Math.Sqrt(sum);
                    }
                    else
                    {
                        b[i, i - j] = sum / b[j, 0];
                    }
                }
            }
        }

        /// <summary>
        /// Forward substitution with L, then backward substitution with L transposed, whose entry
        /// (i, k) is read as mL[k, k - i].
        /// </summary>
        private double[] SolveFactorised(double[] rhs)
        {
            int n = rhs.Length;
            double[] y = new double[n];
            for (int i = 0; i < n; i++)
            {
                double s = rhs[i];
                for (int k = Math.Max(0, i - BAND); k < i; k++)
                {
                    s -= mL[i, i - k] * y[k];
                }
                y[i] = s / mL[i, 0];
            }
            for (int i = n - 1; i >= 0; i--)
            {
                double s = y[i];
                for (int k = i + 1; k <= Math.Min(n - 1, i + BAND); k++)
                {
                    s -= mL[k, k - i] * y[k];
                }
                y[i] = s / mL[i, 0];
            }
            return y;
        }
    }
}

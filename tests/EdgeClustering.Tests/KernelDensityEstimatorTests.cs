using EdgeClustering;
using Xunit;

namespace EdgeClustering.Tests
{
    public class KernelDensityEstimatorTests
    {
        public KernelDensityEstimatorTests()
        {
            // 360 buckets of half a degree each.
            KernelDensityEstimator.HistogramSize = 360;
            KernelDensityEstimator.GenerateKernel(5);
        }

        [Fact]
        public void ClusterPeaksAtTheCentreOfItsBucket()
        {
            Assert.Equal(45.25, KernelDensityEstimator.CalculateMaximum(new double[] { 45.1, 45.2, 45.3, 120 }, 0.01), 6);
        }

        [Fact]
        public void PeakUnderTheThresholdGivesMinusOne()
        {
            Assert.Equal(-1, KernelDensityEstimator.CalculateMaximum(new double[] { 45.1, 45.2, 45.3 }, 0.9));
        }

        [Fact]
        public void KernelWrapsAroundZeroAndOneEighty()
        {
            // Three angles each side of 0/180 outweigh five at 90 only when they add up across
            // the wrap, where the peak lies in bucket 0.
            double[] angles = { 179.5, 179.5, 179.5, 0.5, 0.5, 0.5, 90, 90, 90, 90, 90 };
            Assert.Equal(0.25, KernelDensityEstimator.CalculateMaximum(angles, 0.01), 6);
        }

        [Fact]
        public void OneEightyCountsWithAnglesJustAboveZero()
        {
            // 180 is bucket 0, beside 0.7 in bucket 1: together they outweigh the two at 90.
            Assert.Equal(0.25, KernelDensityEstimator.CalculateMaximum(new double[] { 180, 180, 0.7, 90, 90 }, 0.01), 6);
        }
    }
}

/*
 * Checks when MergedSegment.Equals lets two segments join, and how AddMergedSegment then folds
 * them into one weighted average angle. The Segment arguments read as cell x, cell y, angle and
 * weight.
 */
using EdgeClustering;
using Xunit;

namespace EdgeClustering.Tests
{
    public class MergedSegmentTests
    {
        [Fact]
        public void TouchingCellsWithCloseAnglesMergeWithWeightedAverage()
        {
            // Cell (0, 0), 10 degrees, weight 1.
            var merged = new MergedSegment(new MergedSegment.Segment(0, 0, 10, 1));
            var other = new MergedSegment(new MergedSegment.Segment(1, 1, 20, 3));

            // Diagonal neighbours whose angles differ by 10 still count as equal.
            Assert.True(merged.Equals(other));
            merged.AddMergedSegment(other);

            Assert.Equal(2, merged.segments.Count);
            // (1 * 10 + 3 * 20) / 4 = 17.5.
            Assert.Equal(17.5, merged.averageAngle, 6);
        }

        [Fact]
        public void DistantCellOrFarAngleStaysApart()
        {
            var merged = new MergedSegment(new MergedSegment.Segment(0, 0, 10, 1));
            var farCell = new MergedSegment(new MergedSegment.Segment(2, 0, 10, 1));
            // An angle one degree past the threshold, in a cell that touches (0, 0).
            var farAngle = new MergedSegment(new MergedSegment.Segment(1, 0, 10 + MergedSegment.threshold + 1, 1));

            Assert.False(merged.Equals(farCell));
            Assert.False(merged.Equals(farAngle));
            // Adding a segment that does not match leaves the list and the average as they were.
            merged.AddMergedSegment(farCell);
            merged.AddMergedSegment(farAngle);

            Assert.Single(merged.segments);
            Assert.Equal(10, merged.averageAngle, 6);
        }

        [Fact]
        public void AnglesMergeAcrossTheWrap()
        {
            // Weight 3 at 5 degrees against weight 1 at 175.
            var merged = new MergedSegment(new MergedSegment.Segment(0, 0, 5, 3));
            var other = new MergedSegment(new MergedSegment.Segment(0, 1, 175, 1));

            // 175 and 5 are 10 degrees apart across the wrap, not 170.
            Assert.True(merged.Equals(other));
            merged.AddMergedSegment(other);

            // 175 counts as -5: (3 * 5 - 5) / 4.
            Assert.Equal(2, merged.segments.Count);
            Assert.Equal(2.5, merged.averageAngle, 6);
        }
    }
}

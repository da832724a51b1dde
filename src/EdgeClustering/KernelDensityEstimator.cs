using EdgeClustering;
using System;

namespace EdgeClustering
{
	static class KernelDensityEstimator
	{
		/// <summary>
		/// Determines the size of the histogram
		/// </summary>
		public static int HistogramSize
		{
			get
			{
				return histogramSize;
			}
			set
			{
				histogramSize = value;
			}
		}

		static double[] kernel;
		static int histogramSize = 360;

		/// <summary>
		/// Generates a gaussian kernel with the given parameters
		/// </summary>
		/// <param name="radius"></param>
		public static void GenerateKernel(double radius)
		{
			// Buckets cover 180 degrees: 360 buckets give 0.5 degrees each, and radius 5 gives a
			// kernel of 21 taps.
			double bucket = 180.0 / histogramSize;
			int size = (int)Math.Floor(radius / bucket) * 2 + 1;
			// Standard deviation of radius/3 leaves the kernel edges at three deviations out; taps
			// are normalised to sum to 1.
			double sd = radius / 3;
			double factor = 1 / (Math.Sqrt(2 * Math.PI) * sd);
			double exponentialDivider = 2 * sd * sd;
			kernel = new double[size];
			double sum = 0;
			double x = 0;
			for (int i = 0; i < size; i++)
			{
				x = -radius + i * 2 * radius / (size - 1);
				kernel[i] = factor * Math.Exp(-x * x /exponentialDivider);
				sum += kernel[i];
			}
			for (int i = 0; i < size; i++)
			{
				kernel[i] /= sum;
			}
		}

		/// <summary>
		/// Calculate
		/// </summary>
		/// <param name="angles"></param>
		/// <param name="threshold"></param>
		public static double CalculateMaximum(double[] angles, double threshold)
		{
			double[] histogram = new double[histogramSize];

			foreach (double val in angles)
			{
				// Angles must lie in [0, 180]; 180 is the same line as 0 and falls into bucket 0,
				// while negatives index outside the histogram and throw.
				int value = (int)Math.Floor(val * histogramSize / 180.0) % histogramSize;
				histogram[value]++;
			}

			var temp = new double[histogram.Length];
			int radius = (int)Math.Floor((double)kernel.Length / 2);
			double maxValue = 0;
			int max = 0;
			for (int pos = 0; pos < histogram.Length; pos++)
			{
				// Only for positive values
				if (histogram[pos] > 0)
				{
					for (int i = -radius; i <= radius; i++)
					{
						int index = pos + i;
						// Wrap around at the histogram borders
						if (index < 0)
						{
							// Direction wraps, since 0 and 180 degrees are the same line.
							index = temp.Length + index;
						}
						if (index >= temp.Length)
						{
							index -= temp.Length;
						}
						// Update new value
						temp[index] = temp[index] + kernel[i + radius] * histogram[pos];
						// The maximum is tracked during accumulation, so it can be a partial sum
						// of a bucket that grows later.
						if (temp[index] > maxValue)
						{
							maxValue = temp[index];
							max = index;
						}
					}
				}
			}
			// Normalise histogram value
			maxValue /= angles.Length;
			if (maxValue > threshold)
			{
				// Returns the peak bucket's centre in degrees: bucket 10 of 360 gives 5.25.
				return (max + 0.5) * 180.0 / histogramSize;
			}
			else
			{
				return -1;
			}
		}
	}
}

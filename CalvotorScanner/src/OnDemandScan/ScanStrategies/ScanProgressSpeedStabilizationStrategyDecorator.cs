/*
 * Wraps another progress strategy so that, while discovery is still running, reported progress
 * stays at 1% or below until the base progress looks stable. Each call measures how fast the base
 * progress moved since the previous call and keeps the last 20 such speeds. Progress is marked
 * stabilized once those speeds barely vary or progress passes 30%. After that, or once discovery
 * completes, the base value passes through unchanged, and Reset clears all of this state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;

namespace Calvotor.Scanner.OnDemandScan.ScanStrategies
{
    internal sealed class ScanProgressSpeedStabilizationStrategyDecorator : IScanProgressStrategy
    {
        private static readonly Percentage MaxProgressStabilizationThreshold = Percentage.FromPercents(30);

        private readonly IScanProgressStrategy _baseStrategy;
        private readonly Stopwatch _stopwatch;

        /// <summary>
        /// Holds the last 20 speeds, in normalized progress per millisecond; stability is judged
        /// only once the buffer is full.
        /// </summary>
        private readonly RingBuffer<float> _normalProgressSpeeds;
        private Percentage _previousProgress;
        private bool _progressStabilized;

        public ScanProgressSpeedStabilizationStrategyDecorator([NotNull] IScanProgressStrategy baseStrategy)
        {
            Check.NotNull(baseStrategy, nameof(baseStrategy));

            _baseStrategy = baseStrategy;
            _stopwatch = new Stopwatch();
            _normalProgressSpeeds = new RingBuffer<float>(20);
        }

        public void Reset()
        {
            _baseStrategy.Reset();
            _stopwatch.Reset();
            _normalProgressSpeeds.Clear();
            _progressStabilized = false;
            _previousProgress = Percentage.Zero;
        }

        public Percentage Process(long filesScanned, long filesDiscovered, bool discoveringCompleted)
        {
            var currentProgress = _baseStrategy.Process(filesScanned, filesDiscovered, discoveringCompleted);

            // The stabilized flag is sticky: once set, only Reset clears it.
            if (discoveringCompleted == false && _progressStabilized == false)
            {
                var elapsed = _stopwatch.Elapsed;
                _stopwatch.Restart();

                var progressDifference = currentProgress - _previousProgress;
                _previousProgress = currentProgress;

                var progressSpeed = progressDifference.Normalized / elapsed.TotalMilliseconds;
                _normalProgressSpeeds.Push((float) progressSpeed);
                if (_normalProgressSpeeds.IsFull)
                {
                    var averageSpeed = _normalProgressSpeeds.Average(); // Среднее арифметическое
                    var standardDeviation = StandardDeviation(_normalProgressSpeeds, averageSpeed); // Стандартное отклонение

                    // Example: with a full buffer and a base value of 35%, the flag is set even if
                    // the speeds still vary widely.
                    if (standardDeviation < 0.00001f || currentProgress > MaxProgressStabilizationThreshold)
                    {
                        _progressStabilized = true;
                    }
                }

                // Caps the value at 1%, so a base of 12% is reported as 1% and a base of 0.5%
                // stays 0.5%.
                currentProgress = currentProgress < Percentage.FromPercents(1) ? currentProgress : Percentage.FromPercents(1);
            }

            return currentProgress;
        }

        private static float StandardDeviation([NotNull]IReadOnlyCollection<float> values, float average)
        {
            if (values.Count == 0)
            {
                return 0;
            }

            if (values.Count == 1)
            {
                return 0;
            }

            // Sample standard deviation divides by n-1, so fewer than two values return 0 above.
            return (float)Math.Sqrt(values.Sum(value => Math.Pow(value - average, 2)) / (values.Count - 1));
        }
    }
}

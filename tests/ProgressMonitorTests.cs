/*
 * Checks how ProgressMonitor percentages feed a MultiProgressMonitor aggregate. In the cases
 * shown, the aggregate is the truncated average of its monitors' percentages, and PropertyChanged
 * carries the new aggregate value. The second test covers cancellation: the aggregate counts a
 * cancelled monitor's full share and does not count it again on later work.
 */
using System.Collections.Generic;
using Melretro.BelreTor.AnalysisEngine;
using Melretro.BelreTor.AnalysisEngine.Engine;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    public class ProgressMonitorTests
    {
        [Fact]
        public void WorkAndDoneMoveEachMonitorAndTheAggregate()
        {
            ProgressMonitor first = new ProgressMonitor(), second = new ProgressMonitor();
            MultiProgressMonitor all = new MultiProgressMonitor();
            List<ProgressChangedEventArgs> seen = new List<ProgressChangedEventArgs>();
            all.PropertyChanged += (s, e) => seen.Add(e);
            all.AddProgressMonitor(first);
            all.AddProgressMonitor(second);

            first.BeginTask("first", 10);
            second.BeginTask("second", 4);
            first.Worked(3);
            Assert.Equal(30, first.PercentComplete);
            // 3 of 10 is 30%, and the second monitor is at 0%, so the aggregate is (30 + 0) / 2 =
            // 15.
            Assert.Equal(15, all.PercentComplete);

            second.Worked(1);
            Assert.Equal(25, second.PercentComplete);
            // 1 of 4 is 25%; (30 + 25) / 2 = 27.5, truncated to 27.
            Assert.Equal(27, all.PercentComplete);

            first.Done();
            Assert.Equal(100, first.PercentComplete);
            // (100 + 25) / 2 = 62.5 gives 62, and the last event carries the same value.
            Assert.Equal(62, all.PercentComplete);
            Assert.Equal(62, seen[seen.Count - 1].NewValue);
        }

        [Fact]
        public void CancelAddsTheRemainingShareToTheAggregate()
        {
            ProgressMonitor first = new ProgressMonitor(), second = new ProgressMonitor();
            MultiProgressMonitor all = new MultiProgressMonitor();
            // Nobody listens to the aggregate: it is only polled.
            all.AddProgressMonitor(first);
            all.AddProgressMonitor(second);
            first.BeginTask("first", 4);
            first.Worked(1);

            // Cancelling at 1 of 4 (25%) raises the aggregate to 50, that is (100 + 0) / 2, so the
            // cancelled monitor counts in full.
            first.SetCancelled();

            Assert.True(first.IsCancelled);
            Assert.Equal(50, all.PercentComplete);
            // The worker reports once more: the cancelled monitor's share is not added again.
            first.Worked(1);
            Assert.Equal(100, first.PercentComplete);
            Assert.Equal(50, all.PercentComplete);
        }
    }
}

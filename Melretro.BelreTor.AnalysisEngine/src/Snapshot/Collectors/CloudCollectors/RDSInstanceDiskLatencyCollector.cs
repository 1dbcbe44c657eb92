/*
 * Collects the mean read and write latency of an RDS instance over the last hour. AddSnapshot
 * sends two CloudWatch requests with the same window, period and statistic, one for ReadLatency
 * and one for WriteLatency. It averages each set of points, scales both results and adds a single
 * snapshot holding the two values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Amazon.RDS;
using Amazon.RDS.Model;
using Amazon.CloudWatch;
using Amazon.CloudWatch.Model;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.CloudCollectors
{
    internal class RDSInstanceDiskLatencyCollector : RDSBaseCollector
    {
        #region fields

        /// <summary>
        /// Reused across calls: each AddSnapshot overwrites the latencies it gets points for and
        /// adds the same object again.
        /// </summary>
        private RDSInstanceDiskLatencySnapshot _snapshot;

        #endregion

        public RDSInstanceDiskLatencyCollector(ServerVersion ver, int interval, int max)
        {
            _snapshot = new RDSInstanceDiskLatencySnapshot(this.ServerName);
        }

        #region methods
        /// <summary>
        /// Adds the RDS read and write latency snapshot
        /// </summary>
        public override void AddSnapshot()
        {
            //Time span of last 60 minutes
            GetMetricStatisticsRequest request = new GetMetricStatisticsRequest
            {
                //Dimension instance identifier
                Dimensions = new List<Dimension>() { dimension },
                EndTime = DateTime.Now.ToUniversalTime(),
                //Cloud Watch metric name
                MetricName = "ReadLatency",
                Namespace = "AWS/RDS",
                //Granularity
                Period = 240,
                StartTime = DateTime.Now.ToUniversalTime().AddMinutes(-60),
                Statistics = new List<string>() { "Average" }
            };
            //GetMetricStatistics
            GetMetricStatisticsResponse response = AmazonCloudWatchClient.GetMetricStatistics(request);
            // With no points ReadLatency keeps its earlier value, and the write request below
            // still runs.
            if (response.Datapoints.Count > 0)
            {
                 
                // CloudWatch reports RDS latency in seconds, so multiplying by 1000 gives
                // milliseconds: a mean of 0.004 becomes 4.
                _snapshot.ReadLatency = response.Datapoints.Average(x => x.Average)*1000;
            }

            // A separate request whose EndTime is taken later, so the two windows can differ
            // slightly.
            Amazon.CloudWatch.Model.GetMetricStatisticsRequest request1 = new Amazon.CloudWatch.Model.GetMetricStatisticsRequest
            {
                //Dimension instance identifier
                Dimensions = new List<Dimension>() { dimension },
                EndTime = DateTime.Now.ToUniversalTime(),
                //Cloud Watch metric name
                MetricName = "WriteLatency",
                Namespace = "AWS/RDS",
                //Granularity
                Period = 240,
                StartTime = DateTime.Now.ToUniversalTime().AddMinutes(-60),
                Statistics = new List<string>() { "Average" }
            };
            //GetMetricStatistics
            Amazon.CloudWatch.Model.GetMetricStatisticsResponse response1 = AmazonCloudWatchClient.GetMetricStatistics(request1);
            if (response1.Datapoints.Count > 0)
            {
                
                // Same scaling as for reads; if the read request throws, execution never reaches
                // this point and nothing is added.
                _snapshot.WriteLatency = response1.Datapoints.Average(x => x.Average)*1000;
            }
            Snapshots.Add(_snapshot);
        }
        /// <summary>
        /// Gets non-obfuscated class name
        /// </summary>
        /// <returns>Non-obfuscated class name</returns>
        public override string GetNonObfuscatedClassName()
        {
            return "RDSInstanceDiskLatencyCollector";
        }
        #endregion
    }

}

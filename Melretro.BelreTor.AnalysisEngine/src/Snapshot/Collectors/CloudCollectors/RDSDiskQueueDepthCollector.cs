/*
 * Reports the mean disk queue depth of an RDS instance over the last hour. AddSnapshot is called
 * by the base class once clients and dimension exist. It asks CloudWatch for the Average of
 * DiskQueueDepth in 240-second periods and averages those points into the snapshot. It then marks
 * whether the server is an Amazon server and adds the snapshot.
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
    internal class RDSDiskQueueDepthCollector : RDSBaseCollector
    {
        #region fields

        /// <summary>
        /// Created once in the constructor and reused: each call adds the same object again with
        /// updated values.
        /// </summary>
        private RDSDiskQueueDepthSnapshot _snapshot;

        /// <summary>
        /// The mean disk queue depth of the last hour.
        /// </summary>
        public double DiskQueueDepth
        {
            // The last stored mean, or the snapshot's initial value if no datapoints have come
            // back yet.
            get { return _snapshot.DiskQueueDepth; }
        }

        #endregion

        public RDSDiskQueueDepthCollector(ServerVersion ver, int interval, int max)
        {
            _snapshot = new RDSDiskQueueDepthSnapshot(this.ServerName);
        }

        #region methods
        /// <summary>
        /// Adds the RDS disk queue depth snapshot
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
                MetricName = "DiskQueueDepth",
                Namespace = "AWS/RDS",
                //Granularity
                Period = 240,
                StartTime = DateTime.Now.ToUniversalTime().AddMinutes(-60),
                Statistics = new List<string>() { "Average" }
            };
            //GetMetricStatistics
            GetMetricStatisticsResponse response = AmazonCloudWatchClient.GetMetricStatistics(request);
            // At most 15 points (3600 / 240); an empty response leaves the earlier depth in place.
            if (response.Datapoints.Count > 0)
            {
                //Calculate Average
                _snapshot.DiskQueueDepth = response.Datapoints.Average(x => x.Average);
            }
            // Set on every call, even when no datapoints were returned.
            _snapshot.IsAmazon = _server.IsAmazonServer;
            Snapshots.Add(_snapshot);
        }

        /// <summary>
        /// Gets non-obfuscated class name
        /// </summary>
        /// <returns>Non-obfuscated class name</returns>
        public override string GetNonObfuscatedClassName()
        {
            return "RDSDiskQueueDepthCollector";
        }
        #endregion
    }
}

/*
 * Reports the mean CPU utilization of an RDS instance over the last hour from CloudWatch. Once the
 * base class has set up the clients and dimension, AddSnapshot asks for the Average statistic in
 * 240-second periods, averages the returned points and adds the snapshot; CPUUtilization reads
 * that value back.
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
    internal class RDSCPUUtilizationCollector : RDSBaseCollector
    {
        /// <summary>
        /// Created once per collector and reused, so each AddSnapshot call adds the same object to
        /// Snapshots again and overwrites its value.
        /// </summary>
        private RDSCPUUtilizationSnapshot _snapshot;

        /// <summary>
        /// The mean CPU utilization (percent) of the last hour.
        /// </summary>
        public double CPUUtilization
        {
            // Returns what the last query with datapoints stored; before that it is the snapshot's
            // initial value.
            get { return _snapshot.CPUUtilization; }
        }

        public RDSCPUUtilizationCollector(ServerVersion ver, int interval, int max)
        {
            _snapshot = new RDSCPUUtilizationSnapshot(this.ServerName);
        }

        /// <summary>
        /// Adds the RDS CPU utilization snapshot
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
                MetricName = "CPUUtilization",
                Namespace = "AWS/RDS",
                //Granularity
                Period = 240,
                StartTime = DateTime.Now.ToUniversalTime().AddMinutes(-60),
                Statistics = new List<string>() { "Average" }
            };
            //GetMetricStatistics
            GetMetricStatisticsResponse response = AmazonCloudWatchClient.GetMetricStatistics(request);
            // A 60-minute window at 240-second periods gives at most 15 points; with none, the
            // earlier value stays while the snapshot is still added.
            if (response.Datapoints.Count > 0)
            {
                //Calculate Average
                _snapshot.CPUUtilization = response.Datapoints.Average(x => x.Average);
            }
            Snapshots.Add(_snapshot);
        }             

        /// <summary>
        /// Gets non-obfuscated class name
        /// </summary>
        /// <returns>Non-obfuscated class name</returns>
        public override string GetNonObfuscatedClassName()
        {
            return "RDSCPUUtilizationCollector";
        }
    }
}

/*
 * Computes the free storage of an RDS instance as a fraction of its allocated storage. AddSnapshot
 * reads the Minimum of FreeStorageSpace in one-minute periods over the last hour and describes the
 * instance to get AllocatedStorage. It then takes the newest datapoint and divides. Unlike the
 * other RDS collectors, it adds the snapshot only when a datapoint exists.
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
    internal class RDSInstanceStorageFreeCollector : RDSBaseCollector
    {
        #region fields

        private RDSInstanceStorageFreeSnapshot _snapshot;
        /// <summary>
        /// Bytes per gibibyte (1073741824); the product fits in int before it is converted to
        /// double.
        /// </summary>
        private double GB_1 = 1024 * 1024 * 1024;
        #endregion

        public RDSInstanceStorageFreeCollector(ServerVersion ver, int interval, int max)
        {
            _snapshot = new RDSInstanceStorageFreeSnapshot(this.ServerName);
        }

        #region methods

        /// <summary>
        /// Adds the RDS free storage snapshot
        /// </summary>
        public override void AddSnapshot()
        {

            Datapoint datapoint = null;
            // Stays 0 if the description returns no instance.
            int AllocatedStorage = 0;
            //Time span of last 60 minutes
            GetMetricStatisticsRequest request = new GetMetricStatisticsRequest
            {
                //Dimension instance identifier
                Dimensions = new List<Dimension>() { dimension },
                EndTime = DateTime.Now.ToUniversalTime(),
                //Cloud Watch metric name
                MetricName = "FreeStorageSpace",
                Namespace = "AWS/RDS",
                //Granularity
                Period = 60,
                StartTime = DateTime.Now.ToUniversalTime().AddMinutes(-60),
                Statistics = new List<string>() { "Minimum" }
            };
            //GetMetricStatistics
            GetMetricStatisticsResponse response = AmazonCloudWatchClient.GetMetricStatistics(request);


            //Describe instance
            DescribeDBInstancesRequest request1 = new DescribeDBInstancesRequest
            {
                DBInstanceIdentifier = dimension.Value
            };
            // Looked up by the dimension value, which is the lower-cased identifier, not
            // DBInstanceIdentifier as set.
            DescribeDBInstancesResponse response1 = RDSClient.DescribeDBInstances(request1);

            if (response1.DBInstances.Count > 0)
            {
                // The last instance's AllocatedStorage wins; RDS reports it in GiB.
                foreach (DBInstance dbinstance in response1.DBInstances)
                {
                    AllocatedStorage = dbinstance.AllocatedStorage;
                }
            }
            // The points are picked by Timestamp rather than by their position in the response, so
            // the newest is used.
            if (response.Datapoints.Count > 0)
            {
                //Sort and get by maximum time stemp                
                datapoint = response.Datapoints.OrderByDescending(x => x.Timestamp).FirstOrDefault();
            }
            if (datapoint != null)
            {
                // Example: a minimum of 10737418240 bytes is 10 GiB, and with 200 GiB allocated
                // this stores 0.05.
                _snapshot.StorageFree = ((datapoint.Minimum / GB_1) / AllocatedStorage);
                Snapshots.Add(_snapshot);
            }
        }

        /// <summary>
        /// Gets non-obfuscated class name
        /// </summary>
        /// <returns>Non-obfuscated class name</returns>
        public override string GetNonObfuscatedClassName()
        {
            return "RDSInstanceStorageFreeCollector";
        }
        #endregion
    }     
}

/*
 * Base for collectors that read Amazon RDS data rather than query results. When the SQL batch
 * completes, it derives the AWS region and the DB instance identifier from the connection's
 * instance name. It then builds RDS, CloudWatch and EC2 clients from the connection's credentials
 * and prepares a CloudWatch dimension for that instance. Last, it calls the virtual AddSnapshot,
 * which subclasses override to query those clients and add their own snapshots. Clients and
 * dimension are rebuilt on every completion and are unset before the first one.
 */
using System;
using System.Data.SqlClient;
using Amazon.CloudWatch;
using Amazon.RDS;
using Amazon.CloudWatch.Model;
using Amazon.RDS.Model;
using Melretro.BelreTor.AnalysisEngine.Helpers;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Amazon.EC2;
using Amazon.EC2.Model;

namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.CloudCollectors
{
    internal abstract class RDSBaseCollector : SqlCollector
    {

        #region fields

        protected AmazonRDSClient RDSClient;
        protected DescribeDBInstancesResponse response;
        protected Dimension dimension;
        protected string DBInstanceIdentifier {get; set;}
        protected AmazonCloudWatchClient AmazonCloudWatchClient;
        protected AmazonEC2Client EC2Client;
        protected override void CommandComplete(SqlDataReader rd, long ellapsed)
        {
            
            // The name is split on dots: the first part is the instance identifier and the third
            // the region code; with parts db1, x and US-EAST-1 the identifier is db1 and the
            // region US-EAST-1, and fewer than three parts throws IndexOutOfRangeException.
            string[] instanceNamesplit = ConnectionInfo.InstanceName.Split('.');
            string Region = instanceNamesplit[2];
            // Null for any region code that GetRegionEndPoint does not list.
            var RegionEndPoint = GetRegionEndPoint(Region);
            DBInstanceIdentifier = instanceNamesplit[0];
            
                RDSClient = new AmazonRDSClient(ConnectionInfo.AccessKey, ConnectionInfo.SecretKey, RegionEndPoint);
                AmazonCloudWatchClient = new AmazonCloudWatchClient(ConnectionInfo.AccessKey, ConnectionInfo.SecretKey, RegionEndPoint);
                EC2Client = new AmazonEC2Client(ConnectionInfo.AccessKey, ConnectionInfo.SecretKey, RegionEndPoint);
                //Dimension instance identifier
                dimension = new Dimension
                {
                    Name = "DBInstanceIdentifier",
                    Value = this.DBInstanceIdentifier.ToLower()
                };
                // Called last, so clients, dimension and DBInstanceIdentifier are all set before a
                // subclass uses them.
                AddSnapshot();
          
        }
        /// <summary>
        /// Empty by default; each RDS collector overrides it to fetch its metric or description and
        /// add a snapshot.
        /// </summary>
        public virtual void AddSnapshot()
        {
        }    
        public override string GetNonObfuscatedClassName()
        {
            return "RDSBaseCollector";
        }
        /// <summary>
        /// Maps the upper-case region code from the instance name to an SDK endpoint; the match is
        /// case-sensitive, so any code not listed, lower-case ones included, gives null.
        /// </summary>
        private Amazon.RegionEndpoint GetRegionEndPoint(string Region)
        {
            switch (Region)
            {
                case "AP-NORTH-EAST-1":
                    return Amazon.RegionEndpoint.APNortheast1;
                case "AP-NORTH-EAST-2":
                    return Amazon.RegionEndpoint.APNortheast2;
                case "AP-SOUTH-EAST-1":
                    return Amazon.RegionEndpoint.APSoutheast1;
                case "AP-SOUTH-EAST-2":
                    return Amazon.RegionEndpoint.APSoutheast2;
                case "CN-NORTH-1":
                    return Amazon.RegionEndpoint.CNNorth1;
                case "EU-CENTRAL-1":
                    return Amazon.RegionEndpoint.EUCentral1;
                case "EU-WEST-1":
                    return Amazon.RegionEndpoint.EUWest1;
                case "SA-EAST-1":
                    return Amazon.RegionEndpoint.SAEast1;
                case "US-EAST-1":
                    return Amazon.RegionEndpoint.USEast1;
                case "US-GOVCLOUD-WEST-1":
                    return Amazon.RegionEndpoint.USGovCloudWest1;
                case "US-WEST-1":
                    return Amazon.RegionEndpoint.USWest1;
                case "US-WEST-2":
                    return Amazon.RegionEndpoint.USWest2;
                // This region has no named endpoint in the switch, so it is looked up by its
                // system name.
                case "US-EAST-2":
                    return Amazon.RegionEndpoint.GetBySystemName("us-east-2");
                default:
                    {
                        return null;
                    }
            }
        }   
        #endregion
    }
}

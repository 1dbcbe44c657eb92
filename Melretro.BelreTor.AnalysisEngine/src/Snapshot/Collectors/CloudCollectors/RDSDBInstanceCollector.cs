/*
 * Describes an RDS instance and the IPv4 ranges of its VPC security group, storing the result both
 * in a snapshot and in the public RDSDBInstances field. AddSnapshot first calls
 * DescribeDBInstances for the identifier set by the base class and takes a security group id from
 * the reply. It then asks EC2 for that group's permissions. Last, it copies backup retention,
 * instance class, monitoring role, Multi-AZ and public accessibility into a new RDSDBInstance,
 * together with the CIDR list.
 */
using System.Collections.Generic;
using System.Linq;
using Amazon.RDS;
using Amazon.RDS.Model;
using Amazon.CloudWatch;
using Amazon.CloudWatch.Model;
using System.Data.SqlClient;
using Melretro.BelreTor.AnalysisEngine.Batches;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common;
using Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Snapshots;
using Amazon.EC2;
using Amazon.EC2.Model;


namespace Melretro.BelreTor.AnalysisEngine.Snapshot.Collectors.CloudCollectors
{
    internal class RDSDBInstanceCollector : RDSBaseCollector
    {
        #region fields

        private RDSDBInstanceSnapshot _snapshot;

        /// <summary>
        /// Replaced with the snapshot's instance on each AddSnapshot; until then it is an empty
        /// object.
        /// </summary>
        public RDSDBInstance RDSDBInstances = new RDSDBInstance();
        #endregion

        public RDSDBInstanceCollector(ServerVersion ver, int interval, int max)
        {
            _snapshot = new RDSDBInstanceSnapshot(this.ServerName);
        }

        #region methods
        /// <summary>
        /// Adds the RDS DB instance snapshot
        /// </summary>
        public override void AddSnapshot()
        {            
      
            string instancesecuritygroupId =null;
            List<string> lstOfIPranges = null;
            //Describe instance
            DescribeDBInstancesRequest request = new DescribeDBInstancesRequest
            {
                DBInstanceIdentifier = DBInstanceIdentifier
            };
            // Kept in the inherited response field rather than in a local.
            response = RDSClient.DescribeDBInstances(request);

            if (response.DBInstances.Count > 0)
            {
                // When several instances come back, the first VPC security group id of the last
                // one is used.
                foreach (DBInstance dbinstance in response.DBInstances)
                {
                   instancesecuritygroupId = dbinstance.VpcSecurityGroups.FirstOrDefault().VpcSecurityGroupId;
                }
            }
            lstOfIPranges = new List<string>();            
            //Describe security group                       
            DescribeSecurityGroupsRequest req = new DescribeSecurityGroupsRequest
                {                                               
                    GroupIds = new List<string>(){instancesecuritygroupId}                   
                };
            // The asynchronous EC2 call is blocked on through Result, so a failure surfaces as an
            // AggregateException.
            DescribeSecurityGroupsResponse res = EC2Client.DescribeSecurityGroupsAsync(req).Result;
                if (res.SecurityGroups.Count > 0)
                {
                    // Only the first permission of each group is read, and each group replaces the
                    // list, so the CIDR ranges come from the last group returned.
                    foreach (SecurityGroup group in res.SecurityGroups)
                    {
                        var ipRanges = group.IpPermissions.FirstOrDefault().Ipv4Ranges;
                        lstOfIPranges = ipRanges.Select(x => x.CidrIp).ToList();
                    }
                }
                //Describe instances
                if (response.DBInstances.Count > 0)
                {
                    // Each instance builds a new RDSDBInstance, so the last one returned is kept,
                    // and all of them share the same CIDR list.
                    foreach (DBInstance dbinstance in response.DBInstances)
                    {
                        _snapshot.RDSDBInstance = new RDSDBInstance
                        {
                            BackupRetentionPeriod = dbinstance.BackupRetentionPeriod,
                            DBInstanceClass = dbinstance.DBInstanceClass,
                            InstanceName = this.DBInstanceIdentifier,
                            MonitoringRoleARN = dbinstance.MonitoringRoleArn,
                            MultiAZ = dbinstance.MultiAZ,
                            PubliclyAccessible = dbinstance.PubliclyAccessible,
                            IpRanges = lstOfIPranges
                        };
                    }
                }
                // If no instance was returned, this copies whatever the snapshot held before.
                RDSDBInstances = _snapshot.RDSDBInstance;
                Snapshots.Add(_snapshot);              
            }

        /// <summary>
        /// Gets non-obfuscated class name
        /// </summary>
        /// <returns>Non-obfuscated class name</returns>
        public override string GetNonObfuscatedClassName()
        {
            return "RDSDBInstanceCollector";
        }
        #endregion
    }
}

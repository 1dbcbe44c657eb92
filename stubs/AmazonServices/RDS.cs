// Stands in for AWSSDK.RDS (Amazon.RDS, Amazon.RDS.Model), which is not served by any package registry.
// Only the members the back end calls: describing a DB instance and modifying its Multi-AZ and public
// access, each a real call of the RDS Query API (version 2014-10-31), see QueryClient.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Amazon.RDS.Model;

namespace Amazon.RDS
{
    public class AmazonRDSClient
    {
        private readonly QueryClient _client;

        public AmazonRDSClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            _client = new QueryClient(awsAccessKeyId, awsSecretAccessKey, region, "rds", "2014-10-31");
        }

        /// <summary>
        /// The instance the request names, or every instance when it names none.
        /// </summary>
        public DescribeDBInstancesResponse DescribeDBInstances(DescribeDBInstancesRequest request)
        {
            XElement root = _client.Call("DescribeDBInstances", new Dictionary<string, string>
            {
                ["DBInstanceIdentifier"] = request.DBInstanceIdentifier
            });
            return new DescribeDBInstancesResponse
            {
                DBInstances = QueryClient.List(root, "DBInstances").Select(e => new DBInstance
                {
                    AllocatedStorage = XmlConvert.ToInt32(QueryClient.Value(e, "AllocatedStorage") ?? "0"),
                    BackupRetentionPeriod = XmlConvert.ToInt32(QueryClient.Value(e, "BackupRetentionPeriod") ?? "0"),
                    DBInstanceClass = QueryClient.Value(e, "DBInstanceClass"),
                    MonitoringRoleArn = QueryClient.Value(e, "MonitoringRoleArn"),
                    MultiAZ = XmlConvert.ToBoolean(QueryClient.Value(e, "MultiAZ") ?? "false"),
                    PubliclyAccessible = XmlConvert.ToBoolean(QueryClient.Value(e, "PubliclyAccessible") ?? "false"),
                    VpcSecurityGroups = QueryClient.List(e, "VpcSecurityGroups").Select(g => new VpcSecurityGroupMembership
                    {
                        VpcSecurityGroupId = QueryClient.Value(g, "VpcSecurityGroupId")
                    }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Sends only the settings the request sets (a null one is left as it is).
        /// </summary>
        public void ModifyDBInstance(ModifyDBInstanceRequest request)
        {
            _client.Call("ModifyDBInstance", new Dictionary<string, string>
            {
                ["DBInstanceIdentifier"] = request.DBInstanceIdentifier,
                ["MultiAZ"] = Text(request.MultiAZ),
                ["PubliclyAccessible"] = Text(request.PubliclyAccessible),
                ["ApplyImmediately"] = Text(request.ApplyImmediately)
            });
        }

        private static string Text(bool? value)
        {
            return value.HasValue ? XmlConvert.ToString(value.Value) : null;
        }
    }
}

namespace Amazon.RDS.Model
{
    public class DescribeDBInstancesRequest
    {
        public string DBInstanceIdentifier { get; set; }
    }

    public class DescribeDBInstancesResponse
    {
        public List<DBInstance> DBInstances { get; set; }
    }

    public class DBInstance
    {
        public int AllocatedStorage { get; set; }
        public int BackupRetentionPeriod { get; set; }
        public string DBInstanceClass { get; set; }
        public string MonitoringRoleArn { get; set; }
        public bool MultiAZ { get; set; }
        public bool PubliclyAccessible { get; set; }
        public List<VpcSecurityGroupMembership> VpcSecurityGroups { get; set; }
    }

    public class VpcSecurityGroupMembership
    {
        public string VpcSecurityGroupId { get; set; }
    }

    public class ModifyDBInstanceRequest
    {
        public string DBInstanceIdentifier { get; set; }
        public bool? MultiAZ { get; set; }
        public bool? PubliclyAccessible { get; set; }
        public bool? ApplyImmediately { get; set; }
    }
}

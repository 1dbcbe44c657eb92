/*
 * Runs the command-line tool against a simulated AWS account: MotoFixture starts a local moto
 * process and publishes its address through the AWS_ENDPOINT_URL environment variable, so the SDK
 * clients created by the fixture and by the tool under test depend on that variable being set
 * before they are made. xUnit builds the fixture once for the AmazonTests class; it creates a
 * security group, a DB instance and CloudWatch data points, and its Dispose kills the process and
 * restores the variable. Each test builds a fresh AmazonTests, which points the process-wide
 * CommonSettings.Default.AnalysisResultsFolder at its own temporary folder and deletes that folder
 * afterwards. Run starts a StandInServer and gives the tool a host name shaped like an RDS
 * endpoint with a chosen region, plus the server's port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.RDS;
using Amazon.RDS.Model;
using Melretro.BelreTor.Common;
using Melretro.BelreTor.Common.Recommendations;
using Melretro.BelreTor.Common.Values;
using SqlServerStandIn;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    /// <summary>
    /// AWS for the tests: moto (stubs/aws) on 127.0.0.1, holding a DB instance "standin" in a
    /// security group open to everyone, and its CPU utilization (60% and 80%) and disk queue depth
    /// (12) of the last hour, all put in through the AWS APIs.
    /// </summary>
    public class MotoFixture : IDisposable
    {
        /// <summary>
        /// Shared by every Query call, so the several requests made while the fixture is built
        /// reuse one client.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly Process _moto;
        /// <summary>
        /// Read when the fixture is constructed, before the constructor overwrites the variable, so
        /// Dispose can put back the earlier value, including null if it was unset.
        /// </summary>
        private readonly string _oldEndpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");

        public MotoFixture()
        {
            // Walks up from the test binary folder, one parent at a time, until it reaches a
            // folder that contains stubs/aws/moto_server.py.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "aws", "moto_server.py")))
            {
                root = Path.GetDirectoryName(root);
            }
            // Port 0 lets the script pick a free port. The path is quoted so spaces in it stay in
            // one argument. ReadLine blocks until the script prints its first line, so setup goes
            // on only once the server reports its address, and the last space-separated word of
            // that line becomes the endpoint.
            _moto = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "aws", "moto_server.py") + "\" --port 0") { RedirectStandardOutput = true });
            // "moto listening on http://127.0.0.1:PORT"
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", _moto.StandardOutput.ReadLine().Split(' ').Last());

            // No endpoint is passed to this client, so it reaches moto only through
            // AWS_ENDPOINT_URL, which is why it is created after the variable is set.
            AmazonEC2Client ec2 = new AmazonEC2Client("test", "test", RegionEndpoint.USEast1);
            // Result and Wait block on the async SDK calls, since a constructor cannot await. The
            // new group id feeds both the ingress rule and the instance's VpcSecurityGroupIds.
            string group = ec2.CreateSecurityGroupAsync(new CreateSecurityGroupRequest("sqlsg", "SQL Server")).Result.GroupId;
            ec2.AuthorizeSecurityGroupIngressAsync(new AuthorizeSecurityGroupIngressRequest
            {
                GroupId = group,
                IpPermissions = new List<IpPermission> { new IpPermission { IpProtocol = "tcp", FromPort = 1433, ToPort = 1433, Ipv4Ranges = new List<IpRange> { new IpRange { CidrIp = "0.0.0.0/0" } } } }
            }).Wait();
            // PubliclyAccessible=true and MultiAZ=false are the starting state that both RDS
            // recommendations report, and that the Optimize test flips and Undo restores.
            // DBInstanceClass db.m5.large is what Analyze prints as RDSDBInstanceClass.
            Query("rds", "Action=CreateDBInstance", "Version=2014-10-31", "DBInstanceIdentifier=standin", "DBInstanceClass=db.m5.large", "Engine=sqlserver-se",
                "AllocatedStorage=100", "MasterUsername=admin", "MasterUserPassword=Passw0rd-123", "MultiAZ=false", "PubliclyAccessible=true",
                "VpcSecurityGroupIds.VpcSecurityGroupId.1=" + group);
            // Each entry is split at '=' into a metric name and a value. The two CPU points, 60
            // and 80, average to the ProcessorUsagePercent of 70 that the Analyze test expects,
            // and queue depth 12 becomes AverageDiskQueueLengthHigh.
            foreach (string metric in new[] { "CPUUtilization=60", "CPUUtilization=80", "DiskQueueDepth=12" })
            {
                // A UTC timestamp ten minutes back keeps each point inside the last hour. The
                // DBInstanceIdentifier=standin dimension ties the point to the instance, so
                // AverageDiskQueueLengthHighName reads standin.
                Query("monitoring", "Action=PutMetricData", "Version=2010-08-01", "Namespace=AWS/RDS", "MetricData.member.1.MetricName=" + metric.Split('=')[0],
                    "MetricData.member.1.Value=" + metric.Split('=')[1], "MetricData.member.1.Timestamp=" + DateTime.UtcNow.AddMinutes(-10).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                    "MetricData.member.1.Dimensions.member.1.Name=DBInstanceIdentifier", "MetricData.member.1.Dimensions.member.1.Value=standin");
            }
        }

        /// <summary>A Query API request; moto checks no signature, but takes the service from the credential scope.</summary>
        private static void Query(string service, params string[] parameters)
        {
            // Posts to the address the constructor stored in AWS_ENDPOINT_URL, so Query works only
            // after that step. Each parameter is split at its first '=' only, so "a=b=c" gives key
            // a and value b=c.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL"))
            {
                Content = new FormUrlEncodedContent(parameters.Select(p => new KeyValuePair<string, string>(p.Split('=')[0], p.Substring(p.IndexOf('=') + 1))))
            };
            // The service argument becomes the fourth slash-separated field of the credential
            // scope, for example rds for the instance and monitoring for the CloudWatch data; the
            // signature itself is a fixed value.
            request.Headers.TryAddWithoutValidation("Authorization", "AWS4-HMAC-SHA256 Credential=test/20260101/us-east-1/" + service + "/aws4_request, SignedHeaders=host, Signature=0");
            // A non-success status throws HttpRequestException, which fails the fixture and with
            // it every test in the class.
            Http.Send(request).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Each read makes a new client and describes the instance again, so a test sees the state
        /// after each Optimize or Undo run. Single throws unless exactly one instance matches.
        /// </summary>
        public DBInstance Instance
        {
            get { return new AmazonRDSClient("test", "test", RegionEndpoint.USEast1).DescribeDBInstances(new DescribeDBInstancesRequest { DBInstanceIdentifier = "standin" }).DBInstances.Single(); }
        }

        /// <summary>
        /// The process is killed before the endpoint variable is restored.
        /// </summary>
        public void Dispose()
        {
            _moto.Kill();
            _moto.Dispose();
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", _oldEndpoint);
        }
    }

    /// <summary>Analyze, Optimize and Undo on an Amazon RDS server: the SQL Server stand-in reached under the instance's RDS host name.</summary>
    public class AmazonTests : IClassFixture<MotoFixture>, IDisposable
    {
        private readonly MotoFixture _aws;
        /// <summary>
        /// A new Guid per test instance, so each test writes its saved analyses into its own
        /// folder.
        /// </summary>
        private readonly string _results = Path.Combine(Path.GetTempPath(), "amazon-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor changes the setting, so Dispose can restore it for later
        /// tests.
        /// </summary>
        private readonly string _oldResults = CommonSettings.Default.AnalysisResultsFolder;

        public AmazonTests(MotoFixture aws)
        {
            _aws = aws;
            CommonSettings.Default.AnalysisResultsFolder = _results;
        }

        public void Dispose()
        {
            CommonSettings.Default.AnalysisResultsFolder = _oldResults;
            if (Directory.Exists(_results))
            {
                Directory.Delete(_results, true);
            }
        }

        /// <summary>
        /// A new StandInServer with the shared Analyze data is started for each command and
        /// disposed when the command returns. The region is put into the host name, and the access
        /// and secret keys match the ones the fixture used with moto.
        /// </summary>
        private static (int Code, string Out, string Err) Run(string region, params string[] command)
        {
            using (StandInServer server = new StandInServer(AnalyzeTests.DataFolder("Analyze")))
            {
                return StartTests.Run(command.Concat(new[] { "--server", "standin.abcdefghijkl." + region + ".rds.amazonaws.com," + server.Port,
                    "--user", "sa", "--password", AnalyzeTests.Password, "--accesskey", "test", "--secretkey", "test" }).ToArray());
            }
        }

        [Fact]
        public void AnalyzeReadsTheInstanceAndItsCloudWatchMetricsAndReportsItsExposure()
        {
            // 0.02 minutes is 1.2 seconds of collection, enough for the RDS and CloudWatch
            // readings this test checks.
            var run = Run("US-EAST-1", "Analyze", "--minutes", "0.02");

            Assert.Equal(0, run.Code);
            Assert.Contains("RDSDBInstanceClass: db.m5.large", run.Out);
            // 70 is the mean of the two CPU data points the fixture put in, 60 and 80.
            Assert.Contains("ProcessorUsagePercent: 70", run.Out);
            Assert.Contains("AverageDiskQueueLengthHigh: 12", run.Out);
            Assert.Contains("AverageDiskQueueLengthHighName: standin", run.Out);
            Assert.Contains("ProcessorUsageHigh [Processor] The processors were 70% busy", run.Out);
            Assert.Contains("RDS_INSTANCE_PUBLIC_ACCESS [Amazon RDS] Amazon RDS DB instance standin can be reached from the internet (it is publicly accessible) and its security group lets in 0.0.0.0/0", run.Out);
            Assert.Contains("RDS_INSTANCE_MULTI_AVAILABILITY [Amazon RDS] Amazon RDS DB instance standin runs in one Availability Zone", run.Out);
            // An exception reported by any collector would print a line containing "Exception:",
            // so this shows that every collector succeeded.
            Assert.DoesNotContain("Exception:", run.Out);
        }

        [Fact]
        public void OptimizeAndUndoChangeTheInstanceThroughTheRdsApi()
        {
            List<IRecommendation> recommendations = new List<IRecommendation>
            {
                new RDSInstanceRecommendation(RecommendationType.RDS_INSTANCE_PUBLIC_ACCESS, "standin", "0.0.0.0/0") { RankID = 1 },
                new RDSInstanceRecommendation(RecommendationType.RDS_INSTANCE_MULTI_AVAILABILITY, "standin") { RankID = 2 }
            };
            // Save writes the results into the per-test folder and returns the file that Optimize
            // and Undo take, each with a RankID picking one recommendation.
            string file = new AnalysisResults("standin", DateTime.Now, DateTime.Now, recommendations, new List<Exception>(), new AnalysisValues()).Save();

            // Each Optimize run applies one recommendation, by rank: 1 removes public access, and
            // 2 turns on Multi-AZ, as the two checks on the re-read instance confirm.
            Assert.Equal(0, Run("US-EAST-1", "Optimize", file, "1").Code);
            Assert.Equal(0, Run("US-EAST-1", "Optimize", file, "2").Code);
            Assert.False(_aws.Instance.PubliclyAccessible);
            Assert.True(_aws.Instance.MultiAZ);

            // Undo prints what was recorded for the optimization before undoing it; the rest of
            // the test checks the instance rather than the output.
            Assert.Contains("Recorded for 1: complete False, undone True, error: none", Run("US-EAST-1", "Undo", file, "1").Out);
            Assert.Equal(0, Run("US-EAST-1", "Undo", file, "2").Code);
            // After both Undo runs the instance is back to the state the fixture created.
            Assert.True(_aws.Instance.PubliclyAccessible);
            Assert.False(_aws.Instance.MultiAZ);
        }

        [Fact]
        public void AnInstanceInNoKnownRegionLeavesTheRdsCollectorsExceptionsAndTheRunGoesOn()
        {
            // NOWHERE-1 is not a known region, so the RDS client cannot be built, yet the exit
            // code stays 0 and the SQL Server data is still collected.
            var run = Run("NOWHERE-1", "Analyze", "--minutes", "0.02");

            Assert.Equal(0, run.Code);
            // Exactly five lines start with this message; lines are split on '\n' only, so
            // StartsWith is unaffected by a trailing '\r'.
            Assert.Equal(5, run.Out.Split('\n').Count(l => l.StartsWith("Exception: No RegionEndpoint or ServiceURL configured")));
            Assert.Contains("PageLifeExpectancy: 900", run.Out);
            Assert.Contains("Server state:", run.Out);
        }
    }
}

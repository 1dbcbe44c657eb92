// Stands in for AWSSDK.CloudWatch (Amazon.CloudWatch, Amazon.CloudWatch.Model), which is not served by any
// package registry. Only the members the back end calls: the statistics of one metric over a time span, a
// real call of the CloudWatch Query API (version 2010-08-01), see QueryClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Amazon.CloudWatch.Model;

namespace Amazon.CloudWatch
{
    public class AmazonCloudWatchClient
    {
        private readonly QueryClient _client;

        public AmazonCloudWatchClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            _client = new QueryClient(awsAccessKeyId, awsSecretAccessKey, region, "monitoring", "2010-08-01");
        }

        public GetMetricStatisticsResponse GetMetricStatistics(GetMetricStatisticsRequest request)
        {
            var parameters = new Dictionary<string, string>
            {
                ["Namespace"] = request.Namespace,
                ["MetricName"] = request.MetricName,
                ["StartTime"] = XmlConvert.ToString(request.StartTime, XmlDateTimeSerializationMode.Utc),
                ["EndTime"] = XmlConvert.ToString(request.EndTime, XmlDateTimeSerializationMode.Utc),
                ["Period"] = XmlConvert.ToString(request.Period)
            };
            // A null Dimensions or Statistics throws here, while the SDK leaves an unset list out.
            for (int i = 0; i < request.Dimensions.Count; i++)
            {
                parameters["Dimensions.member." + (i + 1) + ".Name"] = request.Dimensions[i].Name;
                parameters["Dimensions.member." + (i + 1) + ".Value"] = request.Dimensions[i].Value;
            }
            for (int i = 0; i < request.Statistics.Count; i++)
                parameters["Statistics.member." + (i + 1)] = request.Statistics[i];

            XElement root = _client.Call("GetMetricStatistics", parameters);
            return new GetMetricStatisticsResponse
            {
                // A statistic the request did not ask for is absent from the answer and reads as 0.
                Datapoints = QueryClient.List(root, "Datapoints").Select(e => new Datapoint
                {
                    Average = XmlConvert.ToDouble(QueryClient.Value(e, "Average") ?? "0"),
                    Minimum = XmlConvert.ToDouble(QueryClient.Value(e, "Minimum") ?? "0"),
                    Timestamp = XmlConvert.ToDateTime(QueryClient.Value(e, "Timestamp"), XmlDateTimeSerializationMode.Utc)
                }).ToList()
            };
        }
    }
}

namespace Amazon.CloudWatch.Model
{
    public class GetMetricStatisticsRequest
    {
        public string Namespace { get; set; }
        public string MetricName { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int Period { get; set; }
        public List<string> Statistics { get; set; }
    }

    public class GetMetricStatisticsResponse
    {
        public List<Datapoint> Datapoints { get; set; }
    }

    /// <summary>
    /// Only Average, Minimum and Timestamp exist here; the SDK's Datapoint also has Maximum, Sum,
    /// SampleCount and Unit.
    /// </summary>
    public class Datapoint
    {
        public double Average { get; set; }
        public double Minimum { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class Dimension
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

// Part of the stand-in for Microsoft SQL Server (see StandInServer.cs): the data folder that holds the
// login, the version and every answer. server.json gives the login and version; every other *.json file
// (in any subfolder, taken in order of path) is one response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SqlServerStandIn
{
    /// <summary>server.json: the one SQL login accepted, the version LOGINACK reports and the default database.</summary>
    public class ServerSettings
    {
        public string User { get; set; } = "sa";
        public string Password { get; set; } = "";
        public string Version { get; set; } = "13.0.5026";
        public string Database { get; set; } = "master";
    }

    /// <summary>
    /// One response file: the result sets (and/or error) sent for a request whose text contains
    /// <see cref="Match"/>, when the current database is <see cref="Database"/> (if given) and the
    /// request's parameters have the <see cref="Parameters"/> values (if given).
    /// </summary>
    public class Response
    {
        public string File { get; set; }
        public string Match { get; set; } = "";
        public string Database { get; set; }
        public Dictionary<string, JsonElement> Parameters { get; set; }
        public int Delay { get; set; }

        /// <summary>
        /// Answers only this many matching requests (0: all); later ones go on to the next file, so
        /// a counter can read differently from one request to the next.
        /// </summary>
        public int Times { get; set; }

        internal int Answered;
        public List<ResultSet> ResultSets { get; set; } = new List<ResultSet>();
        public ResponseError Error { get; set; }

        internal bool Matches(string text, string database, IDictionary<string, string> parameters)
        {
            return text.Contains(Match, StringComparison.Ordinal)
                && (Database == null || string.Equals(Database, database, StringComparison.OrdinalIgnoreCase))
                && (Parameters == null || Parameters.All(p => parameters.TryGetValue(p.Key, out string value) && value == ToText(p.Value)));
        }

        internal static string ToText(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }
    }

    public class ResultSet
    {
        public List<Column> Columns { get; set; } = new List<Column>();
        public List<List<JsonElement>> Rows { get; set; } = new List<List<JsonElement>>();
    }

    public class ResponseError
    {
        public int Number { get; set; }
        public string Message { get; set; }
    }

    public class DataFolder
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };

        public ServerSettings Server { get; private set; }
        public List<Response> Responses { get; private set; }

        public static DataFolder Load(string folder)
        {
            string root = Path.GetFullPath(folder);
            DataFolder data = new DataFolder { Server = Read<ServerSettings>(Path.Combine(root, "server.json")), Responses = new List<Response>() };
            foreach (string file in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(root, f)).Where(f => f != "server.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                Response response = Read<Response>(Path.Combine(root, file));
                response.File = file;
                foreach (ResultSet set in response.ResultSets)
                {
                    set.Columns.ForEach(c => c.Check(file));
                    if (set.Columns.Count == 0 || set.Rows.Any(r => r.Count != set.Columns.Count))
                    {
                        throw new InvalidDataException(file + ": a result set needs columns, and one value per column in each row");
                    }
                }
                data.Responses.Add(response);
            }
            return data;
        }

        public Response Find(string text, string database, IDictionary<string, string> parameters)
        {
            lock (Responses)
            {
                Response response = Responses.FirstOrDefault(r => (r.Times == 0 || r.Answered < r.Times) && r.Matches(text, database, parameters));
                if (response != null)
                {
                    response.Answered++;
                }
                return response;
            }
        }

        private static T Read<T>(string file)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(File.ReadAllText(file), Options);
            }
            catch (JsonException ex)
            {
                throw new InvalidDataException(file + ": " + ex.Message, ex);
            }
        }
    }
}

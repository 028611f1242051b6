// Stand-in of the research data service: GET on /data/research-data answers {TimeStamp, ResearchData},
// the indicators of its JSON data file stamped with the file's last-write time as New York wall-clock
// time. It listens on 127.0.0.1 only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ResearchData
{
    public sealed class ResearchDataService : IDisposable
    {
        public const string DataPath = "/data/research-data";

        readonly HttpListener listener = new HttpListener();
        readonly string dataFile;

        public ResearchDataService(int port, string dataFile)
        {
            this.dataFile = dataFile;
            Url = "http://127.0.0.1:" + port + DataPath;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The address the app reads the data from (RESEARCH_DATA_URL).</summary>
        public string Url { get; }

        /// <summary>The answer for the data file as it is now.</summary>
        public string Payload()
        {
            var newYork = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
            var stamp = TimeZoneInfo.ConvertTimeFromUtc(File.GetLastWriteTimeUtc(dataFile), newYork);
            var payload = new JsonObject
            {
                ["TimeStamp"] = stamp.ToString("yyyy-MM-ddTHH:mm:ss"),
                ["ResearchData"] = JsonNode.Parse(File.ReadAllText(dataFile))
            };
            return payload.ToJsonString();
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                var response = context.Response;
                try
                {
                    bool found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == DataPath;
                    response.StatusCode = found ? 200 : 404;
                    response.ContentType = "application/json";
                    var body = Encoding.UTF8.GetBytes(found ? Payload() : "{\"error\":\"not found\"}");
                    await response.OutputStream.WriteAsync(body);
                }
                catch (Exception e)
                {
                    response.StatusCode = 500;
                    Console.Error.WriteLine(e.Message);
                }
                response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}

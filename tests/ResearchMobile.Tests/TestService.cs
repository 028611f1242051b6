using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ResearchData;

namespace ResearchMobile.Tests
{
    /// <summary>The data service on a free loopback port, over a copy of its shipped data file; the app is pointed at it.</summary>
    public sealed class TestService : IDisposable
    {
        public readonly string DataFile = Path.Combine(Path.GetTempPath(), "research-data-" + Guid.NewGuid().ToString("N") + ".json");
        ResearchDataService service;

        public TestService()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "research-data.json"), DataFile);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            service = new ResearchDataService(port, DataFile);
            Environment.SetEnvironmentVariable("RESEARCH_DATA_URL", service.Url);
        }

        public string Payload() => service.Payload();

        /// <summary>Edits the data file: the text replaced, stamped at the given UTC time.</summary>
        public void Edit(string from, string to, DateTime utc)
        {
            File.WriteAllText(DataFile, File.ReadAllText(DataFile).Replace(from, to));
            File.SetLastWriteTimeUtc(DataFile, utc);
        }

        public void Stop()
        {
            service?.Dispose();
            service = null;
        }

        public void Dispose()
        {
            Stop();
            File.Delete(DataFile);
        }
    }
}

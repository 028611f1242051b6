// Stand-in of the research data service: dotnet run --project stubs/ResearchData [port] [data file]
using System;
using System.IO;
using System.Threading;
using ResearchData;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
string file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "research-data.json");
using (var service = new ResearchDataService(port, Path.GetFullPath(file)))
{
    Console.WriteLine("research data service on " + service.Url + " from " + Path.GetFullPath(file));
    Thread.Sleep(Timeout.Infinite);
}

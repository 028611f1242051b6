/*
 * Fills a grouped ListView with research indicators, choosing between a freshly fetched feed and a
 * copy cached in data.json under the documents folder. CreateAsync builds the view model and
 * awaits UpdateListAsync. That method fetches through CallWebServicesAsync, reads the cache
 * through LoadJson, shows whichever copy has the later timestamp, and writes newer remote text
 * back through SaveJson. Timestamps are read as New York wall-clock times and shown in device
 * local time. Fetch, parse and cache-read failures fall back to the built-in placeholder feed
 * instead of surfacing.
 */
using Newtonsoft.Json;
using ResearchMobile.Models;
using System.Collections.ObjectModel;
using System;
using System.IO;
using System.Net;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Net.Http;

namespace ResearchMobile.ViewModels
{
    public class LandingPageViewModel
    {
        /// <summary>
        /// This is read once per instance, and when RESEARCH_DATA_URL is unset the built-in address
        /// is used.
        /// </summary>
        private readonly string api_url = Environment.GetEnvironmentVariable("RESEARCH_DATA_URL") ?? "https://research.example/data/research-data";

        /// <summary>
        /// This is rebuilt on every UpdateListAsync call and handed to the ListView as its
        /// ItemsSource.
        /// </summary>
        ObservableCollection<DataGroup> GroupList;

        const string dummyJson = "{\"Timestamp\":\"1000-00-00T00:00:00\",\"ResearchData\":[{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"GDPNow Estimate\",\"IconAlias\":\"GDPNow\",\"ChartGroup\":\"Macroeconomics\"},{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:000\",\"Name\":\"Market Probability Tracker\",\"IconAlias\":\"MPT\",\"ChartGroup\":\"Macroeconomics\"},{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"Labor Report First Look: Unemployment Rate\",\"IconAlias\":\"LRFU\",\"ChartGroup\":\"Labor Market\"},{\"Indicator\":\"0K\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"Labor Report First Look: Payroll Employment\",\"IconAlias\":\"LRFP\",\"ChartGroup\":\"Labor Market\"},{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"Sticky-price CPI\",\"IconAlias\":\"CPI\",\"ChartGroup\":\"Inflation\"},{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"Survey of Business Uncertainty\",\"IconAlias\":\"SBU\",\"ChartGroup\":\"Macroeconomics\"},{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"Wage Growth Tracker\",\"IconAlias\":\"WGT\",\"ChartGroup\":\"Labor Market\"},{\"Indicator\":\"0.0%\",\"UpdatedDate\":\"1000-00-00T00:00:00\",\"Name\":\"Business Inflation Expectations\",\"IconAlias\":\"BIE\",\"ChartGroup\":\"Inflation\"}]}";

        string localJsonString = "";

        /// <summary>
        /// This is the exact parse format for feed timestamps, and text in any other shape fails
        /// TryParseExact and yields DateTime.MinValue.
        /// </summary>
        string pattern = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// This is the display format with a 12-hour clock, so a parsed 14:05 shows its time as
        /// 02:05 PM.
        /// </summary>
        string format = "MM/dd/yyyy hh:mm tt";

        public LandingPageViewModel()
        {



        }

        private async void Initialization(ListView listView)
        {
            await UpdateListAsync(listView);
        }

        /// <summary>
        /// This is the way to get a filled view model: the constructor does nothing, so the list is
        /// populated only once this awaited update finishes.
        /// </summary>
        public static async System.Threading.Tasks.Task<LandingPageViewModel> CreateAsync(ListView listView)
        {
            var vm = new LandingPageViewModel();
            await vm.UpdateListAsync(listView);

            return vm;
        }

        private async System.Threading.Tasks.Task<string> CallWebServicesAsync()
        {

            string resultString;
            // Offline devices skip the request entirely and get the placeholder feed.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    HttpClientHandler handler = new HttpClientHandler();
                    using (HttpClient client = new HttpClient(handler))
                    {
                        // A request running past three seconds is cancelled with an exception,
                        // which the catch below turns into the placeholder.
                        client.Timeout = TimeSpan.FromSeconds(3);
                        // GetAsync does not throw on an error status, so an error response body
                        // comes back as text and is left for the deserialization step to handle.
                        resultString = await (await client.GetAsync(new Uri(api_url))).Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    resultString = dummyJson;
                }

            }
            else
            {
                resultString = dummyJson;
            }
            
            return resultString;
        }

        public async System.Threading.Tasks.Task UpdateListAsync(ListView listView)
        {
            string jsonString = "";

            // The groups are created fresh on each call, so repeated updates never append to a
            // list already on screen.
            GroupList = new ObservableCollection<DataGroup> { };

            DataGroup macroList = new DataGroup("Macroeconomics") { };
            DataGroup laborList = new DataGroup("Labor Market") { };
            DataGroup inflationList = new DataGroup("Inflation") { };

            // The insertion order fixes the section order on screen: Macroeconomics, then Labor
            // Market, then Inflation.
            GroupList.Add(macroList);
            GroupList.Add(laborList);
            GroupList.Add(inflationList);

            //try to get updated json
            try
            {
                // A failure here leaves an empty string, which the remote deserialization below
                // replaces with the placeholder.
                jsonString = await CallWebServicesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                jsonString = "";
            }

           


            

            //try to load local json
            try
            {
                // A missing cache file yields an empty string rather than an exception, and only
                // read errors fall back to the placeholder.
                localJsonString = LoadJson();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                localJsonString = dummyJson;
            }

            RootObject remote;


            try
            {
                // A null or empty body makes the deserializer return null rather than throw; the
                // placeholder takes its place.
                remote = JsonConvert.DeserializeObject<RootObject>(jsonString) ?? JsonConvert.DeserializeObject<RootObject>(dummyJson);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                remote = JsonConvert.DeserializeObject<RootObject>(dummyJson);
            }


            // With no cache yet, the fetched text becomes both the cache and the local copy, so
            // both timestamps compare equal and the local branch runs. When the fetch fell back,
            // the placeholder text is what gets written.
            if (localJsonString == "")
            {
                SaveJson(jsonString);

                localJsonString = jsonString;
            }

            RootObject local;
            try
            {
                local = JsonConvert.DeserializeObject<RootObject>(localJsonString) ?? JsonConvert.DeserializeObject<RootObject>(dummyJson);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                local = JsonConvert.DeserializeObject<RootObject>(dummyJson);
            }

            DateTime localDate, remoteDate;

            // A null provider parses with the current culture, and on failure localDate stays
            // DateTime.MinValue.
            DateTime.TryParseExact(local.TimeStamp, pattern, null, System.Globalization.DateTimeStyles.None, out localDate);

            // Feed times are treated as New York wall-clock time, converted to UTC and then to the
            // device's zone, so a device in that same zone sees them unchanged.
            TimeZoneInfo localZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

            // convert to UTC
            DateTime utcEvent = System.TimeZoneInfo.ConvertTimeToUtc(localDate, localZone);
            // convert to localtime
            localDate = utcEvent.ToLocalTime();

            DateTime.TryParseExact(remote.TimeStamp, pattern, null, System.Globalization.DateTimeStyles.None, out remoteDate);

            // convert to UTC
            DateTime utcEvent2 = System.TimeZoneInfo.ConvertTimeToUtc(remoteDate, localZone);
            // convert to localtime
            remoteDate = utcEvent2.ToLocalTime();

            // Remote wins only when it is strictly newer. Equal timestamps keep the cached copy,
            // so a remote feed whose timestamp has not moved is neither shown nor saved.
            if (DateTime.Compare(localDate, remoteDate) < 0)
            {

                foreach (ResearchDataModel data in remote.ResearchData)
                {

                    string chartGroup = data.ChartGroup;

                    // Entries whose ChartGroup matches none of the three headers are left out of
                    // every section, but their date is still reformatted.
                    if (chartGroup == "Macroeconomics")
                    {
                        macroList.Add(data);
                    }
                    else if (chartGroup == "Labor Market")
                    {
                        // WGT is pinned to the top of Labor Market by inserting at index 0, so
                        // LRFU, LRFP, WGT in feed order shows as WGT, LRFU, LRFP.
                        if (data.IconAlias == "WGT")
                        {
                            laborList.Insert(0, data);
                        }
                        else
                        {
                            laborList.Add(data);
                        }
                        
                    }
                    else if (chartGroup == "Inflation")
                    {
                        // CPI is pinned to the top of Inflation the same way, so BIE then CPI in
                        // feed order shows CPI, BIE.
                        if (data.IconAlias == "CPI")
                        {
                            inflationList.Insert(0, data);
                        }
                        else
                        {
                            inflationList.Add(data);
                        }
                        
                    }

                    DateTime updatedDateTime;

                    // UpdatedDate is overwritten in place with display text, so these model
                    // objects no longer match pattern afterwards.
                    DateTime.TryParseExact(data.UpdatedDate, pattern, null, System.Globalization.DateTimeStyles.None, out updatedDateTime);

                    // convert to UTC
                    utcEvent2 = System.TimeZoneInfo.ConvertTimeToUtc(updatedDateTime, localZone);
                    // convert to localtime
                    updatedDateTime = utcEvent2.ToLocalTime();

                    data.UpdatedDate = updatedDateTime.ToString(format);

                }

                listView.ItemsSource = GroupList;

                // The remote text replaces the cache, so the next run compares against this
                // timestamp.
                SaveJson(jsonString);
            }
            else
            {
                //show local
                foreach (ResearchDataModel data in local.ResearchData)
                {

                    // This applies the same grouping, pinning and date reformatting as the remote
                    // branch, this time to the cached entries.
                    string chartGroup = data.ChartGroup;

                    if (chartGroup == "Macroeconomics")
                    {
                        macroList.Add(data);
                    }
                    else if (chartGroup == "Labor Market")
                    {
                        if (data.IconAlias == "WGT")
                        {
                            laborList.Insert(0, data);
                        }
                        else
                        {
                            laborList.Add(data);
                        }  
                    }
                    else if (chartGroup == "Inflation")
                    {
                        if (data.IconAlias == "CPI")
                        {
                            inflationList.Insert(0, data);
                        }
                        else
                        {
                            inflationList.Add(data);
                        }
                        
                    }

                    DateTime updatedDateTime;

                    DateTime.TryParseExact(data.UpdatedDate, pattern, null, System.Globalization.DateTimeStyles.None, out updatedDateTime);

                    // convert to UTC
                    utcEvent2 = System.TimeZoneInfo.ConvertTimeToUtc(updatedDateTime, localZone);
                    // convert to localtime
                    updatedDateTime = utcEvent2.ToLocalTime();

                    data.UpdatedDate = updatedDateTime.ToString(format);

                }

                listView.ItemsSource = GroupList;

            }



           


        }

        /// <summary>
        /// Returns the text of data.json from the documents folder, or an empty string when the
        /// file does not exist.
        /// </summary>
        private string LoadJson()
        {
            string path = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "data.json");
        
            string jsonData = "";
            if (path != null)
            {
                if(File.Exists(path))
                {
                    jsonData = File.ReadAllText(path);
                }
            }

            return jsonData;
        }

        /// <summary>
        /// Overwrites data.json in full with the given text, empty text included. Write errors are
        /// not caught here, so they reach the caller.
        /// </summary>
        private void SaveJson(string json)
        {
            string path = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "data.json");

            File.WriteAllText(path, json);
        }

       /// <summary>
       /// Reports the cached feed timestamp in display format, converted from New York time to
       /// device time like the list entries.
       /// </summary>
       public string GetLastUpdatedDate()
        {
            DateTime lastDateTime;

            try
            {
                RootObject saved;

                // An empty or missing cache deserializes to null, so reading TimeStamp throws and
                // the catch below supplies the fallback.
                saved = JsonConvert.DeserializeObject<RootObject>(LoadJson());

                DateTime.TryParseExact(saved.TimeStamp, pattern, null, System.Globalization.DateTimeStyles.None, out lastDateTime);

                TimeZoneInfo localZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

                // convert to UTC
                DateTime utcEvent = System.TimeZoneInfo.ConvertTimeToUtc(lastDateTime, localZone);
                // convert to localtime
                lastDateTime = utcEvent.ToLocalTime();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Zero ticks, the same value as DateTime.MinValue, is formatted and returned in
                // place of an error.
                lastDateTime = new DateTime(0);

            }

            
            return lastDateTime.ToString(format);
        }

    }
}

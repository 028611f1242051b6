/*
 * Checks how the indicator list is loaded, shown, refreshed and saved on the phone. Some tests
 * drive the whole app on a TestPhone, with or without a local TestService, and read the rendered
 * screen text. Others call Load to build the view model straight onto a bare ListView and inspect
 * the groups it fills. The app's saved copy of the data lives at TestPhone.SavedCopy. Each test
 * writes that file, the service's data file, or both before the app starts. The assertions then
 * show which copy was shown and which was written back.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ResearchMobile.ViewModels;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace ResearchMobile.Tests
{
    public class ListTests
    {
        /// <summary>
        /// The layout in which the list prints dates, with a 12-hour clock and an AM/PM marker;
        /// MinValueText and TestPhone.Local use the same layout.
        /// </summary>
        const string Format = "MM/dd/yyyy hh:mm tt";

        /// <summary>
        /// Builds a body in the service's JSON shape: a TimeStamp plus one ResearchData entry for
        /// each tuple. Value becomes Indicator, Updated becomes UpdatedDate, and the name is reused
        /// as IconAlias.
        /// </summary>
        static string Payload(string stamp, params (string Name, string Group, string Value, string Updated)[] items) =>
            Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                TimeStamp = stamp,
                ResearchData = items.Select(i => new { Indicator = i.Value, UpdatedDate = i.Updated, Name = i.Name, IconAlias = i.Name, ChartGroup = i.Group })
            });

        /// <summary>
        /// The text shown for a stamp that did not parse: DateTime.MinValue is taken as New York
        /// wall-clock time, moved to this machine's zone and formatted, the same way
        /// TestPhone.Local treats a real stamp.
        /// </summary>
        static string MinValueText =>
            TimeZoneInfo.ConvertTimeToUtc(DateTime.MinValue, TimeZoneInfo.FindSystemTimeZoneById("America/New_York")).ToLocalTime().ToString(Format);

        /// <summary>
        /// Turns a UTC instant, such as the data file's write time, into the New York layout that
        /// TestPhone.Local parses, so service stamps can be compared with screen text.
        /// </summary>
        static string NewYork(DateTime utc) =>
            TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.FindSystemTimeZoneById("America/New_York")).ToString("yyyy-MM-ddTHH:mm:ss");

        /// <summary>
        /// Skips the pages: CreateAsync fills the ListView, and the cast relies on ItemsSource
        /// being an ObservableCollection of DataGroup.
        /// </summary>
        static async Task<ObservableCollection<DataGroup>> Load()
        {
            FormsPlatform.Init();
            var list = new ListView();
            await LandingPageViewModel.CreateAsync(list);
            return (ObservableCollection<DataGroup>)list.ItemsSource;
        }

        [Fact]
        public void TheListShowsTheServiceIndicatorsInTheirGroupsAndSavesThem()
        {
            using (var phone = new TestPhone())
            using (var service = new TestService())
            {
                phone.StartAtList();

                var screen = phone.Screen;
                // Keeps only group headers ("-- ") and indicator rows ("* "). A header has no " |
                // ", so index 1-1=0 keeps the whole line. For an indicator row, index 1 is the
                // field holding its name.
                var rows = screen.Split('\n').Where(l => l.StartsWith("-- ") || l.StartsWith("* ")).Select(l => l.Split(" | ")[1 - (l.StartsWith("-- ") ? 1 : 0)]).ToList();
                Assert.Equal(new[]
                {
                    "-- Macroeconomics", "GDPNow Estimate", "Market Probability Tracker", "Survey of Business Uncertainty",
                    "-- Labor Market", "Wage Growth Tracker", "Labor Report First Look: Unemployment Rate", "Labor Report First Look: Payroll Employment",
                    "-- Inflation", "Sticky-price CPI", "Business Inflation Expectations"
                }, rows);
                // The item's UpdatedDate is shown converted from New York time to local time,
                // followed by its value.
                Assert.Contains("GDPNow Estimate | " + TestPhone.Local("2026-12-10T10:15:00") + " | 2.4%", screen);
                // The service's TimeStamp is expected to follow the data file's last write time,
                // read here as New York time.
                var stamp = NewYork(File.GetLastWriteTimeUtc(service.DataFile));
                Assert.Contains("Last Updated: " + TestPhone.Local(stamp), screen);
                // On the first run the fetched body is saved unchanged.
                Assert.Equal(service.Payload(), File.ReadAllText(TestPhone.SavedCopy));
            }
        }

        [Theory]
        [InlineData("pull")]
        [InlineData("resume")]
        public void RefreshShowsTheNewValuesAndStamp(string command)
        {
            using (var phone = new TestPhone())
            using (var service = new TestService())
            {
                phone.StartAtList();
                // Five minutes ahead, so the edited file is stamped later than the body already
                // shown.
                var later = DateTime.UtcNow.AddMinutes(5);
                service.Edit("\"2.4%\"", "\"5.5%\"", later);

                // Both a pull on the list and a resume must fetch again.
                phone.Device.Do(command);

                Assert.Contains("GDPNow Estimate | " + TestPhone.Local("2026-12-10T10:15:00") + " | 5.5%", phone.Screen);
                Assert.Contains("Last Updated: " + TestPhone.Local(NewYork(later)), phone.Screen);
            }
        }

        [Theory]
        [InlineData(false, false, "0.0%")]
        [InlineData(false, true, "1.0%")]
        [InlineData(true, true, "1.0%")]
        public void OfflineOrWithoutTheServiceTheListShowsThePlaceholderOrTheSavedCopy(bool online, bool saved, string shown)
        {
            using (var phone = new TestPhone())
            {
                // No TestService runs, so even online the app can only reach the closed loopback
                // port. Each case therefore shows either the saved copy or the built-in
                // placeholder.
                Phone.Online = online;
                if (saved)
                    File.WriteAllText(TestPhone.SavedCopy, Payload("2026-12-01T10:00:00", ("GDPNow Estimate", "Macroeconomics", "1.0%", "2026-12-01T09:00:00")));

                phone.StartAtList();

                Assert.Contains("GDPNow Estimate | ", phone.Screen);
                Assert.Contains(" | " + shown, phone.Screen);
                // With nothing saved, the placeholder's stamp shows as the min-value text.
                Assert.Contains("Last Updated: " + (saved ? TestPhone.Local("2026-12-01T10:00:00") : MinValueText), phone.Screen);
            }
        }

        [Theory]
        [InlineData("2026-11-30T10:00:00", true)]
        [InlineData("2026-12-02T10:00:00", false)]
        [InlineData("2026-12-01T10:00:00", false)]
        public async Task TheStrictlyNewerCopyWinsAndIsSaved(string savedStamp, bool remoteWins)
        {
            using (new TestPhone())
            using (var service = new TestService())
            {
                // Replacing "x" with itself leaves the text alone and only sets the write time.
                // 15:00 UTC is 10:00 in New York in winter, the same hour as the saved stamps. A
                // saved stamp a day earlier loses, a day later wins, and an equal one keeps the
                // saved copy.
                service.Edit("x", "x", new DateTime(2026, 12, 1, 15, 0, 0, DateTimeKind.Utc));
                var savedBody = Payload(savedStamp, ("GDPNow Estimate", "Macroeconomics", "1.0%", "2026-12-01T09:00:00"));
                File.WriteAllText(TestPhone.SavedCopy, savedBody);

                var groups = await Load();

                Assert.Equal(remoteWins ? "2.4%" : "1.0%", groups[0][0].Indicator);
                // The winning body is written back. When the saved copy wins, the file is left as
                // it was.
                Assert.Equal(remoteWins ? service.Payload() : savedBody, File.ReadAllText(TestPhone.SavedCopy));
            }
        }

        [Fact]
        public async Task TheFirstRunSavesTheFetchedBody()
        {
            using (new TestPhone())
            using (var service = new TestService())
            {
                var groups = await Load();

                Assert.Equal(service.Payload(), File.ReadAllText(TestPhone.SavedCopy));
                // The shipped data file holds eight indicators, the eight names listed in the
                // first test.
                Assert.Equal(8, groups.Sum(g => g.Count));
            }
        }

        [Theory]
        [InlineData(false, "0.0%")]
        [InlineData(true, "1.0%")]
        public async Task AnEmptyAnswerLeavesThePlaceholderOrTheSavedCopy(bool saved, string shown)
        {
            using (new TestPhone())
            using (var service = new TestService())
            {
                // An empty data file makes the service return an empty body, which must not
                // replace what is already there.
                File.WriteAllText(service.DataFile, "");
                if (saved)
                    File.WriteAllText(TestPhone.SavedCopy, Payload("2026-12-01T10:00:00", ("GDPNow Estimate", "Macroeconomics", "1.0%", "2026-12-01T09:00:00")));

                var groups = await Load();

                Assert.Equal(shown, groups[0][0].Indicator);
            }
        }

        [Fact]
        public async Task AnIndicatorOfAnUnknownGroupIsDropped()
        {
            using (new TestPhone())
            {
                // "Housing" is not one of the known groups, so its indicator appears nowhere.
                File.WriteAllText(TestPhone.SavedCopy, Payload("2026-12-01T10:00:00",
                    ("GDPNow Estimate", "Macroeconomics", "1.0%", "2026-12-01T09:00:00"),
                    ("Home Prices", "Housing", "3.0%", "2026-12-01T09:00:00")));

                var groups = await Load();

                Assert.Equal(new[] { "GDPNow Estimate" }, groups.SelectMany(g => g).Select(m => m.Name));
            }
        }

        [Fact]
        public async Task AStampInAnotherLayoutParsesToMinValue()
        {
            using (new TestPhone())
            {
                // Neither stamp is in the ISO layout, so both the item date and the list stamp
                // fall back to MinValue.
                File.WriteAllText(TestPhone.SavedCopy, Payload("12/01/2026 10:00", ("GDPNow Estimate", "Macroeconomics", "1.0%", "2026-12-01 09:00")));

                var groups = await Load();

                Assert.Equal(MinValueText, groups[0][0].UpdatedDate);
                Assert.Equal(MinValueText, new LandingPageViewModel().GetLastUpdatedDate());
            }
        }

        [Fact]
        public void WithoutASavedCopyTheLastUpdatedDateIsDateTimeZero()
        {
            using (new TestPhone())
            {
                // Without a saved copy the stamp is DateTime(0) formatted with no zone conversion,
                // unlike MinValueText, which goes through New York time.
                Assert.Equal(new DateTime(0).ToString(Format), new LandingPageViewModel().GetLastUpdatedDate());
            }
        }
    }
}

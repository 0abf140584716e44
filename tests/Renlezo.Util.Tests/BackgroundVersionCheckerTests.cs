/*
 * Serves a versions file through UpdateServer and checks that GetLatestVersionAsync parses the
 * first array entry, sends its pairs as a query string and returns null for an empty array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Stubs;
using Xunit;

namespace Renlezo.Util.Tests
{
    public class BackgroundVersionCheckerTests
    {
        [Fact]
        public void ReturnsTheFirstEntryOfTheServedVersions()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "[{\"Product\":\"P\",\"VersionNumber\":\"2.0.1\",\"ReleaseDateUtc\":\"2026-11-02T10:00:00Z\",\"ReleaseNotes\":\"Fixes\",\"Url\":\"https://updates.example/p-2.0.1\"},{\"Product\":\"P\",\"VersionNumber\":\"1.9.0\"}]");
                using (var server = new UpdateServer(file))
                {
                    var pairs = new Dictionary<string, string> { { "a", "1" }, { "b", "2" } };
                    var latest = BackgroundVersionChecker.GetLatestVersionAsync(pairs).Result;

                    Assert.Equal("P", latest.Product);
                    Assert.Equal("2.0.1", latest.VersionNumber);
                    Assert.Equal(new DateTime(2026, 11, 2, 10, 0, 0, DateTimeKind.Utc), latest.ReleaseDateUtc);
                    Assert.Equal("Fixes", latest.ReleaseNotes);
                    Assert.Equal("https://updates.example/p-2.0.1", latest.Url);
                    // The pairs become the query in dictionary order, so a=1 and b=2 give
                    // "/versions?a=1&b=2", and exactly one request is made.
                    Assert.Equal(new[] { "/versions?a=1&b=2" }, server.Requests);
                }

                File.WriteAllText(file, "[]");
                // A new server is started for the empty list; the first was disposed when its
                // using block ended.
                using (new UpdateServer(file))
                {
                    Assert.Null(BackgroundVersionChecker.GetLatestVersionAsync(new Dictionary<string, string>()).Result);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

/*
 * Checks that positions recorded while offline wait in the app's SQLite database and are sent
 * after the network returns. The test loads tour 1001 with the network off, feeds an activity and
 * a GPS fix, and sees one queued row. It turns the network back on and finds the position on the
 * server with tour number and activity type, with the queue empty. Queued counts the waiting rows
 * directly in the database file under the session's data folder.
 */
using System.IO;
using System.Linq;
using SQLite;
using Xunit;
using static EvlaTec.Tests.Job01FirstStartTests;

namespace EvlaTec.Tests
{
    /// <summary>Issue 17: background location tracking and the cache synchronisation through the foreground service.</summary>
    public class Job17BackgroundSyncTests
    {
        [Fact]
        public void PositionQueuedOfflineIsSentWithTourAndActivityWhenTheNetworkReturnsAndRemoved()
        {
            using (var session = new PhoneSession().StartServer())
            {
                // "notifications" reads the status bar first. The network goes off after the tour
                // is loaded, so the position is recorded with tour 1001.
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "notifications", "tap Status", "type Entry 1001", "tap ic_refresh_button.png", "wait 2",
                    "network off", "activity in-vehicle", "gps 52.8 13.7", "wait 1" }).ToArray());
                Assert.Contains("EvlaTec is running", Step(output, "notifications"));
                // While offline, the longitude must not appear in the server's state.
                Assert.DoesNotContain("13.7", session.ServerState());
                Assert.Equal(1, Queued(session));

                // The network is switched off and then on again, and the wait lets the queued
                // position be sent.
                session.Phone("network off", "network on", "wait 2");
                // Spaces are removed so the JSON fragment matches however the state is formatted.
                var state = session.ServerState().Replace(" ", "");
                Assert.Contains("\"Latitude\":52.8,\"Longitude\":13.7,\"TourNo\":1001,\"ActivityType\":0", state);
                Assert.DoesNotContain("\"TourNo\":null", state);
                Assert.Equal(0, Queued(session));
            }
        }

        // Positions waiting in the app's database to be sent (stop coordinates share the table, bound to no web API).
        private static int Queued(PhoneSession session)
        {
            // Only rows that are not the latest position and carry a web API id count. Rows with
            // id 0 are the stop coordinates, which are not queued.
            using (var db = new SQLiteConnection(Path.Combine(session.Data, "Documents", "AppSpedGeolocation")))
                return db.ExecuteScalar<int>("SELECT COUNT(*) FROM LocationCoordinatesEntity WHERE IsLatestGeoposition = 0 AND AppSpedWebApiEntityId <> 0");
        }
    }
}

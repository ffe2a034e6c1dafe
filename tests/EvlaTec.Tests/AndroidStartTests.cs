using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>
    /// The phone (stubs/Device) runs in its own process, so the app starts with nothing registered
    /// and nothing stored, as on a new device.
    /// </summary>
    public class AndroidStartTests
    {
        [Fact]
        public void FirstStartThroughMainActivityShowsLanguagePage()
        {
            using (var session = new PhoneSession())
            {
                var output = session.Phone("screen");

                Assert.Contains("started MainActivity", output);
                Assert.Contains("LanguagePageView", output);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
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
            var data = Path.Combine(Path.GetTempPath(), "EvlaTecPhone-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(data);

            using (var phone = Process.Start(start))
            {
                phone.StandardInput.WriteLine("screen");
                phone.StandardInput.WriteLine("quit");
                var output = phone.StandardOutput.ReadToEndAsync();
                Assert.True(phone.WaitForExit(120000));

                Assert.Contains("started MainActivity", output.Result);
                Assert.Contains("LanguagePageView", output.Result);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace EvlaTec.Tests
{
    /// <summary>
    /// Runs the back end stand-in and the phone (stubs/Device) as separate processes, as a user would:
    /// the phone starts the app through MainActivity on a data folder of its own and takes typed commands.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        private Process _server;

        public string Url { get; private set; }
        public string Data { get; } = Path.Combine(Path.GetTempPath(), "EvlaTecPhone-" + Guid.NewGuid().ToString("N"));

        public PhoneSession StartServer(string seed = null)
        {
            if (Url == null)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            var dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/WebApiServer/bin/Debug/net10.0/WebApiServer.dll"));
            _server = seed == null ? Start(dll, "--urls", Url) : Start(dll, "--urls", Url, "--seed", seed);
            using (var http = new HttpClient())
                for (var i = 0; i < 100; i++)
                {
                    try { http.GetStringAsync(Url + "/stub/log").Wait(); return this; }
                    catch (AggregateException) { Thread.Sleep(200); }
                }
            throw new InvalidOperationException("the back end did not start");
        }

        public void StopServer()
        {
            _server?.Kill(true);
            _server?.WaitForExit();
            _server = null;
        }

        /// <summary>What the back end holds now (GET /stub/state).</summary>
        public string ServerState()
        {
            using (var http = new HttpClient())
                return http.GetStringAsync(Url + "/stub/state").Result;
        }

        /// <summary>Starts the phone on this session's data folder, types the commands (then quit) and returns all it printed.</summary>
        public string Phone(params string[] commands)
        {
            using (var phone = Start(Path.Combine(AppContext.BaseDirectory, "Device.dll"), "--data", Data))
            {
                var output = phone.StandardOutput.ReadToEndAsync();
                foreach (var command in commands)
                    phone.StandardInput.WriteLine(command.Replace("{url}", Url));
                phone.StandardInput.WriteLine("quit");
                if (!phone.WaitForExit(180000))
                {
                    phone.Kill(true);
                    throw new TimeoutException("the phone did not quit");
                }
                return output.Result;
            }
        }

        /// <summary>The commands that take a new phone from the language page to the dashboard.</summary>
        public static readonly string[] Login =
        {
            "tap English", "tap Next", "type Phone 1701234567", "type Server {url}", "tap Login", "wait 2", "tap Agree",
        };

        private static Process Start(string dll, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(dll);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            var process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            return process;
        }

        public void Dispose()
        {
            StopServer();
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
        }
    }
}

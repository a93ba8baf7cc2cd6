/*
 * Runs the built seltanex.exe under mono as separate processes and drives its message boxes and
 * window with xdotool. Each test instance owns a fresh temporary folder: install copies the exe
 * and config into it, start runs programs with it as the working directory, and Dispose kills
 * every process whose command line names it before deleting it. The two polling helpers try at
 * most 60 times, 500 ms apart, about 30 seconds in all. The tests check switches by exit code, the
 * update by file contents and window title, and autostart through a Python stub used as the HTTP
 * proxy.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Xunit;

namespace seltanex.Tests
{
    // seltanex.exe run as a user runs it, on the Xvfb display the tests are given.
    public class program_tests : IDisposable
    {
        /// <summary>
        /// The downloader type lives in the exe's assembly, so this is the built exe's path.
        /// </summary>
        private static readonly string built = typeof(downloader).Assembly.Location;
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "seltanex-" + Guid.NewGuid().ToString("N"))).FullName;

        //Copy the exe and its config into a folder of this test's, as an install.
        private string install(string name)
        {
            // install("") copies straight into folder, since combining with an empty name gives
            // folder itself.
            var directory = Directory.CreateDirectory(Path.Combine(folder, name)).FullName;
            File.Copy(built, Path.Combine(directory, "seltanex.exe"));
            File.Copy(built + ".config", Path.Combine(directory, "seltanex.exe.config"));
            return Path.Combine(directory, "seltanex.exe");
        }

        //Run from the test's folder: the update test's exe lies in another one.
        private Process start(string exe, string arguments, string proxy = null)
        {
            // Only the exe path is quoted; arguments pass as given, so callers quote their own.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = folder };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (proxy != null)
            {
                // The http_proxy variable sends the program's web requests to the given host.
                info.EnvironmentVariables["http_proxy"] = proxy;
            }
            return Process.Start(info);
        }

        private static bool xdotool(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            process.WaitForExit();
            // xdotool search exits with 0 only when some window matches.
            return process.ExitCode == 0;
        }

        //Press OK on the message box until the program ends.
        private static int press_ok_until_exit(Process program)
        {
            // Return is pressed after each unfinished 500 ms wait, closing whatever message box
            // has focus.
            for (var i = 0; i < 60 && !program.WaitForExit(500); i++)
            {
                xdotool("key Return");
            }
            return program.ExitCode;
        }

        private static bool wait_for(Func<bool> condition)
        {
            for (var i = 0; i < 60 && !condition(); i++)
            {
                Thread.Sleep(500);
            }
            // The condition is checked once more after the loop, so a late success still counts.
            return condition();
        }

        [Fact]
        public void checksum_prints_the_md5_of_the_exe_and_exits_56()
        {
            var exe = install("");
            var program = start(exe, "/checksum");
            Assert.Equal(56, press_ok_until_exit(program));
            // BitConverter prints the hash as hyphen-separated uppercase hex pairs, the form the
            // program's output is matched against.
            var md5 = BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(exe)));
            Assert.Contains("* Sprawdzam checksum:\n" + exe + "\n Checksum: " + md5, program.StandardOutput.ReadToEnd());
        }

        [Theory]
        [InlineData("/nieznany", 32)]
        [InlineData("/update", 31)]
        [InlineData("/update brak.exe", 0)] //the message, then no window: OK ends the program
        public void wrong_switches_show_a_message_and_end(string arguments, int exitCode)
        {
            Assert.Equal(exitCode, press_ok_until_exit(start(install(""), arguments)));
        }

        [Fact]
        public void update_replaces_the_old_exe_and_step2_deletes_the_new_one_and_opens_the_window()
        {
            var old = install("old");
            var fresh = install("new");
            // The old copy is overwritten with text, so a byte match afterwards proves it was
            // replaced.
            File.WriteAllText(old, "stara wersja");
            Assert.True(start(fresh, "/update \"" + old + "\"").WaitForExit(30000));
            // The ^ and $ anchors require a window titled exactly seltanex.
            Assert.True(wait_for(() => !File.Exists(fresh) && xdotool("search --name ^seltanex$")));
            Assert.Equal(File.ReadAllBytes(built), File.ReadAllBytes(old));
        }

        [Fact]
        public void autostart_downloads_images_larger_than_the_window_minimum()
        {
            var stub = AppDomain.CurrentDomain.BaseDirectory;
            // The stub is found by walking up the folders from the test's base directory.
            while (!File.Exists(Path.Combine(stub, "stubs/imgur.py")))
            {
                stub = Path.GetDirectoryName(stub);
            }
            // The port is reserved only to learn a free number, then released for the stub to
            // bind.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var host = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(stub, "stubs/imgur.py") + "\" " + port) { UseShellExecute = false });
            try
            {
                var program = start(install(""), "/autostart", "http://127.0.0.1:" + port);
                // The window's default folder imgs/ is relative to the working directory, which
                // start sets to folder.
                var images = Path.Combine(folder, "imgs");
                Assert.True(wait_for(() => Directory.Exists(images) && Directory.GetFiles(images).Length >= 5));
                //Stop, clicked on the window, lets the downloader end its round before the files are read.
                Assert.True(xdotool("search --name ^seltanex$ mousemove --window %1 130 128 click 1"));
                // The click at 130,128 falls inside the button's bounds from the designer, x 12 to
                // 270 and y 116 to 141.
                Thread.Sleep(2000);
                foreach (var file in Directory.GetFiles(images))
                {
                    using (var image = Image.FromFile(file))
                    {
                        // Each kept image must be larger than 200 in both sides, the window's
                        // default minimums.
                        Assert.True(image.Width > 200 && image.Height > 200, file);
                    }
                }
                program.Kill();
            }
            finally
            {
                // The stub is killed even when an assertion fails.
                host.Kill();
            }
        }

        //End the programs this test started: all run from its folder.
        public void Dispose()
        {
            // Each /proc entry is tried: entries that are not processes, or that end mid-read,
            // throw and are ignored.
            foreach (var process in Directory.GetDirectories("/proc"))
            {
                try
                {
                    if (File.ReadAllText(process + "/cmdline").Contains(folder))
                    {
                        Process.GetProcessById(int.Parse(Path.GetFileName(process))).Kill();
                    }
                }
                catch (Exception)
                {
                }
            }
            // The pause gives killed processes time to exit before their folder is deleted.
            Thread.Sleep(500);
            Directory.Delete(folder, true);
        }
    }
}

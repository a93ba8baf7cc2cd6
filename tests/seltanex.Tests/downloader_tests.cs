/*
 * Tests the downloader against a fake HTTP host that runs in this process and is reached by making
 * it the default web proxy. A background thread accepts each connection and hands it to answer,
 * which chooses a reply by the text after the last dot of the requested URL. That lookup expects
 * each request to end in one of the answers keys, which is why the test uses those keys as the
 * extension list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace seltanex.Tests
{
    public class downloader_tests
    {
        //What the host answers for each extension tried: width, height, Content-Type.
        private static readonly Dictionary<String, Tuple<int, int, String>> answers = new Dictionary<String, Tuple<int, int, String>>
        {
            { "duzy", Tuple.Create(300, 200, "image/gif") },
            { "waski", Tuple.Create(100, 300, "image/png") },
            { "usuniety", Tuple.Create(161, 81, "image/png") },
            { "inny", Tuple.Create(101, 51, "text/plain") },
            { "zepsuty", Tuple.Create(0, 0, "image/png") }, //an empty body, not an image
        };

        private static void answer(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream);
                // With a proxy the request line carries the full URL, so field 1 ends in the
                // extension; a key missing from answers throws.
                var image = answers[reader.ReadLine().Split(' ')[1].Split('.').Last()];
                // Header lines are skipped up to the blank line that ends them.
                while (!String.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                var body = new MemoryStream();
                // A zero width means the body stays empty.
                if (image.Item1 > 0)
                {
                    // Every body is PNG-encoded, so the answers differ only in size and the
                    // Content-Type header.
                    new Bitmap(image.Item1, image.Item2).Save(body, ImageFormat.Png);
                }
                // Content-Length is the PNG's exact length, and Connection: close ends the
                // exchange after one reply.
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + image.Item3 + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                body.WriteTo(stream);
            }
        }

        [Fact]
        public void keeps_images_larger_than_the_minimum_named_by_content_type_and_drops_the_rest()
        {
            // Port 0 lets the system pick a free port, which the proxy address then reads back.
            var host = new TcpListener(IPAddress.Loopback, 0);
            host.Start();
            // The thread is a background thread, so its endless accept loop does not keep the test
            // process alive.
            new Thread(() => { while (true) answer(host.AcceptTcpClient()); }) { IsBackground = true }.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)host.LocalEndpoint).Port);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "seltanex-" + Guid.NewGuid().ToString("N"))).FullName;

            var machine = new downloader(100, 50, answers.Keys.ToList());
            Assert.True(machine.change_save_path(folder));
            Thread.Sleep(1000);
            // The worker thread must still be running after a second of requests.
            Assert.True(machine.ThreadWorking.IsAlive);
            machine.die();
            // Joining after die waits for the worker to end before its results are read.
            machine.ThreadWorking.Join();

            var kept = machine.get_downloaded_filenames();
            Assert.NotEmpty(kept);
            // Each kept name ends in .gif or .jpg, with as many of one as of the other.
            Assert.Equal(kept.Count(name => name.EndsWith(".gif")), kept.Count(name => name.EndsWith(".jpg")));
            Assert.Equal(kept.Length, kept.Count(name => name.EndsWith(".gif") || name.EndsWith(".jpg")));
            // The reported names and the files on disk must be the same set, compared in sorted
            // order.
            Assert.Equal(kept.OrderBy(name => name), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
            // A path through an existing file cannot be made a directory, so this must return
            // false.
            Assert.False(machine.change_save_path(Path.Combine(folder, kept[0], "imgs/")));
            Directory.Delete(folder, true);
        }
    }
}

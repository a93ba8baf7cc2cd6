/*
 * Downloads images from random short names on i.imgur.com on a background thread and keeps those
 * that pass a size check. The constructor stores the minimum size and extensions, then starts
 * random_download, which loops until told to stop. For each random name it tries each extension,
 * saves the response under _path, opens it as an image, and either records the file name in
 * downloadedFiles or deletes it. Callers poll get_downloaded_filenames, which drains that list
 * under a lock, and call die to stop the loop after the current name.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;

namespace seltanex
{
    public class downloader
    {
        //Variables
        private const String chars = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM0123456789";
        /// <summary>
        /// Names, not paths, of kept files since the last drain; the worker thread and callers
        /// share it, so every access locks on this list.
        /// </summary>
        private List<String> downloadedFiles = new List<String>();
        private List<String> downloadExtensions = new List<String>();
        /// <summary>
        /// Kept images must be strictly wider and taller than these.
        /// </summary>
        private int minWidth;
        private int minHeight;
        private String _lastSearch = "";
        /// <summary>
        /// Relative to the working directory; the worker writes here with Path.Combine, so the
        /// directory must exist before a file is saved.
        /// </summary>
        private String _path = "imgs/";
        public Thread ThreadWorking;
        /// <summary>
        /// Set by die and read by the worker only after every extension for a name has been tried.
        /// </summary>
        private bool _threadDie;
        private Random randomMachine;

        //Public Methods

        //Downloader requires 3 inputs of type integer, integer, List[String]; it starts downloading right away.
        public downloader(int width, int height, List<String> extensions)
        {
            minWidth = width;
            minHeight = height;
            // The list is kept by reference, so later changes by the caller reach the worker; with
            // an empty list the worker cycles through names without making any request.
            downloadExtensions = extensions;
            
            _threadDie = false;

            ThreadWorking = new Thread(random_download);
            just_start();
        }

        //Start working.
        public void just_start()
        {
            try
            {
                    // Start throws if the thread has already started, and the empty catch swallows
                    // that, so calling just_start again does nothing.
                    ThreadWorking.Start();
            }
            catch (Exception)
            {
            }
        }

        //Return all files that were downloaded.
        public String[] get_downloaded_filenames()
        {
            lock (downloadedFiles)
            {
                // Copy and clear happen under one lock, so a name the worker adds in between is
                // not lost, and each name is returned once.
                String[] filenames = downloadedFiles.ToArray();
                downloadedFiles.Clear();
                return filenames;
            }
        }

        //Get last search
        public String get_last_search()
        {
            return _lastSearch;
        }

        //Close the thread
        public void die()
        {
            _threadDie = true;
        }

        //Generate random name
        private String generate_random()
        {
            if (randomMachine == null)
            {
                randomMachine = new Random();
            }
            String build = "";
            // The bound redraws Next on each pass: indexes 0 to 4 always pass because the bound is
            // at least 5, and index 5 passes only when the draw is 1, so names are 5 or 6
            // characters long.
            for (int i = 0; i < (5 + randomMachine.Next(0, 2)); i++)
            {
                build = build + chars[randomMachine.Next(0, chars.Length)];
            }
            return build;
        }

        //Change save path
        public bool change_save_path(String newPath)
        {
            if (Directory.Exists(newPath))
            {
                _path = newPath;
            }else{
                //Create the directory.
                try
                {
                    // If creation fails, _path stays unchanged and false is returned.
                    Directory.CreateDirectory(newPath);
                    _path = newPath;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        //Private methods

        //Random Download
        private void random_download()
        {
            // Any exception outside the inner handlers, such as a failed file write, ends the
            // thread silently through the outer catch.
            try
            {
                while (true)
                {
                    String random = generate_random();
                    // Published without a lock; get_last_search shows the name currently being
                    // tried.
                    _lastSearch = random;
                    for (int a = 0; a < downloadExtensions.Count; a++)
                    {
                        WebRequest req = WebRequest.Create("http://i.imgur.com/" + random + "." + downloadExtensions[a]);
                        WebResponse response;
                        try
                        {
                            response = req.GetResponse();
                            if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                            {
                                // A failed or non-OK response ends the extension loop for this
                                // name, so its remaining extensions are not tried.
                                break;
                            }
                        }
                        catch
                        {
                            break;
                        }
                        String extension = "";
                        // The saved file takes its extension from the response Content-Type, not
                        // from the requested extension; any unlisted type, jpeg included, is saved
                        // as jpg.
                        switch (response.ContentType.ToLower())
                        {
                            case "image/gif":
                                extension = "gif";
                                break;
                            case "image/x-png":
                            case "image/png":
                                extension = "png";
                                break;
                            case "image/tiff":
                                extension = "tiff";
                                break;
                            case "image/x-ms-bmp":
                                extension = "bmp";
                                break;
                            case "image/jpeg":
                            default:
                                extension = "jpg";
                                break;
                        }
                        Stream remoteStream = response.GetResponseStream();
                        Stream localStream = File.OpenWrite(Path.Combine(_path, random + "." + extension));
                        try
                        {
                            remoteStream.CopyTo(localStream);
                        }
                        finally
                        {
                            localStream.Close();
                            remoteStream.Close();
                        }
                        bool Delete = false;
                        Image img;
                        try
                        {
                            // Loading the saved file is how non-images are detected; the Image
                            // keeps the file open until Dispose.
                            img = Image.FromFile(Path.Combine(_path, random + "." + extension));
                        }
                        catch (Exception)
                        {
                            //Not an image: drop it and go on with the next name.
                            File.Delete(Path.Combine(_path, random + "." + extension));
                            break;
                        }
                        // Images of exactly 161 by 81 pixels are always deleted, whatever the
                        // minimum size.
                        if (img.Width == 161 && img.Height == 81)
                        {
                            Delete = true;
                        }
                        else
                        {
                            // The comparison is strict: with minWidth 100, an image 100 wide is
                            // deleted and one 101 wide is kept.
                            if (img.Width > minWidth && img.Height > minHeight)
                            {
                                lock (downloadedFiles)
                                {
                                    downloadedFiles.Add(random + "." + extension);
                                }
                            }
                            else
                            {
                                Delete = true;
                            }
                        }
                        // Disposed before deletion so the image no longer holds the file open.
                        img.Dispose();
                        if (Delete)
                        {
                            try
                            {
                                // A failed delete is ignored and leaves the file on disk.
                                File.Delete(Path.Combine(_path, random + "." + extension));
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Checked once per name, so die takes effect only after the current name's
                    // requests finish.
                    if (_threadDie == true)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Parses the command line to choose between starting the main form, printing an MD5 checksum of
 * the running assembly, and a two-step self-update. In step one, the running copy deletes the
 * target executable, copies itself over it, launches that copy with "/update <own path> /step2"
 * and exits. In step two, the relaunched copy deletes the temporary copy, sees "/step2" and goes
 * on to open the form. Failures show a message box, and some exit with distinct codes: 31 for a
 * missing update path, 32 for an unknown argument and 56 after a checksum.
 */
using System;
using System.Windows.Forms; //message boxes, application  
using System.Diagnostics; //process
using System.IO; //file operations
using seltanex.Properties;
using System.Runtime.InteropServices; //dll_import
using System.Threading; //thread sleep
using System.Security.Cryptography;
using System.Reflection;

namespace seltanex
{
    static class Program
    {
        // ReSharper disable once InconsistentNaming
        private const int ATTACH_PARENT_PROCESS = -1;
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] programParameters)
        {
            // The console of the launching shell is attached so the Console.WriteLine progress
            // lines show up there when started from a command prompt.
            AttachConsole(ATTACH_PARENT_PROCESS);
            Console.WriteLine("\n* Starting...");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Any argument switches off the GUI unless a branch below resets the flag.
            // "/autostart" and "/update ... /step2" reset it, so a failed update or an empty loop
            // ends the program without a window.
            var commandlineMode = false;
            Console.WriteLine(" Parametrów: " + programParameters.Length);
            if (programParameters.Length > 0)
            {
                commandlineMode = true;

                int parameterCounter;
                for (parameterCounter = 0; parameterCounter < programParameters.Length; parameterCounter++)
                {
                    // IndexOf matches the switch anywhere inside an argument, and "/update" is
                    // tested before the other switches.
                    if (programParameters[parameterCounter].IndexOf("/update") != -1)
                    {
                        // The path must follow as the next argument; the index is advanced onto it
                        // here.
                        if ((++parameterCounter) >= programParameters.Length)
                        {
                            MessageBox.Show("Brakujący parametr pliku do uaktualnienia.", Resources.Program_Main_Aktualizacja_nieudana_, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Environment.Exit(31);
                        }
                        var updatedExecutable = programParameters[parameterCounter];
                       var currentDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                       if (File.Exists(updatedExecutable))
                       {
                            var fileDeleted = false;
                            // The pause gives the process that launched this one time to exit
                            // before its file is deleted.
                            Thread.Sleep(1000);
                            byte deleteAttempt = 0;
                            // At most five attempts are made. Only an exception in File.Delete
                            // leads to killing processes whose name equals the given path and
                            // waiting two seconds.
                            do
                            {
                                deleteAttempt++;

                                try
                                {
                                    File.Delete(updatedExecutable);
                                }
                                catch (Exception)
                                {
                                    var processes = Process.GetProcessesByName(updatedExecutable);
                                    foreach (var process in processes)
                                    {
                                        process.Kill();
                                    }
                                    Thread.Sleep(2000);
                                }
                                if (!File.Exists(updatedExecutable))
                                {
                                    fileDeleted = true;
                                }
                            } while (deleteAttempt < 5 && !fileDeleted);

                            // After five failures the loop moves on to the next argument, so a
                            // following "/step2" is never reached.
                            if (!fileDeleted)
                            {
                                MessageBox.Show(Resources.Program_Main_Nie_mogę_zabić_ani_doczekać_się_śmierci_starego_procesu, Resources.Program_Main_Aktualizacja_nieudana_, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                continue;
                            }

                            try
                            {
                                // "/step2" after the path marks the relaunched copy, which only
                                // has to clean up and then show the form.
                                if (++parameterCounter < programParameters.Length && programParameters[parameterCounter].IndexOf("/step2") != -1)
                                {
                                    commandlineMode = false;
                                }
                                else
                                {
                                    var localName = AppDomain.CurrentDomain.FriendlyName;
                                    Thread.Sleep(2000);
                                    File.Copy(Path.Combine(currentDirectory, localName), updatedExecutable);
                                    // With currentDirectory "C:\App" and localName "seltanex.exe"
                                    // this passes ` /update "C:\App\seltanex.exe" /step2`, so the
                                    // new copy deletes this one.
                                    var start = new ProcessStartInfo(updatedExecutable) { Arguments = " /update \"" + currentDirectory + @"\" + localName + "\" /step2" };
                                    Process.Start(start);
                                    Environment.Exit(0);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(Resources.Program_Main_Czy_tu_zawsze_musi_coś_nie_działać + "\n" + ex.Message, Resources.Program_Main_Aktualizacja_nieudana_, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            // Skips the switch tests below, because the counter now points at the
                            // path or at "/step2", which the loop increment moves past.
                            continue;
                       }
                       // A nonexistent target stops argument processing; with commandlineMode
                       // still set, Main returns without a window.
                       MessageBox.Show(Resources.Program_Main_Nie_mogę_zaaktualizować_pliku, Resources.Program_Main_Aktualizacja_nieudana_, MessageBoxButtons.OK, MessageBoxIcon.Error);
                       break;
                   }
                    if (programParameters[parameterCounter].IndexOf("/autostart") != -1)
                    {
                        form_main.command_autoStart = true;
                        commandlineMode = false;
                    }
                    else if (programParameters[parameterCounter].IndexOf("/checksum") != -1)
                    {
                        // The hash covers the file the executing assembly was loaded from. The
                        // FileStream is closed manually and is not closed if ComputeHash throws.
                        var fileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                        Console.WriteLine("* Sprawdzam checksum:\n" + fileLocation);
                        var file = File.OpenRead(fileLocation);
                        var md5 = new MD5CryptoServiceProvider();
                        var md5Source = md5.ComputeHash(file);
                        file.Close();
                        Console.WriteLine(" Checksum: " + BitConverter.ToString(md5Source));
                        MessageBox.Show(BitConverter.ToString(md5Source));
                        Environment.Exit(56);
                    }
                    else
                    {
                        // Any unrecognised argument, including one after valid switches, aborts
                        // the whole run.
                        MessageBox.Show(Resources.Program_Main_Nieznane_parametry_programu__Uciekaj____, Resources.Program_Main_Błędne_parametry, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(32);
                    }
                }                
            }

            // Reached with the flag cleared by "/autostart", by "/step2", or when no arguments
            // were given.
            if (!commandlineMode)
            {
                Application.Run(new form_main());
            }
        }
    }
}

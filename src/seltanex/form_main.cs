/*
 * A Windows Forms window that starts and stops one downloader built from its width, height,
 * extension and folder fields. The downloadMachine field is the only state the handlers share:
 * null means stopped, and the button, timer, Shown and FormClosing handlers all check it before
 * use. A 500 ms timer polls the running downloader for its last search text and file names.
 * Setting the static command_autoStart flag before the window is shown makes Shown press Start
 * once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace seltanex
{
    public partial class form_main : Form
    {
        public static bool command_autoStart;
        private downloader downloadMachine;

        public form_main()
        {
            InitializeComponent();
        }

        //Start or stop the downloader.
        private void button_start_Click(object sender, EventArgs e)
        {
            if (downloadMachine != null)
            {
                downloadMachine.die();
                downloadMachine = null;
                button_start.Text = "Start";
                return;
            }
            // Splitting on commas and spaces with empty entries dropped turns "jpg, png,,gif" into
            // jpg, png and gif; an empty box gives an empty list.
            var extensions = new List<String>(text_extensions.Text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            downloadMachine = new downloader((int)numeric_width.Value, (int)numeric_height.Value, extensions);
            // On a false return the new downloader is stopped and dropped, so the field stays null
            // and the button keeps saying Start.
            if (!downloadMachine.change_save_path(text_path.Text))
            {
                downloadMachine.die();
                downloadMachine = null;
                MessageBox.Show("Nie mogę utworzyć folderu " + text_path.Text, "Błędny folder", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            button_start.Text = "Stop";
        }

        //Show the last search and the files kept.
        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            if (downloadMachine == null)
            {
                return;
            }
            label_last_search.Text = downloadMachine.get_last_search();
            // Whatever the call returns is appended on every tick; the list is never cleared.
            list_downloaded.Items.AddRange(downloadMachine.get_downloaded_filenames());
        }

        private void form_main_Shown(object sender, EventArgs e)
        {
            if (command_autoStart)
            {
                // Autostart goes through the click handler, so a bad folder still shows the error
                // box.
                button_start_Click(sender, e);
            }
        }

        private void form_main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (downloadMachine != null)
            {
                downloadMachine.die();
            }
        }
    }
}

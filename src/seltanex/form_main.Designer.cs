namespace seltanex
{
    partial class form_main
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_width = new System.Windows.Forms.Label();
            this.numeric_width = new System.Windows.Forms.NumericUpDown();
            this.label_height = new System.Windows.Forms.Label();
            this.numeric_height = new System.Windows.Forms.NumericUpDown();
            this.label_extensions = new System.Windows.Forms.Label();
            this.text_extensions = new System.Windows.Forms.TextBox();
            this.label_path = new System.Windows.Forms.Label();
            this.text_path = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.label_last_search = new System.Windows.Forms.Label();
            this.list_downloaded = new System.Windows.Forms.ListBox();
            this.timer_refresh = new System.Windows.Forms.Timer(this.components);
            // 
            // label_width
            // 
            this.label_width.Location = new System.Drawing.Point(12, 15);
            this.label_width.Size = new System.Drawing.Size(110, 20);
            this.label_width.Text = "Min. szerokość:";
            // 
            // numeric_width
            // 
            this.numeric_width.Location = new System.Drawing.Point(130, 12);
            this.numeric_width.Maximum = 10000;
            this.numeric_width.Value = 200;
            // 
            // label_height
            // 
            this.label_height.Location = new System.Drawing.Point(12, 41);
            this.label_height.Size = new System.Drawing.Size(110, 20);
            this.label_height.Text = "Min. wysokość:";
            // 
            // numeric_height
            // 
            this.numeric_height.Location = new System.Drawing.Point(130, 38);
            this.numeric_height.Maximum = 10000;
            this.numeric_height.Value = 200;
            // 
            // label_extensions
            // 
            this.label_extensions.Location = new System.Drawing.Point(12, 67);
            this.label_extensions.Size = new System.Drawing.Size(110, 20);
            this.label_extensions.Text = "Rozszerzenia:";
            // 
            // text_extensions
            // 
            this.text_extensions.Location = new System.Drawing.Point(130, 64);
            this.text_extensions.Size = new System.Drawing.Size(140, 20);
            this.text_extensions.Text = "jpg,png,gif";
            // 
            // label_path
            // 
            this.label_path.Location = new System.Drawing.Point(12, 93);
            this.label_path.Size = new System.Drawing.Size(110, 20);
            this.label_path.Text = "Folder:";
            // 
            // text_path
            // 
            this.text_path.Location = new System.Drawing.Point(130, 90);
            this.text_path.Size = new System.Drawing.Size(140, 20);
            this.text_path.Text = "imgs/";
            // 
            // button_start
            // 
            this.button_start.Location = new System.Drawing.Point(12, 116);
            this.button_start.Size = new System.Drawing.Size(258, 25);
            this.button_start.Text = "Start";
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // label_last_search
            // 
            this.label_last_search.Location = new System.Drawing.Point(12, 147);
            this.label_last_search.Size = new System.Drawing.Size(258, 20);
            // 
            // list_downloaded
            // 
            this.list_downloaded.Location = new System.Drawing.Point(12, 170);
            this.list_downloaded.Size = new System.Drawing.Size(258, 160);
            // 
            // timer_refresh
            // 
            this.timer_refresh.Enabled = true;
            this.timer_refresh.Interval = 500;
            this.timer_refresh.Tick += new System.EventHandler(this.timer_refresh_Tick);
            // 
            // form_main
            // 
            this.ClientSize = new System.Drawing.Size(282, 342);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label_width, this.numeric_width, this.label_height, this.numeric_height, this.label_extensions, this.text_extensions, this.label_path, this.text_path, this.button_start, this.label_last_search, this.list_downloaded });
            this.Text = "seltanex";
            this.Shown += new System.EventHandler(this.form_main_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.form_main_FormClosing);
        }

        private System.Windows.Forms.Label label_width;
        private System.Windows.Forms.NumericUpDown numeric_width;
        private System.Windows.Forms.Label label_height;
        private System.Windows.Forms.NumericUpDown numeric_height;
        private System.Windows.Forms.Label label_extensions;
        private System.Windows.Forms.TextBox text_extensions;
        private System.Windows.Forms.Label label_path;
        private System.Windows.Forms.TextBox text_path;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label_last_search;
        private System.Windows.Forms.ListBox list_downloaded;
        private System.Windows.Forms.Timer timer_refresh;
    }
}

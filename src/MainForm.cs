using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using MonitorBright.Properties;

namespace MonitorBright
{
    /// <summary>
    /// Main form
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// WS_EX_TRANSPARENT extended style of window
        /// </summary>
        private const int WS_EX_TRANSPARENT = 0x00000020;

        private NotifyIcon notifyIcon1;
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripTextBox txtOpacity;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem colorToolStripMenuItem;

        /// <summary>
        /// Creates MainForm instance
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Opacity = Settings.Default.Opacity;
            BackColor = Settings.Default.Color;
            Icon = notifyIcon1.Icon = Resources.Icon;   
        }

        /// <summary>
        /// Override CreateParams
        /// </summary>
        protected override CreateParams CreateParams
        {
            // Add WS_EX_TRANSPARENT window style which causes window always transparent
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
            get
            {
                CreateParams cp = base.CreateParams;
                // Windows Forms makes the window layered when Opacity is below 1. Adding
                // WS_EX_TRANSPARENT sends mouse clicks through to the windows underneath, so the
                // desktop stays usable.
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }

        #region Event handlers
        /// <summary />
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            txtOpacity.Text = (Opacity * 100).ToString() + '%';

            // The item previews the layer colour. Text colour is picked by comparing the RGB sum
            // with 382, about half of 765 (3×255). For example, (200,200,0) sums to 400 and gets
            // black text.
            colorToolStripMenuItem.BackColor = BackColor;

            // If the color is light, use black text color
            if(BackColor.R + BackColor.G + BackColor.B > 382)
                colorToolStripMenuItem.ForeColor = Color.Black;
            else
                colorToolStripMenuItem.ForeColor = Color.White;
        }

        /// <summary />
        private void txtOpacity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                string val = txtOpacity.Text;
                // Only a trailing "%" triggers this, but Replace strips every "%", so "50%"
                // becomes "50". TryParse uses the current culture's decimal separator.
                if (val.EndsWith("%"))
                    val = val.Replace("%", "");

                double i_val;
                if (double.TryParse(val.Trim(), out i_val))
                {
                    // 100 is out of range too: at Opacity 1 Windows Forms drops the layered style,
                    // and the layer would hide the desktop. The setting is saved only after this
                    // check passes.
                    if(i_val < 0 || i_val >= 100)
                    {
                        MessageBox.Show("Value out of range (0..100)");
                        return;
                    }

                    // compute opacity
                    double o_val = i_val / 100d;

                    // set form opacity
                    Opacity = o_val;

                    // save settings
                    Settings.Default.Opacity = o_val;
                    Settings.Default.Save();
                }
                else
                    MessageBox.Show("Invalid number");
            }
        }

        /// <summary />
        private void txtOpacity_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Mono hands keys to the open menu first, which takes Return as a click
            if (e.KeyCode == Keys.Return)
                e.IsInputKey = true;
        }

        /// <summary />
        private void colorToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    BackColor = dlg.Color;

                    // save settings
                    Settings.Default.Color = dlg.Color;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary />
        private void closeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // With no border, no taskbar button and clicks passing through, this tray item is how
            // the user closes the layer.
            Close();
        }

        /// <summary />
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Hiding the icon before closing keeps it from staying in the notification area.
            notifyIcon1.Visible = false;
        }

        /// <summary />
        private void MainForm_Load(object sender, EventArgs e)
        {
            notifyIcon1.Visible = true;
        }

        // Rerun the GC after the Form is shown to collect objects unreachable 
        // by previously activated form(s) which are closed (and destoyed) before this form. This action 
        // reduces the number of surviving generation 1 objects for memory efficiency.
        /// <summary />
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // The second Collect reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            notifyIcon1 = new NotifyIcon(components);
            contextMenuStrip1 = new ContextMenuStrip(components);
            txtOpacity = new ToolStripTextBox();
            toolStripSeparator1 = new ToolStripSeparator();
            closeToolStripMenuItem = new ToolStripMenuItem();
            colorToolStripMenuItem = new ToolStripMenuItem();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // notifyIcon1
            // 
            notifyIcon1.ContextMenuStrip = contextMenuStrip1;
            notifyIcon1.Text = "Opacity";
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            colorToolStripMenuItem,
            txtOpacity,
            toolStripSeparator1,
            closeToolStripMenuItem});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(161, 99);
            contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(contextMenuStrip1_Opening);
            contextMenuStrip1.PreviewKeyDown += new PreviewKeyDownEventHandler(txtOpacity_PreviewKeyDown);
            // 
            // txtOpacity
            // 
            txtOpacity.Name = "txtOpacity";
            txtOpacity.Size = new Size(100, 21);
            txtOpacity.ToolTipText = "0..100% Press Enter to confirm";
            txtOpacity.KeyDown += new KeyEventHandler(txtOpacity_KeyDown);
            txtOpacity.TextBox.PreviewKeyDown += new PreviewKeyDownEventHandler(txtOpacity_PreviewKeyDown);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(157, 6);
            // 
            // closeToolStripMenuItem
            // 
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            closeToolStripMenuItem.Size = new Size(160, 22);
            closeToolStripMenuItem.Text = "Close";
            closeToolStripMenuItem.Click += new EventHandler(closeToolStripMenuItem_Click);
            // 
            // colorToolStripMenuItem
            // 
            colorToolStripMenuItem.Name = "colorToolStripMenuItem";
            colorToolStripMenuItem.Size = new Size(160, 22);
            colorToolStripMenuItem.Text = "Color";
            colorToolStripMenuItem.Click += new EventHandler(colorToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            ClientSize = new System.Drawing.Size(292, 271);
            // Sets the form to its full screen size covering whole desktop and hiding the window borders
            FormBorderStyle = FormBorderStyle.None;
            Name = "MainForm";
            ShowInTaskbar = false;
            Text = "Monitor Brightness Hack";
            TopMost = true;
            WindowState = FormWindowState.Maximized;
            Shown += new EventHandler(MainForm_Shown);
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            Load += new EventHandler(MainForm_Load);
            contextMenuStrip1.ResumeLayout(false);
            contextMenuStrip1.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}

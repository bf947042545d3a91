/*
 * Tests MainForm from outside by reaching its private fields and protected event methods through
 * reflection, so keys, menu openings and clicks can be raised without a real user. Each test gets
 * a new form, built after the shared Settings.Default were set to 0.25 opacity and navy, and
 * Dispose puts back and saves the values read before, so values saved by one test don't leak into
 * the next run. Modal message boxes and the colour dialog block the test thread, so a timer clicks
 * their OK button while the blocking action runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MonitorBright;
using MonitorBright.Properties;
using Xunit;

public class MainFormTests : IDisposable
{
    private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the values from before the
    /// test changed them.
    /// </summary>
    private readonly double savedOpacity = Settings.Default.Opacity;
    private readonly Color savedColor = Settings.Default.Color;
    private readonly MainForm form;

    public MainFormTests()
    {
        Settings.Default.Opacity = 0.25;
        Settings.Default.Color = Color.Navy;
        // Built after the settings change so the form starts with 0.25 and navy.
        form = new MainForm();
    }

    public void Dispose()
    {
        form.Dispose();
        Settings.Default.Opacity = savedOpacity;
        Settings.Default.Color = savedColor;
        // Several tests save their changed values, so the restored ones must be saved again to
        // undo that.
        Settings.Default.Save();
    }

    private T Field<T>(string name)
    {
        return (T)typeof(MainForm).GetField(name, Hidden).GetValue(form);
    }

    private static void Raise(object target, Type type, string method, EventArgs e)
    {
        // The type names the class that declares the method, such as Control for OnKeyDown, and
        // the event fires without any window message.
        type.GetMethod(method, Hidden).Invoke(target, new object[] { e });
    }

    private void TypeInBox(string text)
    {
        ToolStripTextBox box = Field<ToolStripTextBox>("txtOpacity");
        box.Text = text;
        // Raising Return on the inner TextBox is what a user pressing Enter in the menu box does.
        Raise(box.TextBox, typeof(Control), "OnKeyDown", new KeyEventArgs(Keys.Return));
    }

    /// <summary>Clicks OK in each modal box that opens while the action runs; returns how many.</summary>
    private static int ClickOkInBoxes(Action action)
    {
        int boxes = 0;
        // This timer ticks through the message loop, which the modal box's own loop keeps pumping
        // while the action blocks, so the tick can find and close the box.
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                    foreach (Control control in open.Controls)
                        if (!(open is MainForm) && control is Button && control.Text == "OK")
                        {
                            boxes++;
                            ((Button)control).PerformClick();
                            // One click per tick: clicking closes a form, so the loops over
                            // Application.OpenForms stop there.
                            return;
                        }
            };
            timer.Start();
            action();
        }
        return boxes;
    }

    [Fact]
    public void StartAppliesSavedSettingsAndShowsTrayIcon()
    {
        Assert.Equal(0.25, form.Opacity, 2);
        Assert.Equal(Color.Navy, form.BackColor);
        Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
        Assert.Equal(FormWindowState.Maximized, form.WindowState);
        Assert.True(form.TopMost);
        Assert.False(form.ShowInTaskbar);
        CreateParams created = (CreateParams)typeof(MainForm).GetProperty("CreateParams", Hidden).GetValue(form);
        Assert.Equal(0x20, created.ExStyle & 0x20);

        form.Show();
        Assert.True(Field<NotifyIcon>("notifyIcon1").Visible);
        Assert.NotNull(form.Icon);
        Assert.Same(form.Icon, Field<NotifyIcon>("notifyIcon1").Icon);
    }

    [Fact]
    public void MenuShowsOpacityAndPreviewsColor()
    {
        ContextMenuStrip menu = Field<ContextMenuStrip>("contextMenuStrip1");
        ToolStripMenuItem colorItem = Field<ToolStripMenuItem>("colorToolStripMenuItem");

        form.BackColor = Color.FromArgb(200, 200, 0);
        // Opening the menu refreshes it: 0.25 shows as "25%", and the colour item previews the
        // back colour; 200 + 200 + 0 = 400 is above half of 765, so the text is black.
        Raise(menu, typeof(ToolStripDropDown), "OnOpening", new CancelEventArgs());
        Assert.Equal("25%", Field<ToolStripTextBox>("txtOpacity").Text);
        Assert.Equal(form.BackColor, colorItem.BackColor);
        Assert.Equal(Color.Black, colorItem.ForeColor);

        // 127 + 127 + 128 = 382 is not above half: dark
        form.BackColor = Color.FromArgb(127, 127, 128);
        Raise(menu, typeof(ToolStripDropDown), "OnOpening", new CancelEventArgs());
        Assert.Equal(Color.White, colorItem.ForeColor);
    }

    [Fact]
    public void ReturnInOpacityBoxSetsAndSavesOpacity()
    {
        // Return must be an input key for the menu and the box, or Mono's menu takes it as a click
        foreach (Control control in new Control[] { Field<ContextMenuStrip>("contextMenuStrip1"), Field<ToolStripTextBox>("txtOpacity").TextBox })
        {
            PreviewKeyDownEventArgs preview = new PreviewKeyDownEventArgs(Keys.Return);
            Raise(control, typeof(Control), "OnPreviewKeyDown", preview);
            Assert.True(preview.IsInputKey);
        }

        // "30%" becomes 0.3; Reload rereads the store, so the check proves the value was saved and
        // not only kept in memory.
        TypeInBox("30%");
        Assert.Equal(0.3, form.Opacity, 2);
        Settings.Default.Reload();
        Assert.Equal(0.3, Settings.Default.Opacity);
    }

    [Fact]
    public void WrongOpacityShowsMessageAndChangesNothing()
    {
        // Text that is no number, a value above 100, and 100 itself are each refused with exactly
        // one box, leaving 0.25 in the form and in the settings.
        foreach (string text in new[] { "abc", "150", "100" })
        {
            Assert.Equal(1, ClickOkInBoxes(() => TypeInBox(text)));
            Assert.Equal(0.25, form.Opacity, 2);
            Assert.Equal(0.25, Settings.Default.Opacity);
        }
    }

    [Fact]
    public void ColorDialogOkPaintsAndSavesColor()
    {
        // the layer is navy, and so is the saved colour; the dialog opens on black
        Settings.Default.Save();
        Assert.Equal(1, ClickOkInBoxes(() => Field<ToolStripMenuItem>("colorToolStripMenuItem").PerformClick()));
        // ToArgb compares the colour values alone, since the named Black and a colour from the
        // dialog need not be equal as Color values.
        Assert.Equal(Color.Black.ToArgb(), form.BackColor.ToArgb());
        Settings.Default.Reload();
        Assert.Equal(Color.Black.ToArgb(), Settings.Default.Color.ToArgb());
    }

    [Fact]
    public void CloseHidesTrayIconAndClosesForm()
    {
        form.Show();
        Field<ToolStripMenuItem>("closeToolStripMenuItem").PerformClick();
        Assert.False(Field<NotifyIcon>("notifyIcon1").Visible);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void ColorNeverPickedStaysDefaultAfterRestart()
    {
        // a fresh start, with no saved settings, in settings that find their store anew
        string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        string fresh = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // The test relies on the settings store following this variable, so the new folder holds
        // no saved settings.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", fresh);
        try
        {
            Settings first = new Settings();
            Assert.Equal(Color.Black, first.Color);
            first.Opacity = 0.4;
            first.Save();

            Settings restarted = new Settings();
            Assert.Equal(0.4, restarted.Opacity);
            // A colour that was never set must read back as Black, not as an empty colour, after a
            // save and a new load.
            Assert.Equal(Color.Black, restarted.Color);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Directory.Delete(fresh, true);
        }
    }
}

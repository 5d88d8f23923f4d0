/*
 * Tests the Connect dialog by driving its child controls, which are looked up by name. Open shows
 * the dialog and Find fetches a control from it. BoxShownBy catches and closes the message box
 * that a blocking action shows. PressKey raises key events without a real keyboard. Each test
 * disposes its dialog through a using block.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using LanvaTra;
using Xunit;

public class ConnectTests
{
    // Shows the dialog as a caller does, so its Load handler fills the port list.
    static Connect Open()
    {
        Connect dialog = new Connect();
        dialog.Show();
        // One pass over the pending messages lets work queued by Show run before the caller reads
        // any control.
        Application.DoEvents();
        return dialog;
    }

    static T Find<T>(Connect dialog, string name) where T : Control
    {
        // Controls[name] searches only direct children. A missing name yields null, which the cast
        // passes through.
        return (T)dialog.Controls[name];
    }

    // Runs the action and returns the title of the message box it showed, closing that box, or
    // null when none was shown.
    static string BoxShownBy(Action action)
    {
        string title = null;
        // A modal box blocks action() inside the box's own message loop. That loop still
        // dispatches this timer's ticks, so the handler can close the box and let action() return.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form box = null;
            // Any open form that is not a Connect counts as the box. If there are several, the
            // last one listed wins.
            foreach (Form form in Application.OpenForms)
                if (!(form is Connect)) box = form;
            // With no box yet the timer keeps ticking. If action shows none, the timer is disposed
            // once action returns and title stays null.
            if (box == null) return;
            // Stopping before Close keeps a later tick from taking some other form as the box.
            timer.Stop();
            title = box.Text;
            box.Close();
        };
        timer.Start();
        action();
        timer.Dispose();
        return title;
    }

    static void PressKey(TextBox box, Keys key)
    {
        // OnKeyDown is protected, so reflection raises KeyDown as a real key press would, without
        // focus or a message loop.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(box, new object[] { new KeyEventArgs(key) });
    }

    [Fact]
    public void LoadFillsTheFallbackPortListWithTheFirstSelected()
    {
        using (Connect dialog = Open())
        {
            ComboBox ports = Find<ComboBox>(dialog, "SerialComPortCBox");
            // Index i holds COM(i+1), so index 254 is COM255.
            Assert.Equal(255, ports.Items.Count);
            Assert.Equal("COM1", ports.Items[0]);
            Assert.Equal("COM255", ports.Items[254]);
            Assert.Equal(0, ports.SelectedIndex);
            Assert.Equal("COM1", ports.Text);
        }
    }

    [Fact]
    public void ChoosingAPortFocusesThePassword()
    {
        using (Connect dialog = Open())
        {
            TextBox id = Find<TextBox>(dialog, "SerialLoginIDTBox");
            id.Focus();
            Assert.True(id.Focused);
            Find<ComboBox>(dialog, "SerialComPortCBox").SelectedIndex = 4;
            Assert.True(Find<TextBox>(dialog, "SerialLoginPWTBox").Focused);
        }
    }

    [Fact]
    public void LoginBoxesRejectCommasAndTextOver16Characters()
    {
        using (Connect dialog = Open())
        {
            foreach (string name in new[] { "SerialLoginIDTBox", "SerialLoginPWTBox" })
            {
                TextBox box = Find<TextBox>(dialog, name);

                Assert.Equal("ERROR", BoxShownBy(() => box.Text = "ab,cd"));
                Assert.Equal("", box.Text);

                // Seventeen characters is one over the limit. Sixteen, at the next check, is kept
                // with no box shown.
                Assert.Equal("ERROR", BoxShownBy(() => box.Text = new string('x', 17)));
                Assert.Equal("", box.Text);

                Assert.Null(BoxShownBy(() => box.Text = new string('y', 16)));
                Assert.Equal(new string('y', 16), box.Text);
            }
        }
    }

    [Fact]
    public void EnteringALoginBoxSelectsItsText()
    {
        using (Connect dialog = Open())
        {
            TextBox id = Find<TextBox>(dialog, "SerialLoginIDTBox");
            Assert.Equal("cs428", id.Text);
            // Mono selects the text on a box's first focus by itself, so this checks a second one.
            id.Focus();
            Find<TextBox>(dialog, "SerialLoginPWTBox").Focus();
            id.Select(5, 0);
            id.Focus();
            // "cs428" has five characters, and the caret was left at its end with nothing
            // selected. A length of 5 therefore means entering selected the whole text.
            Assert.Equal(5, id.SelectionLength);
        }
    }

    [Fact]
    public void ShowUnmasksAndHidesThePassword()
    {
        using (Connect dialog = Open())
        {
            TextBox password = Find<TextBox>(dialog, "SerialLoginPWTBox");
            CheckBox show = Find<CheckBox>(dialog, "SerialLoginPWChkBox");
            Assert.True(password.UseSystemPasswordChar);
            show.Checked = true;
            Assert.False(password.UseSystemPasswordChar);
            show.Checked = false;
            Assert.True(password.UseSystemPasswordChar);
        }
    }

    [Fact]
    public void ConnectButtonAndEnterInEitherLoginBoxGiveOK()
    {
        using (Connect dialog = Open())
        {
            Find<Button>(dialog, "SerialConnectBtn").PerformClick();
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
        }
        // Each box gets a fresh dialog, so DialogResult starts at None and only that box's Enter
        // can set OK.
        foreach (string name in new[] { "SerialLoginIDTBox", "SerialLoginPWTBox" })
        {
            using (Connect dialog = Open())
            {
                TextBox box = Find<TextBox>(dialog, name);
                PressKey(box, Keys.A);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                PressKey(box, Keys.Enter);
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }
        }
    }

    [Fact]
    public void PassValueGivesPortSettingsAndLogin()
    {
        using (Connect dialog = Open())
        {
            ComboBox ports = Find<ComboBox>(dialog, "SerialComPortCBox");
            ports.SelectedIndex = 2;
            Find<TextBox>(dialog, "SerialLoginIDTBox").Text = "admin";
            Find<TextBox>(dialog, "SerialLoginPWTBox").Text = "secret";
            // Index 2 is COM3. The login ID and password come last.
            Assert.Equal(new[] { "COM3", "115200", "8", "None", "One", "0", "admin", "secret" }, dialog.PassValue);

            // An entry labelled with its device caption is cut back to the port name.
            ports.DataSource = new[] { "COM7", "COM12: USB Serial Port (COM12)" };
            ports.SelectedIndex = 1;
            Assert.Equal("COM12", dialog.PassValue[0]);
        }
    }
}

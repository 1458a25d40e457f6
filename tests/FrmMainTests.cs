/*
 * Runs the real main window with the movie named in the test config and checks how the window
 * reacts to full-screen requests. It also checks which mouse messages its message filter swallows.
 */
using System;
using System.Windows.Forms;
using AxShockwaveFlashObjects;
using Xunit;
using static TrialFlashPlayer.Tests.Movie;

namespace TrialFlashPlayer.Tests
{
    public class FrmMainTests
    {
        [Fact]
        public void TheSampleMovieSwitchesToFullScreen()
        {
            using (frmMain form = new frmMain())
            {
                // Read while the window is not yet shown: past that Mono asks the window manager, which bare Xvfb lacks.
                FormWindowState requested = FormWindowState.Normal;
                // Show raises Load, and the form's own Load handler runs first and plays the
                // movie. This handler therefore sees the state the full-screen request set.
                form.Load += (sender, e) => requested = form.WindowState;
                string output = Capture(form.Show);
                Assert.Equal("Sample Movie", form.Text);
                // The movie asked for full screen, so the form reported fullScreenChanged(true)
                // back through CallFunction.
                Assert.Contains("call: " + Invoke("fullScreenChanged", "<true/>"), output);
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                Assert.Equal(FormWindowState.Maximized, requested);

                AxShockwaveFlash control = (AxShockwaveFlash)form.Controls[0];
                // A string value gets false and leaves the window unchanged; false is accepted and
                // restores the sizable border.
                Assert.Equal(new[] { "<false/>", "<true/>" }, Play(control, Invoke("fullScreen", "<string>yes</string>"), Invoke("fullScreen", "<false/>")));
                Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
            }
        }

        [Fact]
        public void TheWindowStopsOnlyTheRightButton()
        {
            using (frmMain form = new frmMain())
            {
                Capture(form.Show);
                // FilterMessage returns true when a filter swallows the message, and every message
                // here except 0x0201 must be swallowed.
                foreach (int msg in new[] { 0x0204, 0x0205, 0x0206, 0x0201 })
                {
                    Message message = Message.Create(form.Handle, msg, IntPtr.Zero, IntPtr.Zero);
                    Assert.Equal(msg != 0x0201, Application.FilterMessage(ref message));
                }
            }
        }
    }
}

/*
 * At load the main window reads the product settings from the application config and starts the
 * trial Licence for the movie. It then wires the API to the Flash control and loads the movie
 * last. The order matters: the movie's calls reach the API once Movie is set, so the API and its
 * full-screen handler must exist before that. Full-screen requests are applied to the window's
 * border and state and then reported back to the movie.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using FlashPlayerCommons;

namespace TrialFlashPlayer
{
    public partial class frmMain : Form
    {
        private API api;

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            FlashProductInfo info = new FlashProductInfo();
            info.GUID = ConfigurationManager.AppSettings["ProductGUID"];
            // new Guid throws on a missing or malformed setting, and int.Parse does the same for
            // the trial numbers, so a bad config stops the load here.
            info.SubGUID = new Guid(ConfigurationManager.AppSettings["ProductSubGUID"]);
            info.Name = ConfigurationManager.AppSettings["ProductName"];
            info.Version = ConfigurationManager.AppSettings["ProductVersion"];
            info.Period = int.Parse(ConfigurationManager.AppSettings["TrialPeriod"]);
            info.RunCount = int.Parse(ConfigurationManager.AppSettings["TrialRunCount"]);

            // The movie path is resolved against the application's folder, not the current
            // directory.
            string movie = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["Movie"]);
            Licence licence = new Licence(movie);
            licence.init(info);
            api = new API(flashPlayer, licence);
            api.FullScreen += new FullScreenEventHandler(api_FullScreen);
            Application.AddMessageFilter(new RightButtonDisabler());
            Text = info.Name;
            flashPlayer.Movie = movie;
        }

        private bool api_FullScreen(object sender, FullScreenEventArg e)
        {
            // Without a usable full-screen flag the window is left as it is and false goes back to
            // the caller.
            if (!e.HasFullScreen)
            {
                return false;
            }
            FormBorderStyle = e.FullScreen ? FormBorderStyle.None : FormBorderStyle.Sizable;
            WindowState = e.FullScreen ? FormWindowState.Maximized : FormWindowState.Normal;
            // The movie is told the new state only after the window has changed.
            api.CallFullScreenChanged(e.FullScreen);
            return true;
        }
    }
}

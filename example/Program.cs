/*
 * Fills the shared CQuadEnvironment._item settings from the command line and builds a 640x480
 * canvas in a window. It then drives the plug-in through init, design data, project data, run and
 * show in that order before the message loop starts, and closing the window clears and halts it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using hs_client_framework;
using hs_client_quad_camarchiv;

namespace hs_client_quad_camarchiv_example
{
    // Does the host client's part: sets the environment, gives the plug-in its design and project
    // data and a display, shows it, and lets it go when the window closes.
    static class Program
    {
        /// <summary>
        /// WPF needs a single-threaded apartment for its windows.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            CQuadEnvironment._item.archivPath = (args.Length > 0) ? args[0] : Path.Combine(baseDir, "archiv");
            // A second argument that is not an integer makes int.Parse throw; without a second
            // argument the mode is 2, which the environment marks as fit.
            CQuadEnvironment._item.scaleCamera = (args.Length > 1) ? int.Parse(args[1]) : 2;
            CQuadEnvironment._item.scaleWidth = 1;
            CQuadEnvironment._item.scaleHeight = 1;

            Application app = new Application();
            Canvas display = new Canvas();
            display.Width = 640;
            display.Height = 480;
            display.Background = Brushes.LightGray;
            Window window = new Window();
            window.Title = "Camera archive";
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Content = display;

            IQuadContent content = new CQuadCamArch();
            content.init(1, "Camera archive");
            // Both XML files are read from the executable's folder, so a missing one throws before
            // any window shows.
            content.onDesignData(File.ReadAllBytes(Path.Combine(baseDir, "design.xml")));
            content.onProjectData(File.ReadAllBytes(Path.Combine(baseDir, "project.xml")));
            content.run(display);
            content.show(0);
            window.Closed += delegate
            {
                content.clear();
                content.onHaltPlugin();
            };
            app.Run(window);
        }
    }
}

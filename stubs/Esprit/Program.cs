// Plain stand-in of the CAM host: loads the add-in onto its toolbar, then plays the user's
// arguments in order: "open FILE", "click CAPTION", "remove CAPTION".
namespace EspritHost
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            HostApplication application = new HostApplication();
            HostToolBar toolBar = application.ToolBars[1];
            application.Connect();
            Console.WriteLine("Toolbar '{0}': {1}", toolBar.Name, string.Join(", ", toolBar.Buttons.ConvertAll(button => button.Name)));

            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "open" && value != null)
                {
                    application.Open(value, null);
                }
                else if (args[i] == "click" && value != null)
                {
                    Click(toolBar, application.AddIn, value);
                }
                else if (args[i] == "remove" && value != null)
                {
                    toolBar.Buttons.RemoveAll(button => button.Name == value);
                }
                else
                {
                    Console.Error.WriteLine("usage: Esprit.exe [open FILE | click CAPTION | remove CAPTION]...");
                    return 1;
                }
            }

            HostDocument document = application.Document;
            Console.WriteLine(document == null ? "No document." : string.Format("Document '{0}':\n{1}", document.FileName, document.Model));
            application.Disconnect();
            Console.WriteLine("Disconnected.");
            return 0;
        }

        /// <summary>
        /// Fires the button's command when the add-in reports it enabled, then waits, as the UI
        /// does, until the buttons are enabled again.
        /// </summary>
        private static void Click(HostToolBar toolBar, HostAddIn addIn, string caption)
        {
            HostButton button = toolBar.Buttons.Find(b => b.Name == caption);
            if (button == null || !addIn.IsEnabled(addIn.Cookie, button.UserId))
            {
                Console.WriteLine("Button '{0}' is {1}.", caption, button == null ? "not on the toolbar" : "greyed");
                return;
            }

            addIn.Command(addIn.Cookie, button.UserId);
            // Give background work a moment to start, then wait until the buttons are enabled again.
            bool greyed = false;
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                if (!toolBar.Buttons.TrueForAll(b => addIn.IsEnabled(addIn.Cookie, b.UserId)))
                {
                    greyed = true;
                }
                else if (greyed || watch.Elapsed > TimeSpan.FromMilliseconds(500))
                {
                    break;
                }

                Thread.Sleep(20);
            }

            if (greyed)
            {
                Console.WriteLine("Buttons were greyed until '{0}' finished.", caption);
            }
        }
    }
}

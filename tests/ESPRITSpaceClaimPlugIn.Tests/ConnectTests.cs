namespace ESPRITSpaceClaimPlugIn.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using EspritHost;
    using SpaceClaimAddInBridge;
    using SpaceClaimPlugInBase;
    using Xunit;

    /// <summary>
    /// Each test connects the add-in to the host stand-in, with a fresh modeller session folder,
    /// and presses buttons through the add-in object's events as the host does.
    /// </summary>
    public class ConnectTests : IDisposable
    {
        /// <summary>
        /// These UserIds are what Click passes to the add-in's OnCommand handler through
        /// HostAddIn.Command.
        /// </summary>
        private const int ImportId = 1, ExportId = 2, ImportReferenceFileId = 3;

        /// <summary>
        /// Each test instance gets its own folder, and Dispose deletes it recursively, session
        /// included.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "connect-tests-" + Guid.NewGuid().ToString("N"));

        private readonly string session;

        /// <summary>
        /// A unique design name keeps this test's files apart from others in the shared temp
        /// folder, where the bridge writes its exports and saved copies.
        /// </summary>
        private readonly string design = "design-" + Guid.NewGuid().ToString("N");

        private readonly HostApplication application = new HostApplication();

        /// <summary>
        /// This count grows each time the timer closes a form and is never reset, so later asserts
        /// compare against the running total for the test.
        /// </summary>
        private int messageBoxes;

        public ConnectTests()
        {
            this.session = Path.Combine(this.folder, "session");
            Directory.CreateDirectory(this.session);
            Environment.SetEnvironmentVariable("SPACECLAIM_SESSION", this.session);
            this.application.Connect();
        }

        /// <summary>
        /// The host's collection is 1-based, so index 1 is the toolbar the HostApplication
        /// constructor adds.
        /// </summary>
        private HostToolBar ToolBar => this.application.ToolBars[1];

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ConnectAddsTheThreeButtons()
        {
            Assert.Equal(new[] { "Import", "Export", "Import From SpaceClaim" }, this.ToolBar.Buttons.Select(b => b.Name));
            Assert.All(this.ToolBar.Buttons, b => Assert.Equal(3, b.Style));
        }

        [Fact]
        public void ImportOpensOrMergesTheSessionDesign()
        {
            // With no document open, Import leaves a document with an empty FileName whose model
            // is the design's text, and no exported .x_b copy of the design is left in the temp
            // folder.
            File.WriteAllText(Path.Combine(this.session, this.design + ".step"), "design\n");
            this.Click(ImportId);
            Assert.Equal("design\n", this.application.Document.Model);
            Assert.Equal(string.Empty, this.application.Document.FileName);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), this.design + ".x_b")));

            // With a document open, the design is merged after the existing model and the FileName
            // stays the same.
            string saved = this.WriteFile("base.txt", "base\n");
            this.application.Open(saved);
            this.Click(ImportId);
            Assert.Equal("base\ndesign\n", this.application.Document.Model);
            Assert.Equal(saved, this.application.Document.FileName);
        }

        [Fact]
        public void ExportPutsTheDocumentIntoTheSession()
        {
            Assert.Equal("bracket\n", this.ExportBracket("bracket.x_b"));
        }

        [Fact]
        public void ExportUsesTheFormatOfTheBridgeConfigFile()
        {
            // The bridge's domain reads this config file, so TryGetFormat returns step and the
            // export lands as bracket.step instead of the bracket.x_b of the previous test. The
            // finally block deletes it so other tests keep the default.
            string config = typeof(AddInBridge).Assembly.Location + ".config";
            File.WriteAllText(config, "<configuration><appSettings><add key=\"ImportToSpaceClaimFormat\" value=\"step\" /></appSettings></configuration>");
            try
            {
                Assert.Equal("bracket\n", this.ExportBracket("bracket.step"));
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Fact]
        public void ImportReferenceFileOpensTheDesignSavedAsModellerDocument()
        {
            // The session file is an .x_b, yet the copy in temp carries the .scdoc extension,
            // because SaveActiveDesign renames the newest session file.
            File.WriteAllText(Path.Combine(this.session, this.design + ".x_b"), "design\n");
            this.Click(ImportReferenceFileId);
            Assert.Equal("design\n", this.application.Document.Model);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), this.design + ".scdoc")));
        }

        [Fact]
        public void ImportWithoutRunningModellerShowsTheAttachError()
        {
            // Without the session folder the attach fails. The test expects one message box, the
            // attach error in the output, and no document.
            Directory.Delete(this.session);
            string output = this.ClosingMessageBoxes(() => this.Click(ImportId));
            Assert.Equal(1, this.messageBoxes);
            Assert.Contains("Failed to attach to SpaceClaim session.", output);
            Assert.Null(this.application.Document);
        }

        [Fact]
        public void BusyGreysTheButtonsAndRefusesCommands()
        {
            HostAddIn addIn = this.application.AddIn;
            // The gatekeeper count is static, so one held here makes Busy true for the add-in as
            // well.
            using (new AddInGateKeeper())
            {
                Assert.False(addIn.IsEnabled(addIn.Cookie, ExportId));
                Assert.Contains("SpaceClaim is busy. Try again in a few minutes.", this.ClosingMessageBoxes(() => this.Click(ImportId)));
                Assert.Equal(1, this.messageBoxes);

                // With a wrong cookie the command is ignored: nothing is written and no further
                // box appears.
                Assert.Empty(this.ClosingMessageBoxes(() => addIn.Command(addIn.Cookie + 1, ImportId)));
                Assert.Equal(1, this.messageBoxes);
            }

            Assert.True(addIn.IsEnabled(addIn.Cookie, ExportId));
        }

        [Fact]
        public void DisconnectKeepsTheRemovedButtonOffTheNextToolbar()
        {
            // The button is removed straight from the list, as a user would remove it. Disconnect
            // must then remove the whole toolbar.
            this.ToolBar.Buttons.RemoveAll(b => b.Name == "Export");
            this.application.Disconnect();
            Assert.Equal(0, this.application.ToolBars.Count);

            HostApplication next = new HostApplication();
            next.Connect();
            try
            {
                Assert.Equal(new[] { "Import", "Import From SpaceClaim" }, next.ToolBars[1].Buttons.Select(b => b.Name));
            }
            finally
            {
                // The button's caption on the toolbar at disconnect restores the setting.
                next.ToolBars[1].AddButton(0, ExportId, "Export", "Export", string.Empty, "Export");
                next.Disconnect();
            }
        }

        private void Click(int userId) => this.application.AddIn.Command(this.application.AddIn.Cookie, userId);

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(this.folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Exports a document opened from bracket.txt and returns the text of the given file in
        /// the session once the export has finished.
        /// </summary>
        private string ExportBracket(string sessionFile)
        {
            this.application.Open(this.WriteFile("bracket.txt", "bracket\n"));
            this.Click(ExportId);
            string path = Path.Combine(this.session, sessionFile);
            Stopwatch watch = Stopwatch.StartNew();
            // The loop waits for both the file and the released gatekeeper, so the export is done
            // before the file is read and before Dispose deletes the folder. After 30 seconds
            // ReadAllText throws if the file is still missing.
            while ((!File.Exists(path) || AddInGateKeeper.Busy) && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(50);
            }

            return File.ReadAllText(path);
        }

        /// <summary>
        /// Runs the action, closing each message box it shows, and returns what it wrote to the
        /// output window and the trace.
        /// </summary>
        private string ClosingMessageBoxes(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            TraceListener listener = new TextWriterTraceListener(output);
            // A Windows Forms timer raises Tick through this thread's message loop, which a modal
            // box keeps running while action blocks.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, args) =>
            {
                // The forms are copied to a list first, because closing one changes OpenForms
                // during the loop.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    this.messageBoxes++;
                    form.Close();
                }
            };
            Console.SetOut(output);
            Trace.Listeners.Add(listener);
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Cleanup runs in finally, so a failing action cannot leave Console redirected or
                // the listener attached for later tests.
                timer.Dispose();
                Trace.Listeners.Remove(listener);
                Console.SetOut(console);
            }

            return output.ToString();
        }
    }
}

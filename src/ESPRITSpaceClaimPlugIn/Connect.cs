namespace ESPRITSpaceClaimPlugIn
{
    using ESPRITSpaceClaimPlugIn.Properties;
    using Extensibility;
    using EspritCommands;
    using Esprit;
    using SpaceClaimPlugInBase;
    using SpaceClaimAddInBridge;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Diagnostics;
    using System.Windows.Forms;
    
    /// <summary>
    /// Implements the Esprit AddIn Interface
    /// </summary>
    public class Connect : IDTExtensibility2
    {
        // Exported File Format
        private const ExportFormat DefaultESPRITToSpaceClaimFormat = ExportFormat.x_b;

        // Imported File Format
        private const ExportFormat DefaultSpaceClaimToESPRITFormat = ExportFormat.x_b;

        // Esprit application.
        private Esprit.Application espritApplication;
        
        // The addin associated with this command.
        private AddIn espritAddIn;

        // This value indicates the command Id that Esprit assigned to our command.
        private int addInCookie;

        // SpaceClaim tool bar
        private Esprit.ToolBar spaceclaimToolBar;

        // This helper class encapsulates common tasks for SpaceClaim plugins.
        private SpaceClaimPlugInBaseHelper plugInHelper;

        // This value identifies the import command in the tool bar.
        private const int importCommandID = 1;

        // This value identifies the export command in the tool bar.
        private const int exportCommandID = 2;

        // This value identifies the import reference file command in the tool bar.
        private const int importReferenceFileCommandID = 3;

        /// <summary>
        /// Runs once per AppDomain before any member is used, so the resolve handler is in place
        /// before the first AddInBridge is created in a new domain. Only a request for exactly the
        /// bridge assembly's full name is answered; every other name returns null so other handlers
        /// or the default probing can act.
        /// </summary>
        static Connect()
        {
            // Since SpaceClaim AddInBridge is in a separate dll, we need to manually handle this dependency
            // We will call the AssemblyResolve event handler and load from the actual location
            // The SpaceClaimAddInBridge dll will be creating a new AppDomain to a message filter, as COM filter is per thread.
            var bridgeAssy = typeof(AddInBridge).Assembly;
            // The handler loads from the path the bridge was already loaded from, because the new
            // domain's probing would not otherwise find the separate dll.
            AppDomain.CurrentDomain.AssemblyResolve +=
                (sender, args) => args.Name == bridgeAssy.FullName ? System.Reflection.Assembly.LoadFrom(bridgeAssy.Location) : null;
        }

        /// <summary>
        /// This method is called by Esprit when the addin is first called.
        /// </summary>
        /// <param name="application">Esprit dual interface</param>
        /// <param name="ConnectMode">Esprit's connection mode</param>
        /// <param name="AddInInst">The AddIn associated with this command</param>
        /// <param name="custom">A SafeArray of VARIANTs. The VARIANTs are defined by the conncet mode</param>
        public void OnConnection(object application, ext_ConnectMode ConnectMode, object AddInInst, ref System.Array custom)
        {
            // These casts throw InvalidCastException if the host passes objects of other types,
            // and then the add-in never subscribes to commands.
            this.espritApplication = (Esprit.Application)application;
            this.espritAddIn = (AddIn)AddInInst;
            // The cookie is kept so that command callbacks from other add-ins sharing these events
            // are ignored.
            this.addInCookie = this.espritAddIn.Cookie;
            this.plugInHelper = new SpaceClaimPlugInBaseHelper(this.espritApplication);

            // get the spaceclaim tool bar
            for (int iToolBar = 0; iToolBar < this.espritApplication.ToolBars.Count; iToolBar++)
            {
                // The host's ToolBars collection is 1-based, so loop index 0 maps to item 1. When
                // several toolbars share the title, the last match wins.
                Esprit.ToolBar toolbar = this.espritApplication.ToolBars[iToolBar + 1];

                if (string.CompareOrdinal(toolbar.Name, Resources.SpaceClaimToolBarTitleText) == 0)
                {
                    this.spaceclaimToolBar = toolbar;
                }
            }
            
            // show the tool bar buttons that the user preferred the last time this was run
            if (this.spaceclaimToolBar != null)
            {
                // Buttons are added only if the saved settings say they were visible at the last
                // disconnect. All three default to True, so a first run shows every button.
                if (Settings.Default.EnableImportButton)
                {
                    ToolBarControl importButton = (ToolBarControl)this.spaceclaimToolBar.AddButton(
                        EspritConstants.swDockWindows.swDockWindowsConstants_LargeIcons | EspritConstants.swDockWindows.swDockWindowsConstants_FullText,
                        importCommandID,
                        Resources.Import,
                        Resources.Import,
                        Resources.ImportTip, 
                        Resources.Import);
                    // The Style is set after AddButton, on the returned control, so the
                    // text-and-icon wrapped look applies to this button only.
                    importButton.Style = EspritConstants.swControlDisplayStyle.swControlDisplayStyle_TextAndIcon | EspritConstants.swControlDisplayStyle.swControlDisplayStyle_Wrapped;
                }
                
                if (Settings.Default.EnableExportButton)
                {
                    ToolBarControl exportButton = (ToolBarControl)this.spaceclaimToolBar.AddButton(
                        EspritConstants.swDockWindows.swDockWindowsConstants_LargeIcons | EspritConstants.swDockWindows.swDockWindowsConstants_FullText,
                        exportCommandID,
                        Resources.Export,
                        Resources.Export,
                        Resources.ExportTip, 
                        Resources.Export);
               
                    exportButton.Style = EspritConstants.swControlDisplayStyle.swControlDisplayStyle_TextAndIcon | EspritConstants.swControlDisplayStyle.swControlDisplayStyle_Wrapped;
                }

                if (Settings.Default.EnableImportReferenceFileButton)
                {
                    ToolBarControl importReferenceFileButton = (ToolBarControl)this.spaceclaimToolBar.AddButton(
                        EspritConstants.swDockWindows.swDockWindowsConstants_LargeIcons | EspritConstants.swDockWindows.swDockWindowsConstants_FullText,
                        importReferenceFileCommandID,
                        Resources.ImportReferenceFile,
                        Resources.ImportReferenceFile,
                        Resources.ImportReferenceFileTip,
                        Resources.ImportReferenceFile);
                    importReferenceFileButton.Style = EspritConstants.swControlDisplayStyle.swControlDisplayStyle_TextAndIcon | EspritConstants.swControlDisplayStyle.swControlDisplayStyle_Wrapped;
                }

                // Runs only when the toolbar was found. Its result is ignored here and the version
                // is checked again on every command.
                this.plugInHelper.CheckSpaceClaimApiVersion();                
            }

            // subscribe to the on commandEvent
            this.espritAddIn.OnCommand += new _IAddInEvents_OnCommandEventHandler(this.AddIn_OnCommand);
            
            // AddIn is always available
            this.espritAddIn.OnCommandUI += new _IAddInEvents_OnCommandUIEventHandler(this.AddIn_OnCommandUI);

            // Show Context Sensitive Help
            this.espritAddIn.OnContextHelp += new _IAddInEvents_OnContextHelpEventHandler(this.AddIn_OnContextHelp);
        }

        /// <summary>
        /// Not Used
        /// </summary>
        /// <param name="custom"></param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Not Used
        /// </summary>
        /// <param name="custom"></param>
        public void OnBeginShutdown(ref Array custom)
        {
        }

        /// <summary>
        /// This method is called when the addin is unloaded.
        /// </summary>
        /// <param name="RemoveMode"></param>
        /// <param name="custom">A SafeArray of VARIANTs. The VARIANTs are defined by the disconncet mode</param>
        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            // save currently visible tool bar buttons for the next time this is run; without the
            // toolbar no buttons were shown, so the saved settings stay as they are
            if (this.spaceclaimToolBar != null)
            {
                IList<string> buttonNames = new List<string>();
                // The toolbar's controls are 1-based as well.
                for (int i = 0; i < this.spaceclaimToolBar.Count; ++i)
                {
                    Esprit.ToolBarControl tlbCtrl = this.spaceclaimToolBar[i + 1];
                    buttonNames.Add(tlbCtrl.Name);
                }

                // A button counts as visible when its Name equals the caption it was created with,
                // so the Resources strings must stay identical between AddButton and this lookup.
                if (buttonNames.IndexOf(Resources.Import) == -1)
                {
                    Settings.Default.EnableImportButton = false;
                }
                else
                {
                    Settings.Default.EnableImportButton = true;
                }

                if (buttonNames.IndexOf(Resources.Export) == -1)
                {
                    Settings.Default.EnableExportButton = false;
                }
                else
                {
                    Settings.Default.EnableExportButton = true;
                }

                if (buttonNames.IndexOf(Resources.ImportReferenceFile) == -1)
                {
                    Settings.Default.EnableImportReferenceFileButton = false;
                }
                else
                {
                    Settings.Default.EnableImportReferenceFileButton = true;
                }

                // Saves the user-scoped settings so that the next OnConnection restores the same
                // button set.
                Settings.Default.Save();
            }

            // remove the spaceclaim toolbar
            this.espritApplication.ToolBars.Remove(Resources.SpaceClaimToolBarTitleText);

            // release all com objects
            if (this.spaceclaimToolBar != null && System.Runtime.InteropServices.Marshal.IsComObject(this.spaceclaimToolBar))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.spaceclaimToolBar);
            }

            // Each COM reference is released and then cleared, so nothing later in this instance
            // can use a released object.
            this.spaceclaimToolBar = null;

            if (System.Runtime.InteropServices.Marshal.IsComObject(this.espritAddIn))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.espritAddIn);
            }

            this.espritAddIn = null;

            if (System.Runtime.InteropServices.Marshal.IsComObject(this.espritApplication))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.espritApplication);
            }

            this.espritApplication = null;
        }

        /// <summary>
        /// Not Used
        /// </summary>
        /// <param name="custom"></param>
        public void OnStartupComplete(ref Array custom)
        {
        }

        /// <summary>
        /// The method is called when the tool bar buttons are pressed
        /// </summary>
        /// <param name="Cookie">The command Id associated with this command</param>
        /// <param name="UserId">The Id corresponding to the UserId used when the command was created</param>
        public void AddIn_OnCommand(int Cookie, int UserId)
        {
            // Events arriving with another add-in's cookie are ignored.
            if (Cookie != this.addInCookie)
            {
                return;
            }

            // Busy is tested before a gatekeeper is created, so a second click during a background
            // export is refused rather than queued.
            if (AddInGateKeeper.Busy)
            {
                DisplayErrorMessage(Resources.AddinBusy);
                return;
            }

            // Disposing the gatekeeper clears Busy even when an early return or exception leaves
            // this block. For Export the work goes to a pool thread, which holds its own
            // gatekeeper.
            using (AddInGateKeeper gateKeeper = new AddInGateKeeper())
            {
                if (!this.plugInHelper.CheckSpaceClaimApiVersion())
                {
                    return;
                }

                // UserId is the command id given to AddButton. Any other value does nothing.
                if (UserId == importCommandID)
                {
                    this.Import();
                }
                else if (UserId == exportCommandID)
                {
                    this.Export();
                }
                else if (UserId == importReferenceFileCommandID)
                {
                    this.ImportReferenceFile();
                }
            }
        }

        /// <summary>
        /// The method is called when the UI of the tool bar buttons need to be refreshed
        /// </summary>
        /// <param name="Cookie">The command Id associated with this command</param>
        /// <param name="UserId">The Id corresponding to the UserId used when the command was created</param>
        /// <param name="Enabled">Button enable state</param>
        /// <param name="Checked">Not Used</param>
        public void AddIn_OnCommandUI(int Cookie, int UserId, ref bool Enabled, ref bool Checked)
        {
            if (Cookie != this.addInCookie)
            {
                return;
            }

            // Every button of this add-in is greyed out while any gatekeeper is active.
            Enabled = !AddInGateKeeper.Busy;
        }

        /// <summary>
        /// The method is called when the Esprit HOC button is pressed
        /// </summary>
        /// <param name="Cookie">The command Id associated with this command</param>
        /// <param name="UserId">The Id corresponding to the UserId used when the command was created</param>
        public void AddIn_OnContextHelp(int Cookie, int UserId)
        {
        }

        /// <summary>
        /// Create a new document in Esprit from the file passed to AddIn.exe by SpaceClaim
        /// </summary>
        /// <returns>True is success; otherwise false</returns>
        private bool Import()
        {
            // Posts the progress line to the output window. Dispose does nothing, so no closing
            // message is written.
            using (MessageWrapper messageWrap = new MessageWrapper(
                this.espritApplication.OutputWindow,
                Resources.ImportingActiveDocumentFromSpaceClaim))
            {
                try
                {
                    // Create and start SpaceClaim, load default part.
                    // SpaceClaimAddInBridge dll will be creating a new AppDomain to a message filter
                    AddInBridge addInBridge = AppDomainHelper.CreateTypeInNewDomain<AddInBridge>
                        ("ESPRITSpaceClaim AddInBridge");
                    // A null bridge is turned into an exception so that the outer catch reports
                    // it.
                    if (addInBridge == null)
                    {
                        throw new ApplicationException(Resources.CouldnotAttachToSpaceClaimSession);
                    }

                    string path = null;

                    // make sure this gets unloaded...
                    using (new AppDomainWrapper(addInBridge.AppDomain))
                    {
                        // The bridge must be used inside this block, because the wrapper unloads
                        // its domain when the block ends. Only the output path is kept past it.
                        if (!addInBridge.AttachToSpaceClaim(false))
                        {
                            throw new ApplicationException(Resources.CouldnotAttachToSpaceClaimSession);
                        }

                        ExportFormat fmt = default(ExportFormat);
                        // The format from the bridge is used only if the bridge domain has a
                        // config file. Otherwise, or if the lookup fails, the default x_b format
                        // applies.
                        if (!File.Exists(addInBridge.AppDomain.SetupInformation.ConfigurationFile) || !addInBridge.TryGetExportFromSpaceClaimFormat(ref fmt))
                        {
                            fmt = DefaultSpaceClaimToESPRITFormat;
                        }

                        if (!addInBridge.ExportFromSpaceClaim(fmt, false, out path))
                        {
                            throw new ApplicationException(string.Format(Resources.FailedToExportFileFromSpaceClaim, fmt));
                        }
                    }

                    // Merge it into ESPRIT...
                    bool merge = this.espritApplication.Document != null;
                    try
                    {
                        // With a document open the model is merged into it; with none, the file is
                        // opened as a new document.
                        if (merge)
                        {
                            this.espritApplication.Document.MergeFile(path, System.Reflection.Missing.Value);
                        }
                        else
                        {
                            this.espritApplication.Open(path, System.Reflection.Missing.Value);
                        }
                    }
                    catch (Exception)
                    {
                        // The host's own exception is replaced by one that names the path, and the
                        // original detail is dropped.
                        throw new ApplicationException(string.Format(
                            Resources.FailedToLoadFileToESPRIT, 
                            path));
                    }

                    // don't keep the temp file created
                    if (File.Exists(path))
                    {
                        // The exported file is temporary and is deleted once loaded. If loading
                        // fails the exception skips this step and the file stays.
                        File.Delete(path);
                    }

                    this.espritApplication.Document.Windows.ActiveWindow.Fit();
                    // Clearing FileName of a document opened from the temp file stops a later Save
                    // from writing back over the deleted temp path. A merged document keeps its own.
                    if (!merge)
                    {
                        this.espritApplication.Document.FileName = string.Empty;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    plugInHelper.DisplayError(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the file passed to AddIn.exe by SpaceClaim into the active ESPRIT document
        /// </summary>
        /// <returns>True is success; otherwise false</returns>
        private bool ImportReferenceFile()
        {
            using (MessageWrapper messageWrap = new MessageWrapper(
                this.espritApplication.OutputWindow,
                Resources.ImportingActiveDocumentFromSpaceClaim))
            {
                try
                {
                    // Create and start SpaceClaim, load reference file.
                    // SpaceClaimAddInBridge dll will be creating a new AppDomain to a message filter
                    AddInBridge addInBridge = AppDomainHelper.CreateTypeInNewDomain<AddInBridge>
                        ("ESPRITSpaceClaim AddInBridge");
                    if (addInBridge == null)
                    {
                        throw new ApplicationException(Resources.CouldnotAttachToSpaceClaimSession);
                    }

                    string path = null;

                    // make sure this gets unloaded...
                    using (AppDomainWrapper appDomainWrapper = new AppDomainWrapper(addInBridge.AppDomain))
                    {
                        if (!addInBridge.AttachToSpaceClaim(false))
                        {
                            throw new ApplicationException(Resources.CouldnotAttachToSpaceClaimSession);
                        }

                        // SaveAsFromSpaceClaim takes no format argument. The error message shows
                        // the default format only for wording.
                        if (!addInBridge.SaveAsFromSpaceClaim(false, out path))
                        {
                            throw new ApplicationException(string.Format(Resources.FailedToExportFileFromSpaceClaim, DefaultSpaceClaimToESPRITFormat));
                        }
                    }

                    // load reference file in ESPRIT
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        // if no active ESPRIT document, then launch ESPRIT with the referece file
                        if (this.espritApplication.Document == null)
                        {
                            try
                            {
                                // Only reached when no document is open. With a document open, a
                                // successful save from the modeller loads nothing and still
                                // returns true.
                                this.espritApplication.Open(path, System.Reflection.Missing.Value);
                            }
                            catch (Exception)
                            {
                                throw new ApplicationException(string.Format(
                                    Resources.FailedToLoadFileToESPRIT,
                                    path));
                            }

                            this.espritApplication.Document.Windows.ActiveWindow.Fit();
                            // Keeps the opened reference file from becoming the save target.
                            this.espritApplication.Document.FileName = string.Empty;
                        }
                    }

                    // Also returns true when the path is empty or missing and nothing was loaded.
                    return true;
                }
                catch (Exception ex)
                {
                    plugInHelper.DisplayError(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Export the active ESPRIT part to SpaceClaim
        /// </summary>
        /// <returns>True is success; otherwise false</returns>
        private bool Export()
        {
            using (MessageWrapper messageWrap = new MessageWrapper(
                this.espritApplication.OutputWindow,
                Resources.ExportingActivePartToSpaceClaim))
            {
                try
                {
                    // Create and start SpaceClaim, load precreated design session.
                    // Run this operation in a different thread instead.
                    ThreadPool.QueueUserWorkItem(
                        new WaitCallback(ExportActiveDoc));
                    // True means only that the work was queued. Failures on the pool thread are
                    // reported from ExportActiveDoc, not here.
                    return true;
                }
                catch (Exception ex)
                {
                    plugInHelper.DisplayError(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Get file extension for given format
        /// </summary>
        /// <param name="fmt">Export format</param>
        /// <returns>File extension</returns>
        /// <remarks>Note that other formats are possible, but these are the most popular</remarks>
        private static string GetFileExtension(ExportFormat fmt)
        {
            // Any format not listed here, including unlisted enum values, falls back to ".sab".
            switch (fmt)
            {
                case ExportFormat.x_b: return ".x_b";
                case ExportFormat.x_t: return ".x_t";
                case ExportFormat.step: return ".step";
                case ExportFormat.sat: return ".sat";
                default: return ".sab";
            }
        }

        /// <summary>
        /// Helper function to print AND display errors.
        /// </summary>
        /// <param name="message">Error Message</param>
        private void DisplayErrorMessage(string message)
        {
            Trace.WriteLine(message);
            MessageBox.Show(message, Resources.SpaceClaimToolBarTitleText, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Shows the message three ways: the trace, a modal box titled with the toolbar name,
            // and the host output window.
            this.espritApplication.OutputWindow.Text(message + "\n");
        }

        /// <summary>
        /// Creates bridge and starts SpaceClaim.
        /// </summary>
        /// <param name="state">not used</param>
        private void ExportActiveDoc(object state)
        {
            // Runs on a thread-pool thread. Every exception must be caught here, because an
            // unhandled one on a pool thread ends the process.
            try
            {
                // Holds Busy for the whole export, so the buttons stay disabled until the model
                // has been handed to the modeller.
                using (AddInGateKeeper gateKeeper = new AddInGateKeeper())
                {
                    // Create and start SpaceClaim, load precreated design session.
                    // SpaceClaimAddInBridge dll will be creating a new AppDomain to a message filter
                    AddInBridge addInBridge = AppDomainHelper.CreateTypeInNewDomain<AddInBridge>
                        ("ESPRITSpaceClaim AddInBridge");
                    if (addInBridge == null)
                    {
                        throw new ApplicationException(Resources.CouldnotCreateAddinBridge);
                    }

                    // make sure we unload the AppDomain
                    using (AppDomainWrapper appDomainWrapper = new AppDomainWrapper(addInBridge.AppDomain))
                    {
                        // Passes true where both imports pass false.
                        if (!addInBridge.AttachToSpaceClaim(true))
                        {
                            throw new ApplicationException(Resources.CouldnotAttachToSpaceClaimSession);
                        }

                        ExportFormat fmt = default(ExportFormat);
                        if (!File.Exists(addInBridge.AppDomain.SetupInformation.ConfigurationFile) || !addInBridge.TryGetImportToSpaceClaimFormat(ref fmt))
                        {
                            fmt = DefaultESPRITToSpaceClaimFormat;
                        }

                        // Without a saved document name, the base of a random file name is
                        // used. For example, "k3x1a2b4.qzt" becomes "k3x1a2b4" and then
                        // "k3x1a2b4.x_b".
                        string fileName = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName());
                        if (!string.IsNullOrEmpty(espritApplication.Document.FileName))
                        {
                            fileName = System.IO.Path.GetFileNameWithoutExtension(this.espritApplication.Document.FileName);
                        }
                        // A saved part "C:\\parts\\bracket.esp" exported in x_b becomes
                        // "%TEMP%\\bracket.x_b". Parts with the same base name overwrite one
                        // another.
                        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName + GetFileExtension(fmt));
                        this.espritApplication.Document.SaveCopyAs(file);
                        // The existence check catches a SaveCopyAs that returned but wrote
                        // nothing.
                        if (!File.Exists(file))
                        {
                            throw new ApplicationException(Resources.FailedToExportESPRITDoc);
                        }

                        // The original document name is passed with the temp file, so the modeller
                        // can be given the source part's name.
                        if (!addInBridge.ImportToSpaceClaim(file, this.espritApplication.Document.FileName))
                        {
                            throw new ApplicationException(Resources.FailedToLoadFileInSpaceClaim);
                        }

                        // don't keep the temp file created
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                plugInHelper.DisplayError(ex);
            }
        }
    }
}

// Plain stand-in of the CAM host: the host objects the add-in calls, doing the host's part and no
// more. A document's model is the text of the files it was opened from and merged with.
namespace EspritHost
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class HostApplication
    {
        public const string ToolBarName = "ESPRIT SpaceClaim Import";

        // ext_ConnectMode.ext_cm_Startup and ext_DisconnectMode.ext_dm_HostShutdown.
        private const int StartupMode = 1, ShutdownMode = 0;

        private object connect;

        /// <summary>
        /// Starts with the add-in's toolbar, as the host makes it for the add-in, and no document.
        /// </summary>
        public HostApplication()
        {
            this.ToolBars.Add(new HostToolBar { Name = ToolBarName });
        }

        public HostDocument Document { get; private set; }

        public HostAddIn AddIn { get; } = new HostAddIn();

        public HostToolBars ToolBars { get; } = new HostToolBars();

        public HostOutputWindow OutputWindow { get; } = new HostOutputWindow();

        public HostDocument Open(string FileName, object Val = null)
        {
            this.Document = new HostDocument { FileName = FileName, Model = File.ReadAllText(FileName) };
            return this.Document;
        }

        /// <summary>
        /// Creates the add-in by name, as the host does, and calls its OnConnection.
        /// </summary>
        public void Connect()
        {
            this.connect = Activator.CreateInstance(Type.GetType("ESPRITSpaceClaimPlugIn.Connect, ESPRITSpaceClaimPlugIn", true));
            this.CallAddIn("OnConnection", HostProxy.Wrap(this), StartupMode, HostProxy.Wrap(this.AddIn), new object[0]);
        }

        public void Disconnect()
        {
            this.CallAddIn("OnDisconnection", ShutdownMode, new object[0]);
        }

        private void CallAddIn(string name, params object[] args)
        {
            System.Reflection.MethodInfo method = this.connect.GetType().GetMethod(name);
            System.Reflection.ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                if (parameters[i].ParameterType.IsEnum)
                {
                    args[i] = Enum.ToObject(parameters[i].ParameterType, args[i]);
                }
            }

            try
            {
                method.Invoke(this.connect, args);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }

    public class HostDocument
    {
        public string FileName { get; set; }

        public string Model { get; set; }

        public HostDocument Windows => this;

        public HostDocument ActiveWindow => this;

        /// <summary>
        /// There is no view to fit.
        /// </summary>
        public void Fit()
        {
        }

        public void SaveCopyAs(string FileName) => File.WriteAllText(FileName, this.Model);

        public void MergeFile(string MergeFileName, object Val = null) => this.Model += File.ReadAllText(MergeFileName);
    }

    /// <summary>
    /// A 1-based collection, as the host's are.
    /// </summary>
    public class HostToolBars
    {
        private readonly List<HostToolBar> toolBars = new List<HostToolBar>();

        public int Count => this.toolBars.Count;

        public HostToolBar this[int Index] => this.toolBars[Index - 1];

        public void Add(HostToolBar toolBar) => this.toolBars.Add(toolBar);

        public void Remove(string Name) => this.toolBars.RemoveAll(toolBar => toolBar.Name == Name);
    }

    /// <summary>
    /// Its buttons are 1-based through the indexer, as the host's are.
    /// </summary>
    public class HostToolBar
    {
        public string Name { get; set; }

        public List<HostButton> Buttons { get; } = new List<HostButton>();

        public int Count => this.Buttons.Count;

        public HostButton this[int Index] => this.Buttons[Index - 1];

        public object AddButton(int Style, int UserId, string Caption, string Description, string ToolTip, string HelpText)
        {
            HostButton button = new HostButton { Name = Caption, UserId = UserId };
            this.Buttons.Add(button);
            return button;
        }
    }

    public class HostButton
    {
        public string Name { get; set; }

        public int UserId { get; set; }

        public int Style { get; set; }
    }

    public class HostOutputWindow
    {
        public void Text(string Message) => Console.Write(Message);
    }

    /// <summary>
    /// The add-in object: its events are raised by the host's toolbar.
    /// </summary>
    public class HostAddIn
    {
        public int Cookie { get; } = 1;

        public Delegate OnCommand { get; set; }

        public Delegate OnCommandUI { get; set; }

        public Delegate OnContextHelp { get; set; }

        /// <summary>
        /// Asks the add-in whether the button with this UserId is enabled.
        /// </summary>
        public bool IsEnabled(int Cookie, int UserId)
        {
            object[] args = { Cookie, UserId, true, false };
            this.OnCommandUI?.DynamicInvoke(args);
            return (bool)args[2];
        }

        public void Command(int Cookie, int UserId) => this.OnCommand?.DynamicInvoke(Cookie, UserId);
    }
}

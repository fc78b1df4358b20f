using System.Runtime.InteropServices;

namespace EspritCommands { using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;


/// <summary>
/// Cookie tells apart the add-ins sharing this event; UserId is the command id given to AddButton.
/// </summary>
[TypeIdentifier("a300048b-1b1f-4e73-879b-94d6a4e82171", "EspritCommands._IAddInEvents_OnCommandEventHandler")]
public delegate void _IAddInEvents_OnCommandEventHandler([In] int Cookie, [In] int UserId);

/// <summary>
/// The handler sets Enabled for the button with this UserId; Checked is the button's checked state.
/// </summary>
[TypeIdentifier("a300048b-1b1f-4e73-879b-94d6a4e82171", "EspritCommands._IAddInEvents_OnCommandUIEventHandler")]
public delegate void _IAddInEvents_OnCommandUIEventHandler([In] int Cookie, [In] int UserId, [In, Out] ref bool Enabled, [In, Out] ref bool Checked);

[TypeIdentifier("a300048b-1b1f-4e73-879b-94d6a4e82171", "EspritCommands._IAddInEvents_OnContextHelpEventHandler")]
public delegate void _IAddInEvents_OnContextHelpEventHandler([In] int Cookie, [In] int UserId);

/// <summary>
/// The add-in object the host hands to OnConnection; Cookie identifies this add-in in the events.
/// </summary>
[ComImport, Guid("6D7003FA-41A0-43FC-9F8E-439A3848D5FA"), TypeIdentifier]
public interface AddIn
{
    int Cookie { [DispId(1)] get; }
    event _IAddInEvents_OnCommandEventHandler OnCommand;
    event _IAddInEvents_OnCommandUIEventHandler OnCommandUI;
    event _IAddInEvents_OnContextHelpEventHandler OnContextHelp;
} }

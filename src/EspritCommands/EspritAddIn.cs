using System.Runtime.InteropServices;

namespace EspritCommands { using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;


/// <summary>
/// Cookie tells apart the add-ins sharing this event; UserId is the command id given to AddButton.
/// </summary>
[TypeIdentifier("a300048b-1b1f-4e73-879b-94d6a4e82171", "EspritCommands._IAddInEvents_OnCommandEventHandler")]
public delegate void _IAddInEvents_OnCommandEventHandler([In] int Cookie, [In] int UserId); }

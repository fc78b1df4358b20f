/*
 * Declares the IDTExtensibility2 add-in interface and its connect and disconnect mode enums for
 * COM interop, matched to the host's types by GUID through TypeIdentifier. Connect implements the
 * interface, caching the host objects in OnConnection and releasing them in OnDisconnection.
 */
using System;
using System.Runtime.InteropServices;

namespace Extensibility {
using System;
using System.Runtime.InteropServices;

[TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_ConnectMode")]
[Guid("289E9AF1-4973-11D1-AE81-00A0C90F26F4")]
public enum ext_ConnectMode
{
    /// <summary>
    /// Values are set explicitly because they cross COM as integers; declaration order does not
    /// decide them.
    /// </summary>
    ext_cm_AfterStartup = 0,
    ext_cm_CommandLine = 3,
    ext_cm_Solution = 4,
    ext_cm_Startup = 1,
    ext_cm_External = 2,
    ext_cm_UISetup = 5
}

[TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_DisconnectMode")]
[Guid("289E9AF2-4973-11D1-AE81-00A0C90F26F4")]
public enum ext_DisconnectMode
{
    ext_dm_HostShutdown = 0,
    ext_dm_UISetupComplete = 2,
    ext_dm_SolutionClosed = 3,
    ext_dm_UserClosed = 1
}


// Interfaces from Extensibility.dll.

[ComImport, Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744"), TypeIdentifier]
public interface IDTExtensibility2
{
    /// <summary>
    /// Application and AddInInst arrive as IDispatch; Connect casts them to Application and AddIn.
    /// </summary>
    [DispId(1)]
    void OnConnection([In, MarshalAs(UnmanagedType.IDispatch)] object Application, [In] ext_ConnectMode ConnectMode, [In, MarshalAs(UnmanagedType.IDispatch)] object AddInInst, [In] ref Array custom);
    [DispId(2)]
    void OnDisconnection([In] ext_DisconnectMode RemoveMode, [In] ref Array custom);
    [DispId(3)]
    void OnAddInsUpdate([In] ref Array custom);
    [DispId(4)]
    void OnStartupComplete([In] ref Array custom);
    [DispId(5)]
    void OnBeginShutdown([In] ref Array custom);
}
}

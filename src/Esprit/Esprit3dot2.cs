/*
 * Declares, as ComImport interfaces, the part of the ESPRIT COM object model that Connect uses.
 * TypeIdentifier together with the Guid lets each local interface stand for the host's type of the
 * same GUID, so the object passed to OnConnection can be cast to Application. Members are called
 * through their DispId values, so each DispId must match the host's member. Connect reaches
 * documents through Application.Document, buttons through ToolBars and ToolBar.AddButton, and
 * status text through OutputWindow.
 */
namespace Esprit
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("69663F38-EE6F-409F-9540-30E15ACD8E0A"), TypeIdentifier]
    public interface IDualApplication
    {
        /// <summary>
        /// Connect treats null as no open document, and then opens a file instead of merging it.
        /// </summary>
        Document Document { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x65)] get; }
        object AddIn { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0x68)] get; }
        /// <summary>
        /// Connect passes Missing.Value for Val to omit the optional argument, and reads the new
        /// document back from Document rather than from the return value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x6b)]
        Document Open([In][MarshalAs(UnmanagedType.BStr)] string FileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Val);
        ToolBars ToolBars { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x6d)] get; }
        OutputWindow OutputWindow { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x74)] get; }
    }

    [Guid("E8F73F35-CA98-41CE-8EE7-570E9365EBF8"), TypeIdentifier, ComImport]
    public interface IDualDocument
    {
        Windows Windows { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x80)] get; }
        /// <summary>
        /// Connect clears this after opening a temporary file, and on export an empty value makes
        /// it choose a random base name.
        /// </summary>
        string FileName { [DispId(0x86)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0x86)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Nothing is returned, so Connect checks File.Exists on the temporary path afterwards.
        /// </summary>
        [DispId(0x89)]
        void SaveCopyAs([In][MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(0x9d)]
        void MergeFile([In][MarshalAs(UnmanagedType.BStr)] string MergeFileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Val);
    }

    /// <summary>
    /// The coclass interface carries the GUID of its default interface, IDualApplication.
    /// </summary>
    [ComImport, Guid("69663F38-EE6F-409F-9540-30E15ACD8E0A"), TypeIdentifier]
    public interface Application : IDualApplication
    {
    }

    /// <summary>
    /// The coclass interface carries the GUID of its default interface, IDualDocument.
    /// </summary>
    [ComImport, Guid("E8F73F35-CA98-41CE-8EE7-570E9365EBF8"), TypeIdentifier]
    public interface Document : IDualDocument
    {
    }

    /// <summary>
    /// The indexer is 1-based.
    /// </summary>
    [ComImport, Guid("4C79E65F-0667-4C8D-B6CA-3012C7A166BE"), TypeIdentifier]
    public interface ToolBars
    {
        int Count { [DispId(1)] get; }
        ToolBar this[int Index] { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0)] get; }
        [DispId(2)]
        void Remove([In][MarshalAs(UnmanagedType.BStr)] string Name);
    }

    /// <summary>
    /// The indexer is 1-based. AddButton returns the new ToolBarControl.
    /// </summary>
    [ComImport, Guid("0EAB0ED3-3D05-4B81-880F-BE94B1FF35FD"), TypeIdentifier]
    public interface ToolBar
    {
        string Name { [DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        int Count { [DispId(1)] get; }
        ToolBarControl this[int Index] { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0)] get; }
        /// <summary>
        /// The result is an IDispatch object that Connect casts to ToolBarControl; UserId comes
        /// back in the OnCommand event to tell the buttons apart.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(2)]
        object AddButton([In] EspritConstants.swDockWindows Style, [In] int UserId, [In][MarshalAs(UnmanagedType.BStr)] string Caption, [In][MarshalAs(UnmanagedType.BStr)] string Description, [In][MarshalAs(UnmanagedType.BStr)] string ToolTip, [In][MarshalAs(UnmanagedType.BStr)] string HelpText);
    }

    [ComImport, Guid("3D7CCE46-436F-4643-9381-213F234E0A79"), TypeIdentifier]
    public interface ToolBarControl
    {
        /// <summary>
        /// Connect compares this with the captions it gave AddButton to record which buttons
        /// remain.
        /// </summary>
        string Name { [DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        EspritConstants.swControlDisplayStyle Style { [DispId(0x66)] get; [DispId(0x66)] [param: In] set; }
    }

    [ComImport, Guid("8BCB9758-E684-4AF4-AB9F-257B59F86920"), TypeIdentifier]
    public interface OutputWindow
    {
        /// <summary>
        /// Callers append the newline themselves.
        /// </summary>
        [DispId(1)]
        void Text([In][MarshalAs(UnmanagedType.BStr)] string Message);
    }

    [ComImport, Guid("AA68AFE3-9F77-4980-B6B4-60E85130454C"), TypeIdentifier]
    public interface Windows
    {
        Window ActiveWindow { [return: MarshalAs(UnmanagedType.Interface)] [DispId(1)] get; }
    }

    [ComImport, Guid("E93FEEBA-1804-489C-AB41-C094D83A7E4E"), TypeIdentifier]
    public interface Window
    {
        [DispId(1)]
        void Fit();
    }
}

namespace Esprit
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds only the members this add-in calls. The Guid and DispIds must match the host's type
    /// library, or late-bound calls go to the wrong member.
    /// </summary>
    [ComImport, Guid("69663F38-EE6F-409F-9540-30E15ACD8E0A"), TypeIdentifier]
    public interface IDualApplication
    {
        /// <summary>
        /// Null when no document is open. The import paths branch on this.
        /// </summary>
        Document Document { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x65)] get; }
        object AddIn { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0x68)] get; }
        /// <summary>
        /// Val is optional; callers pass Missing.Value to leave it unset.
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
        /// Setting this to an empty string leaves the document with no file name, and the export
        /// code then falls back to a temp name.
        /// </summary>
        string FileName { [DispId(0x86)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0x86)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// SaveCopyAs writes to the given path and leaves FileName unchanged.
        /// </summary>
        [DispId(0x89)]
        void SaveCopyAs([In][MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(0x9d)]
        void MergeFile([In][MarshalAs(UnmanagedType.BStr)] string MergeFileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Val);
    }
}

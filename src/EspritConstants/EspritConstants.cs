namespace EspritConstants
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Flag values: the add-in combines them with |.
    /// </summary>
    [TypeIdentifier("f9594b48-14bd-4c0b-9993-aa82c425ca70", "EspritConstants.swDockWindows")]
    public enum swDockWindows
    {
        swDockWindowsConstants_LargeIcons = 1,
        swDockWindowsConstants_FullText = 2
    }

    /// <summary>
    /// Flag values: the add-in combines them with |.
    /// </summary>
    [TypeIdentifier("f9594b48-14bd-4c0b-9993-aa82c425ca70", "EspritConstants.swControlDisplayStyle")]
    public enum swControlDisplayStyle
    {
        swControlDisplayStyle_TextAndIcon = 1,
        swControlDisplayStyle_Wrapped = 2
    }
}

// Replacement of the outside library SpaceClaimPlugInBase: only the members the add-in calls.
namespace SpaceClaimPlugInBase
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Common tasks of the modeller's plug-ins: the modeller API version check and error display.
    /// </summary>
    public class SpaceClaimPlugInBaseHelper
    {
        // The major version of the SpaceClaimAddInBridge API that this base supports.
        private const int SupportedApiMajorVersion = 1;

        private const string BridgeAssemblyFile = "SpaceClaimAddInBridge.dll";

        private const string Caption = "SpaceClaimPlugInBase";

        /// <summary>
        /// Takes the host application; nothing this replacement does needs it.
        /// </summary>
        public SpaceClaimPlugInBaseHelper(object application)
        {
        }

        /// <summary>
        /// Checks that the SpaceClaimAddInBridge assembly beside the add-in has the API version
        /// this base supports; shows why as an error and returns false when it has not.
        /// </summary>
        public bool CheckSpaceClaimApiVersion()
        {
            string bridgePath = Path.Combine(Path.GetDirectoryName(typeof(SpaceClaimPlugInBaseHelper).Assembly.Location), BridgeAssemblyFile);
            if (!File.Exists(bridgePath))
            {
                this.DisplayError(new FileNotFoundException("The modeller API (SpaceClaimAddInBridge) was not found.", bridgePath));
                return false;
            }

            Version version = AssemblyName.GetAssemblyName(bridgePath).Version;
            if (version.Major != SupportedApiMajorVersion)
            {
                this.DisplayError(new NotSupportedException(string.Format(
                    "Modeller API version {0} is not supported; version {1}.x is required.", version, SupportedApiMajorVersion)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the error to the trace and shows it in an error message box.
        /// </summary>
        public void DisplayError(Exception ex)
        {
            Trace.WriteLine(ex.Message);
            MessageBox.Show(ex.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}

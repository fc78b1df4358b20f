// Replacement of the outside library SpaceClaimAddInBridge, over a plain stand-in of the modeller:
// the folder named by SPACECLAIM_SESSION is a running modeller session, and the file most
// recently written there is its active design. Copying bytes is the whole "conversion".
namespace SpaceClaimAddInBridge
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;

    public enum ExportFormat
    {
        x_b,
        x_t,
        step,
        sat
    }

    public class AddInBridge : MarshalByRefObject
    {
        /// <summary>
        /// Reports the domain the bridge is created in, and that domain's unloading.
        /// </summary>
        public AddInBridge()
        {
            Console.WriteLine("Modeller bridge: running in AppDomain '{0}'", AppDomain.CurrentDomain.FriendlyName);
            AppDomain.CurrentDomain.DomainUnload += (sender, args) => Console.WriteLine("Modeller bridge: AppDomain unloaded");
        }

        private static string SessionFolder
        {
            get { return Environment.GetEnvironmentVariable("SPACECLAIM_SESSION"); }
        }

        /// <summary>
        /// The domain this bridge lives in.
        /// </summary>
        public AppDomain AppDomain
        {
            get { return AppDomain.CurrentDomain; }
        }

        /// <summary>
        /// True when the modeller session runs; startModeller starts it when it does not.
        /// </summary>
        public bool AttachToSpaceClaim(bool startModeller)
        {
            if (string.IsNullOrEmpty(SessionFolder))
            {
                return false;
            }

            if (startModeller)
            {
                Directory.CreateDirectory(SessionFolder);
            }

            return Directory.Exists(SessionFolder);
        }

        public bool TryGetExportFromSpaceClaimFormat(ref ExportFormat fmt)
        {
            return TryGetFormat("ExportFromSpaceClaimFormat", ref fmt);
        }

        public bool TryGetImportToSpaceClaimFormat(ref ExportFormat fmt)
        {
            return TryGetFormat("ImportToSpaceClaimFormat", ref fmt);
        }

        /// <summary>
        /// Writes the active design to the temp folder in the given format.
        /// </summary>
        public bool ExportFromSpaceClaim(ExportFormat fmt, bool closeDocument, out string path)
        {
            return SaveActiveDesign("." + fmt, out path);
        }

        /// <summary>
        /// Saves the active design as a modeller document in the temp folder.
        /// </summary>
        public bool SaveAsFromSpaceClaim(bool closeDocument, out string path)
        {
            return SaveActiveDesign(".scdoc", out path);
        }

        /// <summary>
        /// Loads the file into the session, where it becomes the active design.
        /// </summary>
        public bool ImportToSpaceClaim(string file, string documentName)
        {
            if (!File.Exists(file))
            {
                return false;
            }

            File.WriteAllBytes(Path.Combine(SessionFolder, Path.GetFileName(file)), File.ReadAllBytes(file));
            return true;
        }

        private static bool TryGetFormat(string key, ref ExportFormat fmt)
        {
            ExportFormat value;
            if (!Enum.TryParse(ConfigurationManager.AppSettings[key], out value) || !Enum.IsDefined(typeof(ExportFormat), value))
            {
                return false;
            }

            fmt = value;
            return true;
        }

        private static bool SaveActiveDesign(string extension, out string path)
        {
            path = null;
            FileInfo design = new DirectoryInfo(SessionFolder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
            if (design == null)
            {
                return false;
            }

            path = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(design.Name) + extension);
            File.WriteAllBytes(path, File.ReadAllBytes(design.FullName));
            return true;
        }
    }
}

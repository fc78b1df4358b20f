/*
 * Writes a status line to the ESPRIT output window as soon as it is constructed, which Connect
 * does at the start of each import and export.
 */
namespace ESPRITSpaceClaimPlugIn
{
    using Esprit;
    using System;

    internal class MessageWrapper : IDisposable
    {
        // Esprit output window
        private OutputWindow outputWindow;

        public MessageWrapper(OutputWindow outputWindow, string message)
        {
            this.outputWindow = outputWindow;
            DisplayMessage(message);
        }

        public void DisplayMessage(string message)
        {
            // A newline is appended so each message ends on its own line.
            this.outputWindow.Text(message + "\n");
        }

        public void Dispose()
        {
        }
    }
}

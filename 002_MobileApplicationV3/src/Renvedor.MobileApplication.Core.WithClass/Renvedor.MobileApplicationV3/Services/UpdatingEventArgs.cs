/*
 * Carries a status message and a success flag to the update services' BeginUpdate and EndUpdate
 * handlers.
 */
using System;

namespace Renvedor.MobileApplicationV3.Services
{
    public class UpdatingEventArgs : EventArgs
    {
        public string Message { get; set; }
        public bool Success { get; set; }
        public UpdatingEventArgs()
        {
        }
    }
}

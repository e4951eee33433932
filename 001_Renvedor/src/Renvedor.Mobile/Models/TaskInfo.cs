/*
 * Serializable task outcome: a Failed or Success response plus an error message and an Exception.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class TaskInfo
    {
        public enum TaskResponseTypes
        {
            Failed,
            Success
        }

        public TaskResponseTypes Response { get; set; }

        public string ErrorMessage { get; set; }

        public Exception Exception { get; set; }
    }
}

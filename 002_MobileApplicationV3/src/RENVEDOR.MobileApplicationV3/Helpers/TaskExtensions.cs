/*
 * Runs a task without the caller awaiting it: the async void extension awaits the task and hands
 * any exception to the optional handler. With no handler, the exception is dropped.
 */
using System;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }

    public static class TaskExtensions
    {
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                handler?.HandleError(ex);
            }
        }
    }
}

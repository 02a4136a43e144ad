using System;
using System.Net;
using System.Threading.Tasks;

namespace FenveRo.Helpers
{
    /// <summary>
    /// Extension methods for asynchronous operations with timeout support.
    /// </summary>
    public static class AsyncExtensions
    {
        /// <summary>
        /// Extension method to set a timeout for a task.
        /// </summary>
        /// <typeparam name="T">The type of the task result.</typeparam>
        /// <param name="task">The task to set the timeout for.</param>
        /// <param name="timeout">The timeout duration.</param>
        /// <returns>A task with the specified timeout.</returns>
        public static Task<T> WithTimeout<T>(this Task<T> task, System.TimeSpan timeout)
        {
            return Task.Factory.StartNew(() =>
            {
                if (Task.WaitAny(new Task[] { task }, (int)timeout.TotalMilliseconds) == 0) return task.GetAwaiter().GetResult();
                throw new WebException("The operation has timed out", WebExceptionStatus.Timeout);
            });
        }
    }
}

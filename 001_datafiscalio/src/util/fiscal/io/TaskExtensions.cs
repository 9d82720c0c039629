using System;
using System.Threading.Tasks;

namespace util.fiscal.io
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Waits for the task at most pTimeout: true when it ended in time (its fault, if any, is
        /// rethrown), false when the time ran out first.
        /// </summary>
        public static async Task<bool> WaitAsync(this Task pTask, TimeSpan pTimeout)
        {
            var varDone = await Task.WhenAny(pTask, Task.Delay(pTimeout));
            if (varDone != pTask)
            {
                return false;
            }
            await pTask;
            return true;
        }
    }
}

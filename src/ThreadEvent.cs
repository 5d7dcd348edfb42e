/*
 * Work item for ThreadManager: Key picks the job, and evParams holds its arguments.
 */
using System.Collections.Generic;

namespace SimpleFramework.Manager
{
    public class ThreadEvent
    {
        public string Key;
        public List<object> evParams = new List<object>();
    }
}

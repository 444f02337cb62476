/*
 * Checks at construction whether more processes share the current executable's name than are
 * allowed. The count includes this process, so a limit of 1 is exceeded as soon as a second copy
 * runs.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace SelvaTro.Classes
{
    class ProcessLimit
    {
        public bool ExceedLimit { get; private set; }

        public ProcessLimit(String processName, int processesNumberAccepted)
        {
            ExceedLimit = false;
            var numberOfProcess = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Count();
           
            if (numberOfProcess > processesNumberAccepted)
            {
                ExceedLimit = true;
            }
        }
    }
}

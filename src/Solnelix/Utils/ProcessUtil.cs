/*
 * Checks whether a process with a given id is alive, and counts lookup failures and exited
 * processes as not running.
 */
using System.Diagnostics;

namespace Solnelix.Utils
{
    public static class ProcessUtil
    {
        public static bool IsProcessRunning(string _id)
        {
            int id = -1;
            // A failed parse writes 0 into id, replacing the -1.
            int.TryParse(_id, out id);
            return IsProcessRunning(id);
        }

        public static bool IsProcessRunning(int _id)
        {
            Process p = ForceGetProcess(_id);
            if (p == null || p.HasExited)
            {
                return false;
            }
            return true;
        }

        public static Process ForceGetProcess(int _id)
        {
            try
            {
                return Process.GetProcessById(_id);
            }
            catch
            {
                return null;
            }
        }
    }
}

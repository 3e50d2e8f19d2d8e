/*
 * Reports whether this process is the first to hold a named Win32 mutex, creating it when opening
 * by name fails. Returns true only when no such mutex could be opened and creation did not report
 * one already existing; the created handle is never closed, so the mutex lasts as long as the
 * process.
 */
using System;
using System.Runtime.InteropServices;

namespace prinoDor.prinoDorBLL
{
    public abstract class OneInstanceManager
    {
        [DllImport("Kernel32.dll", EntryPoint = "OpenMutex", CharSet = CharSet.Auto)]
        static extern IntPtr OpenMutex(uint dwDesiredAccess, int bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", EntryPoint = "CreateMutex", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, int bInitialOwner, string lpName);

        public static bool CheckDuplicateInstance(string appId)
        {
            bool ret = false;

            if (OpenMutex(0x1F0001, 0, appId) == IntPtr.Zero)
            {
                CreateMutex(IntPtr.Zero, 0, appId);
                // ERROR_ALREADY_EXISTS: another instance created it since the open above.
                ret = Marshal.GetLastWin32Error() != 183;
            }

            return ret;
        }
    }
}

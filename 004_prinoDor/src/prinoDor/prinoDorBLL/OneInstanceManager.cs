using System;
using System.Runtime.InteropServices;

namespace prinoDor.prinoDorBLL
{
    public abstract class OneInstanceManager
    {
        [DllImport("Kernel32.dll", EntryPoint = "OpenMutex", CharSet = CharSet.Auto)]
        static extern IntPtr OpenMutex(uint dwDesiredAccess, int bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", EntryPoint = "CreateMutex", CharSet = CharSet.Auto)]
        static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, int bInitialOwner, string lpName);

        public static bool CheckDuplicateInstance(string appId)
        {
            bool ret = false;

            if (OpenMutex(0x1F0001, 0, appId) == IntPtr.Zero)
            {
                CreateMutex(IntPtr.Zero, 0, appId);
                ret = true;
            }

            return ret;
        }
    }
}

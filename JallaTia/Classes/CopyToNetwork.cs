using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace JallaTia.Classes
{
    /// <summary>
    /// Runs the code of a using block under another account, for copying a backup to a network share:
    /// Windows' logon with new credentials and impersonation; Dispose ends it.
    /// </summary>
    public class CopyToNetwork : IDisposable
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        private IntPtr token;
        private WindowsImpersonationContext context;

        public CopyToNetwork(string domainOrServer, string user, string password)
        {
            if (!LogonUser(user, domainOrServer, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            context = WindowsIdentity.Impersonate(token);
        }

        public void Dispose()
        {
            context?.Undo();
            context = null;
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
                token = IntPtr.Zero;
            }
        }
    }
}

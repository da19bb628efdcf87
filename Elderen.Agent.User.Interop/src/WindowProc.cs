using System;

namespace Elderen.Agent.User.Interop
{
#pragma warning disable IDE1006 // Naming Styles
    // https://msdn.microsoft.com/en-us/library/windows/desktop/ms633573(v=vs.85).aspx
    public delegate IntPtr WindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
#pragma warning restore IDE1006 // Naming Styles
}

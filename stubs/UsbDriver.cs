// Stand-in for the USB driver of the programmer box (the natives behind CMicroChip:
// CMicroChipInit, Close, HasDevice, Handle, GetDriverVersion, GetInfo, Read, Write, Purge) and for
// the host's USB plug notification (Module1.swinProgramRegisterCallback): the driver reaches the
// simulated programmer of stubs/SimProgrammer.cs; plugging or unplugging it
// (SimProgrammer.plug/unplug) sends WM_DEVICECHANGE to the registered window, as Windows does.
using System;
using System.Reflection;
using System.Windows.Forms;

public partial class CMicroChip
{
    private static bool s_open;

    private static bool CMicroChipInit()
    {
        s_open = SimProgrammer.Instance.Plugged;
        return s_open;
    }

    private static void CMicroChipClose()
    {
        s_open = false;
    }

    private static int CMicroChipHasDevice()
    {
        return SimProgrammer.Instance.Plugged ? 1 : 0;
    }

    private static int CMicroChipHandle()
    {
        return (s_open && SimProgrammer.Instance.Plugged) ? 1 : 0;
    }

    private static uint CMicroChipGetDriverVersion()
    {
        return 0x00020001;
    }

    private static ProgrammerInfo CMicroChipGetInfo()
    {
        ProgrammerInfo info = new ProgrammerInfo(IFACE.USB);
        if (s_open && SimProgrammer.Instance.Plugged)
        {
            info.detected = true;
            info.count = 1;
            info.usbInstance = 1;
            info.devName = SimProgrammer.Instance.Name;
        }
        return info;
    }

    private static unsafe int CMicroChipRead(void* pData, uint len)
    {
        if (!s_open)
        {
            return 0;
        }
        byte[] buffer = new byte[len];
        int n = SimProgrammer.Instance.Read(IFACE.USB, buffer, (int)len);
        for (int i = 0; i < n; i++)
        {
            ((byte*)pData)[i] = buffer[i];
        }
        return n;
    }

    private static unsafe int CMicroChipWrite(void* pData, uint len)
    {
        byte[] data = new byte[len];
        for (int i = 0; i < len; i++)
        {
            data[i] = ((byte*)pData)[i];
        }
        return (s_open && SimProgrammer.Instance.Write(IFACE.USB, data)) ? 0 : -1;
    }

    private static int CMicroChipPurge(uint ms)
    {
        return SimProgrammer.Instance.Purge(IFACE.USB);
    }
}

public static partial class Module1
{
    private static IntPtr s_usbNotifyWindow;

    public static unsafe void swinProgramRegisterCallback(void* hwnd)
    {
        s_usbNotifyWindow = (IntPtr)hwnd;
    }

    /// <summary>
    /// WM_DEVICECHANGE with DBT_DEVICEARRIVAL (0x8000) or DBT_DEVICEREMOVECOMPLETE (0x8004), handled
    /// on the window's thread.
    /// </summary>
    internal static void swinProgramNotify(bool arrival)
    {
        Control window = (s_usbNotifyWindow != IntPtr.Zero) ? Control.FromHandle(s_usbNotifyWindow) : null;
        if (window == null || window.IsDisposed)
        {
            return;
        }
        Message m = Message.Create(s_usbNotifyWindow, 0x0219, (IntPtr)(arrival ? 0x8000 : 0x8004), IntPtr.Zero);
        MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        window.BeginInvoke(new Action(() => wndProc.Invoke(window, new object[] { m })));
    }
}

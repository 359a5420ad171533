/*
 * Wraps one programmer link that is either a USB device, reached through the CMicroChip-prefixed
 * calls, or a Bluetooth connection through BLEDriver. The m_useBT flag picks the path for isOpen,
 * getInfo, read and purge. Only a successful openBluetooth sets it, and closeBluetooth clears it.
 * init, close, write and usbDriverVersion use the USB calls whatever the flag says. GC.KeepAlive
 * after a call keeps the instance reachable until that call has returned.
 */
using System;
using System.Runtime.InteropServices;

public partial class CMicroChip : IDisposable
{
    /// <summary>
    /// True only between a successful openBluetooth and closeBluetooth; while true, isOpen answers
    /// true without querying the USB side.
    /// </summary>
    bool m_useBT;
    public CMicroChip()
    {
        m_useBT = false;
    }
    private void releaseResources()
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool init()
    {
        bool res = CMicroChipInit();
        GC.KeepAlive(this);
        return res;
    }

    public void close()
    {
        CMicroChipClose();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool isOpen()
    {
        if (m_useBT)
        {
            return true;
        }
        // Both checks must pass: a nonzero device flag and a handle above zero. A handle of 0 or
        // below counts as closed.
        bool res = (CMicroChipHasDevice() != 0) && (CMicroChipHandle() > 0);
        GC.KeepAlive(this);
        return res;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool useXFrame()
    {
        // CPic reads this to choose framed messages (sendXFrameCommand, receiveXData) over plain
        // USB transfers.
        return m_useBT;
    }
    public uint usbDriverVersion()
    {
        uint v = CMicroChipGetDriverVersion();
        GC.KeepAlive(this);
        return v;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool checkBluetooth()
    {
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool openBluetooth(ulong adr)
    {
        if (BLEDriver.connect(adr))
        {
            m_useBT = true;
            return true;
        }
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool closeBluetooth()
    {
        if (m_useBT)
        {
            BLEDriver.disconnect();
            m_useBT = false;
            return true;
        }
        return false;
    }

    public unsafe ProgrammerInfo getInfo([MarshalAs(UnmanagedType.U1)] bool bt)
    {
        if (bt)
        {
            // The Bluetooth info is built here rather than queried: one device at instance 0,
            // detected mirrors the connection flag, and the name is filled only while connected.
            ProgrammerInfo info = new ProgrammerInfo(IFACE.BLUETOOTH);
            info.count = 1;
            info.usbInstance = 0;
            info.detected = m_useBT;
            if (m_useBT)
            {
                info.devName = BLEDriver.getConnectedName();
            }
            return info;
        }
        else
        {
            ProgrammerInfo info = CMicroChipGetInfo();
            GC.KeepAlive(this);
            return info;
        }
    }
    public unsafe int read(void* pData, uint len)
    {
        if (m_useBT)
        {
            // The Bluetooth read passes a fixed 15 as its last argument and returns the byte
            // count.
            int res = BLEDriver.readData((byte*)pData, len, 15);
            GC.KeepAlive(this);
            return res;
        }
        else
        {
            int res = CMicroChipRead(pData, len);
            GC.KeepAlive(this);
            return res;
        }
    }
    /// <summary>
    /// Writes one command to the USB programmer; 0 means success.
    /// </summary>
    public unsafe int write(void* pData, uint len)
    {
        int res = CMicroChipWrite(pData, len);
        GC.KeepAlive(this);
        return res;
    }
    public unsafe void purge()
    {
        if (m_useBT)
        {
            BLEDriver.purge();
        }
        // The USB purge with 150 runs in both modes, after the Bluetooth purge when that link is
        // active.
        CMicroChipPurge(150);
    }
    public unsafe int purgeTimeout(uint timeoutMs)
    {
        int res = CMicroChipPurge(timeoutMs);
        GC.KeepAlive(this);
        return res;
    }

    /// <summary>
    /// releaseResources is empty, so disposing only suppresses finalization; the link itself is
    /// closed through close or closeBluetooth.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            releaseResources();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

/*
 * Sends a DiSEqC command built from script bytes to the programmer and reads back a typed result.
 * parse turns tokens known to CDiseqcFile into command-byte parameters. run evaluates every
 * parameter to a byte, asks CProbeFilter for a filter that recognises the frame, sends it and lets
 * the filter decode the answer. On success a value chosen by the filter's exact type goes to
 * $return; otherwise an error code goes to $errno.
 */
using System;
using NXPCollection;
using PRIRIRO;

public class CNodeDiseqc : CNode {

    /// <summary>
    /// Set by each run to the matched filter or to null, and read by onSend to name the frame.
    /// </summary>
    private CFilter m_filter;

    private CNodeDiseqc(Global global, String[] param)
        : base(global, param)
    {
        m_filter = null;
    }
    public CNodeDiseqc(Global global)
        : base(global, null)
    {
        m_filter = null;
    }

    public virtual void onSend(byte[] data)
    {
        // A null payload prints as an empty hex string.
        String data_ = (data == null) ? "" : CStringConverter.ToHex(data, data.Length);
        String filter_ = m_filter.ToString();
        String inter_ = " -> ";
        String node = "NODE Diseqc " + filter_ + inter_;
        output(node + data_);
    }

    public virtual void onReceive(byte[] data, int size)
    {
        String data_ = CStringConverter.ToHex(data, size);
        String size_ = (size).ToString();
        String inter_ = " Bytes : ";
        String node = "  " + size_ + inter_;
        output(node + data_);
    }

    public override CNode parse(string[] param)
    {
        // At least one byte token is required after the command word.
        if (param.Length <= 1)
        {
            return null;
        }

        CNodeDiseqc node = new CNodeDiseqc(m_global, param);

        int m = 1;
        if (m < param.Length)
        {
            byte command = 0;
            Param par;
            do
            {
                // Tokens recognised as named commands get a parameter carrying that command byte.
                // All others keep the parameter built by the constructor.
                if (CDiseqcFile.parse(param[m], ref command))
                {
                    par = new Param(param[m], command);
                    node.m_params[m] = par;
                }

                m = m + 1;
            }
            while (m < param.Length);
        }

        return node;
    }

    public override void run()
    {
        int m = m_params.Length;

        byte[] data;
        data = new byte[m - 1];

        int i = 1;
        if (i < m)
        {
            do
            {
                // Each value is cast to byte, which keeps only its low 8 bits, so 0x1E0 is sent as
                // 0xE0.
                byte par = (byte)this[i].value(m_global.Dict);
                data[i - 1] = par;
                i = i + 1;
            }
            while (i < m_params.Length);
        }

        // A null filter means no known frame matches these bytes.
        CFilter filter = CProbeFilter.find(data);

        m_filter = filter;
        if (filter != null)
        {
            // The filter itself is sent as the frame, so it must also be a CPic.Frame. An onAnswer
            // result of 0 marks a valid answer.
            byte[] f = m_global.Pic.send_frame((CPic.Frame)filter);

            if (filter.onAnswer(f) == 0)
            {
                // value stays 0 if the filter is none of the types below.
                int value = 0;

                // GetType() is compared for equality, so only exact types match and subclasses
                // fall through; at most one branch applies.
                Type type = typeof(CFrameUbAvail);
                if (m_filter.GetType() == type)
                {
                    CFrameUbAvail filter_ = (CFrameUbAvail)m_filter;
                    value = (int)filter_.Mask;
                }
                type = typeof(CFrameUbInUse);
                if (m_filter.GetType() == type)
                {
                    CFrameUbInUse filter_ = (CFrameUbInUse)m_filter;
                    value = (int)filter_.Mask;
                }
                type = typeof(CFrameUbPin);
                if (m_filter.GetType() == type)
                {
                    CFrameUbPin filter_ = (CFrameUbPin)m_filter;
                    value = (int)filter_.Mask;
                }
                type = typeof(CFrameUbFreq);
                if (m_filter.GetType() == type)
                {
                    CFrameUbFreq filter_ = (CFrameUbFreq)m_filter;
                    value = filter_.Frequency;
                }
                type = typeof(CFrameUbSwitches);
                if (m_filter.GetType() == type)
                {
                    CFrameUbSwitches filter_ = (CFrameUbSwitches)m_filter;
                    value = filter_.Switch;
                }
                type = typeof(CFrameGetTemperature);
                if (m_filter.GetType() == type)
                {
                    CFrameGetTemperature filter_ = (CFrameGetTemperature)m_filter;
                    value = filter_.Temperature;
                }
                type = typeof(CFrameGetChannelPower);
                if (m_filter.GetType() == type)
                {
                    CFrameGetChannelPower filter_ = (CFrameGetChannelPower)m_filter;
                    value = (int)filter_.Power;
                }
                type = typeof(CFrameGetGPADC);
                if (m_filter.GetType() == type)
                {
                    CFrameGetGPADC filter_ = (CFrameGetGPADC)m_filter;
                    value = filter_.GPADC;
                }
                type = typeof(CFrameGetCfgVersion);
                if (m_filter.GetType() == type)
                {
                    CFrameGetCfgVersion filter_ = (CFrameGetCfgVersion)m_filter;
                    value = (int)filter_.Version;
                }
                type = typeof(CFrameGetSwVersion);
                if (m_filter.GetType() == type)
                {
                    CFrameGetSwVersion filter_ = (CFrameGetSwVersion)m_filter;
                    value = (int)filter_.Version;
                }
                type = typeof(CLornerexGetTemperature);
                if (m_filter.GetType() == type)
                {
                    CLornerexGetTemperature filter_ = (CLornerexGetTemperature)m_filter;
                    value = filter_.Temperature;
                }
                type = typeof(CFrameGetOutputPort);
                if (m_filter.GetType() == type)
                {
                    CFrameGetOutputPort filter_ = (CFrameGetOutputPort)m_filter;
                    value = filter_.Port;
                }

                output("[OK]");
                m_global.Dict["$return"] = value;
            }
            else
            {
                output("[ERROR]");
                m_global.Dict["$errno"] = unchecked((int)0x80004005);
            }
        }
        else
        {
            String filter_ = CStringConverter.ToHex(data, data.Length);
            String inter_ = "(Frame not supported)\n[ERROR]";
            String node = "NODE Diseqc " + filter_ + inter_;
            output(node);

            // Uses a different code from the failed-answer case, so scripts can tell an
            // unsupported frame from a failed exchange.
            m_global.Dict["$errno"] = unchecked((int)0x80004001);
        }
    }
}

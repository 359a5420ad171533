/*
 * Turns raw frame bytes into CFilter objects and assembles files of such frames into CRequest
 * batches. find picks a group of candidate parsers from the first byte, mostly its high nibble,
 * and returns the first non-null result, so the order within a group decides which type wins when
 * several accept the same bytes. load reads a file line by line and passes each line through find.
 * The flag bits of each parsed filter then start a new request, switch to a mode where fixed-size
 * lines are chained as burst writes, or close the current request.
 */
using System;
using System.Runtime.InteropServices;
using MyCommLib;
using NXPCollection;
using PRIRIRO;

using INT = System.Int32;
using BOOL = System.Boolean;
using BYTE = System.Byte;
using UINT = System.UInt32;

public class CProbeFilter
{
    /// <summary>
    /// Returns null for null or empty data. When no parser matches, the result is a CCustomFrame
    /// wrapping the bytes if Module1.FULL_VERSION and withCustomFrame are both set, otherwise null.
    /// </summary>
    public static CFilter find(byte [] data, [MarshalAs(UnmanagedType.U1)] Boolean withCustomFrame)
    {
        CFilter pPic;

        if(null != data && 0 != data.Length)
        {
            // Only the high nibble selects most groups; e.g. 0x7F gives 0x70 and 0x9A gives 0x90.
            BYTE id = (BYTE)(data[0] & 0xF0);

            // Each parser is tried in turn and the first to accept wins, so reordering lines in
            // any group can change how an ambiguous frame decodes. An unmatched 0x4x frame passes
            // the later checks, which compare other ids, and reaches the custom-frame step.
            if (0x40 == id)
            {
                pPic = CFrameDlnbCfgRequest.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameDlnbConfig.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameDlnbCommit.fromArray(data);
                if(null != pPic)
                    return pPic;
            }

            // 127 is 0x7F, whose high nibble is 0x70; the else below keeps these frames out of the
            // 0x70 group even when none of them matches.
            if(127 == data[0])//NVRAM
            {
                // The enter, write, read, confirm and capture frames all share this first byte, so
                // only the parsers themselves tell them apart.
                pPic = CNvramEnterPersoWo.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterPersoRo.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterProgWo.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterProgWoBurst.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterProgRo.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterProgRoLZ.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterPersoWoRle.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterPersoWoRleBurst.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterProgWoLz.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterProgWoLzBurst.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramWrite.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramRead.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramConfirm.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramConfirmCrc.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramConfirmCrypt.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnterCaptureRo.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CSpectrumAcquisitionRun.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CSpectrumAcquisitionRestart.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramCwOTA.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramEnableBootUpdate.fromArray(data);
                if(null != pPic)
                    return pPic;
            }
            else if(0x70 == id)// UB
            {
                // Reached only for first bytes 0x70 to 0x7E.
                pPic = CFrameUbAvail.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameUbPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameUbInUse.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameUbFreq.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameUbSwitches.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFramePowerOffII.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchOnCwCenterII.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchOnCwCenter20MHZII.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchAllOnII.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameChannelChangeII.fromArray(data);
                if(null != pPic)
                    return pPic;

                // The PIN variants (first byte 0x71) of the frames above, in the same order.
                pPic = CFramePowerOffIIPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchOnCwCenterIIPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchOnCwCenter20MHZIIPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchAllOnIIPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameChannelChangeIIPin.fromArray(data);
                if(null != pPic)
                    return pPic;
            }


            if(0x80 == id)
            {
                // The Sky variants (first byte 0x80) of the Unicable II frames.
                pPic = CFramePowerOffIISky.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSwitchOnCwCenterIISky.fromArray(data);
                if (null != pPic)
                    return pPic;

                pPic = CFrameSwitchOnCwCenter20MHZIISky.fromArray(data);
                if (null != pPic)
                    return pPic;

                pPic = CFrameSwitchAllOnIISky.fromArray(data);
                if (null != pPic)
                    return pPic;

                pPic = CFrameChannelChangeIISky.fromArray(data);
                if (null != pPic)
                    return pPic;

                pPic = CFrameUbBandwidth.fromArray(data);
                if (null != pPic)
                    return pPic;
            }

            // Same first-match rule for the 0x9x frames; an unmatched one falls through to the
            // custom-frame step.
            if(0x90 == id)
            {
                pPic = CFrameGetTemperature.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CMxlSetNoiseFigure.fromArray(data);
                if (null != pPic)
                    return pPic;

                pPic = CFrameGetChannelPower.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetGPADC.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetCustFactory1.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetCustFactory2.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSetCustFactory1.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSetCustFactory2.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CUniFiberFrame.fromArray(data);
                if(null != pPic)
                    return pPic;
            }

            if(0xA0 == id)
            {
                if(0xAB == data[0] )
                {
                    // CFrameAgc's result is returned as is, null included, so a rejected 0xAB
                    // frame never reaches the other 0xA0 parsers or the custom-frame fallback.
                    return CFrameAgc.fromArray(data);
                }

                pPic = CFrameGetCfgVersion.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CLornerexGetTemperature.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetOutputPort.fromArray(data);
                if (null != pPic)
                    return pPic;

                pPic = CLornerexResetDB.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CLornerexResetDBExt.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramCodeRelocate.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramCrc.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameQueryOEM.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameReset.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameLowPower.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameOTASetup.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetRegisterValue.fromArray(data);
                if(null != pPic)
                    return pPic;

                // These two are skipped only in a build without FULL_VERSION when withCustomFrame
                // is set; the fallback also needs FULL_VERSION, so such bytes end as null.
                if(Module1.FULL_VERSION || false == withCustomFrame)
                {
                    pPic = CMxlUnlock.fromArray(data);
                    if(null != pPic)
                        return pPic;

                    pPic = CMaxlinearFilter.fromArray(data);
                    if(null != pPic)
                        return pPic;
                }
            }

            if(0xB0 == id)
            {
                pPic = CFrameGetSwVersion.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetCustSerial1.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameGetCustSerial2.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSetCustSerial1.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSetCustSerial2.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameTuneAllUB.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramBurnInRun.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramBurnInStatus.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CNvramLtlStatus.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameDaisyChainDiscover.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameDaisyChainConfig.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSetGPADCLow.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameSetGPADCHigh.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameHashRequest.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameFriendlyName.fromArray(data);
                if(null != pPic)
                    return pPic;
            }


            if(0xC0 == id)
            {
                pPic = CSatCRChannelChange.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CSatCRChannelSwitchOnOff.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CSatCRChannelChangePin.fromArray(data);
                if(null != pPic)
                    return pPic;
            }

            // The specific types are tried first; the generic parser below is limited to a
            // narrower byte range.
            if(0xE0 == id)
            {
                pPic = CFramePowerOffI.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameChannelChangeI.fromArray(data);
                if(null != pPic)
                    return pPic;

                // The PIN variants of the two frames above.
                pPic = CFramePowerOffIPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = CFrameChannelChangeIPin.fromArray(data);
                if(null != pPic)
                    return pPic;

                pPic = SoldelinFrame.fromArray(data);
                if(null != pPic)
                    return pPic;

                // id now holds the whole first byte, so the last attempt covers 0xE0 to 0xE3 only.
                id = data[0];
                if((id >= 0xE0)
                   && (id <= 0xE3)
                  )
                {
                    pPic = CDiSEqCFrame.fromArray(data);
                    if(null != pPic)
                        return pPic;
                }
            }

            // Reached by every unmatched frame except the 0xAB case above.
            if(Module1.FULL_VERSION && withCustomFrame)
            {
                return new CCustomFrame(data);
            }
            return null;
        }
        return null;
    }
    /// <summary>
    /// Allows the custom-frame fallback.
    /// </summary>
    public static CFilter find(byte[] data)
    {
        return find(data, true);
    }

    /// <summary>
    /// Each request slot in pArray holds a chain of filters linked through Next. Flag bit 1 on a
    /// parsed filter starts a new slot, bit 16 turns on block-write mode and bit 8 closes the slot
    /// after adding the filter. A non-null line that fails to parse is reported through
    /// Module1.showError and discards everything loaded, so the call returns null.
    /// </summary>
    public static CRequest load(IFile file)
    {
        // Initial capacity; grows by 1024 whenever index reaches the last slot.
        INT arraySize = 8192;
        CRequest[] pArray = new CRequest[arraySize];
        CFilter pPrev = null;
        // Set by a filter with flag 16 and cleared by the next start flag without 16 or by an end
        // flag.
        BOOL isFilterBlockWrite = false;
        // 0 until the first data line of a block-write section sets it to 16 or 32.
        INT writeBlockSize = 0;
        byte[] line;
        int index = 0;
        int size;

        while(index < pArray.Length)
        {
            line = file.readLine();

            // Right after a flag-16 filter, raw data lines are chained as CNvramWriteBurst frames
            // without going through find.
            if(isFilterBlockWrite)
            {
                if(null != pPrev && null != line)
                {
                    // The first data line fixes the block size, accepted only at 16 or 32 bytes;
                    // otherwise writeBlockSize stays 0 and the line is parsed normally below.
                    if(0 == writeBlockSize)// first line
                    {
                        size = line.Length;
                        if(32 == size || 16 == size)
                        {
                            writeBlockSize = size;
                        }
                    }

                    // Lines of the fixed size are consumed as a run; the first line of another
                    // length, or null at end of file, falls through to find.
                    if(line.Length == writeBlockSize)
                    do
                    {
                        pPrev.Next = CNvramWriteBurst.fromArray(line);
                        // A line CNvramWriteBurst rejects ends the run and is then offered to
                        // find.
                        if(null == pPrev.Next)
                            break;
                        line = file.readLine();
                        pPrev = pPrev.Next;
                    } while(null != line && line.Length == writeBlockSize);
                }
            }

            // find(null) returns null, so end of file takes the else branch below.
            CFilter pFilter = find(line);
            if(null != pFilter)
            {
                if(0 != (pFilter.Flag & 1))
                {
                    // Moves to a new slot only when the current one is used, so consecutive start
                    // flags leave no empty slots.
                    if(null != pArray[index])
                        index++;

                    if(0 != (pFilter.Flag & 16))
                    {
                        isFilterBlockWrite = true;
                        writeBlockSize = 0;
                    }
                    else
                    {
                        isFilterBlockWrite = false;
                    }
                }

                // E.g. with the initial 8192 slots, reaching index 8191 grows the array to 9216
                // before the slot is written.
                if(arraySize - 1 == index)
                {
                    arraySize += 1024;
                    System.Array.Resize(ref pArray, arraySize);
                }

                // An empty slot starts a new request headed by this filter; otherwise the filter
                // is appended to the current chain.
                if(null == pArray[index])
                {
                    CRequest newItem = new CRequest(pFilter);
                    pArray[index] = newItem;
                    pPrev = pFilter;
                }
                else
                {
                    pPrev.Next = pFilter;
                    pPrev = pFilter;
                }

                // After bit 8 the next filter always lands in a fresh slot, and block-write mode
                // ends.
                if(0 != (pFilter.Flag & 8))
                {
                    isFilterBlockWrite = false;
                    writeBlockSize = 0;
                    index++;
                }
            }
            else
            {
                // At a normal end of file, counting the last filled slot makes index equal the
                // number of requests, which the resize below uses as the exact length.
                if(null != pArray[index])
                    index++;

                if (null != line)
                {
                    String errStr = CStringConverter.ToHex(line, line.Length);
                    Module1.showError("Invalid command: " + errStr);
                    // Resetting index empties the array below, so one bad line discards all
                    // requests.
                    index = 0;
                }

                System.Array.Resize(ref pArray, index);
                break;
            }
        }
        // Closed whether loading succeeded or stopped on an error.
        file.close();

        CRequest result;
        // An empty file or a parse error leaves a zero-length array and a null result.
        if(0 != pArray.Length)
        {
            result = new CRequest(pArray);
        }
        else
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Returns null for a null filename; otherwise reads the file through CDiseqcFile.
    /// </summary>
    public static CRequest load(string filename)
    {
        if(null == filename)
            return null;

        return load(new CDiseqcFile(filename));
    }
}

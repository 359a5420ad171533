/*
 * Reads blocks of device memory over a CPic link and either returns the bytes or hands them to
 * log, burn-in and spectrum objects carried in a Params instance. Each reader sends an enter frame
 * that selects a memory area or capture mode. It then repeats CNvramRead requests, asking each
 * time for the bytes still missing, until the expected length arrives, an answer fails or a
 * consumer rejects the data. Each call whose enter frame gets an answer finishes with
 * pic.burst_term(). The LZ variants first receive a 4-byte header whose first two bytes give the
 * compressed length big-endian, collect that many bytes after it, and pass the whole stream,
 * header included, to Module1.DecompressLZ with an output buffer of the expected plain size.
 */
using System;

using BYTE = System.Byte;
using INT = System.Int32;
using UINT = System.UInt32;

public class CDeviceReader
{
    /// <summary>
    /// Returns the buffer only when exactly size bytes arrived, otherwise null. With size 0 nothing
    /// is read and an empty array comes back, even if the enter frame fails.
    /// </summary>
    public static BYTE [] Config(CPic pic, INT offset, INT size, Params p)
    {
        BYTE [] buffer = new BYTE [size];
        INT readed = 0;
        INT pos;
        INT count;
        INT readSize = p.readSize;
        CProgress.CAtom pAtom;
        CNvramEnterPersoRo pPersoRo;
        CNvramRead pFrameRead;

        // 0/size is always 0, so this resets the bar to 0%; the size check keeps the division off
        // zero.
        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(0/size);

        pPersoRo = new CNvramEnterPersoRo(offset);
        // A null reply to the enter frame skips all reads, but burst_term below still runs and
        // readed stays 0, so a non-zero size yields null.
        if(null != pic.send_frame(pPersoRo))
        {
            pFrameRead = new CNvramRead();

            if(0 != size)
            {
                do
                {
                    // Each request asks for the remainder, capped at readSize; e.g. size 70 with
                    // the default 31 asks for 31, 31 and then 8, and a short answer only makes the
                    // next remainder larger.
                    pos = size - readed;
                    count = pos <= readSize ? pos : readSize;

                    pFrameRead.Count = count;
                    // A non-zero onAnswer result counts as a failed read and stops the loop.
                    if(0 != pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                        break;

                    // The chunk lands at position readed in buffer; a zero result from Copy aborts
                    // the transfer.
                    if(0 == ByteBuffer.Copy(pFrameRead.Data, buffer, readed))
                        break;

                    // Advances by the length actually received, not by the requested count.
                    readed += pFrameRead.Data.Length;

                    if(null != (pAtom = p.Progress))
                        pAtom.Percent = (uint)(readed * 100 / size);
                } while(readed != size);
            }
        }

        pic.burst_term();

        // size*100/size sets 100% once the transfer ends, whether or not it completed.
        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(size * 100 / size);

        if(readed != size)
            return null;

        return buffer;
    }

    /// <summary>
    /// Reads an 8-byte header and then the body into p.LTL[p.Index], which must accept the header
    /// through setHeader before any body is read. p.OnLongTermLog(p.Index) is called at the end
    /// whatever the outcome, so the callback also runs after a failed or partial read.
    /// </summary>
    public static void LongTermLog(CPic pic, INT offset, INT size, Params p)
    {
        INT readed;
        CProgress.CAtom pAtom;
        // p.Index must be a valid index into p.LTL; it is used before any frame is sent.
        CLongTermLog pLongTermLog = p.LTL[p.Index];

        CNvramRead pFrameRead = null;
        CNvramEnterProgRo pNvramAddr = new CNvramEnterProgRo(offset);

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(0/size);

        if(null != pic.send_frame(pNvramAddr))
        {
            pFrameRead = new CNvramRead();
            Module1.Sleep(100);

            pFrameRead.Count = 8;
            if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
            {
                // The body length excludes the header bytes actually received; e.g. size 1008 with
                // an 8-byte header leaves 1000, and progress is then computed against 1000.
                size -= pFrameRead.Data.Length;
                if(pLongTermLog.setHeader(pFrameRead.Data, size))
                {
                    readed = 0;
                    while(readed < size)
                    {
                        // Each request asks for everything still missing; a shorter answer just
                        // leaves more for the next pass.
                        pFrameRead.Count = size - readed;

                        if(0 != pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                            break;

                        // add returning false means the log refused the data, and reading stops
                        // there.
                        if(false == pLongTermLog.add(pFrameRead.Data))
                            break;

                        readed += pFrameRead.Data.Length;

                        if(0 != size && null != (pAtom = p.Progress))
                            pAtom.Percent = (uint)(readed * 100 / size);
                    };
                }
            }
        }

        pic.burst_term();

        // If nothing is left after the header, size is 0 and no final percentage is set.
        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(size * 100 / size);

        p.OnLongTermLog(p.Index);
    }

    /// <summary>
    /// Reads a burn-in record the way LongTermLog reads a log: the 8-byte header into p.BurnIn,
    /// then, once the header is accepted, the samples until size bytes (minus the header, or more
    /// when the header's duration asks for more) have been added.
    /// </summary>
    public static unsafe void BurnIn(CPic pic, INT offset, INT size, Params p)
    {
        INT readed;
        CProgress.CAtom pAtom;
        // p.BurnIn must be set; it is used without a check.
        CBurnIn pBurnIn = p.BurnIn;

        CNvramRead pFrameRead = null;
        CNvramEnterProgRo pNvramAddr = new CNvramEnterProgRo(offset);

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(0/size);

        if(null != pic.send_frame(pNvramAddr))
        {
            pFrameRead = new CNvramRead();
            Module1.Sleep(100);

            pFrameRead.Count = CBurnIn.HEADER_SIZE;
            if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
            {
                size -= pFrameRead.Data.Length;
                // setHeader gets a pointer to size, which is why the method is declared unsafe;
                // whatever it writes back becomes the loop bound and the progress base.
                if(pBurnIn.setHeader(true, pFrameRead.Data, &size))
                {
                    readed = 0;
                    while(readed < size)
                    {
                        pFrameRead.Count = size - readed;

                        if(0 != pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                            break;

                        if(false == pBurnIn.add(pFrameRead.Data))
                            break;

                        readed += pFrameRead.Data.Length;

                        if(0 != size && null != (pAtom = p.Progress))
                            pAtom.Percent = (uint)(readed * 100 / size);
                    }
                }
            }
        }

        // Unlike LongTermLog, no callback is raised; the caller reads the result from p.BurnIn.
        pic.burst_term();

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(size * 100 / size);
    }

    /// <summary>
    /// Fetches an LZ-compressed image from offset, decompresses it into size bytes and, only when
    /// p.LTL[p.Index].setFullDB accepts that buffer, raises p.OnLongTermLog.
    /// </summary>
    public static void LongTermLogLZ(CPic pic, INT offset, INT size, Params p)
    {
        CNvramRead pFrameRead = null;
        ByteBuffer pfile = new ByteBuffer(0);
        CProgress.CAtom pAtom;
        CNvramEnterProgRoLZ pNvramAddr = new CNvramEnterProgRoLZ(offset);
        int i, t, n, sizeOfHeader = 4;
        CLongTermLog pLongTermLog = p.LTL[p.Index];

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(0/size);

        if(null != pic.send_frame(pNvramAddr))
        {
            pFrameRead = new CNvramRead();
            pFrameRead.setTimeoutSec(8);
            Module1.Sleep(50);

            // The first read asks for 10 bytes: the 4-byte header plus the start of the compressed
            // data.
            pFrameRead.Count = 10;
            if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
            {
                pfile.PushBack(pFrameRead.Data);

                //check size
                if (pfile.Length >= sizeOfHeader)
                {
                    // n is the compressed payload length, big-endian in the first two bytes;
                    // header bytes 2 and 3 are not examined.
                    t = ((byte[])pfile)[0] << 8;
                    n = ((byte[])pfile)[1] | t;

                    // i counts payload bytes already received past the header; e.g. a 10-byte
                    // first answer starting 0x01 0x2C gives n = 300, i = 6, and the next request
                    // asks for 294.
                    i = pfile.Length - sizeOfHeader;
                    while (i < n)
                    {
                        pFrameRead.Count = n - i;
                        if(0 != pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                            break;

                        i = pFrameRead.Data.Length + i;
                        pfile.PushBack(pFrameRead.Data);
                        // Progress here is relative to the compressed length n, not to size.
                        if(0 != n && null != (pAtom = p.Progress))
                            pAtom.Percent = (uint)(i * 100 / n);
                    }
                }
            }
            // burst_term runs only when the enter frame was answered.
            pic.burst_term();
        }

        if (null != (byte[])pfile)
        {
            byte[] buffer = new byte[size];
            // Even a partial stream is offered to DecompressLZ; only its success plus setFullDB's
            // acceptance trigger the callback.
            if(Module1.DecompressLZ((byte[])pfile, buffer))
            if (pLongTermLog.setFullDB(buffer))
            {
                p.OnLongTermLog(p.Index);
            }
        }

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(size * 100 / size);
    }

    /// <summary>
    /// Collects an uncompressed spectrum into p.Spectrum: each answer is appended with add until
    /// Spectrum.Size bytes have arrived, an empty answer comes or a read fails. When pic, p or
    /// p.Spectrum is null nothing happens, not even burst_term.
    /// </summary>
    public static void ReadSpectrum(CPic pic, Params p)
    {
        if(null != pic && null != p && p.Spectrum != null)
        {
            CNvramRead pFrameRead = null;
            // The reply to the capture frame is not checked; reading starts regardless.
            pic.send_frame(new CNvramEnterCaptureRo());

            Module1.Sleep(100);

            INT readed = 0;
            INT size = p.Spectrum.Size;
            CProgress.CAtom pAtom;

            pFrameRead = new CNvramRead();
            pFrameRead.Count = size;
            if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
            {
                do
                {
                    // Each chunk is handed over before the length checks, so a final empty chunk
                    // is passed to add too.
                    p.Spectrum.add(pFrameRead.Data);

                    INT dataLen = pFrameRead.Data.Length;
                    readed += dataLen;
                    if(0 != size && null != (pAtom = p.Progress))
                        pAtom.Percent = (uint)(readed * 100 / size);

                    // Stopping on an empty answer keeps a zero-length reply from repeating the
                    // same request forever.
                    if((0 == dataLen) || (readed == size))
                        break;

                    pFrameRead.Count = size - readed;

                    Module1.Sleep(20);
                } while(pFrameRead.onAnswer(pic.send_frame(pFrameRead)) == 0);
            }
            pic.burst_term();
        }
    }

    /// <summary>
    /// Compressed counterpart of ReadSpectrum: the capture frame carries p.compressMask, a 4-byte
    /// read yields the header, n payload bytes follow, and the decompressed Spectrum.Size buffer is
    /// passed to add once.
    /// </summary>
    public static void ReadSpectrumLZ(CPic pic, Params p)
    {
        if(null != pic && null != p && p.Spectrum != null)
        {
            CNvramRead pFrameRead = null;

            CNvramEnterCaptureRo pNvramAddr = new CNvramEnterCaptureRo(p.compressMask);
            pNvramAddr.Sleep = 2;

            pic.send_frame(pNvramAddr);

            INT readed = 0;
            INT size = p.Spectrum.Size;

            ByteBuffer pfile = new ByteBuffer(0);

            pFrameRead = new CNvramRead();
            pFrameRead.Count = 4;
            pFrameRead.Sleep = 1;

            // At least two bytes are needed to form n; otherwise no payload is requested and only
            // burst_term follows.
            if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)) && pFrameRead.Data.Length >= 2)
            {
                pfile.PushBack(pFrameRead.Data);
                INT t = ((byte[])pfile)[0] << 8;
                Int32 n = ((byte[])pfile)[1] | t;

                // readed counts payload bytes only; the header is already in pfile and not
                // counted.
                pFrameRead.Count = n;
                Module1.Sleep(20);

                INT dataLen;
                CProgress.CAtom pAtom;
                // If the first payload read fails, the loop is skipped and the header-only stream
                // still goes to DecompressLZ below.
                if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                do
                {
                    dataLen = pFrameRead.Data.Length;
                    readed += dataLen;
                    pfile.PushBack(pFrameRead.Data);

                    if(0 != n && null != (pAtom = p.Progress))
                        pAtom.Percent = (uint)(readed * 100 / n);

                    if((0 == dataLen) || (readed == n))
                        break;

                    pFrameRead.Count = n - readed;
                    Module1.Sleep(20);
                } while(pFrameRead.onAnswer(pic.send_frame(pFrameRead)) == 0);
            }
            pic.burst_term();

            if (null != (byte[])pfile)
            {
                byte[] buffer = new byte[size];
                // add receives the decompressed buffer only when DecompressLZ reports success.
                if(Module1.DecompressLZ((byte[])pfile, buffer))
                p.Spectrum.add(buffer);

            }
        }
    }

    /// <summary>
    /// Restarts acquisition and reads the new compressed spectrum, merging it with addDiff rather
    /// than add. The restart frame's own answer may already hold the 4-byte header and the start of
    /// the payload; when it holds fewer than 4 bytes, a separate 4-byte read fetches the header
    /// instead.
    /// </summary>
    public static void ReadSpectrumAgain(CPic pic, Params p)
    {
        if(null != pic && null != p && p.Spectrum != null)
        {
            CNvramRead pFrameRead = null;

            CSpectrumAcquisitionRestart pSpectrumAgain = new CSpectrumAcquisitionRestart();
            pSpectrumAgain.Sleep = (uint)p.Spectrum.getTimeout();

            INT readed = 0;
            INT size = p.Spectrum.Size;
            CProgress.CAtom pAtom;

            ByteBuffer pfile = new ByteBuffer(0);

            pFrameRead = new CNvramRead();
            pFrameRead.Sleep = 1;

            if(0 == pSpectrumAgain.onAnswer(pic.send_frame(pSpectrumAgain)))
            {
                Module1.Sleep(20);

                //check size of header or a part of the (next) header
                if ((null != pSpectrumAgain.Data) && (pSpectrumAgain.Data.Length >= 4))
                {
                    pfile.PushBack(pSpectrumAgain.Data);
                }
                else
                {
                    pFrameRead.Count = 4;
                    if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                    {
                        pfile.PushBack(pFrameRead.Data);
                    }
                    Module1.Sleep(20);
                }

                //check size
                if (pfile.Length >= 4)
                {
                    INT t = ((byte[])pfile)[0] << 8;
                    INT n = ((byte[])pfile)[1] | t;

                    // Payload already in hand is counted; e.g. a 10-byte restart answer with n =
                    // 200 gives readed 6 and a request for 194.
                    readed = pfile.Length - 4;
                    pFrameRead.Count = n - readed;
                    // When the restart answer already held the whole payload or more, Count is not
                    // positive and no read is made.
                    if (pFrameRead.Count > 0)
                    {
                        while(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                        {
                            INT dataLen = pFrameRead.Data.Length;
                            readed += dataLen;
                            pfile.PushBack(pFrameRead.Data);

                            if(0 != n && null != (pAtom = p.Progress))
                                pAtom.Percent = (uint)(readed * 100 / n);

                            if((0 == dataLen) || (readed == n))
                                break;

                            pFrameRead.Count = n - readed;
                            Module1.Sleep(20);

                            // Ends the loop if an answer longer than requested drove the remainder
                            // to zero or below.
                            if (pFrameRead.Count <= 0)
                                break;
                        };
                    }
                }
            }
            pic.burst_term();

            if (null != (byte[])pfile)
            {
                byte[] buffer = new byte[size];
                // addDiff receives the decompressed buffer only on success.
                if(Module1.DecompressLZ((byte[])pfile, buffer))
                p.Spectrum.addDiff(buffer);

            }
        }
    }

    /// <summary>
    /// Uses the same exchange as LongTermLogLZ but returns the decompressed size bytes, or null
    /// when decompression fails; a short transfer is still offered to DecompressLZ.
    /// </summary>
    public static byte[] ReadDeviceMemoryLZ(CPic pic, int offset, int size, Params p)
    {
        CNvramRead pFrameRead = null;
        ByteBuffer pfile = new ByteBuffer(0);
        CProgress.CAtom pAtom;

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(0/size);

        CNvramEnterProgRoLZ pNvramAddr = new CNvramEnterProgRoLZ(offset);

        if(null != pic.send_frame(pNvramAddr))
        {
            pFrameRead = new CNvramRead();
            pFrameRead.setTimeoutSec(8);
            Module1.Sleep(50);

            int sizeOfHeader = 4;
            pFrameRead.Count = 10;

            if(0 == pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
            {
                pfile.PushBack(pFrameRead.Data);

                //check size
                if (pfile.Length >= sizeOfHeader)
                {
                    INT t = ((byte[])pfile)[0] << 8;
                    INT n = ((byte[])pfile)[1] | t;

                    INT readed;
                    readed = pfile.Length - sizeOfHeader;
                    while (readed < n)
                    {
                        pFrameRead.Count = n - readed;
                        if(0 != pFrameRead.onAnswer(pic.send_frame(pFrameRead)))
                            break;

                        readed = pFrameRead.Data.Length + readed;
                        pfile.PushBack(pFrameRead.Data);

                        if(0 != n && null != (pAtom = p.Progress))
                            pAtom.Percent = (uint)(readed * 100 / n);
                    }
                }
            }
            // burst_term runs only when the enter frame was answered.
            pic.burst_term();
        }

        if(0 != size && null != (pAtom = p.Progress))
            pAtom.Percent = (uint)(size * 100 / size);

        if (null != (byte[])pfile)
        {
            byte[] buffer = new byte[size];
            if(Module1.DecompressLZ((byte[])pfile, buffer))
            {
                return buffer;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the concatenated answers from the area selected at offset, or null when the enter
    /// frame gets no reply or any read fails. No progress is reported, so no Params is needed.
    /// </summary>
    public static byte[] ReadDeviceMemory(CPic pic, int offset, int size)
    {
        CNvramEnterProgRo pNvramAddr = new CNvramEnterProgRo(offset);

        if(null != pic.send_frame(pNvramAddr))
        {
            CNvramRead pNvramRead;
            INT readed;
            ByteBuffer pfile = new ByteBuffer(0);

            pNvramRead = new CNvramRead();
            if (pNvramRead.Count != size)
                if(size < 32)
                    pNvramRead.Count = size;

            Module1.Sleep(100);

            readed = 0;
            while(readed < size)
            {
                // This overrides the Count chosen above; each pass asks for the full remainder.
                pNvramRead.Count = size - readed;
                // Ending the burst before returning null means every exit after an answered enter
                // frame calls burst_term.
                if(0 != pNvramRead.onAnswer(pic.send_frame(pNvramRead)))
                {
                    pic.burst_term();
                    return null;
                }

                pfile.PushBack(pNvramRead.Data);

                readed += pNvramRead.Data.Length;
            }

            pic.burst_term();
            return (byte[])pfile;
        }

        return null;
    }

    /// <summary>
    /// Walks a chain of blocks from 0x2E000 up to 0x30000, each led by a 4-byte header: bytes 0–1
    /// the big-endian payload size, byte 3 a type in its low 5 bits and, in its top 3 bits, a count
    /// of extra 4-byte words. Blocks of type 6 hold 20-byte records, and a matching record yields a
    /// CWToneSetup built from its bytes 8 to 19. Returns null on a failed read, the 0xFFFF end
    /// marker or an exhausted range.
    /// </summary>
    public static CWToneSetup ReadDmduProgCWToneSetup(CPic pic, UINT cfgVer)
    {
        byte[] block;
        INT offset = 0x2E000;// program memory config chunk starts here
        UINT signature = cfgVer;

        do
        {
            block = ReadDeviceMemory(pic, offset, 4);
            if(null ==block || block.Length != 4)
                break;

            UINT size = (UINT)block[0] << 8 | block[1];
            UINT type = block[3];
            INT blockCount = (INT)(type >> 5);

            // A field value of 3 is treated as 4.
            if(blockCount == 3)
                blockCount = 4;

            if(size == 0xFFFF)
                break;// no more config here

            if((type & 0x1F) != 6)// not a config
            {
                // Skips the header, the extra words and the payload, rounded up to a 4-byte
                // boundary; e.g. size 19 with type 0x42 gives 2*4 + 19 + 4 = 31, rounded to 32.
                size = (UINT)(blockCount * 4) + size + 4;
                if(0 != (size & 3))
                {
                    size = (size | 3) + 1;
                }
                offset = (Int32)size + offset;
            }
            else// found the block
            {
                offset += (4);
                block = ReadDeviceMemory(pic, offset, (INT)size);
                // A payload under 20 bytes cannot hold one record and ends the search.
                if(null == block || block.Length != (INT)size || size < 20)
                    break;

                // Trailing bytes beyond a multiple of 20 are ignored.
                UINT cfgCount = (size / 20) * 1;
                INT i = 0;

                while (((INT)cfgCount != i))
                {
                    // Each record's first four bytes form a big-endian 32-bit signature compared
                    // with cfgVer.
                    UINT sig = (uint)((((block[0] << 8 | block[1]) << 8 | block[2]) << 8) | block[3]);
                    // The loop also stops on the last record, so when nothing matches, that last
                    // record's setup is returned.
                    if(sig == signature || (INT)cfgCount == i + 1)
                        break;

                    // Drops the record just checked so the next one starts at index 0.
                    block = ByteBuffer.Sub(block, 20, block.Length - 20);
                    ++i;
                }

                // cfgCount is at least 1 here, so this always holds and the first readable type-6
                // block ends the scan.
                if(i != cfgCount)
                {
                    BYTE [] csetup = new BYTE[12];

                    for (INT iter = 0; iter < 12; ++iter)
                        csetup[iter] = block[iter+8];

                    CWToneSetup setup = new CWToneSetup(csetup);

                    return setup;
                }
            }

        } while (offset < 0x30000);

        return null;
    }

    /// <summary>
    /// Progress may be null, in which case no percentages are reported; the other members are used
    /// only by the readers that need them.
    /// </summary>
    public class Params
    {
        public CProgress.CAtom Progress;
        public CBurnIn BurnIn;
        public CSpectrum Spectrum;
        public byte[] deviceData;
        public Action<CLongTermLog> LongTermLog;
        public CLongTermLog[] LTL;
        public int Index;

        /// <summary>
        /// Chunk cap that Config applies to each read request.
        /// </summary>
        public int readSize = 31;
        /// <summary>
        /// Passed to CNvramEnterCaptureRo by ReadSpectrumLZ.
        /// </summary>
        public byte compressMask = 3;

        /// <summary>
        /// Sets step*100/count percent; skipped when count is 0 or no Progress is set.
        /// </summary>
        public void OnProgress(Int32 step, Int32 count)
        {
            CProgress.CAtom pAtom;
            if (0 != count && null != (pAtom = Progress))
                pAtom.Percent = (uint)(step * 100 / count);
        }
        /// <summary>
        /// idx must be valid for LTL whenever a callback is set.
        /// </summary>
        public void OnLongTermLog(Int32 idx)
        {
            if(LongTermLog != null)
                LongTermLog(LTL[idx]);
        }
    };
}

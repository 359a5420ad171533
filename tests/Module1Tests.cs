/*
 * Checks single members of Module1 and CDiseqcFile on their own, with no worker or simulated
 * programmer. It covers the LZ sector codec's refusals, CRC-32 against its standard check value,
 * the parsing of a .dsq version line and of version strings, and which switch frame ubSwitchFrame
 * builds for each standard, PIN and LO.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// Rules carried by Module1's members: the LZ codec's refusals of damaged sector streams, CRC-32,
/// version parsing and the UB switch frames.
/// </summary>
public class Module1Tests
{
    /// <summary>
    /// Prefixes an LZ stream with the 4-byte header DecompressLZ reads: the packed length, then the
    /// unpacked length, each as a big-endian 16-bit value. For a 300-byte stream of a 4096-byte
    /// sector the header is 01 2C 10 00.
    /// </summary>
    private static byte[] withHeader(byte[] stream, int unpacked)
    {
        byte[] hdr = { (byte)(stream.Length >> 8), (byte)stream.Length, (byte)(unpacked >> 8), (byte)unpacked };
        return hdr.Concat(stream).ToArray();
    }

    [Fact]
    public void DamagedSectorStreamsAreRefused()
    {
        byte[] data = new byte[4096];
        var rnd = new Random(7);
        // Each 512-byte stretch starts with 200 random bytes and ends with 312 bytes that change
        // only every 64, so the sector packs. The fixed seed makes the packed stream the same on
        // every run.
        for (int i = 0; i < data.Length; i++)
            data[i] = (i % 512 < 200) ? (byte)rnd.Next(256) : (byte)(i / 64);
        byte[] packed = Module1.CompressLZ(data);

        // a reply cut short, a destination of the wrong size, a distance before the start
        Assert.False(Module1.DecompressLZ(withHeader(packed, 4096).Take(packed.Length).ToArray(), new byte[4096]));
        Assert.False(Module1.DecompressLZ(withHeader(packed, 4096), new byte[4095]));
        Assert.False(Module1.DecompressLZ(withHeader(new byte[] { 0x05, 0x02 }, 5), new byte[5]));
        // more than a sector, or data that does not pack into a sector write
        Assert.Null(Module1.CompressLZ(new byte[4097]));
        byte[] noise = new byte[4096];
        rnd.NextBytes(noise);
        // Random bytes do not shrink under LZ, so the test expects null instead of a stream.
        Assert.Null(Module1.CompressLZ(noise));
    }

    [Fact]
    public void Crc32IsTheStandardOne()
    {
        // 0xCBF43926 is the well-known check value of the standard CRC-32 over the ASCII digits 1
        // to 9.
        Assert.Equal(0xCBF43926u, Module1.crc32(Encoding.ASCII.GetBytes("123456789")));
    }

    [Fact]
    public void DsqVersionLineAndBadVersions()
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllText(path, "; FW 2,1,1,12 - DB 1.x.3\n7F 01 00 00 00\n");
            var file = new CDiseqcFile(path);
            var info = new CDiseqcFile.VersionInfo();
            Assert.True(file.getVersionInfo(info));
            // The fields 2,1,1,12 become one byte each, most significant first: 02 01 01 0C.
            Assert.Equal(0x0201010Cu, info.firmware);
            Assert.Equal(0u, info.database);          // malformed version reads 0
            Assert.Equal("", info.databaseVersion);
        }
        finally
        {
            File.Delete(path);
        }

        Assert.Equal(0, Module1.versionStrToInt("1.2.3.4.5"));
        Assert.Equal(0, Module1.versionStrToInt("256.1"));
        Assert.True(Module1.sameVersion("21", "0.0.0.21"));
        Assert.False(Module1.sameVersion("2.x", "2.x"));
        // The test expects 0 on any non-digit, and a leading zero read as decimal, not octal.
        Assert.Equal(0u, Module1.parse("12a"));
        Assert.Equal(1234u, Module1.parse("01234"));
    }

    private static DB_UB_Config ub(STANDARD standard, int index, int pin)
    {
        var cfg = new DB_UB_Config();
        cfg.standard = standard;
        cfg.ub = index;
        cfg.frequency = 1210;
        cfg.transponder = 11778;
        cfg.position = POSITION.B;
        cfg.polarization = POLARIZATION.HORIZONTAL;
        cfg.pin = pin;
        return cfg;
    }

    private static object prop(CFilter f, string name)
    {
        return f.GetType().GetProperty(name).GetValue(f, null);
    }

    [Fact]
    public void UbSwitchFrameFollowsStandardPinAndLo()
    {
        LO lo = new LO(9750, 10600);

        // The test expects pin 256 to give the frame without a PIN and pin 33 the PIN variant.
        // With a null LO it expects a power-off frame: the PIN one for pin 0 under EN50494, and
        // the one without a PIN for 256 under EN50607.
        CFilter on494 = Module1.ubSwitchFrame(ub(STANDARD.EN50494, 2, 256), lo);
        Assert.Equal("CFrameChannelChangeI", on494.GetType().Name);
        Assert.Equal(11778, prop(on494, "Transponder"));
        Assert.Equal(POSITION.B, prop(on494, "Position"));

        CFilter on607 = Module1.ubSwitchFrame(ub(STANDARD.EN50607, 20, 33), lo);
        Assert.Equal("CFrameChannelChangeIIPin", on607.GetType().Name);
        Assert.Equal(33u, prop(on607, "PIN"));
        Assert.Equal(POLARIZATION.HORIZONTAL, prop(on607, "Polarization"));

        Assert.Equal("CFramePowerOffIPin", Module1.ubSwitchFrame(ub(STANDARD.EN50494, 1, 0), null).GetType().Name);
        Assert.Equal("CFramePowerOffII", Module1.ubSwitchFrame(ub(STANDARD.EN50607, 5, 256), null).GetType().Name);
    }
}

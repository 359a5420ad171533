/*
 * Holds one Config per MODE, each pairing a bit mask built from the FLAG_ and ODU_ constants with
 * an array of DB_DEV_Config entries. The constructor creates all four Config objects but leaves
 * each cfg array null. getItemsCount tolerates a null cfg, but ToString(int) needs cfg assigned
 * first. getItemsCount filters entries by availability and group mask, and ToString(int) renders
 * one entry with fields chosen by the mode.
 */
using System;
using System.Security.Cryptography;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Windows.Forms;

public class CDevChannel
{
    public enum MODE : int
    {
        ALIGN = 0,
        FIXED = 1,
        DYNAMIC = 2,
        SCR = 3,
    }

    public class Config
    {
        public static int FLAG_NONE = 0;
        public static int FLAG_STANDARD = 1;
        public static int FLAG_FREQ = 2;
        public static int FLAG_BW = 4;
        public static int FLAG_PIN = 8;
        public static int FLAG_TRANSPONDER = 16;
        public static int FLAG_POSITION = 32;
        public static int FLAG_POLARIZATION = 64;
        public static int FLAG_POWER = 0;
        public static int FLAG_AGC = 256;
        public static int ODU_UB_CSS = 262;
        public static int ODU_UB_ALIGN = 262;
        public static int ODU_FIXED_FREQ = 112;

        public MODE mode;
        public UInt32 flag;
        public UInt32 map;

        public DB_DEV_Config[] cfg;

        /// <summary>
        /// The flag value depends on the mode and is built by OR-ing constants: ALIGN gives 262 |
        /// 16 | 64 = 342, FIXED gives 112 | 262 = 374, DYNAMIC gives 262 | 8 | 1 = 271, and SCR
        /// gives 4 | 2 = 6. map starts at zero.
        /// </summary>
        public Config(MODE mode)
        {
            this.mode = mode;
            this.map = 0;
            switch (mode)
            {
                case MODE.ALIGN:
                    this.flag = (uint)(ODU_UB_ALIGN | FLAG_TRANSPONDER | FLAG_POLARIZATION);
                    break;
                case MODE.FIXED:
                    this.flag = (uint)(ODU_FIXED_FREQ | ODU_UB_CSS);
                    break;
                case MODE.DYNAMIC:
                    this.flag = (uint)(ODU_UB_CSS | FLAG_PIN | FLAG_STANDARD);
                    break;
                case MODE.SCR :
                    this.flag = (uint)(FLAG_BW | FLAG_FREQ);
                    break;
                default:
                    this.flag = (uint)FLAG_NONE;
                    break;
            }
        }

        /// <summary>
        /// Counts entries that are Available and share at least one bit of Group with outMask. A
        /// null cfg or a zero mask yields 0.
        /// </summary>
        public int getItemsCount(UInt32 outMask)
        {
            int count = 0;
            if (this.cfg != null)
                for (int i = 0; i < this.cfg.Length; i++)
                {
                    if (this.cfg[i].Available && (this.cfg[i].Group & outMask) != 0)
                        count++;
                }
            return count;
        }

        /// <summary>
        /// The text starts with the mode name and the index, e.g. "FIXED0", and an unavailable
        /// entry returns only that prefix. A null cfg or an out-of-range i throws.
        /// </summary>
        public string ToString(int i)
        {
            string info = this.mode.ToString() + i;
            var item = this.cfg[i];
           
            if (item.Available)
            {
                // FIXED sets both needA and needY, giving "FIXED0 = frequency, group, bandwidth,
                // pin => position, transponder, polarization". ALIGN combines X and Y, DYNAMIC
                // uses A alone, and SCR appends nothing.
                bool needA = (this.mode == MODE.DYNAMIC || this.mode == MODE.FIXED) ? true : false;
                bool needX = (this.mode == MODE.ALIGN) ? true : false;
                bool needY = (this.mode == MODE.ALIGN || this.mode == MODE.FIXED) ? true : false;
                if (needA)
                {
                    info += " = " + item.Frequency + ", " + item.Group + ", "+ item.Bandwidth+", " + item.Pin;
                }
                if(needX)
                {
                    info += " = " + item.Frequency+", "+ item.AGC+", "+ item.Bandwidth;
                }
                if (needY)
                {
                    info += " => " + this.cfg[i].Position.ToString() + ", "+ this.cfg[i].Transponder + ", "+ this.cfg[i].Polarization.ToString();
                }
            }
            return info;
        }
    }

    public Config Align;
    public Config Fixed;
    public Config Dynamic;
    public Config SatCR;

    public CDevChannel()
    {
        this.Align = new Config(MODE.ALIGN);
        this.Fixed = new Config(MODE.FIXED);
        this.Dynamic = new Config(MODE.DYNAMIC);
        this.SatCR = new Config(MODE.SCR);
    }
}

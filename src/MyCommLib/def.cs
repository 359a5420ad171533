namespace MyCommLib
{
    /// <summary>
    /// Flag words of this library's frames. Each flag is its own bit and they are added together;
    /// RESPONSE_EXPECTED and INFO carry the group bits (MAIN, ADVANCED) the frame generator lists.
    /// </summary>
    public static class def
    {
        public const uint CMD_FLAG_RESPONSE_EXPECTED = 0x10400;
        public const uint CMD_FLAG_INFO = 0x20000;
        public const uint CMD_FLAG_DIRECT = 0x200000;
        public const uint CMD_FLAG_TIMEOUT100 = 0x400000;
        public const byte CMD_LOWPOWER = 0xAC;
    }

    /// <summary>
    /// The chip families under this library's names, with the firmware versions its frames need.
    /// </summary>
    public static class OS
    {
        public const global::OS SC2 = global::OS.ENTROPIC;
        public const global::OS AVR32 = global::OS.BROADCOM;
        public const global::OS RAWAPI = global::OS.MXLLORNEREX;
        public const uint SC2_v3_3 = 0x10;
        public const uint AVR32_MK2_GPADC = 0x1;
        public const uint RAWAPI_1_5 = 0x150000;
    }
}

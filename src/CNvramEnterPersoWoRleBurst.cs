/// <summary>
/// Burst variant of the mode-4 personalisation write entry; it adds no trailing byte or flag of its
/// own and is recognised by probing with 17u instead of 1u.
/// </summary>
internal class CNvramEnterPersoWoRleBurst : CNvramEnter {
    public static CNvramEnterPersoWoRleBurst fromArray(byte[] data) {
        CNvramEnterPersoWoRleBurst frame = new CNvramEnterPersoWoRleBurst(0);
        if (!frame.probe (data, 2, 17u)) {
            return null;
        }

        return frame;
    }

    public CNvramEnterPersoWoRleBurst(int offset)
    : base("Enter Personalisation Area (Write RLE Burst)", 4, offset) {
        m_shortName = "Write DB RLE Burst";
    }
}

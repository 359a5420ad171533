/// <summary>
/// Reads and writes the same configure fields as CFrameDlnbConfig, shifted two bytes into a 10-byte
/// frame. fromArray returns it only when probe accepts the data, otherwise null.
/// </summary>
public class CFrameDlnbConfigLong : CFrameDlnbConfig {
    public static CFrameDlnbConfigLong fromArray(byte[] data) {
        CFrameDlnbConfigLong frame = new CFrameDlnbConfigLong();
        CFrameDlnbConfigLong ret;
        if (frame.probe(data, 1, 5u)) {
            ret = frame;
        } else {
            ret = null;
        }
        return ret;
    }

    public CFrameDlnbConfigLong()
    : base(2, 10) {
    }
}

/*
 * Defines the 0xAE register read as a CRC frame with no extra setup; fromArray rebuilds one and
 * returns it only if probe accepts the bytes.
 */
namespace MyCommLib
{
    public class CFrameGetRegisterValue : CCrcFrame
    {
        public CFrameGetRegisterValue()
            : base("Get Register", 0xae, 5,20)
        {
        }
        public static CFrameGetRegisterValue fromArray(byte[] data)
        {
            CFrameGetRegisterValue frame = new CFrameGetRegisterValue();
            if (frame.probe(data, 1, 10))
                return frame;
            return null;
        }
    }
}

/// <summary>
/// Reuses the confirm frame's 24-bit length layout and answer check under sub-command 0x22, with
/// the length starting at 0.
/// </summary>
class CNvramConfirmCrypt : CNvramConfirm
{
    public static new CNvramConfirm fromArray(byte[] data)
    {
        CNvramConfirmCrypt pThis = new CNvramConfirmCrypt();
        return (pThis.probe(data, 2, 0)) ? pThis : null;
    }//--------------------------------------------------------------------

    public CNvramConfirmCrypt()
        : base("Confirm Crypt", 0x22)
    {

    }
}

/// <summary>
/// Sends sub-command 0x3A to the UC address with two fixed bytes, 0x6C and 0x93, in send[2..3], and
/// fromArray recognises such frames through probe. A reply succeeds when the base checks pass and
/// byte 1 is 1, and gives -5 otherwise. When flag bit 0x100 is set, every answer is accepted.
/// </summary>
class CNvramEnableBootUpdate : CNvramFilter
{


    public CNvramEnableBootUpdate()
        : base("Enable Boot Update", ADDRESS.UC, 0x3A, 4, 2)
    {
        m_frame.send[2] = 0x6C;
        m_frame.send[3] = 0x93;
    }

    new public static CNvramEnableBootUpdate fromArray(byte[] data)
    {
        CNvramEnableBootUpdate pThis = new CNvramEnableBootUpdate();
        return (pThis.probe(data, 4, 1)) ? pThis : null;
    }
    //--------------------------------------------------------------------


    //---------------------------------------------
    // Function : check_answer
    // Access :protected
    //
    // Description: parses answer [answer] and checks validity.
    //---------------------------------------------
    protected override int check_answer(byte[] answer)
    {
        if ((m_flag & 0x100) != 0)
            return 0; // Ignore error !!
        int status = base.check_answer(answer);
        if (status == 0)
            status = (answer[1] == 1) ? status : -5; // confirm status
        return status;
    } //-- check_answer
}

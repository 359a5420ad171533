/// <summary>
/// Sends sub-command 0x08 to the UC address in a 10-byte frame with a 200 ms answer timeout. A
/// reply succeeds only when the base checks pass and byte 1 equals 1; otherwise the result is -5.
/// </summary>
class CNvramCwOTA : CNvramFilter
{

   public CNvramCwOTA()
      : base("Set CW OTA", ADDRESS.UC, 0x08, 10, 2)
   {
      m_frame.timeout100ms = 0x02; // timeout to receive SCM answer is 200 ms
   }

   new public static CNvramCwOTA fromArray(byte[] data)
   {
      CNvramCwOTA pThis = new CNvramCwOTA();
      return (pThis.probe(data, 2, 0x08)) ? pThis : null;
   }
   //--------------------------------------------------------------------



   protected override int check_answer(byte[] answer)
   {
      int status = base.check_answer(answer);
      if (0 == status)
         status = (1 == answer[1]) ? 0 : -5;
      return status;
   }
}

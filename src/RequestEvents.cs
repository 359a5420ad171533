/// <summary>
/// Event signature passing the sender and the CRequest involved.
/// </summary>
public delegate void RequestEventHandler(object sender, CRequest request);

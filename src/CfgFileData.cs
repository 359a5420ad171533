/// <summary>
/// Pairs a database image in data with its DLNB settings.
/// </summary>
public class CfgFileData
{
    public byte[] data;
    public DLNB dlnb;
}

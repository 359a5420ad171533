/// <summary>
/// Callback signatures for found devices, scan progress and scan stop.
/// </summary>
public delegate void FoundDevsDelegate(uint numDevs);
public delegate void ProgressDelegate(int promil);
public delegate void ScanStoppedDelegate();

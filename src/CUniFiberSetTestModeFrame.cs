/// <summary>
/// Command 146 with subcommand 14 and no parameter bytes.
/// </summary>
public class CUniFiberSetTestModeFrame : global::CUniFiberFrame
{
    public CUniFiberSetTestModeFrame()
		: base("[UF] SetTestMode", 146, 5, 1)
	{
		base.m_frame.send[2] = 14;
		updateCrc();
	}
}

/// <summary>
/// Tests run in test mode: command 146, subcommand 14 and the test number in byte 3, to the device
/// address in byte 1. The reply is the single acknowledgement byte 85. No frame fixes the test
/// numbers: they are 1 to 5 in the order the frame generator lists the tests.
/// </summary>
public class CUfTestFrame : global::CUniFiberFrame
{
    protected CUfTestFrame(string name, byte test, int address)
		: base(name, 146, 6, 1)
	{
		base.m_frame.send[1] = (byte)(address & 3);
		base.m_frame.send[2] = 14;
		base.m_frame.send[3] = test;
		updateCrc();
	}
}

public class CUfSmatvTest : CUfTestFrame
{
    public CUfSmatvTest(int address) : base("[UF] SMATV Test", 1, address) { }
}

public class CUfSatcrRotationTest : CUfTestFrame
{
    public CUfSatcrRotationTest(int address) : base("[UF] SatCR Rotation Test", 2, address) { }
}

public class CUfSatcrPolarisationTest : CUfTestFrame
{
    public CUfSatcrPolarisationTest(int address) : base("[UF] SatCR Polarisation Test", 3, address) { }
}

public class CUfSatcrMotorTest : CUfTestFrame
{
    public CUfSatcrMotorTest(int address) : base("[UF] SatCR Motor Test", 4, address) { }
}

public class CUfPowerOnSelfTest : CUfTestFrame
{
    public CUfPowerOnSelfTest(int address) : base("[UF] Power On Self Test", 5, address) { }
}

/// <summary>
/// Reset choices 0 to 8 in groups DB0 to DB2; DB3 is 9.
/// </summary>
public enum FactoryResetInput : ushort
{
	DB0_Quattro_Default = 0,
	DB0_Quattro_A = 1,
	DB0_Quattro_B = 2,
	DB0_Quattro_C = 3,
	DB0_Quattro_D = 4,
	DB1_Wideband_Default = 5,
	DB1_Wideband_AB = 6,
	DB1_Wideband_CD = 7,
	DB2_Factory_Test = 8,
	DB3
}

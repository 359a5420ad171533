/*
 * Declares an agc correction contract mapping int config values to decimal user values per
 * frequency, plus a console contract.
 */
using System.Windows.Forms;

public interface CAgcCorrection
{
	decimal getStep();
	decimal getPositiveTilt();
	decimal getNegativeTilt();
	bool hasAbsoluteValues();

	decimal getUsrValue(int agc, int frequency);
	int getCfgValue(decimal agc, int frequency);
}

public interface CConsole
{
	void write(string str);
	void writeline(string str);
	void clear();
	void disconnect();
}

public delegate void ConLostDelegate();

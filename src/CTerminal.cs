/*
 * Console target that writes straight to the process console; disconnect does nothing.
 */
using System;

using System.Timers;

public class CTerminal : CConsole
{
    public virtual void write(string str)
    {
        Console.Write(str);
    }
    public virtual void writeline(string str)
    {
        Console.WriteLine(str);
    }
    public virtual void clear()
    {
        Console.Clear();
    }
    public virtual void disconnect()
    {

    }
}

/*
 * Power-of-two values, so several can be combined with bitwise OR.
 */
using System.Diagnostics.CodeAnalysis;

public enum IFACE : uint
{
	OFF = 0x00,
	USB = 0x01,
	BLUETOOTH = 0x02,
	MQTT = 0x04
}

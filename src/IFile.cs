/// <summary>
/// Read-only file contract: position, length, whole or line reads, close.
/// </summary>
public interface IFile
{
	int Position { get; }
	int Length { get; }

	byte[] read();
	byte[] readLine();
	void close();
}

/// <summary>
/// Mutable record of a uint begin, a uint end and one of eight TYPE kinds; the constructor sets all
/// three, and each property reads or replaces one of them.
/// </summary>
public class Block {
   public enum TYPE { BOOTCODE, FIRMWARE, RECOVERY, DATABASE, UPDATABLE, BURNIN, LTL, SPECTRUM }
   public Block (uint begin, uint end, TYPE type) { m_begin=begin; m_end=end; m_type=type; }
   public uint Begin { get { return m_begin; } set { m_begin = value; } }
   public uint End  { get { return m_end; } set { m_end = value; } }
   public TYPE Type  { get { return m_type; } set { m_type = value; } }
   private uint m_begin, m_end; private TYPE m_type;
}

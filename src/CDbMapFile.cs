/*
 * Reads every two-part line of the text file in the constructor, keys each quoted description by a
 * number packed from a comma-separated pair in the first part, and closes the reader once done;
 * getDescForDbCrc then answers lookups from that in-memory map alone.
 */
using System;
using System.Collections.Generic;
using System.Collections;		//IEnumerator
using System.Runtime.ExceptionServices;

public class CDbMapFile : CTxtFile
{
    protected Dictionary<uint, string> m_map;

    public CDbMapFile(string fileName) : base(fileName)
    {
        try
        {
            if (m_sr == null)
                return;

            m_map = new Dictionary<uint, string>();
            String[] split;

            while (!m_sr.EndOfStream)
            {
                split = CStringConverter.splitAssign(m_sr.ReadLine());

                // A null split stops the whole load, leaving any later lines unread.
                if (split == null)
                    break;

                for (int i = 0; i < split.Length; i++)
                {
                    split[i] = split[i].Trim();
                }

                // Lines that do not split into exactly two parts are skipped.
                if (split.Length != 2)
                    continue;

                // The key stays 0 when the first part is not exactly two unsigned 16-bit numbers,
                // so all such lines share key 0 and the last one wins.
                uint key = 0;
                string[] crcs = split[0].Split(new Char[] { ',' });

                if (crcs.Length == 2)
                {
                    ushort lo, hi;

                    if (ushort.TryParse(crcs[0], out lo) && ushort.TryParse(crcs[1], out hi))
                    {
                        // lo is shifted left by 8 and ORed with hi, e.g. "3,7" gives 0x0307 = 775.
                        key = (uint)lo << 8 | hi;
                    }
                }

                // Duplicate keys overwrite earlier entries; surrounding double quotes are stripped
                // from the description.
                m_map[key] = split[1].Trim(new Char[] { '\"' });
            }

            m_sr.Close();
        }
        catch (Exception e)
        {
            // Releases the base file resources before rethrowing, so a failed load does not keep
            // the file open.
            base.Dispose(true);
            throw e;
        }
    }

    /// <summary>
    /// Returns false and sets desc to null when crc is not a key; m_map is only built when the base
    /// class provided a reader.
    /// </summary>
    public bool getDescForDbCrc(uint crc, ref string desc)
    {
        return m_map.TryGetValue(crc, out desc);
    }
}

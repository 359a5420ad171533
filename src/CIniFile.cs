/*
 * Parses an INI-style text file in the constructor into sections of key/value pairs, exposed
 * through an indexer. Section names are stored with their brackets, and pairs that appear before
 * any header fall into a section named "[]".
 */
using System;
using System.Collections.Generic;
using System.Collections;		//IEnumerator
using System.IO;
using System.Runtime.CompilerServices;  //IndexerName
using System.Runtime.ExceptionServices;

public class CIniFile : CTxtFile
{
    private Dictionary<string, Dictionary<string, string>> m_section;

    public CIniFile(string fileName) : base(fileName)
    {
        try
        {
            m_section = new Dictionary<string, Dictionary<string, string>>();
            String[] split;

            if (m_fs != null)
            {
                m_sr = new StreamReader(m_fs);
            }

            // Holds the most recent header text, so each pair goes to the last header seen.
            string section = null;

            if (m_sr.EndOfStream)
                return;

            do
            {
                split = CStringConverter.splitAssign(m_sr.ReadLine());

                // A null split stops parsing at that line and keeps what was read so far.
                if (split == null)
                    return;

                for (int i = 0; i < split.Length; i++)
                {
                    split[i] = split[i].Trim();
                }

                // A one-part line counts as a header only if it both starts with '[' and ends with
                // ']'; any other single part is ignored.
                if (split.Length == 1)
                {
                    if (split[0][0] == '[')
                    {
                        int idx = split[0].Length - 1;

                        if (split[0][idx] == ']')
                        {
                            section = split[0];
                            // Repeating a header replaces its dictionary and drops the keys
                            // gathered under the earlier one.
                            m_section[section] = new Dictionary<string, string>();
                        }
                    }
                }

                if (split.Length == 2)
                {
                    if (section == null)
                    {
                        section = "[]";
                        m_section[section] = new Dictionary<string, string>();
                    }

                    // A repeated key within a section keeps the last value.
                    m_section[section][split[0]] = split[1];
                }
            }
            while (!m_sr.EndOfStream);
        }
        catch (Exception e)
        {
            base.Dispose(true);
            throw e;
        }
    }

    /// <summary>
    /// IndexerName exposes the indexer as Section to other .NET languages. Lookups need the
    /// brackets, e.g. this["[General]"], and unknown names return null.
    /// </summary>
    [IndexerName("Section")]
    public Dictionary<string, string> this[string section]
    {
        get
        {
            if (m_section.ContainsKey(section))
                return m_section[section];

            // return null if item was not found (or no item)
            return null;
        }
    }
}

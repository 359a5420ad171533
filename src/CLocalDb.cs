/*
 * Saves an array of DB_Ref_Entry to a file with BinaryFormatter and reads it back. The constructor
 * fixes a default file name, which the parameterless load and save pass on to the overloads that
 * take a name. When nothing can be read, the parameterless load returns a built-in two-entry
 * default array instead.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;

class CLocalDb
{
    string m_filename;
    DB_Ref_Entry[] m_db;

    public CLocalDb(string filename)
    {
        m_filename = filename;
    }

    /// <summary>
    /// Uses the defaults whenever load(m_filename) gives null, which happens for a null name, a
    /// missing file or failed deserialization. Index 0 holds the Empty entry and index 1 the Astra
    /// entry.
    /// </summary>
    public DB_Ref_Entry[] load()
    {
        var entries = load(m_filename);

        if (entries != null)
            return entries;

        var array = new DB_Ref_Entry[2];
        var DataSet = DB_Ref_Entry.Empty();
        array[0] = DataSet;
        var Astra = DB_Ref_Entry.Astra();
        array[1] = Astra;

        return array;
    }

    /// <summary>
    /// A null name and the two caught exception types give null rather than an exception; the
    /// caught exceptions are only written to the console.
    /// </summary>
    public DB_Ref_Entry[] load(string filename)
    {
        DB_Ref_Entry[] entries = null;

        if (filename != null)
        {
            IFormatter formatter = new BinaryFormatter();

            Stream stream = null;

            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

                entries = ((DB_Ref_Entry[])formatter.Deserialize(stream));
            }
            catch (FileNotFoundException e)
            {
                var strException = e.ToString();
                Console.WriteLine("FileNotFoundException " + strException);
            }
            catch (SerializationException e)
            {
                var strException = e.ToString();
                Console.WriteLine("SerializationException " + strException);
            }

            if (stream != null)
                stream.Close();
        }

        return entries;
    }

    public void save(DB_Ref_Entry[] entries)
    {
        save(m_filename, entries);
    }

    public void save(string filename, DB_Ref_Entry[] entries)
    {
        IFormatter formatter = new BinaryFormatter();

        Stream stream = null;

        try
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other openers
            // out while the array is written.
            stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            formatter.Serialize(stream, entries);
        }
        catch (SerializationException e)
        {
            var strException = e.ToString();
            Console.WriteLine("SerializationException " + strException);
        }

        if (stream != null)
            stream.Close();
    }
}

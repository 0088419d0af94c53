using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 
/// SaveData.cs saves keyvalue pairs in the format key=value. It will also take an array in the format of key[i]=value.
/// 
/// It follows the ISave interface.
/// 
/// For lists 
/// key=3
/// key[0]=1
/// key[1]=2
/// key[2]=3
/// 
/// Each key must be unique.
/// </summary>
public class SaveData : ISave
{
    /// <summary>
    /// Without an encrypt, the file is written and read as plain key=value text.
    /// </summary>
    public SaveData(string filename) : this(filename, null) { }

    // m_Saves saves data in key value pair.
    private string m_Name;
    private Dictionary<string, object> m_Saves;
    /// <summary>
    /// Starts true so the first Save(true) or Load(true) is never skipped. It is cleared only after
    /// a successful write or read.
    /// </summary>
    private bool m_Dirty;

    // Encryption field
    private SaveEncrypt _encrypt;

    public SaveData(string filename, SaveEncrypt encrypt)
    {
        m_Name = filename;
        m_Saves = new Dictionary<string, object>();
        m_Dirty = true;
        this.encrypt = encrypt;
    }

    /// <summary>
    /// When enabled will print out exceptions.
    /// </summary>
    public bool trace { get; set; }

    /// <summary>
    /// The folder that is put in front of the file name.
    /// </summary>
    private string _location = "/SaveData";
    public string location { get { return _location; } set { _location = value; } }

    /// <summary>
    /// document refers to the application data path, streaming asset path or persistent path.
    /// These paths are automatically mapped in each platform.
    /// </summary>
    private StorageDocument _document = StorageDocument.Persistent;
    public StorageDocument document { get { return _document; } set { _document = value; } }

    /// <summary>
    /// If a save data needs to be encrypted set the encrypt property.
    /// </summary>
    public SaveEncrypt encrypt { get { return _encrypt; } set { _encrypt = value; } }

    /// <summary>
    /// Combines location and file name, adding / between them if the file name doesn't start with one.
    /// </summary>
    public string path
    {
        get
        {
            // The name must have at least one character because its first character is read. With
            // location "/SaveData", both "/a.txt" and "a.txt" give "/SaveData/a.txt".
            if (m_Name[0] == '/')
                return string.Format("{0}{1}", location, m_Name);
            return string.Format("{0}/{1}", location, m_Name);
        }
    }

    /// <summary>
    /// Return the full path of the save data.
    /// </summary>
    public string fullpath { get { return StorageService.Path(path, document); } }

    /// <summary>
    /// Checks if save data exists already.
    /// </summary>
    public virtual bool Exists()
    {
        return StorageService.FileExists(path, document);
    }

    /// <summary>
    /// Deletes the file if it exists.
    /// </summary>
    public virtual void Delete()
    {
        StorageService.FileDelete(path, document);
        // Clearing the saves and marking dirty keeps memory in step with the removed file, so a
        // later Save(true) is not skipped.
        m_Saves.Clear();
        m_Dirty = true;
    }

    /// <summary>
    /// Saves data to the document defined. Set checkmodify true to only save if any values changed.
    /// </summary>
    public virtual SaveResult Save() { return Save(false); }
    public virtual SaveResult Save(bool checkmodify)
    {
        // Save(true) writes only when a Set changed a value, or after Delete or Encode, since the
        // last successful save or load.
        if (checkmodify && !m_Dirty)
            return SaveResult.Success;

        try
        {
            var output = Decode() as string;
            if (encrypt != null)
                output = Encryption.Encrypt(output, encrypt.password, encrypt.iteration);

            if (!StorageService.FileWrite(path, document, output))
            {
                return SaveResult.Failed;
            }

            // Dirty is cleared only after the write reports success. After a failure it stays set,
            // so a later Save(true) tries again.
            m_Dirty = false;
        }
        catch (ArgumentOutOfRangeException e)
        {
            if (trace) UnityEngine.Debug.LogException(e);
            // An ArgumentOutOfRangeException is reported as FailedEncryption and any other
            // exception as Failed. The specific catch must stay above the general one.
            return SaveResult.FailedEncryption;
        }
        catch (Exception e)
        {
            if (trace) UnityEngine.Debug.LogException(e);
            return SaveResult.Failed;
        }

        return SaveResult.Success;
    }

    /// <summary>
    /// Loads the path defined if it exists from the document defined. Set the dirty flag true to only
    /// load if new values occurs.
    /// </summary>
    public virtual SaveResult Load() { return Load(false); }
    public virtual SaveResult Load(bool checkmodify)
    {
        // Loading merges into the current saves. Keys in the file overwrite memory, and keys found
        // only in memory are kept.
        if (checkmodify && !m_Dirty)
            return SaveResult.Success;

        var path = this.path;

        // A missing file is reported as FailedExist before any read is attempted.
        if (!StorageService.FileExists(path, document))
        {
            return SaveResult.FailedExist;
        }

        try
        {
            string input = null;
            if (StorageService.FileRead(path, document, ref input))
            {
                if (encrypt != null)
                    input = Encryption.Decrypt(input, encrypt.password, encrypt.iteration);

                Encode(input);
                // Encode sets the dirty flag, so it must be cleared after Encode, not before.
                m_Dirty = false;
            }
            else
            {
                return SaveResult.Failed;
            }
        }
        catch (CryptographicException e)
        {
            if (trace) UnityEngine.Debug.LogException(e);
            return SaveResult.FailedPassword;
        }
        catch (FormatException e)
        {
            if (trace) UnityEngine.Debug.LogException(e);
            return SaveResult.FailedPassword;
        }
        catch (ArgumentOutOfRangeException e)
        {
            if (trace) UnityEngine.Debug.LogException(e);
            return SaveResult.FailedEncryption;
        }
        catch (Exception e)
        {
            if (trace) UnityEngine.Debug.LogException(e);
            return SaveResult.Failed;
        }

        return SaveResult.Success;
    }

    /// <summary>
    /// Call this before storing, so the old value can be compared with the new one. Values are
    /// compared by their ToString. For example, int 5 and the loaded string "5" count as unchanged.
    /// A null on either side, or a new key, marks the data dirty.
    /// </summary>
    private void SetDirty(string key, object value)
    {
        if (!m_Dirty)
        {
            if (m_Saves != null && m_Saves.ContainsKey(key))
            {
                string string_current = m_Saves[key] == null ? null : m_Saves[key].ToString();
                string string_new = value == null ? null : value.ToString();

                if (string_current == null || string_new == null || string_current != string_new)
                    m_Dirty = true;
            }
            else m_Dirty = true;
        }
    }

    /// <summary>
    /// Reads saves from text in key=value format, one save per line.
    /// </summary>
    public void Encode(object argument)
    {
        // Lines are split on "\n" with empty lines dropped. Each line splits on its first '=', so
        // "a=b=c" gives key "a" and value "b=c". A line without '=' throws. Loaded values are
        // stored as strings, and the getters parse them.
        var input = argument.ToString();
        var argument_split = input.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var pair in argument_split)
        {
            var values = pair.Split(new char[] { '=' }, 2);
            m_Saves[values[0]] = values[1];
        }

        m_Dirty = true;
    }

    /// <summary>
    /// Decodes all saves to key=value format.
    /// </summary>
    public object Decode()
    {
        // Each save separate with new line.
        var saves = new StringBuilder();
        // Keys must not contain '=' and values must not contain '\n', or the text will not read
        // back as the same pairs. A null value is written as "key=" and reads back as an empty
        // string.
        foreach (var pair in m_Saves)
        {
            saves.Append(pair.Key);
            saves.Append("=");
            saves.Append(pair.Value);
            saves.Append("\n");
        }

        return saves.ToString();
    }

    /// <summary>
    /// Gets the bool from key returns the value if it doesn't exist.
    /// </summary>
    public bool GetBool(string key, bool defaultvalue = false)
    {
        bool value;
        // A missing key or text that does not parse returns defaultvalue.
        if (m_Saves.ContainsKey(key) && bool.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Stores the bool value to save file at key name.
    /// </summary>
    public void SetBool(string key, bool value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Gets the byte from key returns the value if it doesn't exist.
    /// </summary>
    public byte GetByte(string key, byte defaultvalue = 0)
    {
        byte value;
        if (m_Saves.ContainsKey(key) && byte.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Stores the byte value to save file at key name.
    /// </summary>
    public void SetByte(string key, byte value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Gets the short from key returns the value if it doesn't exist.
    /// </summary>
    public short GetShort(string key, short defaultvalue = 0)
    {
        short value;
        if (m_Saves.ContainsKey(key) && short.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Stores the short value to save file at key name.
    /// </summary>
    public void SetShort(string key, short value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Gets the ushort from key returns the value if it doesn't exist.
    /// </summary>
    public ushort GetUShort(string key, ushort defaultvalue = 0)
    {
        ushort value;
        if (m_Saves.ContainsKey(key) && ushort.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Stores the ushort value to save file at key name.
    /// </summary>
    public void SetUShort(string key, ushort value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Gets the int from key returns the value if it doesn't exist.
    /// </summary>
    public int GetInt(string key, int defaultvalue = 0)
    {
        int value;
        if (m_Saves.ContainsKey(key) && int.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Gets the int array from key returns the value if it doesn't exist.
    /// </summary>
    public int[] GetInt(string key, int[] defaultvalue = null)
    {
        if (m_Saves.ContainsKey(key))
        {
            // The element count is stored under the key itself, and the elements under key[i]. For
            // example, key=2, key[0]=7, key[1]=9 gives {7, 9}. A non-numeric count gives an empty
            // array, and missing elements read as 0.
            var value = new int[GetInt(key, 0)];
            for (int i = 0; i < value.Length; ++i)
            {
                value[i] = GetInt(key + "[" + i + "]", 0);
            }
            return value;
        }
        return defaultvalue;
    }

    /// <summary>
    /// Stores the int value to save file at key name.
    /// </summary>
    public void SetInt(string key, int value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Stores the int value to save file at key name.
    /// </summary>
    public void SetInt(string key, int[] values)
    {
        if (values != null)
        {
            // The count is written first. If a shorter array is stored later, the old key[i]
            // entries beyond the new count remain, but readers stop at the count. A null array
            // stores nothing.
            SetInt(key, values.Length);
            for (int i = 0; i < values.Length; ++i)
            {
                SetInt(key + "[" + i + "]", values[i]);
            }
        }
    }

    /// <summary>
    /// Gets the long from key returns the value if it doesn't exist.
    /// </summary>
    public long GetLong(string key, long defaultvalue = 0)
    {
        long value;
        if (m_Saves.ContainsKey(key) && long.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Gets the long array from key returns the value if it doesn't exist.
    /// </summary>
    public long[] GetLong(string key, long[] defaultvalue = null)
    {
        if (m_Saves.ContainsKey(key))
        {
            // The count for a long array is stored and read as an int.
            var value = new long[GetInt(key, 0)];
            for (int i = 0; i < value.Length; ++i)
            {
                value[i] = GetLong(key + "[" + i + "]", 0);
            }
            return value;
        }
        return defaultvalue;
    }

    /// <summary>
    /// Stores the long value to save file at key name.
    /// </summary>
    public void SetLong(string key, long value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Stores the long value to save file at key name.
    /// </summary>
    public void SetLong(string key, long[] values)
    {
        if (values != null)
        {
            SetInt(key, values.Length);
            for (int i = 0; i < values.Length; ++i)
            {
                SetLong(key + "[" + i + "]", values[i]);
            }
        }
    }

    /// <summary>
    /// Gets the float from key returns the value if it doesn't exist.
    /// </summary>
    public float GetFloat(string key, float defaultvalue = 0f)
    {
        float value;
        if (m_Saves.ContainsKey(key) && float.TryParse(m_Saves[key].ToString(), out value))
            return value;
        return defaultvalue;
    }

    /// <summary>
    /// Stores the float value to save file at key name.
    /// </summary>
    public void SetFloat(string key, float value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Gets the string from key returns the value if it doesn't exist.
    /// </summary>
    public string GetString(string key, string defaultvalue = null)
    {
        // Whatever type is stored under the key is returned as its ToString text.
        if (m_Saves.ContainsKey(key))
            return m_Saves[key] == null ? null : m_Saves[key].ToString();
        return defaultvalue;
    }

    /// <summary>
    /// Gets the string array from key returns the value if it doesn't exist.
    /// </summary>
    public string[] GetString(string key, string[] defaultvalue = null)
    {
        if (m_Saves.ContainsKey(key))
        {
            var value = new string[GetInt(key, 0)];
            for (int i = 0; i < value.Length; ++i)
            {
                // Missing elements come back as null.
                value[i] = GetString(key + "[" + i + "]", (string)null);
            }
            return value;
        }
        return defaultvalue;
    }

    /// <summary>
    /// Stores the string value to save file at key name.
    /// </summary>
    public void SetString(string key, string value)
    {
        SetDirty(key, value);
        m_Saves[key] = value;
    }

    /// <summary>
    /// Stores the string array value to save file at key name.
    /// </summary>
    public void SetString(string key, string[] values)
    {
        if (values != null)
        {
            SetInt(key, values.Length);
            for (int i = 0; i < values.Length; ++i)
            {
                SetString(key + "[" + i + "]", values[i]);
            }
        }
    }
}

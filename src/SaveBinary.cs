/*
 * Buffers a save file in a MemoryStream: callers write typed values with the Set methods, then
 * Save writes the bytes through StorageService, encrypting them first when an encrypt setting is
 * present. Load reads the file back, decrypts it under the same setting, and rewinds so the Get
 * methods can read values in the order they were written. The Get methods do not throw when data
 * runs short; they return the caller's default and latch a flag exposed through passed. A dirty
 * flag set by every Set call lets Save(true) and Load(true) skip work when nothing has changed.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Save操作クラス
/// </summary>
public class SaveBinary : ISave
{
    /// <summary>
    /// File name joined onto location to form path; it must be non-empty because path reads its
    /// first character.
    /// </summary>
    private string m_Name;
    /// <summary>
    /// Holds both the bytes being written and the bytes being read; Save, Load, Encode, Decode and
    /// Delete replace it with a new stream rather than clearing it.
    /// </summary>
    private MemoryStream m_Stream;
    /// <summary>
    /// Starts true and is set again by every Set call, Encode and Delete, so the first Save(true)
    /// or Load(true) is not skipped; a successful Save or Load clears it.
    /// </summary>
    private bool m_Dirty;
    private SaveEncrypt _encrypt;
    /// <summary>
    /// Latched by a Get call that finds too few bytes; only Load clears it.
    /// </summary>
    private bool _passed;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="filename"></param>
    public SaveBinary(string filename) :
    this(filename, null)
    {
    }

    /// <summary>
    /// Folder prefix for path; with this default, a name of slot1 gives /SaveData/slot1.
    /// </summary>
    private string _location = "/SaveData";
    /// <summary>
    /// Passed with path to every StorageService call to choose which storage area the file lives
    /// in.
    /// </summary>
    private StorageDocument _document = StorageDocument.Persistent;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="filename"></param>
    public SaveBinary(string filename, SaveEncrypt encrypt)
    {
        m_Name = filename;
        m_Stream = new MemoryStream();
        m_Dirty = true;
        // A null encrypt means the data is written and read as plain bytes.
        this.encrypt = encrypt;
    }

    /// <summary>
    /// 例外をログに出すかどうか
    /// </summary>
    /// <value>デバッグ機能</value>
    public bool trace
    {
        get;
        set;
    }

    /// <summary>
    /// 保存場所
    /// </summary>
    public string location
    {
        get
        {
            return _location;
        }

        set
        {
            _location = value;
        }
    }

    /// <summary>
    /// 保存先の種類
    /// </summary>
    public StorageDocument document
    {
        get
        {
            return _document;
        }

        set
        {
            _document = value;
        }
    }

    /// <summary>
    /// 暗号化設定
    /// </summary>
    public SaveEncrypt encrypt
    {
        get
        {
            return _encrypt;
        }

        set
        {
            _encrypt = value;
        }
    }

    /// <summary>
    /// Read and write offset shared by the Get and Set calls; moving it lets a caller reread or
    /// overwrite a value, and each Get checks its size against Length from here.
    /// </summary>
    public long position
    {
        get
        {
            return m_Stream.Position;
        }

        set
        {
            m_Stream.Position = value;
        }
    }

    public bool passed
    {
        get
        {
            // This is true once the read position reaches the end, or after any Get call has run
            // short. The latched flag is cleared when Load reads fresh data.
            return m_Stream.Position >= m_Stream.Length || _passed;
        }

        private set
        {
            _passed = value;
        }
    }

    /// <summary>
    /// パス
    /// </summary>
    public string path
    {
        get
        {
            // A leading slash is kept as the separator, so both slot1 and /slot1 map to
            // /SaveData/slot1 with the default location; an empty name throws when its first
            // character is read.
            if (m_Name[0] == '/')
            {
                return string.Format("{0}{1}", location, m_Name);
            }
            else
            {
                return string.Format("{0}/{1}", location, m_Name);
            }
        }
    }

    /// <summary>
    /// フルパス
    /// </summary>
    public string fullpath
    {
        get
        {
            return StorageService.Path(path, document);
        }
    }

    /// <summary>
    /// あるかどうか
    /// </summary>
    /// <returns></returns>
    public virtual bool Exists()
    {
        // Checks the same path and document that Save and Load use.
        return StorageService.FileExists(path, document);
    }

    /// <summary>
    /// 削除
    /// </summary>
    public virtual void Delete()
    {
        StorageService.FileDelete(path, document);
        // After the file is removed the in-memory data is dropped and marked dirty, so a following
        // Save(true) still writes.
        m_Stream = new MemoryStream();
        m_Dirty = true;
    }

    /// <summary>
    /// 編集開始
    /// </summary>
    public virtual void Edit()
    {
        // Rewinds only; Length is unchanged, so later Set calls overwrite from the start and any
        // older bytes past the last write stay in the stream.
        m_Stream.Position = 0;
    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <returns></returns>
    public virtual SaveResult Save()
    {
        // Saves regardless of the dirty flag.
        return Save(false);
    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <param name="checkmodify"></param>
    /// <returns></returns>
    // 変更を監視してダーティの状態からのみ保存出来る
    public virtual SaveResult Save(bool checkmodify)
    {
        //まだ変更を登録していないなら何もしない
        if (checkmodify && !m_Dirty)
        {
            // Reports success without touching storage.
            return SaveResult.Success;
        }

        try
        {
            //暗号化して保存
            long rlength = 0;
            byte[] buffer = null;
            if (encrypt != null)
            {
                // MemoryStream.ToArray and GetBuffer work on an open stream, so the stream is
                // flushed first and its bytes are read out afterwards.
                m_Stream.Flush();
                buffer = Encryption.Encrypt(m_Stream.ToArray(), encrypt.password, encrypt.iteration);
                // The encrypted array is written whole, so its own length is used.
                rlength = buffer.Length;
            }
            else
            {
                //暗号化せずに保存
                rlength = m_Stream.Length;
                m_Stream.Flush();
                // GetBuffer returns the internal array, which may be longer than Length, so only
                // rlength bytes are written.
                buffer = m_Stream.GetBuffer();
            }

            // On a false return the stream and dirty flag stay as they were, so the same data can
            // be saved again.
            if (!StorageService.FileWrite(path, document, buffer, 0, (int)rlength))
            {
                return SaveResult.Failed;
            }

            m_Stream.Dispose();
            // After a successful write the stream is replaced by an empty one sized to the written
            // data, so the written values cannot be read again until Load brings them back.
            m_Stream = new MemoryStream(buffer.Length);
            m_Dirty = false;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            //暗号処理に失敗している（暗号化されているデータの暗号を解こうとしている等）
            if (trace)
            {
                Debug.LogException(ex);
            }
            return SaveResult.FailedEncryption;
        }
        catch (Exception ex)
        {
            if (trace)
            {
                Debug.LogException(ex);
            }
            return SaveResult.Failed;
        }

        return SaveResult.Success;
    }

    /// <summary>
    /// ロード
    /// </summary>
    /// <returns></returns>
    public virtual SaveResult Load()
    {
        // Loads regardless of the dirty flag.
        return Load(false);
    }

    /// <summary>
    /// ロード
    /// </summary>
    /// <param name="checkmodify"></param>
    /// <returns></returns>
    // 変更を監視してダーティの状態からのみロード出来る
    public virtual SaveResult Load(bool checkmodify)
    {
        //まだ変更を登録していないなら何もしない
        if (checkmodify && !m_Dirty)
        {
            return SaveResult.Success;
        }

        // Computed once so the existence check and the read use the same path.
        var path = this.path;
        // A missing file leaves the current stream untouched.
        if (!StorageService.FileExists(path, document))
        {
            //ファイルが見つからない
            return SaveResult.FailedExist;
        }

        try
        {
            byte[] buffer = null;
            if (StorageService.FileRead(path, document, ref buffer))
            {
                //暗号化されている場合は先に復号しておく
                if (encrypt != null)
                {
                    // Decryption runs before the stream is replaced, so a wrong password or bad
                    // data leaves the previous contents in place.
                    buffer = Encryption.Decrypt(buffer, encrypt.password, encrypt.iteration);
                }

                m_Stream.Dispose();
                m_Stream = new MemoryStream(buffer.Length);
                m_Stream.Write(buffer, 0, buffer.Length);
                // Rewound so the first Get reads from the start of the file.
                m_Stream.Position = 0;
                passed = false;
                m_Dirty = false;
            }
            else
            {
                return SaveResult.Failed;
            }
        }
        catch (CryptographicException ex)
        {
            //パスワード処理に失敗
            if (trace)
            {
                Debug.LogException(ex);
            }
            // CryptographicException and FormatException are both reported as FailedPassword.
            return SaveResult.FailedPassword;
        }
        catch (System.FormatException ex)
        {
            //パスワード処理に失敗
            if (trace)
            {
                Debug.LogException(ex);
            }
            return SaveResult.FailedPassword;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            //暗号処理に失敗している（暗号化されているデータの暗号を解こうとしている等）
            if (trace)
            {
                Debug.LogException(ex);
            }
            return SaveResult.FailedEncryption;
        }
        catch (Exception ex)
        {
            if (trace)
            {
                Debug.LogException(ex);
            }
            return SaveResult.Failed;
        }

        return SaveResult.Success;
    }

    public void Encode(object argument)
    {
        // The argument is expected to be a byte[]; its bytes replace the stream contents, and the
        // position is rewound for reading.
        var data = argument as byte[];
        m_Stream.Dispose();
        m_Stream = new MemoryStream(data.Length);
        m_Stream.Write(data, 0, data.Length);
        m_Stream.Position = 0;
        m_Dirty = true;
    }

    public object Decode()
    {
        //保存されたストリームのデータをバイトにして返す
        m_Stream.Close();
        // ToArray still works after Close and copies only Length bytes; the stream is then rebuilt
        // from that copy and rewound, so Decode also resets the read position.
        var data = m_Stream.ToArray();
        m_Stream.Dispose();
        m_Stream = new MemoryStream(data.Length);
        m_Stream.Write(data, 0, data.Length);
        m_Stream.Position = 0;
        return data;
    }

    public bool GetBool(bool defaultvalue = false)
    {
        var value = defaultvalue;
        // Every Get follows this pattern: if enough bytes remain from Position it decodes them
        // from the internal buffer in BitConverter's machine byte order and advances; otherwise it
        // returns the default, leaves Position alone and latches passed. Example: Length 6,
        // Position 4, GetInt needs 4, 8 > 6, so the default comes back.
        if (m_Stream.Position + 1 <= m_Stream.Length)
        {
            // ToBoolean reads one byte, and any nonzero value gives true.
            value = BitConverter.ToBoolean(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position++;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetBool(bool value)
    {
        // GetBytes for a bool yields a single byte, matching the one byte GetBool consumes.
        var data = BitConverter.GetBytes(value);
        // Every Set writes at Position, overwriting existing bytes or extending the stream, and
        // advances by the value's size.
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public byte GetByte(byte defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 1 <= m_Stream.Length)
        {
            value = m_Stream.GetBuffer()[(int)m_Stream.Position];
            m_Stream.Position++;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetByte(byte value)
    {
        m_Stream.WriteByte(value);
        m_Dirty = true;
    }

    public short GetShort(short defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 2 <= m_Stream.Length)
        {
            value = BitConverter.ToInt16(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 2;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetShort(short value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public ushort GetUShort(ushort defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 2 <= m_Stream.Length)
        {
            value = BitConverter.ToUInt16(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 2;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetUShort(ushort value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public int GetInt(int defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 4 <= m_Stream.Length)
        {
            value = BitConverter.ToInt32(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 4;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetInt(int value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public uint GetUInt(uint defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 4 <= m_Stream.Length)
        {
            value = BitConverter.ToUInt32(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 4;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetUInt(uint value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public long GetLong(long defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 8 <= m_Stream.Length)
        {
            value = BitConverter.ToInt64(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 8;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetLong(long value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public float GetFloat(float defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 4 <= m_Stream.Length)
        {
            // Float and double are stored as their IEEE 754 bytes.
            value = BitConverter.ToSingle(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 4;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetFloat(float value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public double GetDouble(double defaultvalue = 0)
    {
        var value = defaultvalue;
        if (m_Stream.Position + 8 <= m_Stream.Length)
        {
            value = BitConverter.ToDouble(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 8;
        }
        else
        {
            passed = true;
        }

        return value;
    }

    public void SetDouble(double value)
    {
        var data = BitConverter.GetBytes(value);
        m_Stream.Write(data, 0, data.Length);
        m_Dirty = true;
    }

    public string GetString(string defaultvalue = null)
    {
        var buffer = GetBytes();
        if (buffer != null)
        {
            // Bytes are decoded as UTF-8; a missing or truncated entry yields defaultvalue, and
            // GetBytes has already set passed.
            return Encoding.UTF8.GetString(buffer);
        }

        return defaultvalue;
    }

    public void SetString(string value)
    {
        // Encoding.UTF8.GetBytes throws on null, so a null string cannot be stored; an empty
        // string writes only a zero length prefix.
        var data = Encoding.UTF8.GetBytes(value);
        SetBytes(data);
        m_Dirty = true;
    }

    public byte[] GetBytes()
    {
        // An entry is a four-byte Int32 length followed by that many bytes.
        if (m_Stream.Position + 4 <= m_Stream.Length)
        {
            var index = m_Stream.Position;
            var length = BitConverter.ToInt32(m_Stream.GetBuffer(), (int)m_Stream.Position);
            m_Stream.Position += 4;
            //try-catch飛ばしたいのに例外吐かれても困る
            try
            {
                // A negative length throws here and is swallowed by the catch, so it is handled
                // like a short read.
                var buffer = new byte[length];
                // Read returns fewer bytes when the stream ends early; for example, a prefix of 20
                // with only 6 bytes left fails this check.
                if (length == m_Stream.Read(buffer, 0, length))
                {
                    return buffer;
                }
            }
            catch
            {
            }
            // Rewinds to before the length prefix, so a failed read consumes nothing.
            m_Stream.Position = index;
        }

        // Reached both when fewer than four bytes remain and when the payload is incomplete.
        passed = true;
        return null;
    }

    public void SetBytes(byte[] value)
    {
        // The prefix is the array length in BitConverter's byte order, which GetBytes reads back
        // with ToInt32; a null array throws here before anything is written.
        var data = BitConverter.GetBytes(value.Length);
        m_Stream.Write(data, 0, data.Length);
        m_Stream.Write(value, 0, value.Length);
        m_Dirty = true;
    }
}

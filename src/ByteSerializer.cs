/*
 * Packs numbers, booleans and strings into a growing byte list, then reads them back from a
 * snapshot using a moving cursor. Values carry no type tags or field names. A reader must
 * therefore call the Get methods in exactly the order and types of the Add calls. Numbers go
 * through BitConverter, so byte order follows the machine's endianness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class ByteSerializer {
    private int _marker;
    /// <summary>
    /// Snapshot taken by BeginRead; the Get methods read only this array, never the live list.
    /// </summary>
    private byte[] _read;
    private readonly List<byte> _bytes = new List<byte>();
    public ByteSerializer() { }
    public ByteSerializer(byte[] bytes) {
        if (bytes == null) return;
        _bytes.AddRange(bytes.ToArray());
    }
    public byte[] GetBytes() {
        return _bytes.ToArray();
    }
    /// <summary>
    /// Copying the list means later Add calls are invisible to reading, and resetting the cursor
    /// restarts from the first byte; every Get needs this call first.
    /// </summary>
    public void BeginRead() {
        _read = _bytes.ToArray();
        _marker = 0;
    }
    public void Add(bool value) {
        _bytes.Add(value ? (byte)1 : (byte)0);
    }
    public void Add(double value) {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }
    public void Add(float value) {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }
    public void Add(int value) {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }
    public void Add(long value) {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }
    /// <summary>
    /// The prefix is the UTF-8 byte count, not the character count: "hé" writes 3, then three
    /// bytes, seven bytes in all.
    /// </summary>
    public void Add(string value) {
        var bytes = Encoding.UTF8.GetBytes(value);
        _bytes.AddRange(BitConverter.GetBytes(bytes.Length).ToArray());
        _bytes.AddRange(bytes);
    }
    public void Add(uint value) {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }
    public bool GetBoolean() {
        // Only a byte of exactly 1 reads as true; any other value reads as false.
        var value = (_read[_marker] == 1);
        _marker++;
        return value;
    }
    public double GetDouble() {
        var value = BitConverter.ToDouble(_read, _marker);
        _marker += 8;
        return value;
    }
    public float GetFloat() {
        var value = BitConverter.ToSingle(_read, _marker);
        _marker += 4;
        return value;
    }
    public int GetInt() {
        var value = BitConverter.ToInt32(_read, _marker);
        _marker += 4;
        return value;
    }
    public long GetLong() {
        var value = BitConverter.ToInt64(_read, _marker);
        _marker += 8;
        return value;
    }
    public string GetString() {
        var size = BitConverter.ToInt32(_read, _marker);
        _marker += 4;
        var value = Encoding.UTF8.GetString(_read, _marker, size);
        _marker += size;
        return value;
    }
}

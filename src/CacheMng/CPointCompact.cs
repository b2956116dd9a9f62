/*
 * Packs a CPoint into a flat byte array and reads it back, and holds a process-wide palette that
 * maps ints to bytes, along with its reverse. CPointToBytes writes a fixed 27-byte header followed
 * by the UTF-8 title, and CPointFromBytes reads the same offsets, so the two must change together.
 * The palette dictionaries are static state shared by every caller. SetPalette keeps the reverse
 * map in step, while InitPointCompact resets both maps to empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelleVel.CacheMng
{
    public class CPointCompact
    {
        private static Dictionary<int, byte> _palette = new Dictionary<int, byte>();
        private static Dictionary<byte, int> _paletteReversed = new Dictionary<byte, int>();

        private static byte[] GetStringBytes(string str)
        {
            if (String.IsNullOrEmpty(str))
                return new byte[0];

            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Decodes from offset to the end of the array. An empty array, or an offset equal to the
        /// array length, yields null rather than an empty string.
        /// </summary>
        private static String GetStringFromBytes(byte[] bytes, int offset)
        {
            if (bytes.Length == 0 || bytes.Length == offset)
                return null;

            return Encoding.UTF8.GetString(bytes, offset, bytes.Length - offset);
        }

        private static string GetStringFromBytes(byte[] bytes, int offset, int size)
        {
            // A negative size means read to the end of the array. A size of 0 yields null, so an
            // empty title always comes back as null.
            if (0 > size)
                return GetStringFromBytes(bytes, offset);

            if (bytes.Length == 0 || size == 0)
                return null;

            return Encoding.UTF8.GetString(bytes, offset, size);
        }

        public static CPoint CPointFromBytes(byte[] data, int offset = 0, int size = 0)
        {
            var indication = data[offset];
            var etu = BitConverter.ToDouble(data, offset + sizeof(Byte) + sizeof(Byte));
            var div = BitConverter.ToDouble(data, offset + sizeof(Byte) + sizeof(Byte) + sizeof(Double));
            var current = BitConverter.ToDouble(data, offset + sizeof(Byte) + sizeof(Byte) + sizeof(Double) + sizeof(Double));
            var isError = BitConverter.ToBoolean(data, offset + sizeof(Byte) + sizeof(Byte) + sizeof(Double) + sizeof(Double) + sizeof(Double));
            // 27 is the header length: one indication byte, byte 1 (skipped here), three 8-byte
            // doubles and a 1-byte bool. For example, a 29-byte record gives a 2-byte title, while
            // size 0 reads the title up to the end of data.
            var titleSize = size == 0 ? -1 : size - 27;
            var title = GetStringFromBytes(data, offset + sizeof(Byte) + sizeof(Byte) + sizeof(Double) + sizeof(Double) + sizeof(Double) + sizeof(Boolean), titleSize);
            return new CPoint {EtuValue = etu, XValue = div, YValue = current, Title = title, OtherIndication = indication, IsError = isError};
        }

        public static Dictionary<int, byte> Palette
        {
            get { return _palette; }
        }

        public static Dictionary<byte, int> PaletteReversed
        {
            get { return _paletteReversed; }
        }

        public static void InitPointCompact()
        {
            _palette = new Dictionary<int, byte>();
            _paletteReversed = new Dictionary<byte, int>();
        }

        public static Byte[] CPointToBytes(CPoint cPoint)
        {
            var etuBuffer = BitConverter.GetBytes(cPoint.EtuValue);
            var divBuffer = BitConverter.GetBytes(cPoint.XValue);
            var currentBuffer = BitConverter.GetBytes(cPoint.YValue);
            var titleBuffer = GetStringBytes(cPoint.Title);
            var isErrorBuffer = BitConverter.GetBytes(cPoint.IsError);
            // The header is 2 + 8 + 8 + 8 + 1 = 27 bytes. Byte 1 is never written and stays zero.
            var allBytes = new byte[2 + etuBuffer.Length + divBuffer.Length + currentBuffer.Length + titleBuffer.Length + isErrorBuffer.Length];
            allBytes[0] = cPoint.OtherIndication;

            Buffer.BlockCopy(etuBuffer, 0, allBytes, 2, etuBuffer.Length);
            Buffer.BlockCopy(divBuffer, 0, allBytes, 2 + etuBuffer.Length, divBuffer.Length);
            Buffer.BlockCopy(currentBuffer, 0, allBytes, 2 + etuBuffer.Length + divBuffer.Length, currentBuffer.Length);
            // The bool is written at offset 26, ahead of the title, to match the read order in
            // CPointFromBytes.
            Buffer.BlockCopy(isErrorBuffer, 0, allBytes, 2 + etuBuffer.Length + divBuffer.Length + currentBuffer.Length, isErrorBuffer.Length);
            Buffer.BlockCopy(titleBuffer, 0, allBytes, 2 + etuBuffer.Length + divBuffer.Length + currentBuffer.Length + isErrorBuffer.Length, titleBuffer.Length);
            return allBytes;
        }

        internal static void SetPalette(Dictionary<int, byte> dictionary)
        {
            // The dictionary is stored by reference, so later edits to it are not reflected in the
            // reversed map until CreatePaletteReversed runs again.
            _palette = dictionary;
            CreatePaletteReversed();
        }

        internal static void CreatePaletteReversed()
        {
            _paletteReversed = new Dictionary<byte, int>();

            // Add throws ArgumentException if two palette entries share a byte value, leaving the
            // reversed map partly filled.
            _palette.Select(kv => new KeyValuePair<byte, int>(kv.Value, kv.Key)).ToList().ForEach(kv => _paletteReversed.Add(kv.Key, kv.Value));

        }
    }
}

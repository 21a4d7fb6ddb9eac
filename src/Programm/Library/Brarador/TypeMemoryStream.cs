/*
 * Extends MemoryStream with typed readers and writers for bools, 16-, 32- and 64-bit integers and
 * strings, all built on BitConverter and therefore in the host's byte order. Each reader fills a
 * buffer sized to the value and converts it, without checking the count Read returns. Missing
 * bytes therefore stay zero, so reading past the end yields 0 rather than an error. Strings are
 * stored as a 4-byte length followed by that many UTF-8 bytes.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters;

namespace Brarador
{
    public class TypeMemoryStream : MemoryStream
    {
        public TypeMemoryStream()
        {
        }

        public TypeMemoryStream(byte[] buffer)
            : base(buffer)
        {
        }

        /// <summary>
        /// Any non-zero byte reads as true.
        /// </summary>
        public virtual bool ReadBool()
        {
            byte[] b = new byte[1];
            Read(b, 0, 1);
            if (b[0] != 0)
            {
                return true;
            }
            return false;
        }

        public virtual int ReadInt()
        {
            byte[] b = BitConverter.GetBytes(0);
            Read(b, 0, b.Length);
            return BitConverter.ToInt32(b, 0);
        }

        public virtual Int64 ReadInt64()
        {
            byte[] b = BitConverter.GetBytes((Int64)0);
            Read(b, 0, b.Length);
            return BitConverter.ToInt64(b, 0);
        }

        public virtual UInt32 ReadLongWord()
        {
            byte[] b = new byte[4];
            Read(b, 0, 4);
            return BitConverter.ToUInt32(b, 0);
        }

        public virtual short ReadSignedWord()
        {
            byte[] b = new byte[2];
            Read(b, 0, 2);
            return BitConverter.ToInt16(b, 0);
        }

        /// <summary>
        /// Reads the 4-byte length written by WriteString, then decodes that many bytes as UTF-8;
        /// the length counts bytes, not characters.
        /// </summary>
        public virtual string ReadString()
        {
            int size = this.ReadInt();
            byte[] b = new byte[size];
            Read(b, 0, size);
            return new UTF8Encoding().GetString(b, 0, size);

        }

        /// <summary>
        /// The bytes are combined in host order; OekoTempCmd.SwapWord converts the result when the
        /// wire data is high byte first.
        /// </summary>
        public virtual ushort ReadWord()
        {
            byte[] b = new byte[2];
            Read(b, 0, 2);
            return BitConverter.ToUInt16(b, 0);
        }

        public virtual void WriteBool(bool Value)
        {
            byte[] b = new byte[1];
            if (Value)
                b[0] = 1;
            else
                b[0] = 0;
            this.Write(b, 0, 1);
        }

        public virtual void WriteInt(int Value)
        {
            byte[] b = BitConverter.GetBytes(Value);
            this.Write(b, 0, b.Length);
        }

        public virtual void WriteInt64(Int64 Value)
        {
            byte[] b = BitConverter.GetBytes(Value);
            this.Write(b, 0, b.Length);
        }

        public virtual void WriteLongWord(UInt32 Value)
        {
            byte[] b = BitConverter.GetBytes(Value);
            this.Write(b, 0, b.Length);
        }

        /// <summary>
        /// For example, "äb" encodes to 3 UTF-8 bytes, so 03 00 00 00 precedes them on a
        /// little-endian host.
        /// </summary>
        public virtual void WriteString(String aString)
        {
            byte[] b = new UTF8Encoding().GetBytes(aString);
            this.WriteInt(b.Length);
            this.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Writes at the current Position, overwriting existing bytes and extending the stream only
        /// when writing past its end.
        /// </summary>
        public virtual void WriteWord(ushort Value)
        {
            byte[] b = BitConverter.GetBytes(Value);
            this.Write(b, 0, b.Length);
        }
    }
}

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

        public virtual bool ReadBool()
        {
            int len = 1;
            int start = 0;
            byte[] b =  new byte[len];
            Read(b, start, len);
            if (b[0] != 0)
            {
                return true;
            }
            return false;
        }

        public virtual int ReadInt()
        {
            int wOfs = 0;
            byte[] b = BitConverter.GetBytes((int)0);
            Read(b, wOfs, b.Length);
            return BitConverter.ToInt32(b, 0);
        }

        public virtual Int64 ReadInt64()
        {
            int wOfs = 0;
            byte[] b = BitConverter.GetBytes((Int64)0);
            Read(b, wOfs, b.Length);
            return BitConverter.ToInt64(b, 0);
        }

        public virtual UInt32 ReadLongWord()
        {
            int len = 4;
            int start = 0;
            byte[] b = new byte[len];
            Read(b, start, len);
            return BitConverter.ToUInt32(b, 0);
        }

        public virtual short ReadSignedWord()
        {
            int len = 2;
            int start = 0;
            byte[] b = new byte[len];
            Read(b, start, len);
            return BitConverter.ToInt16(b, 0);
        }

        public virtual string ReadString()
        {
            int size = this.ReadInt();
            int start = 0;
            byte[] b = new byte[size];
            Encoding encoding = new UTF8Encoding();
            Read(b, start, size);
            string s = encoding.GetString(b, 0, size);
            return s;

        }

        public virtual ushort ReadWord()
        {
            int len = 2;
            int start = 0;
            byte[] b = new byte[len];
            Read(b, start, len);
            return BitConverter.ToUInt16(b, 0);
        }

        public virtual void WriteBool(bool Value)
        {
            int len = 1;
            int start = 0;
            byte[] b = new byte[len];
            if (Value)
                b[0] = 1;
            else
                b[0] = 0;
            this.Write(b, start, len);
        }

        public virtual void WriteInt(int Value)
        {
            int len = 4;
            int start = 0;
            byte[] b = new byte[len];
            b = BitConverter.GetBytes(Value);
            this.Write(b, start, len);
        }

        public virtual void WriteInt64(Int64 Value)
        {
            int len = 8;
            int start = 0;
            byte[] b = new byte[len];
            b = BitConverter.GetBytes(Value);
            this.Write(b, start, len);
        }

        public virtual void WriteLongWord(UInt32 Value)
        {
            int len = 4;
            int start = 0;
            byte[] b = new byte[len];
            b = BitConverter.GetBytes(Value);
            this.Write(b, start, len);
        }

        public virtual void WriteString(String aString)
        {
            int start = 0;
            Encoding encoding = new UTF8Encoding();
            byte[] b = encoding.GetBytes(aString);
            this.WriteInt(b.Length);
            this.Write(b, start, b.Length);
        }

        public virtual void WriteWord(ushort Value)
        {
            int len = 2;
            int start = 0;
            byte[] b = new byte[len];
            b = BitConverter.GetBytes(Value);
            this.Write(b, start, len);
        }
    }
}

/*
 * Holds the controller's parameter block as 551 indexed entries. Indices 0 to 79 are 16-bit words
 * and 80 to 550 are single bytes, giving 80*2 + 471 = 631 bytes on the wire. Update fills the
 * block from a received frame's payload at offset 8, Buffer serialises it back in the same order
 * with words high byte first, and the indexer reads or changes single entries. Each of these takes
 * the instance's monitor through Lock and UnLock, so concurrent access from the receive thread and
 * other callers is serialised.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Xml.Serialization;

namespace Brarador
{
    public class Parameter
    {
        /// <summary>
        /// Entries 80 to 550, each stored at its index minus 80.
        /// </summary>
        List<byte> ByteArray;
        /// <summary>
        /// Entries 0 to 79.
        /// </summary>
        List<ushort> WordArray;
        /// <summary>
        /// Set after a full Update; it is cleared only through the property.
        /// </summary>
        bool updated;

        #region Member Methods
        /// <summary>
        /// Monitor is re-entrant, so a method holding the lock may call another method that also
        /// locks.
        /// </summary>
        protected void Lock()
        {
            Monitor.Enter(this);
        }

        protected void UnLock()
        {
            Monitor.Exit(this);
        }
        #endregion
        #region Constructors
        public Parameter()
        {
            WordArray = new List<ushort>();
            ByteArray = new List<byte>();
            for (int i = 0; i <= 550; i++)
            {
                if (i < 80)
                {
                    WordArray.Add(0);
                }
                else
                {
                    ByteArray.Add(0);
                }
            }
            updated = false;
        }
        #endregion

        #region member methods

        public void Update(ref OekoTempCmd aCmd)
        {
            Lock();
            try
            {
                aCmd.Position = 8;
                // Reads 631 payload bytes and swaps the words from high-byte-first order. If the
                // frame is too short, ReadByte returns -1 and Convert.ToByte throws, leaving
                // earlier entries overwritten and updated unchanged.
                for (int i = 0; i <= 550; i++)
                {
                    if (i < 80)
                    {
                        WordArray[i] = aCmd.SwapWord(aCmd.ReadWord());
                    }
                    else
                    {
                        ByteArray[i - 80] = Convert.ToByte(aCmd.ReadByte());
                    }
                }
                updated = true;
            }
            finally
            {
                UnLock();
            }
        }
        #endregion

        #region Properties
        public byte[] Buffer
        {
            get
            {
                Lock();
                try
                {
                    int j = 0;
                    int len = WordArray.Count * 2 + ByteArray.Count;
                    byte[] b = new byte[len];
                    for (int i = 0; i <= 550; i++)
                    {
                        if (i < 80)
                        {
                            // Writes high byte first, the order Update undoes with SwapWord.
                            b[j++] = Convert.ToByte((WordArray[i] & 0xff00) >> 8);
                            b[j++] = Convert.ToByte(WordArray[i] & 0xff);
                        }
                        else
                        {
                            b[j++] = ByteArray[i - 80];
                        }
                    }
                    return b;
                }
                finally
                {
                    UnLock();
                }
            }
        }

        public bool Updated
        {
            get { return this.updated; }
            set
            {
                if (updated != value)
                    updated = value;
            }
        }

        public int this[int index]
        {
            get
            {
                // Out-of-range indices are logged and return -1, which no stored entry can equal
                // because all entries are non-negative.
                if ((index < 0) || (index > 550))
                {
                    FileDiagnoseRq.Instance.ReportError("Parameter.get.this: ungültiger Index = " + index);
                    return -1;
                }
                Lock();
                try
                {
                    int ret = 0;
                    if (index < 80)
                    {
                        ret = Convert.ToInt32(WordArray[index]);
                    }
                    else
                    {
                        ret = Convert.ToInt32(ByteArray[index - 80]);
                    }
                    return ret;
                }
                finally
                {
                    UnLock();
                }
            }
            set
            {
                if ((index < 0) || (index > 550))
                {
                    FileDiagnoseRq.Instance.ReportError("Parameter.set.this: ungültiger Index = " + index);
                    return;
                }
                Lock();
                try
                {
                    if (index < 80)
                    {
                        // Entry 0 always takes the current time as HHMM (14:05 stores 1405),
                        // whatever value is assigned.
                        if (index == 0)
                        {
                            WordArray[index] = Convert.ToUInt16(100 * DateTime.Now.Hour + DateTime.Now.Minute);
                        }
                        else
                        {
                            // Convert.ToUInt16 throws OverflowException for values outside 0 to
                            // 65535, and the byte branch does the same outside 0 to 255; the lock
                            // is still released by finally.
                            WordArray[index] = Convert.ToUInt16(value);
                        }
                    }
                    else
                    {
                        ByteArray[index - 80] = Convert.ToByte(value);
                    }
                }
                finally
                {
                    UnLock();
                }
            }
        }
        #endregion
    }
}

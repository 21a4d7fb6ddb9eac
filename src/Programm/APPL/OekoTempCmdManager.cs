/*
 * Frames, sends and reassembles serial protocol messages. An OekoTempCmd is a memory stream
 * holding one frame: 0xFFFF at offsets 0-1, a length word at 2-3, destination, source, indicator
 * and command bytes at 4-7, payload from 8, then a checksum word and 0xFEFE, with the header words
 * high byte first. OekoTempCmdManager builds each outgoing frame by setting header fields,
 * appending payload and sealing it with DoComplete before writing it to its serial port. Incoming
 * byte chunks go to OnSerialReceive, which finds start and end markers across chunk boundaries,
 * checks each frame with Verify and raises OnCmdRcvEvent for frames addressed to LocalId.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.Serialization.Formatters;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Brarador
{
    /// <summary>
    /// Carries a received, verified frame to OnCmdRcvEvent handlers. The frame's stream position is
    /// left wherever Verify and the Destination check put it, so readers such as ActualData.Update
    /// seek for themselves.
    /// </summary>
    public class OekoTempRcvEventArgs : EventArgs
    {
        private OekoTempCmd cmd;

        public OekoTempRcvEventArgs(OekoTempCmd aCmd)
        {
            cmd = aCmd;
        }

        public OekoTempCmd Cmd
        {
            get { return this.cmd; }
        }
    }

    /// <summary>
    /// One frame, built or parsed in place. Header properties read or write fixed offsets and move
    /// Position as a side effect, so mixing property access with sequential reads or writes changes
    /// where the next byte lands.
    /// </summary>
    public class OekoTempCmd : TypeMemoryStream
    {
        /// <summary>
        /// Set by DoComplete so that a frame is sealed once; later calls do nothing, and bytes
        /// written afterwards are not covered by the checksum.
        /// </summary>
        private bool completed;
        private DateTime timeStamp;
        private string validationMsg;

        #region Member Methods
        /// <summary>
        /// Seeks to an offset, first padding with zero bytes when the stream is shorter. On an
        /// empty frame, SetPosition(4) writes four zeros and leaves Position at 4.
        /// </summary>
        protected void SetPosition(int aPosition)
        {
            if (this.Length < aPosition)
            {
                this.Position = this.Length;
                while (this.Length < aPosition)
                {
                    this.WriteByte((byte)0);
                }
            }
            this.Position = aPosition;
        }
        #endregion

        #region constructors
        public OekoTempCmd()
            :
            base()
        {
            this.timeStamp = DateTime.Now;
            this.completed = false;
        }

        public OekoTempCmd(byte[] buffer)
            :
            base(buffer)
        {
            this.completed = false;
            this.timeStamp = DateTime.Now;
        }
        #endregion

        #region Member Methods
        /// <summary>
        /// Seals a frame whose header and payload are in place. Example: destination 1, source 5,
        /// indicator 1, command 100 and no payload make bytes 4-7 sum to 107, so 00 6B is appended,
        /// then FE FE, and the length word becomes 12 - 8 = 4.
        /// </summary>
        public void DoComplete()
        {
            if (this.completed)
                return;

            this.completed = true;
            // Restores the start marker over the zero padding SetPosition left at offsets 0-1.
            this.Position = 0;
            this.WriteWord(0xffff);  // MsgStart
            // The sum starts at the destination byte. Marker and length bytes are excluded, so the
            // length can be written afterwards without changing the checksum.
            this.Position = 4;
            ushort sum = 0;
            // Reading to the end leaves Position at Length, so the checksum and end marker that
            // follow are appended.
            while (this.Position < this.Length)
            {
                // The ushort sum wraps modulo 65536.
                sum += Convert.ToUInt16(this.ReadByte());
            }
            WriteWord(SwapWord(sum));  // CheckSum
            WriteWord(0xfefe);  // MsgEnd
            // The length counts every byte after the 8-byte header: payload, checksum and end
            // marker.
            this.MsgLen = Convert.ToUInt16(this.Length - 8);  // MsgLen
        }

        /// <summary>
        /// Builds a short log line from the header bytes; reading them moves Position as a side
        /// effect.
        /// </summary>
        public string MyToString()
        {
            string s = "Sender=" + this.Source.ToString() + ";";
            s += " Receiver=" + this.Destination.ToString() + "; ";
            s += this.Indicator.ToString() + "-" + this.Cmd.ToString();
            return s;
        }

        /// <summary>
        /// Exchanges the two bytes of a word, so 0x1234 becomes 0x3412. Together with ReadWord and
        /// WriteWord, which use machine order, this converts between little-endian hosts and the
        /// high-byte-first wire order.
        /// </summary>
        public ushort SwapWord(ushort aValue)
        {
            byte[] b = BitConverter.GetBytes(aValue);
            byte aByte = b[0];
            b[0] = b[1];
            b[1] = aByte;
            return BitConverter.ToUInt16(b, 0);
        }

        /// <summary>
        /// Performs the same swap but reinterprets the result as signed: a raw word read from bytes
        /// FF CE becomes -50.
        /// </summary>
        public short SwapWordSigned(ushort aValue)
        {
            byte[] b = BitConverter.GetBytes(aValue);
            byte aByte = b[0];
            b[0] = b[1];
            b[1] = aByte;
            return BitConverter.ToInt16(b, 0);
        }

        /// <summary>
        /// Checks markers, length and checksum, adding one note to ValidationMsg for each failed
        /// check and returning false if any failed. MsgStart and MsgEnd are compared without
        /// swapping because both markers read the same in either byte order.
        /// </summary>
        public bool Verify()
        {
            validationMsg = "Validation Errors:";
            bool ret = true;
            if (MsgStart != 0xffff)
            {
                validationMsg += " wrong MsgStart:" + MsgStart.ToString() + ";";
                ret = false;
            }
            if (MsgEnd != 0xfefe)
            {
                validationMsg += " wrong MsgEnd:" + MsgEnd.ToString() + ";";
                ret = false;
            }
            if (this.MsgLen != this.Length - 8)
            {
                validationMsg += " wrong MsgLen! this.Length=" + this.Length.ToString() + " MsgLen=" + this.MsgLen + ";";
                ret = false;
            }
            //compute checksum
            this.Position = 4;
            ushort sum = 0;
            // Sums from the destination byte up to, but not including, the last four bytes
            // (checksum and end marker), the same range DoComplete summed.
            for (int i = 4; i < this.Length - 4; i++)
            {
                sum += Convert.ToUInt16(this.ReadByte());
            }
            if (sum != this.CheckSum)
            {
                validationMsg += " wrong Checksum! sum=" + sum.ToString() + " CheckSum="+this.CheckSum.ToString()+";";
                ret = false;
            }
            if (ret)
            {
                validationMsg = "Validation OK";
            }
            return ret;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The last four bytes hold the checksum and then the end marker, so the checksum word sits
        /// at Length - 4.
        /// </summary>
        public ushort CheckSum
        {
            get
            {
                this.Position = this.Length - 4;
                return this.SwapWord(this.ReadWord());
            }
        }

        /// <summary>
        /// The command byte is at offset 7; any byte outside this table reads as CmdNo.Unknown.
        /// </summary>
        public CmdNo Cmd
        {
            get
            {
                this.Position = 7;
                int i = this.ReadByte();
                switch (i)
                {
                    case 1:
                        {
                            return CmdNo.ScanNw;
                        }
                    case 5:
                        {
                            return CmdNo.Token;
                        }
                    case 100:
                        {
                            return CmdNo.DataOekoTemp;
                        }
                    case 110:
                        {
                            return CmdNo.DataOekoTemp24;
                        }
                    case 120:
                        {
                            return CmdNo.ParamDefOekoTemp;
                        }
                    case 121:
                        {
                            return CmdNo.ParamOekoTempRd;
                        }
                    case 122:
                        {
                            return CmdNo.ParamOekoTempWr;
                        }
                    default:
                        {
                            return CmdNo.Unknown;
                        }
                }
            }
            set
            {
                // Padding through SetPosition lets Cmd be set on an empty frame; after the write,
                // Position is 8, where the payload starts.
                this.SetPosition(7);
                switch (value)
                {
                    case CmdNo.ScanNw:
                        {
                            this.WriteByte((byte)1);
                            break;
                        }
                    case CmdNo.Token:
                        {
                            this.WriteByte((byte)5);
                            break;
                        }
                    case CmdNo.DataOekoTemp:
                        {
                            this.WriteByte((byte)100);
                            break;
                        }
                    case CmdNo.DataOekoTemp24:
                        {
                            this.WriteByte((byte)110);
                            break;
                        }
                    case CmdNo.ParamDefOekoTemp:
                        {
                            this.WriteByte((byte)120);
                            break;
                        }
                    case CmdNo.ParamOekoTempRd:
                        {
                            this.WriteByte((byte)121);
                            break;
                        }
                    case CmdNo.ParamOekoTempWr:
                        {
                            this.WriteByte((byte)122);
                            break;
                        }
                    // An unmapped value is only logged: nothing is written, and Position stays at
                    // 7.
                    default:
                        {
                            FileDiagnoseRq.Instance.ReportError("OekoTempCmd.set.Cmd: Unknown Command!");
                            break;
                        }
                }
            }
        }

        public byte Destination
        {
            get
            {
                this.Position = 4;
                return Convert.ToByte(this.ReadByte());
            }
            set
            {
                this.SetPosition(4);
                this.WriteByte(value);
            }
        }

        /// <summary>
        /// The indicator byte is at offset 6; any byte other than 0 to 3 reads as
        /// CmdIndicator.Error.
        /// </summary>
        public CmdIndicator Indicator
        {
            get
            {
                this.Position = 6;
                int i = this.ReadByte();
                switch (i)
                {
                    case 0:
                        {
                            return CmdIndicator.Data;
                        }
                    case 1:
                        {
                            return CmdIndicator.CmdReq;
                        }
                    case 2:
                        {
                            return CmdIndicator.Answer;
                        }
                    case 3:
                        {
                            return CmdIndicator.Offer;
                        }
                    default:
                        {
                            return CmdIndicator.Error;
                        }
                }
            }
            set
            {
                this.SetPosition(6);
                switch (value)
                {
                    case CmdIndicator.Data:
                        {
                            this.WriteByte((byte)0);
                            break;
                        }
                    case CmdIndicator.CmdReq:
                        {
                            this.WriteByte((byte)1);
                            break;
                        }
                    case CmdIndicator.Answer:
                        {
                            this.WriteByte((byte)2);
                            break;
                        }
                    case CmdIndicator.Offer:
                        {
                            this.WriteByte((byte)3);
                            break;
                        }
                    default:
                        {
                            FileDiagnoseRq.Instance.ReportError("OekoTempCmd.set.Indicator: Unknown Indicator");
                            break;
                        }
                }
            }
        }

        public ushort MsgEnd
        {
            get
            {
                // The end marker occupies the last two bytes of the frame.
                this.Position = this.Length - 2;
                return this.ReadWord();
            }
        }

        /// <summary>
        /// Stored high byte first at offsets 2-3.
        /// </summary>
        public ushort MsgLen
        {
            get
            {
                this.Position = 2;
                return SwapWord(this.ReadWord());
            }
            set
            {
                this.SetPosition(2);
                this.WriteWord(this.SwapWord(value));
            }
        }

        public ushort MsgStart
        {
            get
            {
                this.Position = 0;
                return this.ReadWord();
            }
        }

        public byte Source
        {
            get
            {
                this.Position = 5;
                return Convert.ToByte(this.ReadByte());
            }
            set
            {
                this.SetPosition(5);
                this.WriteByte(value);
            }
        }

        /// <summary>
        /// Set when the frame object is created, not when its bytes arrive or are sent.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
        }

        /// <summary>
        /// Holds the text left by the last Verify call; it is null until Verify runs.
        /// </summary>
        public string ValidationMsg
        {
            get { return this.validationMsg; }
            set
            {
                if (validationMsg != value)
                    validationMsg = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Owns the serial port and the partial frame being assembled from incoming chunks. lastByte
    /// keeps the final byte of the previous chunk, so marker pairs split across two chunks are
    /// still recognised.
    /// </summary>
    public class OekoTempCmdManager
    {
        /// <summary>
        /// The frame under assembly; null while searching for a start marker.
        /// </summary>
        private OekoTempCmd currentCmd;
        /// <summary>
        /// The final byte of the previous chunk, or 0 after a failed frame or an exception so that
        /// a stale half marker cannot match.
        /// </summary>
        private int lastByte;
        private bool active;
        private byte localId;
        private byte remoteId;
        private SerialPortGarderia serialPort;
        private Control syncControl;

        #region Member Methods
        /// <summary>
        /// Scans from BufferIdx for two consecutive 0xFF bytes, also counting a 0xFF at index 0
        /// when the previous chunk ended with 0xFF. On success it starts a new currentCmd already
        /// holding FF FF and returns the index just past the marker, so chunk 00 FF FF 05 returns
        /// 3. It returns -1 and leaves currentCmd unchanged when no marker is found.
        /// </summary>
        private int FindMsgStart(int BufferIdx, SerialRcvEventArgs e)
        {
            try
            {
                bool found = false;
                while (BufferIdx < e.RcvByteArrData.Length)
                {
                    if (e.RcvByteArrData[BufferIdx] == 0xff)
                    {
                        if (BufferIdx == 0 && this.lastByte == 0xff)
                        {
                            found = true;
                            BufferIdx++;
                            break;
                        }
                        else if (BufferIdx < e.RcvByteArrData.Length - 1 && e.RcvByteArrData[BufferIdx + 1] == 0xff)
                        {
                            found = true;
                            BufferIdx++;
                            BufferIdx++;  // jump second 0xff
                            break;
                        }
                    }
                    BufferIdx++;
                }
                if (found == false)
                {
                    return -1;
                }
                else
                {
                    // The start marker is written now so that the frame's offsets match the header
                    // layout as the following bytes are appended.
                    this.currentCmd = new OekoTempCmd();
                    this.currentCmd.WriteWord(0xffff);
                    return BufferIdx;
                }
            }
            catch (Exception ex)
            {
                FileDiagnoseRq.Instance.ReportError("Exception in OekoTempCmdManager.FindMsgStart :" + ex.Message);
                BufferIdx = -1;
            }
            return BufferIdx;
        }

        #endregion
        /// <summary>
        /// By default this side is id 5 and talks to id 1; the port runs at 19200 baud with 8 data
        /// bits, no parity, one stop bit and no handshake.
        /// </summary>
        public OekoTempCmdManager()
        {
            this.localId = 5;
            this.remoteId = 1;
            this.serialPort = new SerialPortGarderia(null);
            this.serialPort.OnRcvEvent += new SerialRcvEventHandler(this.OnSerialReceive);
            this.serialPort.BaudRate = 19200;
            this.serialPort.DataBits = 8;
            this.serialPort.Handshake = Handshake.None;
            this.serialPort.Parity = Parity.None;
            this.serialPort.StopBits = StopBits.One;
            // Byte-array mode, which OnSerialReceive relies on because it reads only
            // RcvByteArrData.
            this.serialPort.RcvMode = RcvDataType.rcvDataByteArray;
        }

        #region Member Methods
        /// <summary>
        /// The setters run in ascending offset order (4, 5, 6, 7), so Position ends at 8 and the
        /// payload written next lands right after the header. If Cmd were not set last, Position
        /// would end short of 8 and the payload would overwrite header bytes.
        /// </summary>
        public void Data24hAnswerSim(byte[] aBuffer)
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = CmdNo.DataOekoTemp24;
            // The payload can have any length; an empty array produces a frame of header, checksum
            // and end marker only.
            cmd.Write(aBuffer, 0, aBuffer.Length);
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void DataAnswerSim(byte[] aBuffer)
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = CmdNo.DataOekoTemp;
            cmd.Write(aBuffer, 0, aBuffer.Length);
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        /// <summary>
        /// A token offer has indicator Offer, command Token and no payload; OfferTokenSim sends the
        /// identical frame.
        /// </summary>
        public void OfferToken()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Offer;
            cmd.Cmd = CmdNo.Token;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void OfferTokenSim()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Offer;
            cmd.Cmd = CmdNo.Token;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        /// <summary>
        /// Runs for each received chunk. Bytes are copied into currentCmd until a 0xFE 0xFE pair
        /// closes the frame, and a pair split across chunks is detected through lastByte. One chunk
        /// may hold the end of one frame and the start of the next, so the search starts again
        /// after each completed frame. lock(this) serialises chunks and shares its monitor with the
        /// synchronized event accessors.
        /// </summary>
        public void OnSerialReceive(object Sender, SerialRcvEventArgs e)
        {
            lock (this)
            {
                try
                {
                    int i = 0;
                    if (e.RcvByteArrData.Length <= 10)  // too small to be a message
                    {
                        i = 0;
                    }
                    // A start marker is searched for only when no frame is open; an open frame
                    // continues from index 0 of this chunk.
                    if (this.currentCmd == null)
                    {
                        i = this.FindMsgStart(i, e);
                    }
                    if (this.currentCmd == null)
                    {
                        // Kept so that a 0xFF at the end of this chunk can pair with a 0xFF at the
                        // start of the next.
                        this.lastByte = e.RcvByteArrData[e.RcvByteArrData.Length - 1];
                        return;  // no message start found
                    }
                    bool completeMsg = false;
                    for (; i < e.RcvByteArrData.Length; i++)
                    {
                        // Every byte, the end marker included, goes into the frame so that Verify
                        // finds MsgEnd in the last two bytes.
                        this.currentCmd.WriteByte(e.RcvByteArrData[i]);
                        if (e.RcvByteArrData[i] == 0xfe)
                        {
                            // The first byte of the chunk completes a pair whose first 0xFE ended
                            // the previous chunk.
                            if (i == 0 && this.lastByte == 0xfe)
                            {
                                completeMsg = true;
                            }
                            else
                            {
                                // A 0xFE as the last byte is left for the next chunk to confirm
                                // through lastByte.
                                if (i >= e.RcvByteArrData.Length - 1) // check up to end
                                {
                                    break;
                                }
                                if (e.RcvByteArrData[i + 1] == 0xfe)
                                {
                                    // The pre-increment consumes the second 0xFE so the loop does
                                    // not inspect it again.
                                    currentCmd.WriteByte(e.RcvByteArrData[++i]);
                                    completeMsg = true;
                                }
                            }
                        }
                        if (completeMsg)
                        {
                            FileDiagnoseRq.Instance.ReportInfo("CMD-IN :" + this.currentCmd.MyToString());
                            if (!this.currentCmd.Verify())
                            {
                                // GetBuffer returns the stream's whole internal array, which can
                                // be longer than the frame, so the dump is cut to Length.
                                byte[] aBuffer = this.currentCmd.GetBuffer();
                                FileDiagnoseRq.Instance.ReportError(this.currentCmd.ValidationMsg);
                                FileDiagnoseRq.Instance.ReportError(BitConverter.ToString(aBuffer, 0, (int)this.currentCmd.Length));
                                this.currentCmd = null;
                                this.lastByte = 0;
                            }
                            else
                            {
                                // Verified frames addressed to other ids are dropped without
                                // notice.
                                if (this.currentCmd.Destination == this.LocalId)
                                {
                                    if (this.cmdRcvHandler != null)
                                    {
                                        // Handlers run synchronously on the receive thread, while
                                        // the lock is held and before currentCmd is cleared.
                                        this.cmdRcvHandler(this, new OekoTempRcvEventArgs(this.currentCmd));
                                    }
                                }
                                this.currentCmd = null;
                            }
                            completeMsg = false;
                            // Looks for the next start marker in the rest of this chunk, beginning
                            // at the index of the final 0xFE.
                            i = this.FindMsgStart(i, e);
                            if (this.currentCmd == null)
                            {
                                this.lastByte = e.RcvByteArrData[e.RcvByteArrData.Length - 1];
                                return;
                            }
                            // FindMsgStart returned the first index after the marker; stepping
                            // back one offsets the loop's i++ so that byte is not skipped.
                            i--;
                        }                    
                    }
                    // Remembered for split-marker detection in the next chunk.
                    this.lastByte = e.RcvByteArrData[e.RcvByteArrData.Length - 1];
                    
                }
                catch (Exception ex)
                {
                    // Any exception drops the open frame and clears lastByte, so assembly restarts
                    // at the next start marker.
                    FileDiagnoseRq.Instance.ReportError(ex.Message);
                    this.currentCmd = null;
                    this.lastByte = 0;
                }
            }
        }

        /// <summary>
        /// Sends an Answer frame for ParamOekoTempRd with the given bytes as payload.
        /// </summary>
        public void ParamRdAnswerSim(byte[] aBuffer)
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = CmdNo.ParamOekoTempRd;
            cmd.Write(aBuffer, 0, aBuffer.Length);
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void ParamWrAnswerSim()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = CmdNo.ParamOekoTempWr;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        /// <summary>
        /// Hands the token back with indicator Answer; ReqTokenAnswerSim sends the same frame.
        /// </summary>
        public void ReleaseToken()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = CmdNo.Token;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void ReqTokenAnswerSim()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = CmdNo.Token;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void Request24hData()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.CmdReq;
            cmd.Cmd = CmdNo.DataOekoTemp24;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void RequestData()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.CmdReq;
            cmd.Cmd = CmdNo.DataOekoTemp;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void RequestParameter()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.CmdReq;
            cmd.Cmd = CmdNo.ParamOekoTempRd;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        /// <summary>
        /// RequestTokenSim builds and sends the identical frame.
        /// </summary>
        public void RequestToken()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.CmdReq;
            cmd.Cmd = CmdNo.Token;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        public void RequestTokenSim()
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.CmdReq;
            cmd.Cmd = CmdNo.Token;
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }

        /// <summary>
        /// Sends a write request for parameters with the given bytes as payload.
        /// </summary>
        public void SendParameter(byte[] aBuffer)
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = this.RemoteId;
            cmd.Source = this.LocalId;
            cmd.Indicator = CmdIndicator.CmdReq;
            cmd.Cmd = CmdNo.ParamOekoTempWr;
            cmd.Write(aBuffer, 0, aBuffer.Length);
            cmd.DoComplete();
            this.serialPort.Write(cmd);
            FileDiagnoseRq.Instance.ReportInfo("CMD-OUT :" + cmd.MyToString());
        }
        #endregion

        #region Properties
        /// <summary>
        /// Opens or closes the port only when the value changes; if Open throws, active keeps its
        /// old value.
        /// </summary>
        public bool Active
        {
            get { return this.active; }
            set
            {
                if (active != value)
                {
                    if (value)
                    {
                        this.serialPort.Open();
                    }
                    else
                    {
                        this.serialPort.Close();
                    }
                    active = value;
                }
            }
        }

        /// <summary>
        /// Incoming frames are delivered only when their destination byte equals this id, and
        /// outgoing frames carry it as their source.
        /// </summary>
        public byte LocalId
        {
            get { return this.localId; }
            set
            {
                if (localId != value)
                    localId = value;
            }
        }

        public byte RemoteId
        {
            get { return this.remoteId; }
            set
            {
                if (remoteId != value)
                    remoteId = value;
            }
        }

        /// <summary>
        /// Replacing the port neither subscribes OnSerialReceive to the new one nor opens it.
        /// </summary>
        public SerialPortGarderia SerialPort
        {
            get { return this.serialPort; }
            set
            {
                serialPort = value;
            }
        }

        public Control SyncControl
        {
            get { return this.syncControl; }
            set
            {
                if (this.syncControl != value)
                {
                    syncControl = value;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The accessors are synchronized on this instance, the same monitor OnSerialReceive locks,
        /// so subscribing waits while a frame is being handled.
        /// </summary>
        private OekoTempRcvEventHandler cmdRcvHandler;
        public event OekoTempRcvEventHandler OnCmdRcvEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.cmdRcvHandler = (OekoTempRcvEventHandler)Delegate.Combine(this.cmdRcvHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.cmdRcvHandler = (OekoTempRcvEventHandler)Delegate.Remove(this.cmdRcvHandler, value);
            }
        }

        #endregion
    }

}

/*
 * Wraps a SerialPort set to COM1 at 19200 baud, 8 data bits, no parity, one stop bit and no
 * handshake, and turns incoming data into OnRcvEvent notifications. When the port reports data,
 * the handler reads what is buffered in the form chosen by RcvMode and packs it into a
 * SerialRcvEventArgs. With a sync control the event is posted to that control's thread through
 * BeginInvoke; otherwise it is raised on the port's event thread. Open, Close, Write and most
 * setters show exceptions in a message box instead of throwing, but the BaudRate setter throws for
 * unlisted rates.
 */
namespace Brarador {
    using System;
    using System.IO.Ports;
    using System.Windows.Forms;
    using System.Runtime.Remoting.Messaging;

    /// <summary>
    /// Summary description for SerialRcvEventArgs.
    /// </summary>
    public class SerialRcvEventArgs : System.EventArgs {
        /// <summary>
        /// Only the field that matches rcvDataType is filled for a given event; the others stay
        /// null.
        /// </summary>
        private byte[] rcvByteArrData;
        private RcvDataType rcvDataType;
        private TypeMemoryStream rcvStreamData;
        private String rcvStringData;

        /// <summary>
        /// The type stays unknown, with every payload null, if RcvMode is none of the three handled
        /// modes.
        /// </summary>
        public SerialRcvEventArgs() {
            rcvDataType = RcvDataType.rcvDataUnknown;
        }

        public byte[] RcvByteArrData {
            get {
                return rcvByteArrData;
            }

            set {
                if (rcvByteArrData != value) {
                    rcvByteArrData = value;
                }
            }
        }

        public RcvDataType RcvDataType {
            get {
                return rcvDataType;
            }

            set {
                if (rcvDataType != value) {
                    rcvDataType = value;
                }
            }
        }

        public TypeMemoryStream RcvStreamData {
            get {
                return rcvStreamData;
            }

            set {
                if (rcvStreamData != value) {
                    rcvStreamData = value;
                }
            }
        }

        public String RcvStringData {
            get {
                return rcvStringData;
            }

            set {
                if (rcvStringData != value) {
                    rcvStringData = value;
                }
            }
        }
    }

    public class SerialPortGarderia : System.MarshalByRefObject {
        private SerialPort serialPort;
        private Control syncControl;
        private RcvDataType rcvMode;

        /// <summary>
        /// Runs on the thread the SerialPort uses for DataReceived, not on the GUI thread.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e) {
            SerialRcvEventArgs eLoc = new SerialRcvEventArgs();
            int len = 0;
            byte[] buffer;
            switch (rcvMode) {
                case RcvDataType.rcvDataString:
                    eLoc.RcvDataType = RcvDataType.rcvDataString;
                    // String mode has no length check, so an event can carry an empty string if
                    // the buffer was already drained, for example by ReadExisting.
                    eLoc.RcvStringData = serialPort.ReadExisting();
                    break;
                case RcvDataType.rcvDataStream:
                    // The count is taken once; bytes that arrive later are left for the next
                    // DataReceived call.
                    len = serialPort.BytesToRead;
                    if (len == 0)
                        return;
                    buffer = new byte[len];
                    eLoc.RcvDataType = RcvDataType.rcvDataStream;
                    serialPort.Read(buffer, 0, len);
                    eLoc.RcvStreamData = new TypeMemoryStream(buffer);
                    break;
                case RcvDataType.rcvDataByteArray:
                    len = serialPort.BytesToRead;
                    if (len == 0)
                        return;
                    buffer = new byte[len];
                    eLoc.RcvDataType = RcvDataType.rcvDataByteArray;
                    serialPort.Read(buffer, 0, len);
                    eLoc.RcvByteArrData = buffer;
                    break;
            }
            // BeginInvoke returns at once and the handler runs later. A fresh eLoc per call keeps
            // a queued event from seeing the next read's data.
            if (OnRcvEvent != null) {
                if (syncControl != null)
                    syncControl.BeginInvoke(OnRcvEvent, new object[] { this, eLoc });
                else
                    OnRcvEvent(this, eLoc);
            }
        }

        /// <summary>
        /// The port is only configured here. Open must be called before data can arrive or be
        /// written, and settings can still be changed before that.
        /// </summary>
        public SerialPortGarderia(Control aSyncControl) {
            rcvMode = RcvDataType.rcvDataString;
            syncControl = aSyncControl;
            serialPort = new SerialPort("COM1");
            serialPort.BaudRate = 19200;
            serialPort.DataBits = 8;
            serialPort.Handshake = Handshake.None;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.DataReceived += new SerialDataReceivedEventHandler(this.serialPort_DataReceived);
        }

        /// <summary>
        /// Failures are shown and swallowed, so the caller cannot tell from the call whether the
        /// port closed.
        /// </summary>
        public void Close() {
            try {
                serialPort.Close();
            }
            catch (Exception e) {
                MessageBox.Show("Exception in SerialPortGarderia.Close: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        public string[] GetPortNames() {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// If opening fails, for example because the port is in use, only a message box appears;
        /// IsOpen shows whether it worked.
        /// </summary>
        public void Open() {
            try {
                serialPort.Open();
            }
            catch (Exception e) {
                MessageBox.Show("Exception in SerialPortGarderia.Open: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This call has no catch, unlike the others. It reads from the same buffer as the
        /// DataReceived handler, so what it returns is missing from the next event.
        /// </summary>
        public String ReadExisting() {
            return serialPort.ReadExisting();
        }

        /// <summary>
        /// The string is turned into bytes with the port's Encoding.
        /// </summary>
        public void Write(String aString) {
            try {
                serialPort.Write(aString);
            }
            catch (Exception e) {
                MessageBox.Show("Exception in SerialPortGarderia.Write: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A null array throws on Length inside the try and is shown like a port error.
        /// </summary>
        public void Write(Byte[] aByteArr) {
            try {
                serialPort.Write(aByteArr, 0, aByteArr.Length);
            }
            catch (Exception e) {
                MessageBox.Show("Exception in SerialPortGarderia.Write: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the whole stream from position 0 and leaves Position at its end. Errors from the
        /// stream itself are not caught here, only those of the port write.
        /// </summary>
        public void Write(TypeMemoryStream s) {
            byte[] buffer = new byte[s.Length];
            s.Position = 0;
            s.Read(buffer, 0, Convert.ToInt32(s.Length));
            this.Write(buffer);
        }

        public int BaudRate {
            get {
                return serialPort.BaudRate;
            }

            set {
                // Only these rates are accepted. Any other, such as 4800, throws ArgumentException
                // to the caller instead of showing a message box.
                switch (value) {
                    case 9600:
                    case 14400:
                    case 19200:
                    case 28800:
                    case 38400:
                    case 56000:
                    case 57600:
                    case 115200:
                    case 128000:
                    case 256000:
                        serialPort.BaudRate = value;
                        break;
                    default:
                        throw new ArgumentException("Baudrate is invalid");
                }
            }
        }

        public int DataBits {
            get {
                return serialPort.DataBits;
            }

            set {
                try {
                    // Skips the assignment when the value is unchanged; a rejected value only
                    // produces a message box.
                    if (serialPort.DataBits != value)
                        serialPort.DataBits = value;
                }
                catch (Exception e) {
                    MessageBox.Show("Exception in SerialPortGarderia.set.DataBits: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public Handshake Handshake {
            get {
                return serialPort.Handshake;
            }

            set {
                try {
                    serialPort.Handshake = value;
                }
                catch (Exception e) {
                    MessageBox.Show("Exception in SerialPortGarderia.set.Handshake: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public bool IsOpen {
            get {
                return serialPort.IsOpen;
            }
        }

        public Parity Parity {
            get {
                return serialPort.Parity;
            }

            set {
                try {
                    serialPort.Parity = value;
                }
                catch (Exception e) {
                    MessageBox.Show("Exception in SerialPortGarderia.set.Parity: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public String PortName {
            get {
                return serialPort.PortName;
            }

            set {
                try {
                    serialPort.PortName = value;
                }
                catch (Exception e) {
                    MessageBox.Show("Exception in SerialPortGarderia.set.PortName: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public RcvDataType RcvMode {
            get {
                return rcvMode;
            }

            set {
                // A new mode applies from the next DataReceived call on.
                if (rcvMode != value) {
                    rcvMode = value;
                }
            }
        }

        public StopBits StopBits {
            get {
                return serialPort.StopBits;
            }

            set {
                try {
                    serialPort.StopBits = value;
                }
                catch (Exception e) {
                    MessageBox.Show("Exception in SerialPortGarderia.set.StopBits: " + e, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Raised from serialPort_DataReceived with this wrapper as sender. When no handler is
        /// attached, the data is still read and then dropped.
        /// </summary>
        public event SerialRcvEventHandler OnRcvEvent;
    }
}

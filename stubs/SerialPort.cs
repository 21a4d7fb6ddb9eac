// Stand-in for System.IO.Ports.SerialPort, compiled into OekoTempWin only where the OS is not Windows.
// Mono's SerialPort cannot open a pseudo-terminal and, on Linux, never raises DataReceived; this one
// opens the port as a file (a serial device, or one end of a socat pty pair), reads it on a background
// thread into a buffer and raises DataReceived. Line settings are kept and otherwise ignored (a pty has
// none). Only the members SerialPortGarderia calls.
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    internal delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    internal class SerialDataReceivedEventArgs : EventArgs
    {
    }

    internal class SerialPort
    {
        private readonly List<byte> received = new List<byte>();
        private FileStream reader;
        private FileStream writer;

        public SerialPort(string portName)
        {
            PortName = portName;
        }

        public event SerialDataReceivedEventHandler DataReceived;

        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Handshake Handshake { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public string PortName { get; set; }

        public bool IsOpen
        {
            get { return writer != null; }
        }

        public int BytesToRead
        {
            get { lock (received) return received.Count; }
        }

        public static string[] GetPortNames()
        {
            List<string> ports = new List<string>();
            foreach (string pattern in new[] { "ttyS*", "ttyUSB*", "ttyACM*" })
            {
                ports.AddRange(Directory.GetFiles("/dev", pattern));
            }
            return ports.ToArray();
        }

        public void Open()
        {
            if (IsOpen)
                throw new InvalidOperationException("The port is already open.");
            reader = new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            writer = new FileStream(PortName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            Thread thread = new Thread(ReadLoop);
            thread.IsBackground = true;
            thread.Start(reader);
        }

        public void Close()
        {
            if (!IsOpen)
                return;
            writer.Dispose();
            writer = null;
            reader.Dispose();
            reader = null;
        }

        /// <summary>
        /// System.IO.Ports.SerialPort blocks here until a byte arrives or ReadTimeout passes. This
        /// stub returns 0 at once when nothing is buffered, and it does not check that the port is
        /// open.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            lock (received)
            {
                count = Math.Min(count, received.Count);
                received.CopyTo(0, buffer, offset, count);
                received.RemoveRange(0, count);
                return count;
            }
        }

        public string ReadExisting()
        {
            byte[] buffer = new byte[BytesToRead];
            return Encoding.ASCII.GetString(buffer, 0, Read(buffer, 0, buffer.Length));
        }

        public void Write(string text)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(text);
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen)
                throw new InvalidOperationException("The port is closed.");
            writer.Write(buffer, offset, count);
            writer.Flush();
        }

        // reads until the port is closed; a read that returns after Close is dropped
        private void ReadLoop(object stream)
        {
            byte[] chunk = new byte[4096];
            while (true)
            {
                int count;
                try
                {
                    count = ((FileStream)stream).Read(chunk, 0, chunk.Length);
                }
                catch (Exception)
                {
                    return;
                }
                if (count <= 0 || stream != reader)
                    return;
                lock (received)
                {
                    received.AddRange(new ArraySegment<byte>(chunk, 0, count));
                }
                if (DataReceived != null)
                    DataReceived(this, new SerialDataReceivedEventArgs());
            }
        }
    }
}

// Stand-in for the OekoTemp heating controller: runs the project's own OekoTempSimulation on a serial
// port, normally one end of a socat pty pair whose other end OekoTempWin opens.
// Usage: OekoTempSim PORT [T0 ... T15]   (temperatures in degC, as the controller would measure them)
using System;
using System.Globalization;
using System.Windows.Forms;
using Brarador;

namespace OekoTempSim
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            OekoTempSimulation simulation = new OekoTempSimulation();
            simulation.SerialPort.PortName = args[0];

            // a data frame with the given temperatures, read by the simulation's ActualData
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Cmd = CmdNo.DataOekoTemp;
            byte[] data = simulation.ActualData.GetBuffer();
            cmd.Write(data, 0, data.Length);
            cmd.Position = 12;
            for (int i = 1; i < args.Length && i <= 16; i++)
            {
                double t = double.Parse(args[i], CultureInfo.InvariantCulture);
                cmd.WriteWord(cmd.SwapWord((ushort)(int)Math.Round(t * 10)));
            }
            simulation.ActualData.Update(ref cmd);

            simulation.Start();
            Application.Run();
        }
    }
}

/*
 * Runs the application's protocol against a controller on a socat pty pair. SimulatedController
 * creates two linked ptys in the temp folder and, by default, starts OekoTempSim under mono on the
 * far end with fixed temperatures. ControlFixture starts one OekoTempControl on the near end, and
 * IClassFixture shares it across SimulationTests, so those tests share its Parameter and data set
 * and must not depend on running in a given order. Two tests build a line of their own: one plays
 * the controller by hand with an OekoTempCmdManager, the other talks to the simulation frame by
 * frame. Run and WaitFor block with a 30 s limit.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Brarador;
using Xunit;

namespace OekoTempWin.Tests
{
    // a socat pty pair with the controller stand-in (stubs/OekoTempSim) on its far end
    public sealed class SimulatedController : IDisposable
    {
        /// <summary>
        /// These are passed to the simulation as arguments. They have one decimal so they survive
        /// its rounding to tenths, and the last one, 99.9, is what the live-value test waits for.
        /// </summary>
        public static readonly double[] Temperatures = { 21.5, -3.5, 60, 45.2, 0.1, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 99.9 };
        /// <summary>
        /// Port is the near end, opened by the code under test; FarPort is where the simulation or
        /// the test's own manager sits.
        /// </summary>
        public readonly string Port, FarPort;
        readonly Process socat, simulation;

        // simulate = false: the line alone, its far end left to the test
        public SimulatedController(bool simulate = true)
        {
            // A random eight-character suffix lets several lines coexist, such as the fixture's
            // and a test's own. The two link names differ only in their final 0 or 1.
            string link = Path.Combine(Path.GetTempPath(), "ttyOeko" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Port = link + "0";
            FarPort = link + "1";
            // raw and echo=0 make socat pass bytes unchanged and echo nothing back to the sender.
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + link + "0 pty,raw,echo=0,link=" + link + "1");
            // socat creates the links after it starts, so both ends are waited for before anyone
            // opens them.
            WaitFor(() => File.Exists(link + "0") && File.Exists(link + "1"));
            if (!simulate)
                return;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OekoTempSim.exe");
            // The temperatures are formatted with the invariant culture, so a decimal comma never
            // reaches the simulation, which parses them the same way.
            simulation = Process.Start("mono", "\"" + exe + "\" " + link + "1 "
                + string.Join(" ", Temperatures.Select(t => t.ToString(System.Globalization.CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// Polls every 50 ms. Once 30 s have passed with the condition still false, the Assert
        /// fails the test.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 30, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // simulation is null for a line built with simulate = false, so only socat is killed
            // then.
            if (simulation != null)
                simulation.Kill();
            socat.Kill();
        }
    }

    public sealed class ControlFixture : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the ptys and the simulation exist
        /// before the port is named and Start opens it.
        /// </summary>
        public readonly SimulatedController Simulation = new SimulatedController();
        public readonly OekoTempControl Control = new OekoTempControl();

        public ControlFixture()
        {
            Control.SerialPort.PortName = Simulation.Port;
            Control.Start();
        }

        public void Dispose()
        {
            // The control is disposed before the line, so its port closes before socat removes the
            // ptys.
            Control.Dispose();
            Simulation.Dispose();
        }
    }

    public class SimulationTests : IClassFixture<ControlFixture>
    {
        readonly OekoTempControl control;

        public SimulationTests(ControlFixture fixture)
        {
            control = fixture.Control;
        }

        /// <summary>
        /// Blocks until the task raises OnDoneEvent, on whatever thread raises it, or fails after
        /// 30 s.
        /// </summary>
        static void Run(Task task)
        {
            bool done = false;
            task.OnDoneEvent += (s, e) => done = true;
            SimulatedController.WaitFor(() => done);
        }

        /// <summary>
        /// Formats a time the way the clock entry Parameter[0] holds it: 12:34 becomes 1234.
        /// </summary>
        static int Hhmm(DateTime time)
        {
            return 100 * time.Hour + time.Minute;
        }

        [Fact]
        public void LiveValuesReachActualDataAndTemperatureTable()
        {
            // Waits until the last temperature has arrived, then compares all 16. DoSyncWork then
            // copies them into the Temperatures table, whose Value column holds doubles.
            SimulatedController.WaitFor(() => control.ActualData.Temperaturen[15] == 99.9);
            Assert.Equal(SimulatedController.Temperatures, control.ActualData.Temperaturen);
            control.DoSyncWork();
            DataTable table = control.OekoTempDataSet.Tables["Temperatures"];
            Assert.Equal(SimulatedController.Temperatures, table.Rows.Cast<DataRow>().Select(r => (double)r["Value"]));
        }

        [Fact]
        public void ParametersWrittenAreReadBack()
        {
            // Reads first, so the table holds the controller's values before the two rows are
            // edited and written.
            Run(control.ReadParameter());
            DataTable table = control.OekoTempDataSet.Tables["Parameter"];
            table.Rows[5]["Value"] = 1234;
            table.Rows[300]["Value"] = 200;
            Run(control.WriteParameter());

            // The local copies are zeroed, so the values asserted below can only have come back
            // from the controller.
            control.Parameter[5] = 0;
            control.Parameter[300] = 0;
            Run(control.ReadParameter());
            Assert.Equal(1234, control.Parameter[5]);
            Assert.Equal(200, control.Parameter[300]);

            // An edit to the table without a write is overwritten: DoSyncWork copies Parameter
            // back into the table, with the value stored as a ushort.
            table.Rows[5]["Value"] = 0;
            control.DoSyncWork();
            Assert.Equal((ushort)1234, table.Rows[5]["Value"]);
            Assert.Equal(551, table.Rows.Count);
        }

        [Fact]
        public void HeatingCircuitSettingsReachController()
        {
            // The Set methods without NoTask are expected to reach the controller. Entry 138 is
            // set directly and sent with an explicit WriteParameter task.
            control.SetDayOffset(0, -3);
            control.SetNightOffset(1, 4);
            control.SetPartySetting(2, 3);
            control.SetOnOffSetting(0, 12);
            control.SetVacationSetting(1, true);
            control.Parameter[138] = 3;
            control.AddTask(new Task(TaskType.WriteParameter));
            // Run waits only for this read; the asserts further down also depend on the queued
            // writes having reached the controller.
            Run(control.ReadParameter());

            // The NoTask variants change only the local values. The read that follows must bring
            // back what the controller kept.
            control.SetDayOffsetNoTask(0, 0);
            control.SetNightOffsetNoTask(1, 0);
            control.SetPartySettingNoTask(2, 0);
            control.SetOnOffSettingNoTask(0, 0);
            control.SetVacationSettingNoTask(1, false);
            control.Parameter[138] = 0;
            Run(control.ReadParameter());

            Assert.Equal(-3, control.GetDayOffset(0));
            Assert.Equal(4, control.GetNightOffset(1));
            Assert.Equal(3, control.GetPartySetting(2));
            Assert.Equal(12, control.GetOnOffSetting(0));
            Assert.True(control.GetVacationSetting(1));
            Assert.Equal(3, control.Parameter[138]);
        }

        [Fact]
        public void ClockIsSetInController()
        {
            int before = Hhmm(DateTime.Now);
            // The minute before and the minute after the write-and-read are both accepted, for the
            // same reason as the clock check on Parameter.
            control.Parameter[0] = before;
            Run(control.WriteParameter());
            Run(control.ReadParameter());
            Assert.Contains(control.Parameter[0], new[] { before, Hhmm(DateTime.Now) });
        }

        [Fact]
        public void DataOf24hIsReceivedAndTokenReleased()
        {
            Task task = new Task(TaskType.Read24hData);
            control.AddTask(task);
            Run(task);
            Assert.Equal(CmdIndicator.Answer, task.Cmd.Indicator);
            Assert.Equal(CmdNo.DataOekoTemp24, task.Cmd.Cmd);
            // DoneTime must not lie before the TimeStamp of the task.
            Assert.True(task.DoneTime >= task.TimeStamp);
            // A later read that finishes shows the line still works after the 24-hour data
            // transfer.
            Run(control.ReadParameter());
        }

        [Fact]
        public void LateAnswersNeitherBlockTheLineNorPassForParameters()
        {
            // Uses its own line with nothing on the far end. The test plays the controller with a
            // manager that has id 1 locally and 5 remotely. The control queues a parameter read
            // before Start, so it sends that read as soon as it holds the token.
            using (SimulatedController line = new SimulatedController(false))
            {
                BlockingCollection<OekoTempCmd> frames = new BlockingCollection<OekoTempCmd>();
                OekoTempCmdManager controller = new OekoTempCmdManager { LocalId = 1, RemoteId = 5 };
                controller.OnCmdRcvEvent += (s, e) => frames.Add(e.Cmd);
                controller.SerialPort.PortName = line.FarPort;
                controller.Active = true;
                OekoTempControl pc = new OekoTempControl();
                pc.SerialPort.PortName = line.Port;
                pc.ReadParameter();
                pc.Start();

                // Takes the next frame within 5 s and compares indicator and command as one
                // string, so a failure message shows both.
                Action<CmdIndicator, CmdNo> next = (indicator, cmdNo) =>
                {
                    OekoTempCmd cmd;
                    Assert.True(frames.TryTake(out cmd, 5000), "no " + indicator + "-" + cmdNo);
                    Assert.Equal(indicator + "-" + cmdNo, cmd.Indicator + "-" + cmd.Cmd);
                };
                // the PC notes an offer after its token round and asks for the token on the next
                Action handOverForRead = () =>
                {
                    controller.OfferTokenSim();
                    controller.OfferTokenSim();
                    next(CmdIndicator.CmdReq, CmdNo.Token);
                    // Once granted the token, the control must send its queued parameter read
                    // first.
                    controller.ReqTokenAnswerSim();
                    next(CmdIndicator.CmdReq, CmdNo.ParamOekoTempRd);
                };
                // An all-default data buffer and all-zero parameters are enough here; only the
                // frame order is under test.
                byte[] data = new ActualData().GetBuffer();
                Parameter parameter = new Parameter();
                handOverForRead();
                controller.ParamRdAnswerSim(parameter.Buffer);
                // After the parameter answer, the control asks for the live data itself. After
                // that answer it offers the token back.
                next(CmdIndicator.CmdReq, CmdNo.DataOekoTemp);
                controller.DataAnswerSim(data);
                next(CmdIndicator.Offer, CmdNo.Token);

                // a late data answer while the PC offers the token, then a second read answered after a stray one
                Task second = pc.ReadParameter();
                // An answer the control never asked for, sent while the token is with the
                // controller. The control must not treat it as a reply to the read it has just
                // queued.
                controller.DataAnswerSim(data);
                controller.RequestTokenSim();
                next(CmdIndicator.Answer, CmdNo.Token);
                handOverForRead();
                parameter[5] = 66;
                // A stray data answer comes right before the real parameter answer. The read must
                // finish with the parameter frame and take 66 from it, and not stop at the data
                // frame.
                controller.DataAnswerSim(data);
                controller.ParamRdAnswerSim(parameter.Buffer);
                next(CmdIndicator.Offer, CmdNo.Token);
                Assert.Equal(CmdNo.ParamOekoTempRd, second.Cmd.Cmd);
                Assert.Equal(66, pc.Parameter[5]);

                // a done handler that throws ends the protocol thread, not the program, and Dispose returns
                pc.ReadParameter().OnDoneEvent += (s, e) => { throw new InvalidOperationException("done handler"); };
                controller.RequestTokenSim();
                next(CmdIndicator.Answer, CmdNo.Token);
                handOverForRead();
                // This answer fires the throwing done handler. The test passes if Dispose still
                // returns afterwards.
                controller.ParamRdAnswerSim(parameter.Buffer);
                pc.Dispose();
                controller.Active = false;
            }
        }

        [Fact]
        public void SimulationOffersTokenEachSecondAndHandsItOver()
        {
            // A separate line and simulation, so this test sees the token traffic from its start,
            // untouched by the fixture's control.
            using (SimulatedController simulation = new SimulatedController())
            {
                BlockingCollection<OekoTempCmd> frames = new BlockingCollection<OekoTempCmd>();
                OekoTempCmdManager pc = new OekoTempCmdManager();
                pc.OnCmdRcvEvent += (s, e) => frames.Add(e.Cmd);
                pc.SerialPort.PortName = simulation.Port;
                // Sets Active again on each poll until the port reports open.
                SimulatedController.WaitFor(() => { pc.Active = true; return pc.SerialPort.IsOpen; });

                // Waits up to 10 s; each frame expected here is a Token command with the given
                // indicator.
                Func<CmdIndicator, OekoTempCmd> next = indicator =>
                {
                    OekoTempCmd cmd;
                    Assert.True(frames.TryTake(out cmd, 10000));
                    Assert.Equal(indicator, cmd.Indicator);
                    Assert.Equal(CmdNo.Token, cmd.Cmd);
                    return cmd;
                };
                next(CmdIndicator.Offer);
                Stopwatch watch = Stopwatch.StartNew();
                next(CmdIndicator.Offer);
                // Two offers in a row 0.5 to 2 s apart show the simulation offers about once a
                // second.
                Assert.InRange(watch.Elapsed.TotalSeconds, 0.5, 2);

                pc.RequestToken();
                next(CmdIndicator.Answer);
                // While the PC holds the token, the simulation must send nothing, not even offers,
                // for 1.5 s.
                Thread.Sleep(1500);
                Assert.Empty(frames);

                pc.OfferToken();
                // An offer from the PC is answered with a token request. After ReleaseToken the
                // simulation goes back to offering.
                next(CmdIndicator.CmdReq);
                pc.ReleaseToken();
                next(CmdIndicator.Offer);
                pc.Active = false;
            }
        }
    }
}

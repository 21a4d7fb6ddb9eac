using System;
using System.Collections.Generic;
using System.Linq;
using Brarador;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OekoTempWin.Tests
{
    public class ProtocolTests
    {
        static byte[] Frame(byte destination, CmdNo cmdNo, byte[] payload)
        {
            OekoTempCmd cmd = new OekoTempCmd();
            cmd.Destination = destination;
            cmd.Source = 1;
            cmd.Indicator = CmdIndicator.Answer;
            cmd.Cmd = cmdNo;
            cmd.Write(payload, 0, payload.Length);
            cmd.DoComplete();
            return cmd.ToArray();
        }

        static List<OekoTempCmd> Feed(params byte[][] chunks)
        {
            OekoTempCmdManager manager = new OekoTempCmdManager();
            List<OekoTempCmd> received = new List<OekoTempCmd>();
            manager.OnCmdRcvEvent += (s, e) => received.Add(e.Cmd);
            foreach (byte[] chunk in chunks)
            {
                manager.OnSerialReceive(null, new SerialRcvEventArgs { RcvByteArrData = chunk });
            }
            return received;
        }

        [Fact]
        public void FrameReachesReceiverWholeSplitAndBackToBack()
        {
            byte[] frame = Frame(5, CmdNo.DataOekoTemp, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

            OekoTempCmd whole = Assert.Single(Feed(frame));
            Assert.Equal(CmdIndicator.Answer, whole.Indicator);
            Assert.Equal(CmdNo.DataOekoTemp, whole.Cmd);
            Assert.True(whole.Verify());

            Assert.Equal(CmdNo.DataOekoTemp, Assert.Single(Feed(frame.Take(9).ToArray(), frame.Skip(9).ToArray())).Cmd);
            Assert.Single(Feed(frame.Take(frame.Length - 1).ToArray(), frame.Skip(frame.Length - 1).ToArray()));

            byte[] second = Frame(5, CmdNo.Token, new byte[0]);
            List<OekoTempCmd> both = Feed(frame.Concat(second).ToArray());
            Assert.Equal(new[] { CmdNo.DataOekoTemp, CmdNo.Token }, both.Select(c => c.Cmd).ToArray());
        }

        [Fact]
        public void WrongChecksumOrOtherReceiverIsDropped()
        {
            byte[] frame = Frame(5, CmdNo.ParamOekoTempRd, new byte[] { 10, 20, 30 });
            frame[9] = 11;
            Assert.Empty(Feed(frame));
            Assert.Empty(Feed(Frame(1, CmdNo.ParamOekoTempRd, new byte[] { 10, 20, 30 })));
        }

        [Fact]
        public void ParameterBufferAndUpdateRoundTrip()
        {
            Parameter sent = new Parameter();
            sent[1] = 0xBEEF;
            sent[79] = 300;
            sent[80] = 7;
            sent[550] = 255;
            Parameter received = new Parameter();
            OekoTempCmd cmd = new OekoTempCmd(Frame(5, CmdNo.ParamOekoTempRd, sent.Buffer));
            received.Update(ref cmd);

            Assert.True(received.Updated);
            Assert.Equal(0xBEEF, received[1]);
            Assert.Equal(300, received[79]);
            Assert.Equal(7, received[80]);
            Assert.Equal(255, received[550]);
            Assert.Equal(80 * 2 + 471, sent.Buffer.Length);
        }

        [Fact]
        public void ParameterIndexOutOfRangeAndClock()
        {
            Parameter p = new Parameter();
            p[551] = 5;
            p[-1] = 5;
            Assert.Equal(-1, p[551]);
            Assert.Equal(-1, p[-1]);

            p[0] = 1;
            DateTime now = DateTime.Now;
            Assert.InRange(p[0], 100 * now.Hour + now.Minute - 1, 100 * now.Hour + now.Minute);
        }
    }
}

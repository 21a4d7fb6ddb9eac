/*
 * Tests the frame layer and the data containers without a serial line. Frames are built with
 * OekoTempCmd and fed in chunks to a fresh OekoTempCmdManager, and the commands it raises are
 * collected. Parameter and ActualData buffers are sent through a frame and read back with Update.
 * Test parallelization is turned off for the whole assembly, so these tests and the others that
 * share ptys, the settings file and the diagnostics singleton run one at a time.
 */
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
        /// <summary>
        /// Returns the frame bytes as sent on the line: an Answer from source 1 to the given
        /// destination. DoComplete runs before ToArray, so whatever it adds is included.
        /// </summary>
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

        /// <summary>
        /// Uses a new manager on each call, so no partial frame carries over between calls. Each
        /// chunk is passed as one receive event, in order, with a null sender and no port. Returns
        /// the commands raised, in the order they were raised.
        /// </summary>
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

            // Assert.Single checks that one whole frame yields exactly one command, not zero and
            // not a duplicate.
            OekoTempCmd whole = Assert.Single(Feed(frame));
            Assert.Equal(CmdIndicator.Answer, whole.Indicator);
            Assert.Equal(CmdNo.DataOekoTemp, whole.Cmd);
            Assert.True(whole.Verify());

            // Splitting after 9 bytes, or just before the last byte, still yields one command. The
            // manager has to keep the partial frame between events and raise nothing until the
            // final byte arrives.
            Assert.Equal(CmdNo.DataOekoTemp, Assert.Single(Feed(frame.Take(9).ToArray(), frame.Skip(9).ToArray())).Cmd);
            Assert.Single(Feed(frame.Take(frame.Length - 1).ToArray(), frame.Skip(frame.Length - 1).ToArray()));

            byte[] second = Frame(5, CmdNo.Token, new byte[0]);
            // Two frames in one chunk must both be raised, in order.
            List<OekoTempCmd> both = Feed(frame.Concat(second).ToArray());
            Assert.Equal(new[] { CmdNo.DataOekoTemp, CmdNo.Token }, both.Select(c => c.Cmd).ToArray());

            // byte by byte; after a read that ends on a 0xff of the payload; after a frame's end, one with a 0xfe
            Assert.Single(Feed(frame.Select(b => new[] { b }).ToArray()));
            byte[] withFf = Frame(5, CmdNo.DataOekoTemp, new byte[] { 1, 0xff, 2 });
            // Expects exactly two commands, so the byte at the chunk boundary neither ends the
            // first frame early nor drops the second one.
            Assert.Equal(2, Feed(withFf.Take(10).ToArray(), withFf.Skip(10).Concat(second).ToArray()).Count);
            Assert.Equal(2, Feed(frame, Frame(5, CmdNo.DataOekoTemp, new byte[] { 1, 0xfe, 2 })).Count);
        }

        [Fact]
        public void WrongChecksumOrOtherReceiverIsDropped()
        {
            byte[] frame = Frame(5, CmdNo.ParamOekoTempRd, new byte[] { 10, 20, 30 });
            // Changes a byte after DoComplete has finished the frame, so the bytes no longer match
            // what it computed. The frame must then be dropped.
            frame[9] = 11;
            Assert.Empty(Feed(frame));
            // Addressed to 1, the same id Frame uses as its source; the default manager is
            // expected to ignore it.
            Assert.Empty(Feed(Frame(1, CmdNo.ParamOekoTempRd, new byte[] { 10, 20, 30 })));
        }

        [Fact]
        public void ParameterBufferAndUpdateRoundTrip()
        {
            Parameter sent = new Parameter();
            // The indices chosen sit at the edges of the layout: 0xBEEF needs 16 bits, 79 and 80
            // straddle the width change, and 550 is the last entry, where 255 is the largest byte
            // value.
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
            // 631 bytes for 551 entries: entries 0..79 take two bytes each (160), and entries
            // 80..550 take one byte each (471).
            Assert.Equal(80 * 2 + 471, sent.Buffer.Length);
        }

        [Fact]
        public void ParameterIndexOutOfRangeAndClock()
        {
            Parameter p = new Parameter();
            p[551] = 5;
            // Both indices lie outside 0..550. The writes are ignored and the reads return -1.
            p[-1] = 5;
            Assert.Equal(-1, p[551]);
            Assert.Equal(-1, p[-1]);

            DateTime before = DateTime.Now;
            // Writing entry 0 does not store 1; reading it gives the current time as
            // hours*100+minutes, so 12:34 reads 1234. Both the minute before and the minute after
            // are accepted, so a minute turning over between the calls does not fail the test.
            p[0] = 1;
            DateTime after = DateTime.Now;
            Assert.Contains(p[0], new[] { 100 * before.Hour + before.Minute, 100 * after.Hour + after.Minute });
        }

        [Fact]
        public void ActualDataReadsKnownFrameAndGetBufferIsItsInverse()
        {
            byte[] payload = new byte[97];
            payload[0] = 0x04; payload[1] = 0xD2;   // 12:34
            payload[2] = 0x05; payload[3] = 0x80;   // outputs 0, 2 and 15
            // Temperatures are signed big-endian tenths: 0x00D7 is 215, giving 21.5, and 0xFFE2 is
            // -30, giving -3.0. Leistung at 0x3039 is 12345 hundredths, giving 123.45.
            payload[4] = 0x00; payload[5] = 0xD7;   // T0 21.5
            payload[6] = 0xFF; payload[7] = 0xE2;   // T1 -3.0
            payload[36] = 0x01; payload[37] = 0x2C; // Tsoll1 30.0
            payload[50] = 0x30; payload[51] = 0x39; // Leistung 123.45
            payload[57] = 7;                        // Status[40]
            payload[96] = 42;                       // SpezWaermekap 4.2
            OekoTempCmd cmd = new OekoTempCmd(Frame(5, CmdNo.DataOekoTemp, payload));
            ActualData data = new ActualData();
            data.Update(ref cmd);

            Assert.Equal(new TimeSpan(12, 34, 0), data.Uhrzeit);
            Assert.Equal(new[] { 0, 2, 15 }, Enumerable.Range(0, 16).Where(i => data.Ausgaenge[i]).ToArray());
            Assert.Equal(21.5, data.Temperaturen[0]);
            Assert.Equal(-3.0, data.Temperaturen[1]);
            Assert.Equal(30.0, data.Tsoll1);
            Assert.Equal(123.45, data.Leistung);
            Assert.Equal(7, data.Status[40]);
            Assert.Equal(4.2, data.SpezWaermekap);
            // GetBuffer must give back all 97 bytes, including the zeros, so any field that it
            // writes back differently from how Update read it fails here.
            Assert.Equal(payload, data.GetBuffer());
        }
    }
}

/*
 * Holds one snapshot of the controller's live values and converts it to and from a frame payload.
 * The values are clock time, 16 output bits, 16 temperatures, three setpoints, flow and return
 * temperature, two differences, three power figures, status words and one heat-capacity value.
 * Update parses a received OekoTempCmd from offset 8, just past the header. GetBuffer writes the
 * same fields in the same order into a fresh stream that the senders append after their header, so
 * the two methods must change together. Most words travel high byte first through SwapWord, as
 * fixed-point numbers scaled by 1, 10 or 100.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Xml.Serialization;

namespace Brarador
{
    public class ActualData
    {
        /// <summary>
        /// Bit i mirrors output i; all 16 travel as one word with output 0 in the lowest bit.
        /// </summary>
        private System.Collections.BitArray ausgaenge;
        private double dFL;
        private double dT;
        private double leistung;
        private double leistungGesamt;
        private double leistungTag;
        private double spezWaermekap;
        private List<ushort> status;          // 60 words = 120 Bytes
        private List<double> temperaturen;
        private double trl;
        private double tsoll1;
        private double tsoll2;
        private double tsoll3;
        private double tvl;
        private TimeSpan uhrzeit;
        #region Konstruktoren
        /// <summary>
        /// The lists are pre-filled to full size because Update and GetBuffer address them by
        /// index, and assigning to a missing List index would throw.
        /// </summary>
        public ActualData()
        {
            ausgaenge = new System.Collections.BitArray(16);
            temperaturen = new List<double>();
            for (int idx = 0; idx < 16; idx++)
            {
                temperaturen.Add(0);
            }

            status = new List<ushort>();
            for (int idx = 0; idx < 60; idx++)
            {
                status.Add(0);
            }
        }
        #endregion
        #region Member Methods
        /// <summary>
        /// Builds the payload only, without header, checksum or end marker: 2 (time) + 2 (outputs)
        /// + 32 (temperatures) + 14 (seven values) + 6 (power) + 40 (status) + 1 (heat capacity) =
        /// 97 bytes.
        /// </summary>
        public byte[] GetBuffer()
        {
            OekoTempCmd b = new OekoTempCmd();
            // Time is sent as the decimal number HHMM, so 14:35 becomes 1435; seconds are dropped.
            WriteValue(b, 100 * uhrzeit.Hours + uhrzeit.Minutes, 1);
            int aByte = 0;
            // Output i sets bit i, so outputs 0 and 3 on give 0x0009. Unlike the other words, this
            // one is written in machine byte order (low byte first on little-endian hosts), which
            // matches how Update rebuilds it from two single bytes.
            for (int i = 0; i < 16; i++)
            {
                if (ausgaenge[i])
                    aByte |= 1 << i;
            }
            b.WriteWord((ushort)aByte);
            foreach (double t in temperaturen)
            {
                WriteValue(b, t, 10);
            }
            foreach (double v in new double[] { tsoll1, tsoll2, tsoll3, tvl, trl, dT, dFL })
            {
                WriteValue(b, v, 10);
            }
            WriteValue(b, leistung, 100);
            WriteValue(b, leistungTag, 10);
            WriteValue(b, leistungGesamt, 100);
            // Only status words 40 to 59 are carried; entries 0 to 39 are neither sent nor filled
            // by Update.
            for (int i = 40; i < 60; i++)
            {
                b.WriteWord(b.SwapWord(status[i]));
            }
            // Heat capacity takes a single byte in tenths, so 4.2 becomes 42 and the byte covers
            // 0.0 to 25.5.
            b.WriteByte((byte)Math.Round(spezWaermekap * 10));
            return b.ToArray();
        }
        /// <summary>
        /// Scales and rounds to an integer, then stores its low 16 bits high byte first. A negative
        /// value such as -5.3 at scale 10 becomes -53, sent as 0xFFCB, which Update reads back as
        /// -53 through SwapWordSigned.
        /// </summary>
        private static void WriteValue(OekoTempCmd aCmd, double aValue, int aScale)
        {
            aCmd.WriteWord(aCmd.SwapWord((ushort)(int)Math.Round(aValue * aScale)));
        }
        /// <summary>
        /// Expects a frame whose payload has the layout GetBuffer produces. It sets the stream
        /// position itself, so the caller's position does not matter; the ref parameter is never
        /// reassigned.
        /// </summary>
        public void Update(ref OekoTempCmd aCmd)
        {
            // Offset 8 skips the start marker, length word, destination, source, indicator and
            // command bytes.
            aCmd.Position = 8;
            ushort aWord = aCmd.SwapWord(aCmd.ReadWord());
            // Splits HHMM back into hours and minutes: 1435 gives 14 h and 35 min.
            int h = aWord / 100;
            int m = aWord - h * 100;
            this.uhrzeit = new TimeSpan(h, m, 0);
            // Outputs arrive low byte first and are assembled explicitly rather than through
            // SwapWord.
            ushort aByte = Convert.ToUInt16(aCmd.ReadByte() + (aCmd.ReadByte() << 8));
            ushort zaehler = 0x0001;
            for (int i = 0; i < 16; i++)
            {
                ausgaenge[i] = ((aByte & zaehler) > 0);
                zaehler = (ushort)(zaehler << 1);
            }
            for (int i = 0; i < 16; i++)
            {
                // Temperatures are signed tenths: wire bytes FF CE give -50, that is -5.0.
                temperaturen[i] = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            }
            this.tsoll1 = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            this.tsoll2 = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            this.tsoll3 = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            this.tvl = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            this.trl = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            this.dT = ((double)aCmd.SwapWordSigned(aCmd.ReadWord())) / 10;
            // From here on the values are read as unsigned, so a word above 0x7FFF becomes a large
            // positive number rather than a negative one.
            this.dFL = ((double)aCmd.SwapWord(aCmd.ReadWord())) / 10;
            // Power and total power are in hundredths and daily power in tenths, mirroring the
            // scales used in GetBuffer.
            this.leistung = ((double)aCmd.SwapWord(aCmd.ReadWord())) / 100;
            this.leistungTag = ((double)aCmd.SwapWord(aCmd.ReadWord())) / 10;
            this.leistungGesamt = ((double)aCmd.SwapWord(aCmd.ReadWord())) / 100;
            #region Status
            for (int i = 40; i < 60; i++)
            {
                status[i] = aCmd.SwapWord(aCmd.ReadWord());
            }
            #endregion
            // The final byte is in tenths, the counterpart of the single byte GetBuffer writes
            // last.
            this.spezWaermekap = ((double)aCmd.ReadByte()) / 10;
        }
        #endregion
        #region Properties
        public System.Collections.BitArray Ausgaenge
        {
            get { return this.ausgaenge; }
        }
        public double DFL
        {
            get { return this.dFL; }
        }
        public double DT
        {
            get { return this.dT; }
        }
        public double Leistung
        {
            get { return this.leistung; }
        }
        public double LeistungGesamt
        {
            get { return this.leistungGesamt; }
        }
        public double LeistungTag
        {
            get { return this.leistungTag; }
        }
        public double SpezWaermekap
        {
            get { return this.spezWaermekap; }
        }
        public List<ushort> Status
        {
            get { return this.status; }
        }
        public List<double> Temperaturen
        {
            get { return this.temperaturen; }
        }
        public double Trl
        {
            get { return this.trl; }
        }
        public double Tsoll1
        {
            get { return this.tsoll1; }
        }
        public double Tsoll2
        {
            get { return this.tsoll2; }
        }
        public double Tsoll3
        {
            get { return this.tsoll3; }
        }
        public double Tvl
        {
            get { return this.tvl; }
        }
        public TimeSpan Uhrzeit
        {
            get { return this.uhrzeit; }
        }
        #endregion
    }
}

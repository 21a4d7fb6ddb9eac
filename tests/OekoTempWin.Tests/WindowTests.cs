/*
 * Tests the main window, settings persistence through OekoTempDataSet, the diagnostics singleton
 * and OekoTempValues' mapping onto Parameter entries. The data sets load and save a single
 * settings file next to the assembly. These tests write and delete that file and change shared
 * singleton state, so they depend on the assembly-wide serial test order.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarador;
using Xunit;

namespace OekoTempWin.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Deleting this file makes the next OekoTempDataSet start from its defaults, which the
        /// defaults test relies on.
        /// </summary>
        static readonly string SettingsFile = Path.Combine(
            Path.GetDirectoryName(typeof(OekoTempDataSet).Assembly.Location), "oekoTempSettings.xml");

        [Fact]
        public void WindowOpensOnStartPageWithSavedPort()
        {
            OekoTempDataSet saved = new OekoTempDataSet();
            saved.Tables["Settings"].Rows[0]["ComPort"] = "/dev/ttyOekoTest";
            // Saved before the form is built, so the form's constructor must load the port from
            // the file.
            saved.SaveToFile();

            using (FrmOekoTempWin form = new FrmOekoTempWin())
            {
                TabControl tabs = (TabControl)form.Controls.Find("tbCtrlMain", true)[0];
                // Exactly one tab page, the start page, is shown when the window opens.
                Assert.Equal("tbpgStart", Assert.Single(tabs.TabPages.Cast<TabPage>()).Name);
                Assert.Equal("/dev/ttyOekoTest", form.Controls.Find("cbxComPort", true)[0].Text);
            }
        }

        [Fact]
        public void SettingsDefaultsThenSavedPortAndLevelComeBack()
        {
            File.Delete(SettingsFile);
            OekoTempDataSet first = new OekoTempDataSet();
            Assert.Equal(16, first.Tables["Temperatures"].Rows.Count);
            Assert.Equal(16, first.Tables["DigiOut"].Rows.Count);
            Assert.Equal(551, first.Tables["Parameter"].Rows.Count);
            Assert.Equal("Com1", first.Tables["Settings"].Rows[0]["ComPort"]);
            // The defaults: 16 temperature rows, 16 digital-output rows, 551 parameter rows, port
            // Com1 and diagnostics off.
            Assert.Equal((int)VerboseLevel.Off, first.Tables["Settings"].Rows[0]["VerboseLevel"]);

            first.Tables["Settings"].Rows[0]["ComPort"] = "/tmp/ttyOeko0";
            first.Tables["Settings"].Rows[0]["VerboseLevel"] = VerboseLevel.Warning;
            first.Tables["Parameter"].Rows[7]["Value"] = 77;
            ((IDisposable)first).Dispose();

            // Nothing calls SaveToFile after the edits above, so Dispose itself must have saved
            // them for this new data set to see them.
            OekoTempDataSet next = new OekoTempDataSet();
            Assert.Equal("/tmp/ttyOeko0", next.Tables["Settings"].Rows[0]["ComPort"]);
            Assert.Equal(VerboseLevel.Warning, (VerboseLevel)next.Tables["Settings"].Rows[0]["VerboseLevel"]);
            // Row 7 was set from an int, and it comes back as a ushort, the column's type.
            Assert.Equal((ushort)77, next.Tables["Parameter"].Rows[7]["Value"]);
            Assert.Equal(551, next.Tables["Parameter"].Rows.Count);

            // a file with fewer parameters keeps their values and is filled up to 551
            for (int i = 550; i >= 10; i--)
                next.Tables["Parameter"].Rows.RemoveAt(i);
            next.SaveToFile();
            DataTable parameter = new OekoTempDataSet().Tables["Parameter"];
            Assert.Equal(551, parameter.Rows.Count);
            // Loading a ten-row file fills the table back up to 551 rows, and row 7 keeps its
            // saved 77.
            Assert.Equal((ushort)77, parameter.Rows[7]["Value"]);
        }

        [Fact]
        public void ParameterTableFileRoundTrip()
        {
            DataTable parameter = new OekoTempDataSet().Tables["Parameter"];
            parameter.Rows[550]["Value"] = 42;
            string file = Path.GetTempFileName();
            // Round-trips through the table's own WriteXml and ReadXml, not through the data set's
            // settings file. Clear empties the table in between, so the 551 rows must come from
            // the file.
            parameter.WriteXml(file);
            parameter.Clear();
            parameter.ReadXml(file);
            Assert.Equal(551, parameter.Rows.Count);
            Assert.Equal((ushort)42, parameter.Rows[550]["Value"]);
            File.Delete(file);
        }

        [Fact]
        public void DiagnosticsFilterByLevelIntoEventAndLogFile()
        {
            FileDiagnoseRq diag = FileDiagnoseRq.Instance;
            // The singleton keeps these settings for every later user in the same run.
            diag.DiagDir = Path.GetTempPath();
            diag.SyncControl = null;
            diag.VerboseLevel = VerboseLevel.Warning;
            string lines = "";
            ManualResetEvent got = new ManualResetEvent(false);
            MessageHandler handler = (s, m) => { lines += m + "\n"; got.Set(); };
            diag.OnDiagMessage += handler;
            diag.Start();
            // Gives the started instance time to run before the first report.
            Thread.Sleep(300);

            diag.ReportInfo("info dropped");
            diag.ReportWarning("warning kept");
            Assert.True(got.WaitOne(5000));
            diag.OnDiagMessage -= handler;

            Assert.Contains("-W:warning kept", lines);
            // Info is below the Warning level, so it is dropped. The warning appears with a -W:
            // marker both in the event text and in the log file.
            Assert.DoesNotContain("info dropped", lines);
            Assert.Contains("warning kept", File.ReadAllText(diag.DiagFile));
            // The log is named after today's date as dd.MM.yyyy.
            Assert.EndsWith("Diag_" + DateTime.Now.ToString("dd.MM.yyyy") + ".log", diag.DiagFile);

            // a short date with slashes stays a file name in the diagnostics folder
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            string usFile = diag.DiagFile;
            // The culture is restored before the assert, so a failure does not leave en-US set on
            // the thread.
            Thread.CurrentThread.CurrentCulture = culture;
            Assert.Equal(Path.GetDirectoryName(diag.DiagFile), Path.GetDirectoryName(usFile));
        }

        [Fact]
        public void OekoTempValuesSetParametersWithoutTask()
        {
            OekoTempControl control = new OekoTempControl();
            OekoTempValues values = new OekoTempValues { OekoTempControl = control };

            // These setters change Parameter entries at once, without queuing a write task.
            values.DayOffsetHk2 = -3;
            values.NightOffsetHk3 = 4;
            values.BoilerWW = true;
            values.PartyNight1 = true;
            values.OnOffLevelValue2 = 12;
            values.VacationOn3 = true;

            // -3 is stored as an unsigned byte, 256 - 3 = 253, and the getter gives back -3.
            Assert.Equal(253, control.Parameter[92]);
            Assert.Equal(-3, values.DayOffsetHk2);
            Assert.Equal(4, control.Parameter[98]);
            Assert.Equal(2, control.Parameter[138]);
            Assert.Equal(2, control.Parameter[86]);
            Assert.Equal(12, control.Parameter[82]);
            Assert.True(values.OnOffLevel2);
            Assert.Equal(1, control.Parameter[103]);
            // Reads the private taskQueue field by reflection to confirm that no task was queued;
            // renaming that field breaks this test.
            object queue = typeof(OekoTempControl).GetField("taskQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            Assert.Empty((System.Collections.IEnumerable)queue);
        }
    }
}

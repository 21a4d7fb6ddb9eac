/*
 * Keeps the program's settings and process values in one DataSet, stored as XML next to the
 * executable. The constructor builds the Settings, Temperatures, DigiOut and Parameter tables,
 * turns on constraint checking and then loads the file. LoadFromFile tops up missing rows with
 * defaults, so later code can index fixed row counts. Dispose writes the state back once through
 * SaveToFile, and errors are shown in a message box instead of being thrown.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace Brarador {
    public partial class OekoTempDataSet : DataSet {
        private bool disposed;

        /// <summary>
        /// The tables must exist before LoadFromFile, because it indexes them directly. If any step
        /// throws, the message box appears and the object stays partly built.
        /// </summary>
        public OekoTempDataSet() {
            try {
                disposed = false;
                this.DataSetName = "OekoTempDataSet";
                this.CaseSensitive = false;
                filePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                fileName = Path.Combine(filePath, "oekoTempSettings.xml");
                // Create all Tables
                tSettings = CreateTableSettings();
                tTemperatures = CreateTableTemperatures();
                tDigiOut = CreateTableDigiOut();
                tParameter = CreateTableParameter();
                // Set Constraints
                SetConstraints();
                // Load Default Values and Data from hard Disk
                LoadFromFile();
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// calls SaveToFile() before object is destroyed
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The flag makes a second Dispose call return without writing the file again.
            if (disposed) return;

            SaveToFile();
            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// loads all Tables from XML-File and fills in default values
        /// </summary>
        public void LoadFromFile() {
            try {
                // Clear removes the rows of every table but keeps the columns, so a reload does
                // not append to old data.
                this.Clear();
                FileInfo fi = new FileInfo(fileName);

                if (fi.Exists) {
                    // lade DataSet aus einem XML Dokument
                    this.ReadXml(fileName);
                }
                
                 // With no file or no Settings rows, one row is created. ID is filled by
                 // auto-increment and FontSize by its column default of 9.
                 if (tSettings.Rows.Count == 0) {
                    tSettings.Rows.Add(tSettings.NewRow());
                    tSettings.Rows[0]["DiagDir"] = filePath;
                    tSettings.Rows[0]["DiagPrefix"] = "Diag_";
                    tSettings.Rows[0]["ComPort"] = "Com1";
                    tSettings.Rows[0]["BaudRate"] = 19200;
                    tSettings.Rows[0]["VerboseLevel"] = VerboseLevel.Off;
                }

                // Pads the table to 16 rows. With 10 rows read, i runs from 10 to 15 and adds T10
                // to T15 with value 0. More than 16 rows are left as they are.
                if (tTemperatures.Rows.Count != 16) { // check entry anzahl
                    for (int i = tTemperatures.Rows.Count; i < 16; i++) {
                        tTemperatures.Rows.Add(tTemperatures.NewRow());
                        tTemperatures.Rows[i]["Name"] = "T" + i.ToString();
                        tTemperatures.Rows[i]["Value"] = 0.0;
                    }
                }

                if (tDigiOut.Rows.Count != 16) { // check entry anzahl
                    for (int i = tDigiOut.Rows.Count; i < 16; i++) {
                        tDigiOut.Rows.Add(tDigiOut.NewRow());
                        tDigiOut.Rows[i]["Name"] = "Ausgang " + i.ToString();
                        tDigiOut.Rows[i]["Value"] = false;
                    }
                }
                
                // The same padding is done for 551 parameters.
                if (this.tParameter.Rows.Count != 551) {
                    for (int i = tParameter.Rows.Count; i < 551; i++) {
                        tParameter.Rows.Add(tParameter.NewRow());
                        tParameter.Rows[i]["Name"] = "Parameter " + i.ToString();
                        tParameter.Rows[i]["Value"] = (UInt16)(0);
                    }
                }

                // Marks all rows, including the added defaults, as unchanged.
                this.AcceptChanges(); // mache DataSet zum aktuellen Stand
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
                // After a failure the tables are left empty, so a later SaveToFile writes no rows.
                this.Clear();
            }

        }

        /// <summary>
        /// open File and write DataSet in XML-File
        /// </summary>
        public void SaveToFile() {
            try {
                this.WriteXml(fileName);
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
            }
        }
    }
}

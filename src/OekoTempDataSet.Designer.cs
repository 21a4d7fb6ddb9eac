namespace Brarador {
    using System;
    using System.Data;
    using System.Windows.Forms;
    using System.ComponentModel;


    public partial class OekoTempDataSet : DataSet {
        private String fileName;
        private String filePath;

        #region DataTables
        private System.Data.DataTable tDigiOut;
        private System.Data.DataTable tParameter;
        private System.Data.DataTable tSettings;
        private System.Data.DataTable tTemperatures;
        #endregion

        /// <summary>
        /// Lege das IDigiOut Tabelle für das DataSet an
        /// mit allen Spalten an
        /// </summary>
        /// <returns>erstelltes DataTable</returns>
        private DataTable CreateTableDigiOut() {
            try {
                DataTable t = Tables.Add("DigiOut");
                addCol(t, "ID", typeof(Int32), true, true, null);
                addCol(t, "Name", typeof(String), false, false, null);
                addCol(t, "Value", typeof(bool), false, false, null);
                // setzte Schlüssel auf Feld 'ID'
                t.PrimaryKey = new DataColumn[] { t.Columns["ID"] };

                return t;
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
                return null;
            }
        }
        
        /// <summary>
        /// Lege das IParameter Tabelle für das DataSet an
        /// mit allen Spalten an
        /// </summary>
        /// <returns>erstelltes DataTable</returns>
        private DataTable CreateTableParameter() {
            try {
                DataTable t = Tables.Add("Parameter");
                addCol(t, "ID", typeof(Int32), true, true, null);
                addCol(t, "Name", typeof(String), false, false, null);
                addCol(t, "Value", typeof(UInt16), false, false, null);
                // setzte Schlüssel auf Feld 'ID'
                t.PrimaryKey = new DataColumn[] { t.Columns["ID"] };

                return t;
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Lege das ISettings Tabelle für das DataSet an
        /// mit allen Spalten an
        /// </summary>
        /// <returns>erstelltes DataTable</returns>
        private DataTable CreateTableSettings() {
                try {
                    DataTable t = Tables.Add("Settings");
                    addCol(t, "ID", typeof(Int32), true, true, null);
                addCol(t, "ComPort", typeof(String), false, false, null);
                addCol(t, "BaudRate", typeof(Int32), false, false, null);
                addCol(t, "DiagDir", typeof(String), false, false, null);
                addCol(t, "DiagPrefix", typeof(String), false, false, null);
                addCol(t, "VerboseLevel", typeof(Int32), false, false, null);
                addCol(t, "FontSize", typeof(Int32), false, false, 9);
                // setzte Schlüssel auf Feld 'ID'
                t.PrimaryKey = new DataColumn[] { t.Columns["ID"] };
                return t;
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Lege das ITemperatures Tabelle für das DataSet an
        /// mit allen Spalten an
        /// </summary>
        /// <returns>erstelltes DataTable</returns>
        private DataTable CreateTableTemperatures() {
            try {
                DataTable t = Tables.Add("Temperatures");
                addCol(t, "ID", typeof(Int32), true, true, null);
                addCol(t, "Name", typeof(String), false, false, null);
                addCol(t, "Value", typeof(Double), false, false, null);
                // setzte Schlüssel auf Feld 'ID'
                t.PrimaryKey = new DataColumn[] { t.Columns["ID"] };

                return t;
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Setze weitere Einschränkungen
        /// </summary>
        private void SetConstraints() {
            try {
                // prüfe alle Einschränkungen
                EnforceConstraints = true;
            }
            catch (Exception e) {
                MessageBox.Show(e.Message);
            }
        }
        // füge einem Datatable eine Spalte hinzu
        private void addCol(DataTable t, String name, Type type, bool NotNull, bool AutoInc, object DefVal) {
            DataColumn c = t.Columns.Add(name, type);
            c.AutoIncrement = AutoInc;
            c.AllowDBNull = !NotNull;
            if (DefVal != null) {
                c.DefaultValue = DefVal;
            }

        }
    }
}

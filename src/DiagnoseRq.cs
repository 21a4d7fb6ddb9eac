using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace Brarador {
    /// <summary>
    /// Klasse kapselt das Diagnoseobjekt
    /// </summary>
    public abstract class DiagnoseRq : MarshalByRefObject, IDiagnoseRq, IDisposable {
        #region interne Variablen
        // DiagnoseThread
        protected Thread diagThread;
        // Gibt es bereits ein gültiges Objekt
        protected bool disposed;
        // Ist das DiagnoseRq Objekt gestartet
        protected bool running;
        // Soll der Diagnosethread beendet werden
        protected bool terminated;
        // Wartezeit auf ein Event vom DiagnoseThread
        // bevor eine allgemein Abfrage erfolgen soll
        protected int waitOneTimeout;
        #endregion
        #region members
        // Active = true starts diagnose, Active=false stops diagnose
        private bool active;
        // diagnose directory
        protected internal String diagDir;
        // Diagnose-Datei-Name-Prefix
        protected internal String diagFilePrefix;
        // Synchronize Control für Erzeugung des OnDiagMessage-events im GUI-Thread 
        private Control syncControl;
        // Legt fest wie ausführlich (wieviel Messages) Diagnoseausgaben erfolgen sollen
        protected internal VerboseLevel verboseLevel;
        #endregion

        #region public
        public event MessageHandler OnDiagMessage;
        #endregion

        #region abstract methods - have to be implemented by an inherited class
        // abstrakte Methode Execute()
        protected abstract void Execute();
        public abstract void ReportError(String aMessage);
        public abstract void ReportInfo(String aMessage);
        public abstract void ReportWarning(String aMessage);
        #endregion

        #region implemented methodes
        // Methode wird aufgerufen, wenn das Hauptprogramm beendet wird, Aufruf von Dispose()
        protected void ForceStop(object Sender, EventArgs e) {
            // Runs on Application.ApplicationExit so the diagnostic thread is stopped and the
            // queue drained before the process ends.
            Dispose();
        }

        /// <summary>
        /// macht aus einer MessageTextzeile eine
        /// formatierte DiagnoseMeldungszeile
        /// nur I/W/E-Texte, ohne Datum
        /// 
        /// verwendet im diagThread-Thread
        /// </summary>
        /// <param name="aMsg">String aus Textmeldungen</param>
        /// <returns>fertige MessageZeile</returns>
        protected virtual String PrepareDiagMessage(DiagMsgType aDiagMsgType, String aMsg) {
            String resStr = "";
            // With a culture whose long time pattern is HH:mm:ss, 14:03:07 plus 42 ms gives
            // "14:03:07:042", and an error text becomes "14:03:07:042-E:text".
            String time = DateTime.Now.ToLongTimeString();
            time += String.Format(":{0:000}", DateTime.Now.Millisecond);
            switch (aDiagMsgType) {
                case DiagMsgType.Error:
                    resStr = time + "-E:" + aMsg;
                    break;
                case DiagMsgType.Warning:
                    resStr = time + "-W:" + aMsg;
                    break;
                case DiagMsgType.Info:
                    resStr = time + "-I:" + aMsg;
                    break;
                default:
                    // An unexpected type value is written with the error tag, so the line still
                    // appears in the file.
                    resStr = time + "-E: unknown Message type! Message=" + aMsg;
                    break;
            }
            return resStr;
        }

        /// <summary>
        /// Erzeuge Diagnose-OnDiagMessage-Event in einem Control
        /// im Kontext des GUI-Threads
        /// </summary>
        /// <param name="aMsg">zu erzeugende Message</param>
        protected virtual void Report(String aMsg) {
            // BeginInvoke queues the handler on the control's thread and returns at once, so the
            // caller does not wait for the GUI. Without SyncControl the handlers run on the
            // caller's thread, which in FileDiagnoseRq is the diagnostic thread.
            if (OnDiagMessage != null) {
                if (syncControl != null)
                    syncControl.BeginInvoke(OnDiagMessage, new object[] { this, aMsg });
                else
                    OnDiagMessage(this, aMsg);
            }
        }
        #endregion

        #region constructor/ destructor
        /// <summary>
        /// Registering for ApplicationExit keeps this instance referenced by Application until
        /// Dispose removes the handler.
        /// </summary>
        public DiagnoseRq() {
            // use executing directory as default
            diagDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // catch Stop event for stop diagnose if program is aborted
            Application.ApplicationExit += new System.EventHandler(this.ForceStop);
            // Dateiname-Einstellungen
            diagFilePrefix = "Diag_";
            //
            disposed = false;
            // Timeout in ms. Execute rechecks terminated at least this often, and Stop waits more
            // than 3 * 1000 = 3000 ms before aborting.
            waitOneTimeout = 1000; // 1 second
            verboseLevel = VerboseLevel.Info;
            running = false;
        }

        // Destruction
        public virtual void Dispose() {
            if (disposed)
                return;

            // Stop runs before disposed is set, so queued lines are still written.
            Stop();
            disposed = true;
            // undo attachment to Application exit
            Application.ApplicationExit -= new System.EventHandler(this.ForceStop);
        }
        #endregion
        
        #region thread control
        public virtual void Start() {
            // A second Start while the thread is running is ignored.
            if (diagThread != null && running) return;
            diagThread = new Thread(new ThreadStart(this.Execute));
            terminated = false;
            // Set before the thread starts so the ReportInfo below passes the running check and is
            // queued.
            running = true;
            diagThread.Start();
            ReportInfo("Diagnose Started");
            active = true;
        }

        public virtual void Stop() {
            if (diagThread != null) {
                // Queued before terminated is set, while running is still true, so this line
                // reaches the file in the final drain.
                ReportInfo("Diagnose gestopped");
                // beende Thread
                terminated = true;
                int totalTimeout = 0;
                // Waits in 100 ms steps for Execute to clear running. After more than 3 *
                // waitOneTimeout ms the thread is aborted.
                while (running) {
                    Thread.Sleep(100);
                    totalTimeout += 100;
                    if (running && totalTimeout > 3 * waitOneTimeout) {
                        diagThread.Abort();
                        break;
                    }
                }
                diagThread.Join();
            }
            // Thread nicht mehr existent
            diagThread = null;
            // stelle fest, dass Diagnose nicht aktiv ist
            active = false;
        }
        #endregion

        #region property handling
        // getter/ setter für geerbte Methoden
        // getter/ setter für Active
        public bool Active {
            get {
                return active;
            }
            set {
                // Only a change of value starts or stops the thread.
                if (active != value) {
                    if (value)
                        Start();
                    else
                        Stop();
                }
            }
        }

        public String DiagDir {
            get {
                return diagDir;
            }
            set {
                diagDir = value;
            }
        }

        public String DiagFile {
            get {
                // '/' would be read as a directory separator. The name follows the culture's short
                // date, so with prefix "Diag_" each day writes its own Diag_<date>.log in diagDir.
                String datum = DateTime.Now.ToShortDateString().Replace('/', '-');
                return Path.Combine(diagDir, diagFilePrefix + datum + ".log");
            }
        }

        public String DiagFilePrefix {
            get {
                return diagFilePrefix;
            }
            set {
                diagFilePrefix = value;
            }
        }

        public Control SyncControl {
            get {
                return syncControl;
            }
            set {
                syncControl = value;
            }
        }

        public VerboseLevel VerboseLevel {
            get {
                return verboseLevel;
            }
            set {
                verboseLevel = value;
            }
        }
        #endregion //getter/ setter
    }

    /// <summary>
    /// Hinweis: um das Singleton-Pattern korrekt umsetzen zu können
    /// darf der Konstruktor von SerialRcv und DiagnoseRq nicht mehr
    /// direkt angesprochen werden
    /// Diese Klasse ist jetzt abstract
    /// Allerdings hat dieses Programm auch nur einen Ausgabekanal (Datei)
    /// und nur einen Eingangskanal (serieller Port
    /// </summary>
    public class FileDiagnoseRq: DiagnoseRq {
        /// <summary>
        /// Adds and removes happen under lock(this).
        /// </summary>
        private ArrayList FMessageQueue;
        /// <summary>
        /// Auto-reset: one wake-up can cover several queued lines, which ProcessNewMessages drains
        /// together.
        /// </summary>
        private AutoResetEvent FNewDiagMsgEvent;
        private StreamWriter FStreamWriter;
        private static FileDiagnoseRq instance;

        protected FileDiagnoseRq()
            : base() { // constructor of inherited class
            FStreamWriter = null;
            FNewDiagMsgEvent = new AutoResetEvent(false);
            FMessageQueue = new ArrayList();
        }

        protected override void Execute() {
            try {
                running = true;
                // WaitOne returns false on timeout, so terminated is rechecked even when no lines
                // arrive.
                while (!terminated) {
                    // warte solange, bis eine neue Nachricht vorhanden ist
                    if (FNewDiagMsgEvent.WaitOne(waitOneTimeout, false))
                        ProcessNewMessages();
                }
                // Cleared before the last drain, so later Report* calls are rejected and the drain
                // sees everything queued earlier.
                running = false;
                ProcessNewMessages(); // lese den restlichen Puffer
            }
            catch (ThreadAbortException e) {
                // The runtime rethrows ThreadAbortException at the end of this catch block, after
                // the closing line is flushed.
                lock (this) {
                    FMessageQueue.Add(base.PrepareDiagMessage(DiagMsgType.Info, "Diagnose Stopped!" + e.Message));
                }
                ProcessNewMessages();
                running = false;
            }
        }

        // Ausgabe der Messages
        protected virtual void ProcessNewMessages() {
            // Opened per batch and closed in finally, so the file is not held between batches and
            // DiagFile is recomputed each time.
            FStreamWriter = File.AppendText(DiagFile);
            try {
                while (FMessageQueue.Count > 0) {
                    String line;
                    lock (this) {
                        // Only the dequeue holds the lock. Report* callers are not blocked by file
                        // writes.
                        line = (String)FMessageQueue[0];
                        FMessageQueue.RemoveAt(0);
                    }
                    FStreamWriter.WriteLine(line);
                    // Zusätzliches Event im GUI-Thread erzeugen
                    base.Report(line);
                }
            }
            finally {
                FStreamWriter.Close();
            }
        }

        /// <summary>
        /// Destruction
        /// </summary>
        public override void Dispose() {
            // allgemeiner Code aus der Basisklasse aufrufen
            base.Dispose();
            // A later Instance call then creates a new object.
            instance = null;
        }

        // öffentliche Methode, die eine Error-Message liefert
        public override void ReportError(String aMessage) {
            // Calls before Start or after Execute has cleared running are dropped.
            if (!running)
                return;
            //Mutex Monitor
            lock (this) {
                // VerboseLevel bestimmt ob Messages aufgenommen oder ignoriert werden
                switch (VerboseLevel) {
                    // Errors are dropped only at VerboseLevel.Off.
                    case VerboseLevel.Off: // verhindere jegliche Diagnoseausgabe
                        return;
                    default:
                        break;
                }
                FMessageQueue.Add(PrepareDiagMessage(DiagMsgType.Error, aMessage));
                FNewDiagMsgEvent.Set();
            }
        }

        // öffentliche Methode, die eine Info-Message liefert
        public override void ReportInfo(String aMessage) {
            if (!running)
                return;
            //Mutex Monitor
            lock (this) {
                // VerboseLevel bestimmt ob Messages aufgenommen oder ignoriert werden
                switch (VerboseLevel) {
                    // Info lines pass only when VerboseLevel is none of Off, Error and Warning.
                    case VerboseLevel.Off: // verhindere jegliche Diagnoseausgabe
                        return;
                    case VerboseLevel.Error: // verhindere Info/ Warning Diagnoseausgabe
                        return;
                    case VerboseLevel.Warning: // verhindere Info-Diagnoseausgabe
                        return;
                    default:
                        break;
                }
                FMessageQueue.Add(PrepareDiagMessage(DiagMsgType.Info, aMessage));
                FNewDiagMsgEvent.Set();
            }
        }

        // spezielle Methode ReportWarning()
        // öffentliche Methode, die eine Warning-Message liefert
        public override void ReportWarning(String aMessage) {
            if (!running)
                return;
            //Mutex Monitor
            lock (this) {
                // VerboseLevel bestimmt ob Messages aufgenommen oder ignoriert werden
                switch (VerboseLevel) {
                    // Warnings are dropped at Off and Error.
                    case VerboseLevel.Off: // verhindere jegliche Diagnoseausgabe
                        return;
                    case VerboseLevel.Error: // verhindere Info/ Warning Diagnoseausgabe
                        return;
                    default:
                        break;
                }
                FMessageQueue.Add(PrepareDiagMessage(DiagMsgType.Warning, aMessage));
                FNewDiagMsgEvent.Set();
            }
        }

        public override void Start() {
            base.Start();
        }

        public override void Stop() {
            base.Stop();
        }

        // Singleton Implementierung - verbindet dieses Objekt global mit seinem 
        // ersten Erzeuger!
        public static FileDiagnoseRq Instance {
            get {
                // The first call creates the shared object. It stays shared until Dispose clears
                // it.
                if (instance == null) {
                    instance = new FileDiagnoseRq();
                }
                return instance;
            }
        }

    } // FileDiagnoseRq
}

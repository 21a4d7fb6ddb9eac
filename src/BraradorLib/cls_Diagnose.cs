using System;
using System.Windows.Forms;

namespace Brarador
{
    #region Interface IDiagnoseRq

    /// <summary>
    /// Interface IDiagnoseRq, exakter interface type ist DiagnoseRq
    /// Für Unittests refactored (Generalisierung) und dann dependency injection
    /// </summary>
    public interface IDiagnoseRq
    {
        #region Methods
        void ReportError(String aMessage);
        void ReportInfo(String aMessage);
        void ReportWarning(String aMessage);
        void Start();
        void Stop();        
        #endregion
        #region Properties
        String DiagDir { get; set; }
        /// <summary>
        /// DiagFile has no setter here, unlike DiagDir and DiagFilePrefix, so callers can only read
        /// it.
        /// </summary>
        String DiagFile { get; }
        String DiagFilePrefix { get; set; }
        Control SyncControl { get; set; }
        /// <summary>
        /// Uses VerboseLevel, whose values run from Off to Info.
        /// </summary>
        VerboseLevel VerboseLevel { get; set; }

        #endregion
    }

    #endregion
}

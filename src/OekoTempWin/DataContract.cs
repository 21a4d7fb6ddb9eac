/*
 * Declares four enums: diagnostic message kinds, task kinds, token-handling states and verbosity
 * levels, each numbered in the order listed.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;


namespace Brarador
{
    #region Enum DiagMsgType
    public enum DiagMsgType
    {
        Error,
        Warning,
        Info
    }    
    #endregion
    #region Enum TaskType
    public enum TaskType
    {
        Unknown = 0,
        ReadParameter,
        WriteParameter,
        ReadData,
        Read24hData       
    }
    #endregion
    #region Enum TokenState

    public enum TokenState
    {
        Unknown = 0,
        NothingToDo,
        WaitForTokenOffer,
        WaitForTokenHandover,
        HaveToken,
        OfferingToken,
        TokenRequested
    }
    #endregion
    #region Enum VerboseLevel
    /// <summary>
    /// Values count up from Off, so comparing them numerically orders the levels Off, Error,
    /// Warning, Info.
    /// </summary>
    public enum VerboseLevel
    {
        Off,
        Error,
        Warning,
        Info
    }
    #endregion
}

/*
 * Defines two enums of command codes with partly explicit numbers.
 */
using System;


namespace Brarador
{
    #region Kommandos
        /// <summary>
    /// Enum CmdIndicator
    /// </summary>
    public enum CmdIndicator
    {
        Data,
        CmdReq,
        Answer,
        Offer,
        /// <summary>
        /// Error is fixed at 10, so indicator values 4 to 9 have no name.
        /// </summary>
        Error = 10
    }

    /// <summary>
    /// Enum CmdNo
    /// </summary>
    public enum CmdNo
    {
        Unknown = 0,
        /// <summary>
        /// Members without an explicit value count on from the one before, so ScanNw is 1.
        /// </summary>
        ScanNw,
        Token = 5,

        DataOekoTemp = 100,
        DataOekoTemp24 = 110,

        ParamDefOekoTemp = 120,
        ParamOekoTempRd = 121,
        ParamOekoTempWr = 122
    }
    #endregion
}

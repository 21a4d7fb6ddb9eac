/*
 * Declares the kinds of received data: string, stream or byte array, with zero meaning unknown.
 */
using System;
using System.Windows.Forms;


namespace Brarador
{
    // -------------------------------------------------------------
    #region Enum RcvDataType
    public enum RcvDataType
    {
        rcvDataUnknown = 0,
        rcvDataString,
        rcvDataStream,
        rcvDataByteArray
    }
    #endregion
    // -------------------------------------------------------------
}

/*
 * Lists the states of waiting for a kind of answer, with NothingToDo fixed at zero.
 */
using System;
using System.Windows.Forms;

namespace Brarador
{
    #region Enum WorkState
    public enum WorkState
    {
        NothingToDo = 0,
        WaitForDataAnswer,
        WaitForParamReadAnswer,
        WaitForParamWriteAsnwer,
        WaitFor24hDataAnswer
    }
    #endregion
}

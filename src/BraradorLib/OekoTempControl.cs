/*
 * Talks to a heating controller over a token-passing serial link. Frames arrive on the command
 * manager's receive event and are queued in CmdList. A dedicated receive thread takes them one at
 * a time and drives two state machines: the token cycle in tokenState and the current job in
 * workState. Callers queue Task objects that wait until this side holds the token and are then
 * sent as requests, and each answer fills ActualData or Parameter before the task's done event
 * fires. OekoTempSimulation answers the same commands from the device side, and Start must be
 * called before any traffic is processed.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

namespace Brarador
{
        public class OekoTempControl:MarshalByRefObject,IDisposable
        {
            /// <summary>
            /// Base indices into the parameter buffer for each setting; a heating-circuit number hk
            /// is added to the base, and the bases are 5 apart, so hk 5 on cOnOffIdx (81+5=86)
            /// lands on cPartyIdx.
            /// </summary>
            public const int cHKOffsetDayIdx=91;
            public const int cHKOffsetNightIdx=96;
            public const int cOnOffIdx=81;
            public const int cPartyIdx=86;
            public const int cVacationIdx=101;
            /// <summary>
            /// Incoming commands, filled by CmdReceived and drained by ProcessCommands on the
            /// receive thread; both sides lock the list.
            /// </summary>
            private List<OekoTempCmd> CmdList;
            /// <summary>
            /// True while an expected answer sits in currentCommand and has not yet been handled by
            /// DoWork; it keeps ProcessCommands from overwriting currentCommand with the next
            /// frame.
            /// </summary>
            private bool CmdListLocked;
            /// <summary>
            /// Signalled by CmdReceived so the receive thread wakes at once instead of waiting out
            /// its 100 ms timeout.
            /// </summary>
            private AutoResetEvent CmdRcvEvent;
            /// <summary>
            /// Answer flags are set by ProcessCommands when the matching answer is dequeued, and
            /// are cleared by ProcessTaskQueue just before the matching request is sent.
            /// </summary>
            private bool DataAnswer;
            private bool DataAnswer24h;
            private bool HaveToken;
            private DateTime LastIntervalTime;
            private Thread MsgRcvThread;
            private bool NeedToken;
            private bool ParamAnswer;
            private bool ParamWriteAnswer;
            /// <summary>
            /// Set by a state transition that can act again at once, so the receive loop runs
            /// another pass without waiting for a new frame.
            /// </summary>
            private bool RepeatStateMachine;
            private bool TokenOffered;
            private bool TokenRequested;
            private OekoTempCmd currentCommand;
            private Task currentTask;
            /// <summary>
            /// Refreshed on every state change and on every token offer seen while idle;
            /// CheckForTimeout measures how long the machine has stayed in one state from this
            /// value.
            /// </summary>
            private DateTime lastActionTime;
            /// <summary>
            /// Seconds without progress before CheckForTimeout marks the line offline and tries to
            /// recover.
            /// </summary>
            private int maxActionTime;
            private OekoTempCmdManager oekoTempCmdManager;
            private bool rcvThreadRunning;
            private bool releaseToken;
            private List <Task> taskQueue;
            private bool terminated;
            private TokenState tokenState;
            private int waitAnyTimeout;
            private AutoResetEvent[] waitEvents;
            private WorkState workState;
            // exported properties
            private int actionInterval;
            private ActualData actualData;
            private bool isOnline;
            private OekoTempDataSet oekoTempDataSet;
            private Parameter parameter;
            private Control syncControl;
            public event EventHandler LineStatusChangeEvent;
            public event EventHandler OnOekoTempEvent;
            public  OekoTempControl()
                {
                    CmdList=new List<OekoTempCmd>();
                    taskQueue=new List<Task>();
                    oekoTempDataSet=new OekoTempDataSet();
                    tokenState=TokenState.NothingToDo;
                    workState=WorkState.NothingToDo;
                    NeedToken=false;
                    HaveToken=false;
                    TokenOffered=false;
                    releaseToken=false;
                    isOnline=false;
                    // With the time set one minute back, 60 s have already passed against the 10 s
                    // actionInterval, so the first CheckActions queues a ReadData task.
                    LastIntervalTime=DateTime.Now-new TimeSpan(0,1,0);
                       // makes sure, it initialize immediately
                    lastActionTime=DateTime.Now;
                    actionInterval=10;
                    maxActionTime=15;
                    actualData=new Brarador.ActualData();
                    parameter=new Brarador.Parameter();
                    InitEvents();
                    MsgRcvThread=new Thread(new ThreadStart(MsgRcvThreadExecute));
                    // 5*20 = 100 ms wait per loop turn; Dispose scales its thread wait from this
                    // value (30*100 = 3000 ms).
                    waitAnyTimeout=5*20;
                    oekoTempCmdManager=new OekoTempCmdManager();
                    // Received frames reach this object only through this handler, which only
                    // queues them; all processing happens on MsgRcvThread.
                    oekoTempCmdManager.OnCmdRcvEvent+=new OekoTempRcvEventHandler(CmdReceived);
                    rcvThreadRunning=false;
                        // Diagnose
                    FileDiagnoseRq.Instance.Start();
                }
                // event handlers
                public void AddTask(Task aTask){
                    // Called from any thread; the lock pairs with the one in ProcessTaskQueue,
                    // which takes tasks out on the receive thread.
                    lock(taskQueue){taskQueue.Add(aTask);}
                    }
                public void CmdReceived(object Sender, OekoTempRcvEventArgs e)
                {
                    // The lock is needed because this may run on a different thread than
                    // ProcessCommands, which removes entries.
                    lock(CmdList){CmdList.Add(e.Cmd);}
                    CmdRcvEvent.Set();
                }
                /// <summary>
                /// Shuts down in order: persists the dataset, waits up to about 5 s for the token
                /// cycle to return to NothingToDo, detaches from the manager, then stops the
                /// receive thread. Removing a handler with a new delegate works because delegate
                /// equality compares target and method.
                /// </summary>
                public virtual void Dispose()
                 {
                    int TimeElapsed=0;
                    oekoTempDataSet.SaveToFile();
                    // Each turn sleeps 100 ms, so the break happens after TimeElapsed passes 5000,
                    // roughly 51 turns.
                    while(tokenState!=TokenState.NothingToDo)
                        {
                            Thread.Sleep(100);
                             TimeElapsed+=100;
                            if(tokenState!=TokenState.NothingToDo && TimeElapsed>5000)
                                {
                                    // timeout
                                    FileDiagnoseRq.Instance.ReportError(
                                        "OekoTempControl.Dispose: TokenState.NothingToDo wird nicht erreicht. Thread wird trotzdem beendet");
                                    break;
                                    }
                        }
                    oekoTempCmdManager.Active=false;
                    oekoTempCmdManager.OnCmdRcvEvent-=new OekoTempRcvEventHandler(CmdReceived);
                    // The receive loop checks terminated on each turn, so it leaves within about
                    // one 100 ms wait unless it is busy.
                    terminated=true;
                    TimeElapsed=0;
                    while(rcvThreadRunning)
                        {
                            Thread.Sleep(100);
                            TimeElapsed+=100;
                            // After more than 3000 ms the thread is aborted; the abort raises an
                            // exception inside the thread whose catch block clears
                            // rcvThreadRunning, which ends this loop, and until then Abort is
                            // repeated every 100 ms.
                            if(rcvThreadRunning && TimeElapsed>30*waitAnyTimeout)
                                {
                                    // timeout, kill thread
                                    MsgRcvThread.Abort();
                                    }
                        }
                    syncControl=null;
                }
                /// <summary>
                /// Copies the 16 temperatures and 16 digital outputs into the dataset on every
                /// call, and all 551 parameter rows (indices 0 to 550) only when Parameter.Updated
                /// is set, clearing the flag so unchanged parameters are not copied again. The
                /// tables must have at least that many rows.
                /// </summary>
                public void DoSyncWork()
                {
                    // copy to OTSet
                    for(int i=0;i<16;i++)
                        {
                            oekoTempDataSet.Tables["Temperatures"].Rows[i]["Value"]=actualData.Temperaturen[i];
                            }
                    for(int i=0;i<16;i++)
                        {
                            oekoTempDataSet.Tables["DigiOut"].Rows[i]["Value"]=actualData.Ausgaenge[i];
                            }
                    if(Parameter.Updated)
                        {
                            for(int i=0;i<=550;i++)
                                {
                                    oekoTempDataSet.Tables["Parameter"].Rows[i]["Value"]=Parameter[i];
                                    }
                            Parameter.Updated=false;
                            }
                    }
        /// <summary>
        /// Day offset for circuit hk, read as a signed byte at index 91+hk; see ReadSignedParamByte
        /// for the range and the -99999 result.
        /// </summary>
        public int GetDayOffset(int hk)
        {return ReadSignedParamByte(cHKOffsetDayIdx+hk);
            }
        public int GetNightOffset(int hk)
            {
            return ReadSignedParamByte(cHKOffsetNightIdx+hk);
                }
        public int GetOnOffSetting(int hk)
        {
            return Parameter[cOnOffIdx+hk];
            }
        public int GetPartySetting(int hk)
        {
            return Parameter[cPartyIdx+hk];
            }
        /// <summary>
        /// Any positive stored value counts as vacation on, so 1 and 2 both give true.
        /// </summary>
        public bool GetVacationSetting(int hk)
            {
                return (Parameter[cVacationIdx+hk]>0);
                }
                /// <summary>
                /// Runs only from the idle token state. Once more than actionInterval seconds have
                /// passed, it queues a ReadData task, which also makes the queue non-empty so a
                /// token is requested.
                /// </summary>
                private void CheckActions()
                {
                    // prüfen ob interval überschritten ist
                    if((DateTime.Now-LastIntervalTime).TotalSeconds>actionInterval)
                        {
                            Task aTask=new Task(TaskType.ReadData);
                            AddTask(aTask);
                            LastIntervalTime=DateTime.Now;
                            }
                    // The count is read without the lock; a task added just after this check is
                    // picked up on the next idle pass.
                    if(taskQueue.Count>0)
                        {NeedToken=true;}
                }
                /// <summary>
                /// Called when the receive loop wakes with nothing to do and after every busy pass.
                /// Unless the manager is inactive or less than maxActionTime (15 s) has passed
                /// since lastActionTime, it marks the line offline and re-sends whatever request
                /// the current state is waiting on.
                /// </summary>
                private void CheckForTimeout()
                {
                    if(!oekoTempCmdManager.Active){return;}
                    TimeSpan TS=DateTime.Now-lastActionTime;
                    if(TS.TotalSeconds<maxActionTime)
                        {return;}
                    // Setting false raises LineStatusChangeEvent only if the line was online; the
                    // next dequeued frame sets it true again.
                    IsOnline=false;
                    switch(tokenState)
                        {
                        // While idle with no frame for 15 s, this side offers the token itself and
                        // takes the holder's role; the state machine then waits in OfferingToken
                        // for a request.
                        case TokenState.NothingToDo:
                            FileDiagnoseRq.Instance.ReportWarning("OekoTempControl.CheckForTimeout: scheinbar wird kein Token angeboten. Versuche es freizugeben");
                            TokenRequested=false;
                            oekoTempCmdManager.OfferToken();
                            tokenState=TokenState.OfferingToken;
                            lastActionTime=DateTime.Now;
                            ProcessStateMachine();
                            return;
                        case TokenState.WaitForTokenHandover:
                            FileDiagnoseRq.Instance.ReportWarning("OekoTempControl.CheckForTimeout: Token angefordert, aber es kommt keine Antwort. Fordere es erneut an");
                            oekoTempCmdManager.RequestToken();
                            lastActionTime=DateTime.Now;
                            return;
                        case TokenState.OfferingToken:
                            FileDiagnoseRq.Instance.ReportWarning("OekoTempControl.CheckForTimeout: Token angeboten, aber keiner will es haben");
                            oekoTempCmdManager.OfferToken();
                            lastActionTime=DateTime.Now;
                            return;
                        // Only the data and parameter-read waits re-send their request. Other work
                        // states leave the switch and reach the report below; WaitFor24hDataAnswer
                        // takes the default branch and is reported twice.
                        case TokenState.HaveToken:
                            switch(workState)
                                {
                                case WorkState.NothingToDo:
                                    break;
                                case WorkState.WaitForParamWriteAsnwer:
                                    break;
                                case WorkState.WaitForDataAnswer:
                                    FileDiagnoseRq.Instance.ReportWarning("OekoTempControl.CheckForTimeout: Daten angefordert aber bekomme keine Antwort!");
                                    oekoTempCmdManager.RequestData();
                                    lastActionTime=DateTime.Now;
                                    return;
                                case WorkState.WaitForParamReadAnswer:
                                    FileDiagnoseRq.Instance.ReportWarning("OekoTempControl.CheckForTimeout: Parameter angefordert aber bekomme keine Antwort!");
                                    oekoTempCmdManager.RequestParameter();
                                    lastActionTime=DateTime.Now;
                                    return;
                                default:
                                    FileDiagnoseRq.Instance.ReportError("OekoTempControl.CheckForTimeout: unbehandelter WorkState");
                                    break;
                                    }
                            break;
                        case TokenState.WaitForTokenOffer:
                            break;
                        case TokenState.TokenRequested:
                            break;
                         default:
                            FileDiagnoseRq.Instance.ReportError("OekoTempControl.CheckForTimeout: unbehandelter TokenState");
                            break;
                        }
                    {
                        string aMsg="OekoTempControl.CheckForTimeout: Ursache für Timeout noch nicht behandelt! TokenState=";
                        aMsg+=tokenState.ToString()+" WorkState="+workState.ToString();
                        FileDiagnoseRq.Instance.ReportError(aMsg);
                        lastActionTime=DateTime.Now;
                        }
                    }
            /// <summary>
            /// Raises LineStatusChangeEvent, through syncControl.Invoke when a control is set so
            /// the handler runs on the control's thread while the receive thread blocks. Exceptions
            /// are logged and not rethrown, so a failing handler cannot stop the receive thread.
            /// </summary>
            private void DoLineStatusChange()
            {
                try
                {
                    if (LineStatusChangeEvent == null)
                        return;
                    if (syncControl != null)
                         syncControl.Invoke(LineStatusChangeEvent, new object[] { this, new EventArgs() });
                    else
                        LineStatusChangeEvent(this, new EventArgs());
                }
                catch (Exception e)
                {
                    FileDiagnoseRq.Instance.ReportError("Exception in OekoTempControl.DoLineStatusChange :" + e.Message);
                }
            }
            /// <summary>
            /// Runs only while this side holds the token. When the answer expected by workState has
            /// arrived, it copies its payload where needed, attaches the command to the current
            /// task, fires the task's done event and starts the next task; otherwise it leaves the
            /// state unchanged until a later pass.
            /// </summary>
            private void DoWork()
                {
                    switch(workState)
                        {
                        case WorkState.NothingToDo:
                            ProcessTaskQueue();
                            break;
                        case WorkState.WaitForDataAnswer:
                            if(DataAnswer)
                                {
                                    // Unlocking lets ProcessCommands dequeue again; on this thread
                                    // that happens only after the rest of this block has used
                                    // currentCommand.
                                    CmdListLocked=false;
                                    //read data from cmd
                                    actualData.Update(ref currentCommand);
                                    currentTask.Cmd=currentCommand;
                                    currentTask.ProcessDoneEvent();
                                    // Either sends the next queued request or, with an empty
                                    // queue, sets releaseToken so ProcessStateMachine hands the
                                    // token back in the same pass.
                                    ProcessTaskQueue();
                                    }
                            // Only this work state clears the lock even when its answer has not
                            // arrived yet.
                            CmdListLocked=false;
                            break;
                        case WorkState.WaitForParamWriteAsnwer:
                            if(ParamWriteAnswer)
                                {
                                    CmdListLocked=false;
                                    currentTask.Cmd=currentCommand;
                                    currentTask.ProcessDoneEvent();
                                    ProcessTaskQueue();
                                    }
                            break;
                        case WorkState.WaitForParamReadAnswer:
                            if(ParamAnswer)
                                {
                                    CmdListLocked=false;
                                    //read data from cmd
                                    parameter.Update(ref currentCommand);
                                    currentTask.Cmd=currentCommand;
                                    currentTask.ProcessDoneEvent();
                                    ProcessTaskQueue();
                                    }
                            break;
                        case WorkState.WaitFor24hDataAnswer:
                            if(DataAnswer24h)
                                {
                                    CmdListLocked=false;
                                    currentTask.Cmd=currentCommand;
                                    currentTask.ProcessDoneEvent();
                                    ProcessTaskQueue();
                                    }
                            break;
                        default:
                            FileDiagnoseRq.Instance.ReportError("OekoTempControl.DoWork: untreated workState "+workState.ToString());
                            break;
                            }
                    }
            private void InitEvents()
            {
                    CmdRcvEvent= new  AutoResetEvent(false);
                    waitEvents =new AutoResetEvent[1];
                    waitEvents[0]=CmdRcvEvent;
                }
            /// <summary>
            /// Body of the receive thread. Each turn waits up to 100 ms for a frame, then repeats
            /// ProcessCommands, ProcessStateMachine and CheckForTimeout while frames are queued or
            /// a transition asked for another pass. In NothingToDo with no frames the state machine
            /// is not run, so periodic reads and queued tasks start on the next received frame or
            /// through the 15 s timeout path.
            /// </summary>
            private void MsgRcvThreadExecute()
            {
                try
                    {
                        // These flags are set here at thread start; Dispose polls rcvThreadRunning
                        // to learn when the loop has ended.
                        terminated=false;
                        rcvThreadRunning=true;
                        bool AnyActionHappend;
                        while(!terminated)
                        {
                            // The return value is ignored: a signal and a timeout are treated
                            // alike, and the conditions below decide what to do.
                            CmdRcvEvent.WaitOne(waitAnyTimeout,false);
                            AnyActionHappend=((tokenState!=TokenState.NothingToDo && RepeatStateMachine) || CmdList.Count>0) && !terminated;
                            if(!AnyActionHappend)
                                {
                                    // wir checken nur dann, wenn nichts anderes los ist. Wenn wegen
                                    // Timeout aufgewacht wird, dann wollen wir vorher aber auch ab
                                    // und zu ein mal was ausfuehren...ansonsten kuemmern wir uns
                                    // in DoWork aber nicht um Timeouts
                                    CheckForTimeout();
                                    }
                            while(AnyActionHappend)
                            {
                                ProcessCommands();
                                ProcessStateMachine();
                                CheckForTimeout();
                                AnyActionHappend=((tokenState!=TokenState.NothingToDo && RepeatStateMachine) || CmdList.Count>0) && !terminated;
                                }
                            }
                        rcvThreadRunning=false;
                    }
                catch(Exception e){
                        FileDiagnoseRq.Instance.ReportWarning("OekoTempControl.MsgRcvThreadExecute : "+e.Message);
                        rcvThreadRunning=false;
                        }
                }
                /// <summary>
                /// Takes at most one command per call and turns it into a flag for
                /// ProcessStateMachine or DoWork. The first match returns, and a frame that matches
                /// no pattern is dropped but still counts as a sign of life.
                /// </summary>
                private void ProcessCommands()
                {
                    // While locked, new frames stay queued so the answer waiting in currentCommand
                    // is not replaced before DoWork reads it.
                    if(CmdListLocked){return;}
                    if(CmdList.Count>0)
                    {
                        IsOnline=true;
                        lock(CmdList)
                            {
                                currentCommand=CmdList[0];
                                CmdList.RemoveAt(0);
                                }
                        if(currentCommand.Indicator==CmdIndicator.Offer &&	currentCommand.Cmd==CmdNo.Token)
                            {TokenOffered=true; return;}
                        if(currentCommand.Indicator==CmdIndicator.Answer && currentCommand.Cmd==CmdNo.Token)
                            {HaveToken=true; return;}
                        if(currentCommand.Indicator==CmdIndicator.CmdReq && currentCommand.Cmd==CmdNo.Token)
                            {TokenRequested=true; return;}
                        // The answer flag is set in any state, but the list is locked only when
                        // workState expects this answer, so a late or unexpected answer does not
                        // block further frames.
                        if(currentCommand.Indicator==CmdIndicator.Answer &&	currentCommand.Cmd==CmdNo.DataOekoTemp)
                            {DataAnswer=true;CmdListLocked=(workState==WorkState.WaitForDataAnswer); return;}
                        if(currentCommand.Indicator==CmdIndicator.Answer &&	currentCommand.Cmd==CmdNo.DataOekoTemp24)
                            {DataAnswer24h=true;CmdListLocked=(workState==WorkState.WaitFor24hDataAnswer); return;}
                        if(currentCommand.Indicator==CmdIndicator.Answer &&	currentCommand.Cmd==CmdNo.ParamOekoTempRd)
                            {ParamAnswer=true; CmdListLocked=(workState==WorkState.WaitForParamReadAnswer); return;}
                        if(currentCommand.Indicator==CmdIndicator.Answer &&	currentCommand.Cmd==CmdNo.ParamOekoTempWr)
                            {ParamWriteAnswer=true; CmdListLocked=(workState==WorkState.WaitForParamWriteAsnwer); return;}
                        }
                }
                /// <summary>
                /// Token cycle: idle, then wait for an offer, request the token, wait for the
                /// handover, do the queued work, offer the token back, wait for a request, release,
                /// and return to idle. Each call performs at most one transition and sets
                /// RepeatStateMachine when the next state can act without a new frame.
                /// </summary>
                private void ProcessStateMachine()
                {
                    RepeatStateMachine=false;
                    switch(tokenState)
                        {
                        case TokenState.NothingToDo:
                            // An offer seen while idle only refreshes lastActionTime, which keeps
                            // CheckForTimeout quiet while the bus is alive.
                            if(TokenOffered)
                                {
                                    TokenOffered=false;
                                    lastActionTime=DateTime.Now;
                                    }
                            CheckActions();
                            // All token flags are cleared here, including an offer seen in this
                            // same pass, so the token is requested on the next offer that arrives
                            // after this point.
                            if(NeedToken)
                                {
                                    TokenOffered=false;
                                    HaveToken=false;
                                    releaseToken=false;
                                    TokenRequested=false;
                                    tokenState=TokenState.WaitForTokenOffer;
                                    RepeatStateMachine=true;
                                    }
                            break;
                        case TokenState.WaitForTokenOffer:
                            // RepeatStateMachine stays false in this state; progress depends on a
                            // received offer.
                            if(TokenOffered)
                                {
                                    oekoTempCmdManager.RequestToken();
                                    tokenState=TokenState.WaitForTokenHandover;
                                    lastActionTime=DateTime.Now;
                                    }
                            break;
                        case TokenState.WaitForTokenHandover:
                            if(HaveToken)
                                {
                                    tokenState=TokenState.HaveToken;
                                    NeedToken=false;
                                    lastActionTime=DateTime.Now;
                                    RepeatStateMachine=true;
                                    }
                            break;
                        case TokenState.HaveToken:
                            // DoWork may empty the queue and set releaseToken, so the token is
                            // offered back in the same pass once the last answer is handled.
                            DoWork();
                            if(releaseToken)
                                {
                                    TokenRequested=false;
                                    oekoTempCmdManager.OfferToken();
                                    tokenState=TokenState.OfferingToken;
                                    lastActionTime=DateTime.Now;
                                    RepeatStateMachine=true;
                                    }
                            break;
                        case TokenState.OfferingToken:
                            if(TokenRequested)
                                {
                                    tokenState=TokenState.TokenRequested;
                                    lastActionTime=DateTime.Now;
                                    RepeatStateMachine=true;
                                    }
                            break;
                        // The release finishes the cycle: state returns to NothingToDo and
                        // OnOekoTempEvent fires once per completed cycle with null event args.
                        // Invoke failures are swallowed, while a direct handler call is not
                        // guarded.
                        case TokenState.TokenRequested:
                            oekoTempCmdManager.ReleaseToken();
                            lastActionTime=DateTime.Now;
                            tokenState=TokenState.NothingToDo;
                            if(OnOekoTempEvent!=null)
                                {
                                    if(syncControl!=null)
                                        {
                                            try{
                                                // may fail, because Control does not live in this thread
                                            syncControl.Invoke(OnOekoTempEvent,new object[]{this,null});
                                                 }catch(Exception)
                                                    {
                                                       }
                                            }
                                        else
                                            {OnOekoTempEvent(this,null);}
                                    }
                            // Running another pass lets the idle state queue a new read and
                            // request the token again if tasks were added during the cycle.
                            RepeatStateMachine=true;
                            break;
                        default:
                            FileDiagnoseRq.Instance.ReportError("OekoTempControl.ProcessStateMachine: untreated tokenState "+tokenState.ToString());
                            break;
                        }
                    }
                /// <summary>
                /// Starts the oldest queued task by sending its request and setting workState to
                /// the matching wait, or, with an empty queue, ends the work phase and asks for the
                /// token to be released.
                /// </summary>
                private void ProcessTaskQueue()
                {
                    // The count is read outside the lock, which holds because only this thread
                    // removes items, so a positive count stays valid until the take below.
                    if(taskQueue.Count>0)
                        {
                            lock(taskQueue)
                                {
                                    currentTask=taskQueue[0];
                                    // Gives the task the current control so its done event is
                                    // marshalled to that control's thread.
                                    currentTask.SyncControl=syncControl;
                                    taskQueue.RemoveAt(0);
                                    }
                            switch (currentTask.Type)
		                        {
                                case TaskType.ReadParameter:
                                    // The flag is cleared before the request so an answer that
                                    // arrived earlier cannot complete this task.
                                    ParamAnswer=false;
                                    oekoTempCmdManager.RequestParameter();
                                    workState=WorkState.WaitForParamReadAnswer;
                                    break;
                                case TaskType.WriteParameter:
                                    ParamWriteAnswer=false;
                                    // A write always sends the whole local parameter buffer, so
                                    // every pending NoTask change goes out with it.
                                    oekoTempCmdManager.SendParameter(parameter.Buffer);
                                    workState=WorkState.WaitForParamWriteAsnwer;
                                    break;
                                case TaskType.ReadData:
                                    DataAnswer=false;
                                    oekoTempCmdManager.RequestData();
                                    workState=WorkState.WaitForDataAnswer;
                                    break;
                                case TaskType.Read24hData:
                                    DataAnswer24h=false;
                                    oekoTempCmdManager.Request24hData();
                                    workState=WorkState.WaitFor24hDataAnswer;
                                    break;
                                default:
                                    break;
                                }
                        }
                    else
                        {
                            workState=WorkState.NothingToDo;
                            releaseToken=true;
                            }
                    }
                /// <summary>
                /// Parameter values 0 to 255 are decoded as a signed byte: 5 gives 5, 250 gives
                /// 250-256 = -6, 128 gives -128. Values above 255 give -99999, and negative stored
                /// values are returned unchanged.
                /// </summary>
                private int ReadSignedParamByte(int idx)
                {
                    int aValue=Parameter[idx];
                    if(aValue>255)
                        {
                            return -99999;
                            }
                    if(aValue>127)
                        {
                            return aValue-256;
                            }
                    return aValue;
                    }
                /// <summary>
                /// Encodes -127 to 127 as a byte: -5 is stored as 256-5 = 251, 12 as 12. Values
                /// outside that range leave the buffer unchanged without any error, though the
                /// calling Set method still queues its write task.
                /// </summary>
                private void WriteSignedParamByte(int idx,int value)
                {
                    if(value >127 ||value<-127)
                        {return ;}          // invalid value, do nothing
                    if(value<0)
                        {value=256+value;}
                    Parameter[idx]=value;
                    }
        // exported methods
            public int ActionInterval
                {
                    // Seconds between automatic ReadData tasks; CheckActions uses a strict
                    // greater-than, so with 10 a read is queued once more than 10 s have passed.
                    get {
                        return actionInterval;
                        }
                    set {
                        if(actionInterval!=value)
                            {
                                actionInterval=value;
                                }
                        }
                    }
            public Brarador.ActualData ActualData
                {
                    get {
                        return actualData;
                        }
                    }
            /// <summary>
            /// Set true whenever a frame is dequeued and false by CheckForTimeout; the setter
            /// raises LineStatusChangeEvent only on an actual change.
            /// </summary>
            public bool IsOnline
                {
                    get {
                        return isOnline;
                        }
                    set {
                        if(isOnline!=value)
                            {
                                isOnline=value;
                                // event
                                DoLineStatusChange();
                                }
                        }
                    }
            public Brarador.OekoTempDataSet OekoTempDataSet
                {
                    get {
                        return oekoTempDataSet;
                        }
                    set {
                        if(oekoTempDataSet!=value)
                            {
                                oekoTempDataSet=value;
                                }
                        }
                    }
            public Brarador.Parameter Parameter
                {
                    // Local copy of the device parameters. The Get and Set methods read and write
                    // it, ReadParameter tasks refill it from the device, and WriteParameter tasks
                    // send all of it.
                    get {
                        return parameter;
                        }
                    set {
                        if(parameter!=value)
                            {
                                parameter=value;
                                }
                        }
                    }
            public Brarador.SerialPortGarderia SerialPort
                {
                    get {
                        // No local copy is kept; the port belongs to the command manager.
                        return oekoTempCmdManager.SerialPort;
                        }
                    set {
                            oekoTempCmdManager.SerialPort=value;
                        }
                    }
            public Control SyncControl
                {
                    get {
                         // Also handed to the command manager; queued tasks take it over when
                         // ProcessTaskQueue starts them.
                         return syncControl;   }
                     set {
                         if(syncControl!=value)
                            {
                                syncControl=value;
                                oekoTempCmdManager.SyncControl=syncControl;
                                }
                         }
                    }
            /// <summary>
            /// The returned task fires OnDoneEvent once the answer has been copied into Parameter;
            /// subscribe before the receive thread reaches it.
            /// </summary>
            public Task ReadParameter()
                {
                    Task aTask=new Task(TaskType.ReadParameter);
                    AddTask(aTask);
                    return aTask;
                    }
            /// <summary>
            /// Changes the local buffer and queues a write of the whole buffer. If the value is
            /// outside -127 to 127, the buffer is unchanged but the write still goes out.
            /// </summary>
            public Task SetDayOffset(int hk,int value)
            {
                WriteSignedParamByte(cHKOffsetDayIdx+hk,value);
                Task aTask=new Task(TaskType.WriteParameter);
                AddTask(aTask);
                return aTask;
                }
            /// <summary>
            /// Changes only the local buffer; the device sees the value at the next WriteParameter
            /// task, which sends the whole buffer.
            /// </summary>
            public void SetDayOffsetNoTask(int hk,int value)
            {
                WriteSignedParamByte(cHKOffsetDayIdx+hk,value);
                }
            public Task SetNightOffset(int hk,int value)
            {
                WriteSignedParamByte(cHKOffsetNightIdx+hk,value);
                Task aTask=new Task(TaskType.WriteParameter);
                AddTask(aTask);
                return aTask;
                }
            public void SetNightOffsetNoTask(int hk,int value)
            {
                WriteSignedParamByte(cHKOffsetNightIdx+hk,value);
                }
            public Task SetOnOffSetting(int hk,int value)
            {
                Parameter[cOnOffIdx+hk]=value;
                Task aTask=new Task(TaskType.WriteParameter);
                AddTask(aTask);
                return aTask;
                }
            public void SetOnOffSettingNoTask(int hk,int value)
            {
                Parameter[cOnOffIdx+hk]=value;
                }
            public Task SetPartySetting(int hk,int value)
            {
                Parameter[cPartyIdx+hk]=value;
                Task aTask=new Task(TaskType.WriteParameter);
                AddTask(aTask);
                return aTask;
                }
            public void SetPartySettingNoTask(int hk,int value)
            {
                Parameter[cPartyIdx+hk]=value;
                }
            /// <summary>
            /// Stored as 1 or 0; GetVacationSetting reads any positive value as on.
            /// </summary>
            public Task SetVacationSetting(int hk,bool value)
            {
                 if(value)
                    {Parameter[cVacationIdx+hk]=1;}
                 else
                    {Parameter[cVacationIdx+hk]=0;}
                Task aTask=new Task(TaskType.WriteParameter);
                AddTask(aTask);
                return aTask;
                }
            public void SetVacationSettingNoTask(int hk,bool value)
            {
                 if(value)
                    {Parameter[cVacationIdx+hk]=1;}
                 else
                    {Parameter[cVacationIdx+hk]=0;}
                }
            /// <summary>
            /// Starts the receive thread first and waits 200 ms before activating the manager, so
            /// frames meet a running loop; CheckForTimeout stays inactive until Active is true.
            /// </summary>
            public void Start()
                {
                    MsgRcvThread.Start();
                    Thread.Sleep(200);
                    oekoTempCmdManager.Active=true;
                    }
            /// <summary>
            /// Copies rows 0 to 550 from the dataset into Parameter before queuing the write, so a
            /// value set through a NoTask method but not in the dataset is replaced at these
            /// indices.
            /// </summary>
            public Task WriteParameter()
            {
                for(int i=0;i<=550;i++)
                    {
                        Parameter[i]=Convert.ToInt32(oekoTempDataSet.Tables["Parameter"].Rows[i]["Value"]);
                        }
                Task aTask=new Task(TaskType.WriteParameter);
                AddTask(aTask);
                return aTask;
                }
            }
         /// <summary>
         /// Plays the device side of the link for testing. A one-second timer offers the token
         /// while this side holds it, and each request received from the controller is answered
         /// from the local ActualData and Parameter buffers.
         /// </summary>
         public class OekoTempSimulation:MarshalByRefObject,IDisposable
         {
            private bool HaveToken;
            private System.Windows.Forms.Timer actionTimer;
            private OekoTempCmd currentCommand;
            private OekoTempCmdManager oekoTempCmdManager;
            private ActualData actualData;
            private Parameter parameter;
            private Control syncControl;
            public event EventHandler OnSimEvent;
            public OekoTempSimulation()
                {
                    // Starting as token holder makes the first timer tick send an offer, which
                    // starts the controller's cycle.
                    HaveToken=true;
                    actualData=new Brarador.ActualData();
                    parameter=new Brarador.Parameter();
                     // action timer init
                    actionTimer =new System.Windows.Forms.Timer();
                    actionTimer.Enabled=false;
                    actionTimer.Interval=1000;
                    actionTimer.Tick+=new System.EventHandler(this.OnTimer);
                    // control manager
                    oekoTempCmdManager=new OekoTempCmdManager();
                    oekoTempCmdManager.OnCmdRcvEvent+=new OekoTempRcvEventHandler(CmdReceived);
                    // swap addresses
                    byte Id=oekoTempCmdManager.LocalId;
                    oekoTempCmdManager.LocalId=oekoTempCmdManager.RemoteId;
                    oekoTempCmdManager.RemoteId=Id;
                }
            /// <summary>
            /// Answers each recognised frame at once on the event's thread. A token request hands
            /// the token over and clears HaveToken, and a token answer gives it back; read requests
            /// are answered with the current buffers, and a parameter write is applied to Parameter
            /// before it is acknowledged.
            /// </summary>
            public void CmdReceived(object Sender, OekoTempRcvEventArgs e)
            {
                    currentCommand=e.Cmd;
                    if(currentCommand.Indicator==CmdIndicator.Offer &&	currentCommand.Cmd==CmdNo.Token)
                        {
                            oekoTempCmdManager.RequestTokenSim();
                            return;
                            }
                    if(currentCommand.Indicator==CmdIndicator.Answer && currentCommand.Cmd==CmdNo.Token)
                        {
                            HaveToken=true;
                            return;
                            }
                    if(currentCommand.Indicator==CmdIndicator.CmdReq && currentCommand.Cmd==CmdNo.Token)
                        {
                            oekoTempCmdManager.ReqTokenAnswerSim();
                            HaveToken=false;
                            return;
                            }
                    if(currentCommand.Indicator==CmdIndicator.CmdReq &&	currentCommand.Cmd==CmdNo.DataOekoTemp)
                        {
                            oekoTempCmdManager.DataAnswerSim(actualData.GetBuffer());
                            return;
                            }
                    if(currentCommand.Indicator==CmdIndicator.CmdReq &&	currentCommand.Cmd==CmdNo.ParamOekoTempRd)
                        {
                            oekoTempCmdManager.ParamRdAnswerSim(parameter.Buffer);
                            return;
                            }
                    if(currentCommand.Indicator==CmdIndicator.CmdReq &&	currentCommand.Cmd==CmdNo.ParamOekoTempWr)
                        {
                            parameter.Update(ref currentCommand);
                            oekoTempCmdManager.ParamWrAnswerSim();
                            return;
                            }
                    if(currentCommand.Indicator==CmdIndicator.CmdReq &&	currentCommand.Cmd==CmdNo.DataOekoTemp24)
                        {
                            oekoTempCmdManager.Data24hAnswerSim(actualData.GetBuffer());
                            return;
                            }
                    }
            /// <summary>
            /// Stops the manager and the timer and detaches the handler; the timer object itself is
            /// not disposed here.
            /// </summary>
            public virtual void Dispose()
                {
                    oekoTempCmdManager.Active=false;
                    oekoTempCmdManager.OnCmdRcvEvent-=new OekoTempRcvEventHandler(CmdReceived);
                    syncControl=null;
                    actionTimer.Enabled=false;
                }
            /// <summary>
            /// Raised by the Windows Forms timer on the thread pumping messages. Each tick
            /// re-offers the token while it is held, and OnSimEvent fires on every tick regardless
            /// of the token.
            /// </summary>
            public void OnTimer(Object sender, EventArgs e)
            {
                if(HaveToken && oekoTempCmdManager!=null)
                    {
                        oekoTempCmdManager.OfferTokenSim();
                        }
                if(OnSimEvent!=null)
                    {OnSimEvent(this,new EventArgs());}
                }
            /// <summary>
            /// The timer ticks only while a message loop runs on the thread that created it.
            /// </summary>
            public void Start()
                {
                    oekoTempCmdManager.Active=true;
                    actionTimer.Enabled=true;
                    }
            public Brarador.ActualData ActualData
                {
                    get {
                        return actualData;
                        }
                    set {
                        if(actualData!=value)
                            {
                                actualData=value;
                                }
                        }
                    }
            public Brarador.Parameter Parameter
                {
                    get {
                        return parameter;
                        }
                    set {
                        if(parameter!=value)
                            {
                                parameter=value;
                                }
                        }
                    }
            public SerialPortGarderia SerialPort
                {
                    get {
                        // The getter tolerates a missing manager, but the setter does not check
                        // for one.
                        if(oekoTempCmdManager!=null)
                            {return oekoTempCmdManager.SerialPort;}
                        else
                            {return null;}
                        }
                    set {
                            oekoTempCmdManager.SerialPort=value;
                        }
                    }
            public Control SyncControl
                {
                    get {
                         return syncControl;
                         }
                    set {
                         if(syncControl!=value)
                            {
                                syncControl=value;
                                oekoTempCmdManager.SyncControl=syncControl;
                                }
                         }
                    }
			}
    /// <summary>
    /// One queued job for OekoTempControl, holding its type, creation time, completion time and the
    /// answer command. The receive thread completes it through ProcessDoneEvent.
    /// </summary>
    public class Task
    {
            private OekoTempCmd cmd;
            private DateTime doneTime;
            private string errorMsg;
            private Control syncControl;
            private DateTime timeStamp;
            private TaskType type;
            public event EventHandler OnDoneEvent;
            public event EventHandler OnErrorEvent;
            public Task(TaskType aTaskType){
                    type=aTaskType;
                    timeStamp=DateTime.Now;
                    errorMsg="Fehlerursache wurde nicht ermittelt";
                    }
            /// <summary>
            /// DoneTime is set before the handlers run so they can read it. With a control set,
            /// Invoke runs the handler on the control's thread and blocks the receive thread until
            /// it returns.
            /// </summary>
            public void ProcessDoneEvent(){
                DoneTime=DateTime.Now;
                if(OnDoneEvent!=null)
                    {
                        if(syncControl==null){
                            OnDoneEvent(this,new EventArgs());
                            }
                        else{
                            syncControl.Invoke(OnDoneEvent,new object[]{this,new EventArgs()});
                            }
                        }
                }
            /// <summary>
            /// Raised directly on the calling thread; unlike ProcessDoneEvent it does not marshal
            /// through SyncControl.
            /// </summary>
            public void ProcessErrorEvent(){
                if(OnErrorEvent!=null)
                    {OnErrorEvent(this,new EventArgs());}
                }
            // exported locals
            public OekoTempCmd Cmd
            {
                // Filled by DoWork with the answer that completed the task; for a write task this
                // is the write acknowledgement.
                get {
                    return cmd;
                    }
                set {
                    if(cmd!=value)
                        {
                            cmd=value;
                            }
                    }
                }
            public DateTime DoneTime
                {
                    get {
                        return doneTime;}
                    set {
                        if(doneTime!=value)
                            {
                                doneTime=value;
                                }
                        }
                    }
            public string ErrorMsg
                {
                    // Starts as a fixed default message until a caller sets it.
                    get {
                        return errorMsg;
                        }
                    set {
                        errorMsg=value;
                        }
                    }
            public Control SyncControl
                {
                    get {
                        return syncControl;
                        }
                    set {
                        if(syncControl!=value)
                            {
                                syncControl=value;
                                }
                        }
                    }
            public DateTime TimeStamp
                {
                    // Set when the task is created, so DoneTime minus TimeStamp gives the wait in
                    // the queue plus the round trip.
                    get {
                        return timeStamp;
                        }
                    }
            public TaskType Type
                {
                    get {
                        return type;
                        }
                    }
            }
    }

/*
 * Enumerates sixty named events as a plain int enum with consecutive values 0 to 59.
 */
namespace EventPoolEnum
{
    public enum EventPoolAllowedEvents
    {
        /// <summary>
        /// Values are implicit and counted from 0 by position. The trailing number comments only
        /// record them, so inserting or reordering a member shifts every later value and leaves
        /// those comments out of step.
        /// </summary>
        OnExit, //0 
        OnWorkEndEvent, //1
        OnStatusBarMsgCame, //2
        OnParamHasChanged,  //3
        OnConnect, //4
        onSettingsLoading, //5
        DebugWindowStateChange, //6
        onArchLoading, //7
        onNSArchLoading, //8
        onCurrentLoading, //9
        onSettingsWriting, //10
        onClear_Arch, //11
        ReConnect, //12
        OnRepaintCoordinate, //13
        CurrentValueValidate, //14
        onLoadingMAXCH, //15
        onSelectedCh, //16
        onTimePeriodRead, //17
        onSettingsALoading, //18
        onSettingsAWriting,  //19
        OnPhoneNumChange, //20,
        OnChanalChecked, //21,
        OnAgregateChecked, //22,
        OnIsItMks, //23,
        onJurnalArhLoading, //24,
        OnWaitClear, //25,
        OnType_REP, //26,
        OnCopyDB, //27,
        eItHasValueEvent,//28
        /// <summary>
        /// Takes 29 by position, between the commented 28 and 30.
        /// </summary>
        eSetValueEvent,
        CurrentValueSet, //30
        /// <summary>
        /// These three unnumbered members take 31, 32 and 33, which agrees with OnNeedWait at 34.
        /// </summary>
        ontype_SizLoad,
        onDiagnostLoading,
        onMaxTHodLoad,
        OnNeedWait, //34
        OnStatusBarArchProgress, //35,
        OnNeedVisibleProgress,   //36
        OnTreeHasError,           //37
        SaveFile710,             //38
        SaveAsFile710,           //39
        SaveAsFilebun1,          //40
        SaveAsFilebun2,          //41
        SaveAsFilebun3,          //42
        SaveFileBUN1,            //43
        SaveFileBUN,             //44
        SaveFileBUN2,            //45
        OnShemCH,                //46
        OntreeLampError,         //47 ошибка
        OntreeLampChanged,       //48 загорелся или потух (по таймеру) 
        OnWorkModeCH,            //49 универсальный / исходный режим
        DevConnectNow,           //50
        OnCurrentCh,             //51
        OnMaxCh,                 //52
        OnMinCh,                 //53
        ArchPeriodGets,          //54, 
        Arch_H_PeriodGets,       //55,
        Arch_D_PeriodGets,       //56,
        Arch_M_PeriodGets,       //57,
        Arch_J_PeriodGets,        //58,
        /// <summary>
        /// At 59 this is the last and largest value; a member appended after it would get 60.
        /// </summary>
        CopyMemBreak //59
    } 
}

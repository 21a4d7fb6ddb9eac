using System;
using System.Windows.Forms;

namespace Brarador
{
    #region Klasse OekoTempValues

    /// <summary>
    /// Klasse fr OekoTemp Werte
    /// </summary>
    public class OekoTempValues
    {
        public const Int32 cBoilerIdx = 0x008A;

        #region private Felder

        OekoTempControl oekoTempControl;

        #endregion

        #region ffentliche Eigenschaften

        public Boolean BoilerHK { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 1; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 1; } }
        public Boolean BoilerLock { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 4; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 4; } }
        public Boolean BoilerOff { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 0; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 0; } }
        public Boolean BoilerWW { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 2; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 2; } }
        public Boolean BoilerWWHK { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 3; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 3; } }

        public Int32 DayOffsetHk1 { get { return this.oekoTempControl.GetDayOffset(0); } set { this.oekoTempControl.SetDayOffsetNoTask(0, value); } }
        public Int32 DayOffsetHk2 { get { return this.oekoTempControl.GetDayOffset(1); } set { this.oekoTempControl.SetDayOffsetNoTask(1, value); } }
        public Int32 DayOffsetHk3 { get { return this.oekoTempControl.GetDayOffset(2); } set { this.oekoTempControl.SetDayOffsetNoTask(2, value); } }

        public Int32 NightOffsetHk1 { get { return this.oekoTempControl.GetNightOffset(0); } set { this.oekoTempControl.SetNightOffsetNoTask(0, value); } }
        public Int32 NightOffsetHk2 { get { return this.oekoTempControl.GetNightOffset(1); } set { this.oekoTempControl.SetNightOffsetNoTask(1, value); } }
        public Int32 NightOffsetHk3 { get { return this.oekoTempControl.GetNightOffset(2); } set { this.oekoTempControl.SetNightOffsetNoTask(2, value); } }

        public OekoTempControl OekoTempControl
        {
            get { return this.oekoTempControl; }
            set
            {
                if (this.oekoTempControl != value)
                    this.oekoTempControl = value;
            }
        }

        public Boolean OnOffAlwaysOn1 { get { Int32 s = 0, v = 3; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 0, v = 3; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffAlwaysOn2 { get { Int32 s = 1, v = 3; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 1, v = 3; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffAlwaysOn3 { get { Int32 s = 2, v = 3; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 2, v = 3; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffAntiFreez1 { get { Int32 s = 0, v = 1; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 0, v = 1; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffAntiFreez2 { get { Int32 s = 1, v = 1; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 1, v = 1; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffAntiFreez3 { get { Int32 s = 2, v = 1; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 2, v = 1; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }

        public Boolean OnOffLevel1 { get { Int32 s = 0, v = 4; return this.oekoTempControl.GetOnOffSetting(s) >= v; } }
        public Boolean OnOffLevel2 { get { Int32 s = 1, v = 4; return this.oekoTempControl.GetOnOffSetting(s) >= v; } }
        public Boolean OnOffLevel3 { get { Int32 s = 2, v = 4; return this.oekoTempControl.GetOnOffSetting(s) >= v; } }
        public Int32 OnOffLevelValue1 { get { Int32 s = 0, v = this.oekoTempControl.GetOnOffSetting(s); return v < 4 ? 4 : v; } set { if (value >= 4) { Int32 s = 0; this.oekoTempControl.SetOnOffSettingNoTask(s, value); } } }
        public Int32 OnOffLevelValue2 { get { Int32 s = 1, v = this.oekoTempControl.GetOnOffSetting(s); return v < 4 ? 4 : v; } set { if (value >= 4) { Int32 s = 1; this.oekoTempControl.SetOnOffSettingNoTask(s, value); } } }
        public Int32 OnOffLevelValue3 { get { Int32 s = 2, v = this.oekoTempControl.GetOnOffSetting(s); return v < 4 ? 4 : v; } set { if (value >= 4) { Int32 s = 2; this.oekoTempControl.SetOnOffSettingNoTask(s, value); } } }

        public Boolean OnOffOff1 { get { Int32 s = 0, v = 0; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 0, v = 0; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffOff2 { get { Int32 s = 1, v = 0; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 1, v = 0; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffOff3 { get { Int32 s = 2, v = 0; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 2, v = 0; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffOverPlus1 { get { Int32 s = 0, v = 2; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 0, v = 2; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffOverPlus2 { get { Int32 s = 1, v = 2; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 1, v = 2; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }
        public Boolean OnOffOverPlus3 { get { Int32 s = 2, v = 2; return this.oekoTempControl.GetOnOffSetting(s) == v; } set { if (value) { Int32 s = 2, v = 2; this.oekoTempControl.SetOnOffSettingNoTask(s, v); } } }

        public Boolean PartyDay1 { get { Int32 s = 0, v = 1; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 0, v = 1; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyDay2 { get { Int32 s = 1, v = 1; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 1, v = 1; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyDay3 { get { Int32 s = 2, v = 1; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 2, v = 1; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyNight1 { get { Int32 s = 0, v = 2; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 0, v = 2; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyNight2 { get { Int32 s = 1, v = 2; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 1, v = 2; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyNight3 { get { Int32 s = 2, v = 2; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 2, v = 2; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyOff1 { get { Int32 s = 0, v = 0; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 0, v = 0; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyOff2 { get { Int32 s = 1, v = 0; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 1, v = 0; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyOff3 { get { Int32 s = 2, v = 0; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 2, v = 0; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyWindowDay1 { get { Int32 s = 0, v = 3; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 0, v = 3; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyWindowDay2 { get { Int32 s = 1, v = 3; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 1, v = 3; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyWindowDay3 { get { Int32 s = 2, v = 3; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 2, v = 3; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyWindowNight1 { get { Int32 s = 0, v = 4; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 0, v = 4; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyWindowNight2 { get { Int32 s = 1, v = 4; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 1, v = 4; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }
        public Boolean PartyWindowNight3 { get { Int32 s = 2, v = 4; return this.oekoTempControl.GetPartySetting(s) == v; } set { if (value) { Int32 s = 2, v = 4; this.oekoTempControl.SetPartySettingNoTask(s, v); } } }

        public Boolean VacationOn1 { get { Int32 s = 0; return this.oekoTempControl.GetVacationSetting(s); } set { Int32 s = 0; this.oekoTempControl.SetVacationSettingNoTask(s, value); } }
        public Boolean VacationOn2 { get { Int32 s = 1; return this.oekoTempControl.GetVacationSetting(s); } set { Int32 s = 1; this.oekoTempControl.SetVacationSettingNoTask(s, value); } }
        public Boolean VacationOn3 { get { Int32 s = 2; return this.oekoTempControl.GetVacationSetting(s); } set { Int32 s = 2; this.oekoTempControl.SetVacationSettingNoTask(s, value); } }

        #endregion
    }

    #endregion
}

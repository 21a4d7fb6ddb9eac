/*
 * Presents the settings held by an OekoTempControl as simple properties, mostly booleans that each
 * match one numeric code, for three circuits passed to the control as index 0, 1 and 2 behind the
 * suffixes 1, 2 and 3. Every getter reads straight from the assigned control, so nothing is cached
 * here. The control must be set through OekoTempControl before any other property is touched, or
 * the access throws a NullReferenceException. Boolean mode setters write their code only when
 * given true, and assigning false leaves the stored value as it was.
 */
using System;
using System.Windows.Forms;

namespace Brarador
{
    #region Klasse OekoTempValues

    /// <summary>
    /// Klasse für OekoTemp Werte
    /// </summary>
    public class OekoTempValues
    {
        /// <summary>
        /// Position in the control's Parameter collection that holds the boiler mode code shared by
        /// the five Boiler properties.
        /// </summary>
        public const Int32 cBoilerIdx = 0x008A;

        #region private Felder

        /// <summary>
        /// The only state of this class, so two OekoTempValues sharing one control see each other's
        /// changes.
        /// </summary>
        OekoTempControl oekoTempControl;

        #endregion

        #region öffentliche Eigenschaften

        /// <summary>
        /// The five Boiler properties share one slot and each compares it with its own code from 0
        /// to 4, so at most one is true at a time. Setting BoilerLock to true stores 4, which makes
        /// BoilerHK read false. Setting any of them to false writes nothing, so a mode is left only
        /// by setting another to true, and a code outside 0 to 4 makes all five read false.
        /// </summary>
        public Boolean BoilerHK { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 1; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 1; } }
        public Boolean BoilerLock { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 4; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 4; } }
        public Boolean BoilerOff { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 0; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 0; } }
        public Boolean BoilerWW { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 2; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 2; } }
        public Boolean BoilerWWHK { get { return this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] == 3; } set { if (value) this.oekoTempControl.Parameter[OekoTempValues.cBoilerIdx] = 3; } }

        /// <summary>
        /// Unlike the mode groups, offset setters pass every value on, zero and negatives included,
        /// with no check here.
        /// </summary>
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
                // Assigning the control already held changes nothing; null is accepted, after
                // which every other property throws until a control is set again.
                if (this.oekoTempControl != value)
                    this.oekoTempControl = value;
            }
        }

        /// <summary>
        /// Each circuit's on/off setting is one integer: codes 0 to 3 select Off, AntiFreez,
        /// OverPlus and AlwaysOn, and 4 or more means a level. Setting OnOffAntiFreez2 to true
        /// stores 1 at circuit index 1, which turns OnOffAlwaysOn2 and OnOffLevel2 false.
        /// </summary>
        public Boolean OnOffAlwaysOn1 { get { return this.oekoTempControl.GetOnOffSetting(0) == 3; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(0, 3); } }
        public Boolean OnOffAlwaysOn2 { get { return this.oekoTempControl.GetOnOffSetting(1) == 3; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(1, 3); } }
        public Boolean OnOffAlwaysOn3 { get { return this.oekoTempControl.GetOnOffSetting(2) == 3; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(2, 3); } }
        public Boolean OnOffAntiFreez1 { get { return this.oekoTempControl.GetOnOffSetting(0) == 1; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(0, 1); } }
        public Boolean OnOffAntiFreez2 { get { return this.oekoTempControl.GetOnOffSetting(1) == 1; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(1, 1); } }
        public Boolean OnOffAntiFreez3 { get { return this.oekoTempControl.GetOnOffSetting(2) == 1; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(2, 1); } }

        /// <summary>
        /// True for any code of 4 or above, so never true together with one of the four fixed modes
        /// of the same circuit.
        /// </summary>
        public Boolean OnOffLevel1 { get { return this.oekoTempControl.GetOnOffSetting(0) >= 4; } }
        public Boolean OnOffLevel2 { get { return this.oekoTempControl.GetOnOffSetting(1) >= 4; } }
        public Boolean OnOffLevel3 { get { return this.oekoTempControl.GetOnOffSetting(2) >= 4; } }
        /// <summary>
        /// The getter never returns less than 4: a stored 2 reads back as 4 and a stored 7 as 7, so
        /// a circuit not in level mode shows the lowest level instead of its real code. The setter
        /// ignores anything below 4, so writing 3 leaves the setting unchanged, while writing 6
        /// stores 6 and makes OnOffLevel1 true.
        /// </summary>
        public Int32 OnOffLevelValue1 { get { Int32 v = this.oekoTempControl.GetOnOffSetting(0); return v < 4 ? 4 : v; } set { if (value >= 4) this.oekoTempControl.SetOnOffSettingNoTask(0, value); } }
        public Int32 OnOffLevelValue2 { get { Int32 v = this.oekoTempControl.GetOnOffSetting(1); return v < 4 ? 4 : v; } set { if (value >= 4) this.oekoTempControl.SetOnOffSettingNoTask(1, value); } }
        public Int32 OnOffLevelValue3 { get { Int32 v = this.oekoTempControl.GetOnOffSetting(2); return v < 4 ? 4 : v; } set { if (value >= 4) this.oekoTempControl.SetOnOffSettingNoTask(2, value); } }

        public Boolean OnOffOff1 { get { return this.oekoTempControl.GetOnOffSetting(0) == 0; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(0, 0); } }
        public Boolean OnOffOff2 { get { return this.oekoTempControl.GetOnOffSetting(1) == 0; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(1, 0); } }
        public Boolean OnOffOff3 { get { return this.oekoTempControl.GetOnOffSetting(2) == 0; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(2, 0); } }
        public Boolean OnOffOverPlus1 { get { return this.oekoTempControl.GetOnOffSetting(0) == 2; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(0, 2); } }
        public Boolean OnOffOverPlus2 { get { return this.oekoTempControl.GetOnOffSetting(1) == 2; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(1, 2); } }
        public Boolean OnOffOverPlus3 { get { return this.oekoTempControl.GetOnOffSetting(2) == 2; } set { if (value) this.oekoTempControl.SetOnOffSettingNoTask(2, 2); } }

        /// <summary>
        /// Party settings use codes 0 to 4 per circuit, one property per code, so at most one of
        /// Off, Day, Night, WindowDay and WindowNight reads true for a circuit.
        /// </summary>
        public Boolean PartyDay1 { get { return this.oekoTempControl.GetPartySetting(0) == 1; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(0, 1); } }
        public Boolean PartyDay2 { get { return this.oekoTempControl.GetPartySetting(1) == 1; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(1, 1); } }
        public Boolean PartyDay3 { get { return this.oekoTempControl.GetPartySetting(2) == 1; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(2, 1); } }
        public Boolean PartyNight1 { get { return this.oekoTempControl.GetPartySetting(0) == 2; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(0, 2); } }
        public Boolean PartyNight2 { get { return this.oekoTempControl.GetPartySetting(1) == 2; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(1, 2); } }
        public Boolean PartyNight3 { get { return this.oekoTempControl.GetPartySetting(2) == 2; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(2, 2); } }
        public Boolean PartyOff1 { get { return this.oekoTempControl.GetPartySetting(0) == 0; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(0, 0); } }
        public Boolean PartyOff2 { get { return this.oekoTempControl.GetPartySetting(1) == 0; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(1, 0); } }
        public Boolean PartyOff3 { get { return this.oekoTempControl.GetPartySetting(2) == 0; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(2, 0); } }
        public Boolean PartyWindowDay1 { get { return this.oekoTempControl.GetPartySetting(0) == 3; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(0, 3); } }
        public Boolean PartyWindowDay2 { get { return this.oekoTempControl.GetPartySetting(1) == 3; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(1, 3); } }
        public Boolean PartyWindowDay3 { get { return this.oekoTempControl.GetPartySetting(2) == 3; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(2, 3); } }
        public Boolean PartyWindowNight1 { get { return this.oekoTempControl.GetPartySetting(0) == 4; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(0, 4); } }
        public Boolean PartyWindowNight2 { get { return this.oekoTempControl.GetPartySetting(1) == 4; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(1, 4); } }
        public Boolean PartyWindowNight3 { get { return this.oekoTempControl.GetPartySetting(2) == 4; } set { if (value) this.oekoTempControl.SetPartySettingNoTask(2, 4); } }

        /// <summary>
        /// Vacation is a plain flag per circuit, so unlike the other groups the setter passes false
        /// on as well and can switch it off directly.
        /// </summary>
        public Boolean VacationOn1 { get { return this.oekoTempControl.GetVacationSetting(0); } set { this.oekoTempControl.SetVacationSettingNoTask(0, value); } }
        public Boolean VacationOn2 { get { return this.oekoTempControl.GetVacationSetting(1); } set { this.oekoTempControl.SetVacationSettingNoTask(1, value); } }
        public Boolean VacationOn3 { get { return this.oekoTempControl.GetVacationSetting(2); } set { this.oekoTempControl.SetVacationSettingNoTask(2, value); } }

        #endregion
    }

    #endregion
}

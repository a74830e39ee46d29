/*
 * Holds one parsed spoken command as an action, a subject and the sentence type that follows from
 * them, plus an optional sub-sentence with extra detail. Callers set Action and Subject and then
 * call SetType, which reads only those two and writes SentenceType. If no rule matches the pair,
 * SentenceType keeps its previous value, which is Undefinied on a fresh instance.
 */
using ZalteDor.Services.Speech.Enums;
using System;

namespace ZalteDor.Services.Speech.Models
{
    public class Sentence
    {
        public Actions Action { get; set; }
        public Subject Subject { get; set; }
        public SentenceType SentenceType { get; set; }
        /// <summary>
        /// Left null by the constructor; SetType never reads or sets it, so whoever builds the
        /// sentence fills it in separately.
        /// </summary>
        public SubSentence? SubSentence { get; set; }

        /// <summary>
        /// Starts all three enums at Undefinied, which is what SentenceType stays at when SetType
        /// finds no matching pair.
        /// </summary>
        public Sentence()
        {
            Action = Actions.Undefinied;
            Subject = Subject.Undefinied;
            SentenceType = SentenceType.Undefinied;
        }

        /// <summary>
        /// Maps the Action and Subject pair to a SentenceType with one if-else chain per action.
        /// The first matching Subject wins, and unmatched pairs leave SentenceType untouched, so
        /// call this after both inputs are final and again if either changes.
        /// </summary>
        public void SetType() {
            switch (Action)
            {
                // Navigate, Show and Give share the same subject table except for ClockIn, which
                // here gives Navigate_ClockIn while the other two map it to Show_ClockIns.
                case Actions.Navigate:
                    if (Subject == Subject.ClockIn) SentenceType = SentenceType.Navigate_ClockIn;
                    else if (Subject == Subject.Clocks) SentenceType = SentenceType.Navigate_Clocks;
                    else if (Subject == Subject.Calendar) SentenceType = SentenceType.Navigate_Calendar;
                    else if (Subject == Subject.VirtualCard) SentenceType = SentenceType.Navigate_VirtualCard;
                    else if (Subject == Subject.QrCode) SentenceType = SentenceType.Navigate_QrCode;
                    else if (Subject == Subject.Planifications) SentenceType = SentenceType.Navigate_Planifications;
                    else if (Subject == Subject.Documents) SentenceType = SentenceType.Navigate_Documents;
                    else if (Subject == Subject.Password) SentenceType = SentenceType.Navigate_Password;
                    else if (Subject == Subject.DigitalSign) SentenceType = SentenceType.Navigate_DigitalSign;
                    else if (Subject == Subject.Anomalies) SentenceType = SentenceType.Show_Anomalies;
                    else if (Subject == Subject.Day) SentenceType = SentenceType.Show_SpecificDay;
                    else if (Subject == Subject.MyTeam) SentenceType = SentenceType.Navigate_MyTeam;
                    else if (Subject == Subject.Workers) SentenceType = SentenceType.Navigate_Workers;
                    else if (Subject == Subject.Week) SentenceType = SentenceType.Show_Week;
                    else if (Subject >= Subject.January && Subject <= Subject.December) SentenceType = SentenceType.Show_SpecificMonth;
                    // The month test at the end of the chain compares underlying enum values, so
                    // it relies on January through December being declared consecutively in
                    // Subject; any value declared between them would also map to
                    // Show_SpecificMonth.
                    break;

                // Several subjects map to Navigate_ types even under Show, for example Show with
                // Calendar gives Navigate_Calendar; only ClockIn differs from the Navigate case.
                case Actions.Show:
                    if (Subject == Subject.ClockIn) SentenceType = SentenceType.Show_ClockIns;
                    else if (Subject == Subject.Clocks) SentenceType = SentenceType.Navigate_Clocks;
                    else if (Subject == Subject.Calendar) SentenceType = SentenceType.Navigate_Calendar;
                    else if (Subject == Subject.VirtualCard) SentenceType = SentenceType.Navigate_VirtualCard;
                    else if (Subject == Subject.QrCode) SentenceType = SentenceType.Navigate_QrCode;
                    else if (Subject == Subject.Planifications) SentenceType = SentenceType.Navigate_Planifications;
                    else if (Subject == Subject.Documents) SentenceType = SentenceType.Navigate_Documents;
                    else if (Subject == Subject.Password) SentenceType = SentenceType.Navigate_Password;
                    else if (Subject == Subject.DigitalSign) SentenceType = SentenceType.Navigate_DigitalSign;
                    else if (Subject == Subject.Anomalies) SentenceType = SentenceType.Show_Anomalies;
                    else if (Subject == Subject.Day) SentenceType = SentenceType.Show_SpecificDay;
                    else if (Subject == Subject.MyTeam) SentenceType = SentenceType.Navigate_MyTeam;
                    else if (Subject == Subject.Workers) SentenceType = SentenceType.Navigate_Workers;
                    else if (Subject == Subject.Week) SentenceType = SentenceType.Show_Week;
                    else if (Subject >= Subject.January && Subject <= Subject.December) SentenceType = SentenceType.Show_SpecificMonth;
                    break;

                // Give is handled exactly like Show, subject for subject.
                case Actions.Give:
                    if (Subject == Subject.ClockIn) SentenceType = SentenceType.Show_ClockIns;
                    else if (Subject == Subject.Clocks) SentenceType = SentenceType.Navigate_Clocks;
                    else if (Subject == Subject.Calendar) SentenceType = SentenceType.Navigate_Calendar;
                    else if (Subject == Subject.VirtualCard) SentenceType = SentenceType.Navigate_VirtualCard;
                    else if (Subject == Subject.QrCode) SentenceType = SentenceType.Navigate_QrCode;
                    else if (Subject == Subject.Planifications) SentenceType = SentenceType.Navigate_Planifications;
                    else if (Subject == Subject.Documents) SentenceType = SentenceType.Navigate_Documents;
                    else if (Subject == Subject.Password) SentenceType = SentenceType.Navigate_Password;
                    else if (Subject == Subject.DigitalSign) SentenceType = SentenceType.Navigate_DigitalSign;
                    else if (Subject == Subject.Anomalies) SentenceType = SentenceType.Show_Anomalies;
                    else if (Subject == Subject.Day) SentenceType = SentenceType.Show_SpecificDay;
                    else if (Subject == Subject.MyTeam) SentenceType = SentenceType.Navigate_MyTeam;
                    else if (Subject == Subject.Workers) SentenceType = SentenceType.Navigate_Workers;
                    else if (Subject == Subject.Week) SentenceType = SentenceType.Show_Week;
                    else if (Subject >= Subject.January && Subject <= Subject.December) SentenceType = SentenceType.Show_SpecificMonth;
                    break;

                // Only four subjects are recognised for Create; for example Create with Calendar
                // matches nothing and leaves SentenceType as it was.
                case Actions.Create:
                    if (Subject == Subject.ClockIn) SentenceType = SentenceType.Create_ClockIn;
                    else if (Subject == Subject.Planifications) SentenceType = SentenceType.Create_Planification;
                    else if (Subject == Subject.Password) SentenceType = SentenceType.Create_Password;
                    else if (Subject == Subject.DigitalSign) SentenceType = SentenceType.Create_DigitalSign;
                    break;

                // Editing a password or digital signature maps to the same navigation types as
                // opening them; only Biometric has its own Edit_Biometrics type.
                case Actions.Edit:
                    if (Subject == Subject.Password) SentenceType = SentenceType.Navigate_Password;
                    else if (Subject == Subject.DigitalSign) SentenceType = SentenceType.Navigate_DigitalSign;
                    else if (Subject == Subject.Biometric) SentenceType = SentenceType.Edit_Biometrics;
                    break;

                // ClockIn and Biometric get activation types and the other listed subjects fall
                // back to navigation, while Anomalies, Day, MyTeam, Workers, Week and the months
                // match nothing here.
                case Actions.Activate:
                    if (Subject == Subject.ClockIn) SentenceType = SentenceType.Active_ClockIn;
                    else if (Subject == Subject.Clocks) SentenceType = SentenceType.Navigate_Clocks;
                    else if (Subject == Subject.Calendar) SentenceType = SentenceType.Navigate_Calendar;
                    else if (Subject == Subject.VirtualCard) SentenceType = SentenceType.Navigate_VirtualCard;
                    else if (Subject == Subject.QrCode) SentenceType = SentenceType.Navigate_QrCode;
                    else if (Subject == Subject.Planifications) SentenceType = SentenceType.Navigate_Planifications;
                    else if (Subject == Subject.Documents) SentenceType = SentenceType.Navigate_Documents;
                    else if (Subject == Subject.Password) SentenceType = SentenceType.Navigate_Password;
                    else if (Subject == Subject.DigitalSign) SentenceType = SentenceType.Navigate_DigitalSign;
                    else if (Subject == Subject.Biometric) SentenceType = SentenceType.Active_Biometric;
                    break;

                // Only ClockIn and Biometric can be deactivated; any other subject leaves
                // SentenceType unchanged.
                case Actions.Deactivate:
                    if (Subject == Subject.ClockIn) SentenceType = SentenceType.Deactive_ClockIn;
                    else if (Subject == Subject.Biometric) SentenceType = SentenceType.Deactive_Biometric;
                    break;

                // Disconnecting ignores Subject entirely, so any subject, Undefinied included,
                // yields Disconect_Session.
                case Actions.Disconect:
                    SentenceType = SentenceType.Disconect_Session;
                    break;

                // Undefinied and any other action not listed above leave SentenceType unchanged.
                default:
                    break;
            }
        }
    }
}

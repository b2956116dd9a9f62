/*
 * Builds the two lookup tables a drawing view uses to give each EDrawEventValue a display color
 * and a text label. The public static getters GetSignalColors and GetSignalNames forward to
 * private builders on one shared, lazily created instance. Each call fills and returns a new
 * Dictionary, so the caller owns the result and can change it without affecting later calls.
 * Labels come from the private string constants, plus a few literals written inline, and colors
 * come from the color fields. The two tables are filled separately and do not share one key set,
 * so a key can have a label but no color, or the reverse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DecodersHandler;

namespace MelleVel.Drawers.Resources
{
    /// <summary>
    /// Singleton class providing resources (colors, strings) for signals to be drawn.
    /// </summary>
    public sealed class DrawerResources
    {
        /// <summary>
        /// Label text constants. Several keys can share one constant, so editing a constant renames
        /// every key that uses it. For example, SIGNAL_ERRORS labels three error events, and
        /// SIGNAL_SEQUENCE labels both Event_Sequence and SequenceColor.
        /// </summary>
        private const string SIGNAL_C1 = "C1";
        private const string SIGNAL_C2 = "C2";
        private const string SIGNAL_C3 = "Clock";
        private const string SIGNAL_C4 = "C4";
        private const string SIGNAL_S1 = "Logic S1";
        private const string SIGNAL_S2 = "Logic S2";
        private const string SIGNAL_C7 = "C7";
        private const string SIGNAL_C8 = "C8";

        /// <summary>
        /// SIGNAL_NONE is the label stored for Event_Blank, which puts that key in the name table
        /// even though the color table has no entry for it.
        /// </summary>
        private const string SIGNAL_NONE = "";
        private const string SIGNAL_USER_EVENTS = "User Events";
        private const string SIGNAL_ETU_CHANGES = "Etu Changes";
        private const string SIGNAL_ERRORS = "Errors";
        private const string SIGNAL_FLOW_CTRL = "Flow Control";
        private const string SIGNAL_CHAR_ISO = "ISO 7816 Char";
        private const string SIGNAL_CHAR_DCLB = "DCLB Char";
        private const string SIGNAL_CHAR_USB = "USB Char";
        private const string SIGNAL_CHAR_I2C = "I²C Char";
        private const string SIGNAL_CHAR_SPI_MASTER = "SPI MOSI Char";
        private const string SIGNAL_CHAR_SPI_SLAVE = "SPI MISO Char";
        private const string SIGNAL_CHAR_CLF = "CLF Char";
        private const string SIGNAL_CHAR_UICC = "UICC Char";

        /// <summary>
        /// These two labels go to Event_V_Measure and Event_I_Measure. Neither key has an entry in
        /// the color table.
        /// </summary>
        private const string SIGNAL_V_MEAS = "Voltage Measure";
        private const string SIGNAL_I_MEAS = "Current Measure";

        /// <summary>
        /// "Analog View" labels Event_Measure_Vrms and the "- Voltage" variant labels
        /// Event_Measure_VoltageVrms. Both keys get COLOR_RF_MEAS, so only the label tells them
        /// apart.
        /// </summary>
        private const string SIGNAL_RF_MEAS = "Analog View";
        private const string SIGNAL_RF_MEAS_VOLT = "Analog View - Voltage";

        private const string SIGNAL_VCC_SPY = "Vcc Spy";
        private const string VCC_CLASS = "Vcc Class";

        private const string SIGNAL_ICC_SPY = "Icc Spy";
        private const string SIGNAL_Vr = "Vr";
        private const string SIGNAL_Vmax = "Vmax";
        private const string SIGNAL_Ir = "Ir";

        private const string SIGNAL_Temperature = "Temperature";

        private const string SIGNAL_Power = "Power";

        private const string SIGNAL_MEASURE_CLOCK = "Clock"; // also SIGNAL_C3
        private const string SIGNAL_MEASURE_FREQUENCY = "Frequency";
        private const string SIGNAL_MEASURE_INVERTER = "Inverter";

        private const string SIGNAL_ICC_MAX = "ICC Max";

		/// <summary>
		/// Label for Event_PowerTransmitter0Crossing. That key is added only to the name table.
		/// </summary>
		private const string SIGNAL_PowerTransmitter0Crossing = "Power Transmitter Frequency";

        private const string SIGNAL_WpcLoad = "Load";

        private const string SIGNAL_Vcoil = "Vcoil";
        private const string SIGNAL_Tp1Tp2 = "TP1-TP2";

        private const string SIGNAL_FC_DETECT = "FC Detect";
        private const string SIGNAL_FC_DETECT_EXT = "FC Detect Ext";
        /// <summary>
        /// The TPT label goes to Event_Measure_T_RFoff_Transmitter0 and the Ext label goes to
        /// Event_Measure_T_RFoff. The color table follows the same pairing, with COLOR_TPT_CARRIER
        /// and COLOR_EXTERNAL_TRANSMITTER_CARRIER.
        /// </summary>
        private const string SIGNAL_QI_POWER_SIGNAL = "Power Signal TPT";
        private const string SIGNAL_QI_POWER_SIGNAL_EXT = "Power Signal Ext";

        private const string SIGNAL_FS_DETECT = "FS Detect";

        private const string SIGNAL_MODULATION_STATE = "Modulation State";
		private const string SIGNAL_SEQUENCE = "Sequence";

        private const string SIGNAL_CHARS = "Chars";
        private const string SIGNAL_CHARS_CL_ISO = "ISO 14443 Char";
        private const string SIGNAL_CHARS_NFC = "NFC Char";
        private const string SIGNAL_CHARS_QI = "Qi Char";
        private const string SIGNAL_CHARS_VICINITY = "Vicinity Char";
        private const string SIGNAL_PHASE = "Phase";
        private const string SIGNAL_TRIGGER_IN = "Trigger In";
        private const string SIGNAL_TRIGGER_OUT = "Trigger Out";
        private const string SIGNAL_CHANGE_DATA_RATE = "Data Rate";
        private const string SIGNAL_CHANGE_DCLB_DATA_RATE = "DCLB Data Rate";
        private const string SIGNAL_SOFTWARE_TRIGGER = "Software Trigger";

        // Hardware Triggers A, B, C and D.
        private const string SIGNAL_HARDWARE_TRIGGER1 = "Trigger 1";
        /// <summary>
        /// Numbering follows the key order: Event_Trigger_Hardware becomes "Trigger 1", and the _B,
        /// _C and _D keys become "Trigger 2" to "Trigger 4".
        /// </summary>
        private const string SIGNAL_HARDWARE_TRIGGER2 = "Trigger 2";
        private const string SIGNAL_HARDWARE_TRIGGER3 = "Trigger 3";
        private const string SIGNAL_HARDWARE_TRIGGER4 = "Trigger 4";
        
        private const string SIGNAL_PARITY_ERROR = "Parity Error";

        private const string SIGNAL_OTHER = "Other";
        private const string SIGNAL_SOF = "SOF";
        private const string SIGNAL_EOF = "EOF";
        /// <summary>
        /// Tx and Rx labels go to Event_Command and Event_Response. Both of those keys share
        /// COLOR_MODULATION_STATE, so the label is what separates them on screen.
        /// </summary>
        private const string SIGNAL_MODULATION_TRANSMITTER = "Tx Modulation";
        private const string SIGNAL_MODULATION_RECEIVER = "Rx Modulation";

        /// <summary>
        /// Colors are instance fields read each time the color table is built. Color is a struct,
        /// so each dictionary entry holds the value the field had at that moment. The fields
        /// declared without readonly are not reassigned anywhere in this class.
        /// </summary>
        private readonly Color COLOR_STANDARD = Color.Gold;
        private readonly Color COLOR_USER_EVENT = Color.Gold;

        /// <summary>
        /// Used only by the CharUSBMaster key.
        /// </summary>
        private Color COLOR_CHAR_PID_USB = Color.LightBlue;

        private readonly Color COLOR_FLOW_CONTROL = Color.Gold;
        /// <summary>
        /// Stuffing keys on the host side (StuffingHost, CharASWP_STUFFING) get White through
        /// COLOR_FLOW_CONTROL_CLF. Those on the terminal side (StuffingTerminal, CharBSWP_STUFFING)
        /// get GreenYellow through COLOR_FLOW_CONTROL_UICC.
        /// </summary>
        private Color COLOR_FLOW_CONTROL_CLF = Color.White;
        private Color COLOR_FLOW_CONTROL_UICC = Color.GreenYellow;

        private readonly Color COLOR_ETU = Color.White;

        private readonly Color COLOR_VCCCLASS = Color.White;

        private readonly Color COLOR_DCLB_DATARATE = Color.Gold;

        private readonly Color COLOR_WPC_LOAD = Color.Gold;

        /// <summary>
        /// Red shared by PROT_SUBPROT_STACK_ORG and SByXX.
        /// </summary>
        private Color COLOR_CHAR_ERROR = Color.Red;

        /// <summary>
        /// OrangeRed used by both Event_CollisionProtocolError and Event_Modulation_Collision.
        /// </summary>
        private readonly Color COLOR_COLLISION_ERROR = Color.OrangeRed;
        private readonly Color COLOR_ERROR_CONDITION = Color.YellowGreen;
        private Color COLOR_ERROR_PARITY = Color.Red;
        private readonly Color COLOR_ICC_MAX_EVENT = Color.Fuchsia;

        /// <summary>
        /// Many of these fields hold the same GreenYellow but are separate fields. Changing one
        /// recolors only the keys that read that field; for example, changing COLOR_FC_DETECT also
        /// recolors TraceError but not Event_FS_Detect.
        /// </summary>
        private readonly Color COLOR_FC_DETECT = Color.GreenYellow;
        private readonly Color COLOR_FS_DETECT = Color.GreenYellow;
        private readonly Color COLOR_FC_DETECT_EXT = Color.GreenYellow;
        private readonly Color COLOR_MODULATION_STATE = Color.GreenYellow;
        private readonly Color COLOR_PHASE = Color.GreenYellow;
        private readonly Color COLOR_TRIGGER_IN = Color.GreenYellow;
        private readonly Color COLOR_TRIGGER_OUT = Color.GreenYellow;
        /// <summary>
        /// LightBlue and White, reused beyond the sequence events by PROT_SUBPROT_STACK_TARGET,
        /// PROT_SUBPROT_STACK_CMD and the SequenceColor and SequenceCounterColor keys.
        /// </summary>
        private readonly Color COLOR_SEQUENCE_XYZ = Color.LightBlue;
        private readonly Color COLOR_SEQUENCE_DEF = Color.White;
        private readonly Color COLOR_CHARS_QI = Color.HotPink;

        /// <summary>
        /// Tomato covers the four hardware trigger events plus TriggerOOS, TriggerBtnSelect,
        /// TriggerLocked and TriggerBtnStart. DodgerBlue covers Event_Trigger_Software and
        /// TriggerCtrPreE.
        /// </summary>
        private readonly Color COLOR_TRIGGER_HARDWARE = Color.Tomato;
        private readonly Color COLOR_TRIGGER_SOFTWARE = Color.DodgerBlue;

        private readonly Color COLOR_RF_MEAS = Color.GreenYellow;

        private readonly Color COLOR_EXTERNAL_TRANSMITTER_CARRIER = Color.GreenYellow;
        private readonly Color COLOR_TPT_CARRIER = Color.GreenYellow;

        /// <summary>
        /// Lazy&lt;T&gt; with only a factory uses the thread-safe ExecutionAndPublication mode. The
        /// constructor therefore runs once, on the first read of Value, even if both getters are
        /// first called at the same time from different threads.
        /// </summary>
        private static readonly Lazy<DrawerResources> Lazy = new Lazy<DrawerResources>(() => new DrawerResources());

        /// <summary>
        /// Private, so the two static getters are the only way in. Every static call goes to the
        /// same instance.
        /// </summary>
        private static DrawerResources Instance
        {
            get
            {
                return Lazy.Value;
            }
        }

        /// <summary>
        /// Public, but the instance exposes no public instance members. An object built here offers
        /// nothing to call, and the static getters never use it.
        /// </summary>
        public DrawerResources() { }

        /// <summary>
        /// Provides a collection of colors for signals to be drawn. 
        /// </summary>
        /// <returns>A collection of event type and color association.</returns>
        public static Dictionary<EDrawEventValue, Color> GetSignalColors()
        {
            // Builds a fresh table on every call rather than caching one. Callers that look colors
            // up often should keep the returned dictionary.
            return Instance.GetLowLevelViewerColors();
        }

        /// <summary>
        /// Each Add throws ArgumentException if the key is already present, so every key may appear
        /// only once here. The order of the Add lines has no effect on lookups. Keys not added are
        /// absent: the indexer throws KeyNotFoundException for them, and TryGetValue returns false.
        /// </summary>
        private Dictionary<EDrawEventValue, Color> GetLowLevelViewerColors()
        {
            Dictionary<EDrawEventValue, Color> CelColors = new Dictionary<EDrawEventValue, Color>();

            // Event_NotEnoughResources and Event_NoData get a color here but have no entry in the
            // name table.
            CelColors.Add(EDrawEventValue.Event_NotEnoughResources, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_NoData, Color.Beige);
            // Event_Input takes COLOR_USER_EVENT (Gold). Its label, "User Events", comes from the
            // name table.
            CelColors.Add(EDrawEventValue.Event_Input, COLOR_USER_EVENT);
            CelColors.Add(EDrawEventValue.Event_Char_Clf, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_Uicc, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_Usb, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_I2C, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_Nfc, Color.Beige);
            // Event_Parity_Error is drawn Beige like the character events, although its label
            // groups it under "Errors".
            CelColors.Add(EDrawEventValue.Event_Parity_Error, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Atr, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Pts, Color.Beige);
            // Event_Char_Flow reads COLOR_FLOW_CONTROL, the same Gold field that DefaultEvent uses
            // further down.
            CelColors.Add(EDrawEventValue.Event_Char_Flow, COLOR_FLOW_CONTROL);
            CelColors.Add(EDrawEventValue.Event_CollisionProtocolError, COLOR_COLLISION_ERROR);
            CelColors.Add(EDrawEventValue.Event_Etu, COLOR_ETU);
            CelColors.Add(EDrawEventValue.Event_Type_DreQualification, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.Event_ErrorCondition, COLOR_ERROR_CONDITION);
            CelColors.Add(EDrawEventValue.Event_IccMaxAlarm, COLOR_ICC_MAX_EVENT);
            CelColors.Add(EDrawEventValue.Event_FC_Detect, COLOR_FC_DETECT);
            CelColors.Add(EDrawEventValue.Event_FC_Detect_Ext, COLOR_FC_DETECT_EXT);
            CelColors.Add(EDrawEventValue.Event_FS_Detect, COLOR_FS_DETECT);
            CelColors.Add(EDrawEventValue.Event_Trigger_In, COLOR_TRIGGER_IN);
            CelColors.Add(EDrawEventValue.Event_Trigger_In_Nfc, COLOR_TRIGGER_IN);
            CelColors.Add(EDrawEventValue.Event_Trigger_Out, COLOR_TRIGGER_OUT);
            CelColors.Add(EDrawEventValue.Event_Trigger_Out_Nfc, COLOR_TRIGGER_OUT);
            CelColors.Add(EDrawEventValue.Event_Phase, COLOR_PHASE);
            CelColors.Add(EDrawEventValue.Event_Modulation, COLOR_MODULATION_STATE);
            CelColors.Add(EDrawEventValue.Event_Modulation_Collision, COLOR_COLLISION_ERROR);
            // Sequence_Def and Sequence_Xyz use the White and LightBlue pair that the
            // PROT_SUBPROT_STACK and SequenceColor keys also use.
            CelColors.Add(EDrawEventValue.Event_Sequence_Def, COLOR_SEQUENCE_DEF);
            CelColors.Add(EDrawEventValue.Event_Sequence_Xyz, COLOR_SEQUENCE_XYZ);
            // Data-rate changes are Beige, except Event_DataRate_Dclb, which gets Gold through
            // COLOR_DCLB_DATARATE.
            CelColors.Add(EDrawEventValue.Event_DataRate_Digital_Cl, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_DataRate_Q_Nfc, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_Parity, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_DataRate_Q_Nfc_Framing, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_Dclb, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_DataRate_Dclb, COLOR_DCLB_DATARATE);
            CelColors.Add(EDrawEventValue.Event_Spi_Char_Mosi, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Spi_Char_Miso, Color.Beige);
            CelColors.Add(EDrawEventValue.Event_Char_Qi, COLOR_CHARS_QI);
            // Software and hardware triggers have separate colors. All four hardware triggers, A
            // to D, share one Tomato field, so changing it recolors all four together.
            CelColors.Add(EDrawEventValue.Event_Trigger_Software, COLOR_TRIGGER_SOFTWARE);
            CelColors.Add(EDrawEventValue.Event_Trigger_Hardware, COLOR_TRIGGER_HARDWARE);
            CelColors.Add(EDrawEventValue.Event_Trigger_Hardware_B, COLOR_TRIGGER_HARDWARE);
            CelColors.Add(EDrawEventValue.Event_Trigger_Hardware_C, COLOR_TRIGGER_HARDWARE);
            CelColors.Add(EDrawEventValue.Event_Trigger_Hardware_D, COLOR_TRIGGER_HARDWARE);
            // Both analog measures share COLOR_RF_MEAS. The two carrier measures below use
            // separate fields that currently hold the same GreenYellow.
            CelColors.Add(EDrawEventValue.Event_Measure_Vrms, COLOR_RF_MEAS);
            CelColors.Add(EDrawEventValue.Event_Measure_VoltageVrms, COLOR_RF_MEAS);
            CelColors.Add(EDrawEventValue.Event_Measure_T_RFoff, COLOR_EXTERNAL_TRANSMITTER_CARRIER);
            CelColors.Add(EDrawEventValue.Event_Measure_T_RFoff_Transmitter0, COLOR_TPT_CARRIER);
            // Command and response are drawn in the same modulation color and told apart by their
            // Tx and Rx labels.
            CelColors.Add(EDrawEventValue.Event_Command, COLOR_MODULATION_STATE);
            CelColors.Add(EDrawEventValue.Event_Response, COLOR_MODULATION_STATE);
            CelColors.Add(EDrawEventValue.Event_WpcLoad, COLOR_WPC_LOAD);
            CelColors.Add(EDrawEventValue.Event_Vcc_Class, COLOR_VCCCLASS);
            CelColors.Add(EDrawEventValue.Event_Char_Other, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.Event_Clock_Measure, COLOR_STANDARD);
            // The stack keys borrow the error color for ORG and the sequence colors for TARGET and
            // CMD. Changing those fields also recolors the keys they were borrowed from.
            CelColors.Add(EDrawEventValue.PROT_SUBPROT_STACK_ORG, COLOR_CHAR_ERROR);
            CelColors.Add(EDrawEventValue.PROT_SUBPROT_STACK_TARGET, COLOR_SEQUENCE_XYZ);
            CelColors.Add(EDrawEventValue.PROT_SUBPROT_STACK_CMD, COLOR_SEQUENCE_DEF);
            // From here the paired keys follow one scheme: the host, command, ME or transmitting
            // side is Beige, and the terminal, response, UICC or receiving side is LightBlue.
            // Examples are CommFromHost versus CommFromTerminal and CharDCLCommand versus
            // CharDCLResponse.
            CelColors.Add(EDrawEventValue.PROT_SUBPROT_COLL, Color.Beige);
            CelColors.Add(EDrawEventValue.PROT_SUBPROT_COLL_RSP, Color.LightBlue);
            CelColors.Add(EDrawEventValue.CommFromHost, Color.Beige);
            CelColors.Add(EDrawEventValue.CommFromTerminal, Color.LightBlue);
            CelColors.Add(EDrawEventValue.ContactIO_ME, Color.Beige);
            CelColors.Add(EDrawEventValue.ContactIO_UICC, Color.LightBlue);
            CelColors.Add(EDrawEventValue.CharDCLCommand, Color.Beige);
            CelColors.Add(EDrawEventValue.CharDCLResponse, Color.LightBlue);
            // CharUSBMaster is the only key using COLOR_CHAR_PID_USB.
            CelColors.Add(EDrawEventValue.CharUSBMaster, COLOR_CHAR_PID_USB);
            CelColors.Add(EDrawEventValue.StuffingHost, COLOR_FLOW_CONTROL_CLF);
            CelColors.Add(EDrawEventValue.CharASWP_STUFFING, COLOR_FLOW_CONTROL_CLF);
            CelColors.Add(EDrawEventValue.StuffingTerminal, COLOR_FLOW_CONTROL_UICC);
            CelColors.Add(EDrawEventValue.CharBSWP_STUFFING, COLOR_FLOW_CONTROL_UICC);
            CelColors.Add(EDrawEventValue.ExtendedGlitch, COLOR_ERROR_CONDITION);
            // Keys that the MP500 drawing selector returns.
            CelColors.Add(EDrawEventValue.SByUsed, Color.Beige);
            // SByUsed is Beige, SByNot is LightBlue, and SByXX takes the red error color, so the
            // illegal case stands out from the other two.
            CelColors.Add(EDrawEventValue.SByNot, Color.LightBlue);
            CelColors.Add(EDrawEventValue.SByXX, COLOR_CHAR_ERROR);
            CelColors.Add(EDrawEventValue.DefaultSignalColor, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.DefaultSignalColor2, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.SequenceColor, COLOR_SEQUENCE_XYZ);
            CelColors.Add(EDrawEventValue.SequenceColor2, COLOR_SEQUENCE_DEF);
            CelColors.Add(EDrawEventValue.SequenceColor3, COLOR_SEQUENCE_DEF);
            CelColors.Add(EDrawEventValue.SequenceCounterColor, COLOR_SEQUENCE_XYZ);
            CelColors.Add(EDrawEventValue.SequenceCounterColor2, COLOR_SEQUENCE_DEF);
            // The MP500 trigger keys reuse the software and hardware trigger fields.
            // TriggerCtrPreE is drawn like a software trigger; the rest are drawn like hardware
            // triggers.
            CelColors.Add(EDrawEventValue.TriggerCtrPreE, COLOR_TRIGGER_SOFTWARE);
            CelColors.Add(EDrawEventValue.TriggerOOS, COLOR_TRIGGER_HARDWARE);
            CelColors.Add(EDrawEventValue.TriggerBtnSelect, COLOR_TRIGGER_HARDWARE);
            CelColors.Add(EDrawEventValue.TriggerLocked, COLOR_TRIGGER_HARDWARE);
            CelColors.Add(EDrawEventValue.TriggerBtnStart, COLOR_TRIGGER_HARDWARE);
            // TraceError reuses the FC detect color and MeasurementError reuses the RF measure
            // color rather than having fields of their own.
            CelColors.Add(EDrawEventValue.TraceError, COLOR_FC_DETECT);
            CelColors.Add(EDrawEventValue.MeasurementError, COLOR_RF_MEAS);
            CelColors.Add(EDrawEventValue.DefaultEvent, COLOR_FLOW_CONTROL);
            // Flag and status keys take COLOR_STANDARD (Gold). The exception is FlagIllegalWake,
            // which uses COLOR_ERROR_CONDITION (YellowGreen).
            CelColors.Add(EDrawEventValue.FlagBtnStartResetThd, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagStm32WDCBitReset, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagBootUp, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagGRAgitation, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagGRAgitationOff, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagIllegalWake, COLOR_ERROR_CONDITION);
            CelColors.Add(EDrawEventValue.FlagTimePos1, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagTimePos2, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagTimePos3, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagTimePos4, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.ValidityFlag, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.StatusFlag1, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.StatusFlag2, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.StatusFlag3, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.StatusFlag4, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.StatusFlag5, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.UsedSlot, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.ComSent, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.ThirdSlot, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagResultMerit, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.PpgMEasResult, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.MarkerColor, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.ComputedParam, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.ApiEventColor, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagTPsens, COLOR_STANDARD);
            CelColors.Add(EDrawEventValue.FlagSyncHiCounter, COLOR_STANDARD);
            // The application and CAN keys borrow COLOR_CHARS_QI (HotPink). Changing that field
            // also changes Event_Char_Qi.
            CelColors.Add(EDrawEventValue.SoftApp4, COLOR_CHARS_QI);
            CelColors.Add(EDrawEventValue.EmuApp, COLOR_CHARS_QI);
            CelColors.Add(EDrawEventValue.MpCan2, COLOR_CHARS_QI);
            CelColors.Add(EDrawEventValue.MpCan3, COLOR_CHARS_QI);
            CelColors.Add(EDrawEventValue.MpCan3CTAG, COLOR_CHARS_QI);
            // The emulator pair follows the Beige transmit and LightBlue receive scheme used by
            // the other paired keys.
            CelColors.Add(EDrawEventValue.TxFromMp500Emulator, Color.Beige);
            CelColors.Add(EDrawEventValue.RxOnMp500Emulator, Color.LightBlue);
            
            // The dictionary is not kept by the instance, so the next call returns a new copy with
            // the same content.
            return CelColors;
        }

        /// <summary>
        /// Provides a collection of names for signals.
        /// </summary>
        /// <returns>A collection of event type and name association.</returns>
        public static Dictionary<EDrawEventValue, string> GetSignalNames()
        {
            // Same pattern as GetSignalColors: each call goes through the shared instance and
            // returns a newly built dictionary.
            return Instance.GetLowLevelViewerSignalNames();
        }

        /// <summary>
        /// As in the color builder, a repeated key makes Add throw, and keys not listed are absent.
        /// This table includes keys the color table lacks, such as Event_Blank, the Event_Standard
        /// keys, the Sign keys and the PEER keys. It also lacks some color keys, such as
        /// Event_NoData and the Sequence_Def and Sequence_Xyz keys.
        /// </summary>
        private Dictionary<EDrawEventValue, string> GetLowLevelViewerSignalNames()
        {
            Dictionary<EDrawEventValue, string> CelNames = new Dictionary<EDrawEventValue, string>();

            CelNames.Add(EDrawEventValue.Event_Blank, SIGNAL_NONE);
            CelNames.Add(EDrawEventValue.Event_Input, SIGNAL_USER_EVENTS);
            CelNames.Add(EDrawEventValue.Event_Char_Clf, SIGNAL_CHAR_CLF);
            CelNames.Add(EDrawEventValue.Event_Char_Uicc, SIGNAL_CHAR_UICC);
            CelNames.Add(EDrawEventValue.Event_Char_Usb, SIGNAL_CHAR_USB);
            CelNames.Add(EDrawEventValue.Event_Char_I2C, SIGNAL_CHAR_I2C);
            CelNames.Add(EDrawEventValue.Event_Char_Flow, SIGNAL_FLOW_CTRL);
            CelNames.Add(EDrawEventValue.Event_Etu, SIGNAL_ETU_CHANGES);
            // Three error events share the label "Errors" but are colored differently:
            // ErrorCondition is YellowGreen, CollisionProtocolError is OrangeRed and Parity_Error
            // is Beige.
            CelNames.Add(EDrawEventValue.Event_ErrorCondition, SIGNAL_ERRORS);
            CelNames.Add(EDrawEventValue.Event_CollisionProtocolError, SIGNAL_ERRORS);
            CelNames.Add(EDrawEventValue.Event_Parity_Error, SIGNAL_ERRORS);
            CelNames.Add(EDrawEventValue.Event_IccMaxAlarm, SIGNAL_ICC_MAX);
            // Both Event_Type_DreQualification and Event_Clock_Measure are labelled "Clock"
            // through SIGNAL_MEASURE_CLOCK.
            CelNames.Add(EDrawEventValue.Event_Type_DreQualification, SIGNAL_MEASURE_CLOCK);
            // The Event_Standard keys exist only in this table. The C-series constants they use
            // are distinct strings, apart from SIGNAL_C3, which is "Clock".
            CelNames.Add(EDrawEventValue.Event_Standard_C1, SIGNAL_C1);
            CelNames.Add(EDrawEventValue.Event_Standard_C7, SIGNAL_C7);
            CelNames.Add(EDrawEventValue.Event_Standard_C2, SIGNAL_C2);
            CelNames.Add(EDrawEventValue.Event_Standard_S1, SIGNAL_S1);
            CelNames.Add(EDrawEventValue.Event_Standard_S2, SIGNAL_S2);
            CelNames.Add(EDrawEventValue.Event_Clock_Measure, SIGNAL_MEASURE_CLOCK);
            CelNames.Add(EDrawEventValue.Event_Frequency_Measure, SIGNAL_MEASURE_FREQUENCY);
            CelNames.Add(EDrawEventValue.Event_Clock_Inverter_Measure, SIGNAL_MEASURE_INVERTER);
            CelNames.Add(EDrawEventValue.Event_I_Measure, SIGNAL_I_MEAS);
            CelNames.Add(EDrawEventValue.Event_V_Measure, SIGNAL_V_MEAS);
            CelNames.Add(EDrawEventValue.Event_FC_Detect, SIGNAL_FC_DETECT);
            CelNames.Add(EDrawEventValue.Event_FC_Detect_Ext, SIGNAL_FC_DETECT_EXT);
            CelNames.Add(EDrawEventValue.Event_FS_Detect, SIGNAL_FS_DETECT);
            // Written inline rather than through the SIGNAL_TRIGGER_IN and SIGNAL_TRIGGER_OUT
            // constants. The (C) and (CL) suffixes separate the contact and Nfc variants, which
            // share one color per direction.
            CelNames.Add(EDrawEventValue.Event_Trigger_In, "Trigger In (C)");
            CelNames.Add(EDrawEventValue.Event_Trigger_Out, "Trigger Out (C)");
            CelNames.Add(EDrawEventValue.Event_Trigger_In_Nfc, "Trigger In (CL)");
            CelNames.Add(EDrawEventValue.Event_Trigger_Out_Nfc, "Trigger Out (CL)");
            CelNames.Add(EDrawEventValue.Event_Phase, SIGNAL_PHASE);
            CelNames.Add(EDrawEventValue.Event_Modulation, SIGNAL_MODULATION_STATE);
            CelNames.Add(EDrawEventValue.Event_Sequence, SIGNAL_SEQUENCE);
            CelNames.Add(EDrawEventValue.Event_DataRate_Analog_Cl, SIGNAL_CHANGE_DATA_RATE);
            // Start and stop markers are labelled "SOF" and "EOF" and have no entry in the color
            // table.
            CelNames.Add(EDrawEventValue.Event_Sign_Start, SIGNAL_SOF);
            CelNames.Add(EDrawEventValue.Event_Sign_Stop, SIGNAL_EOF);
            CelNames.Add(EDrawEventValue.Event_Char_Parity, SIGNAL_PARITY_ERROR);
            CelNames.Add(EDrawEventValue.Event_Char_Other, SIGNAL_OTHER);
            CelNames.Add(EDrawEventValue.Event_Char_IsoCl, SIGNAL_CHARS_CL_ISO);
            // Event_Char_Unknown receives the "ISO 7816 Char" label.
            CelNames.Add(EDrawEventValue.Event_Char_Unknown, SIGNAL_CHAR_ISO);
            CelNames.Add(EDrawEventValue.Event_Char_Vic, SIGNAL_CHARS_VICINITY);
            CelNames.Add(EDrawEventValue.Event_Vcc_Spy, SIGNAL_VCC_SPY);
            CelNames.Add(EDrawEventValue.Event_Icc_Spy, SIGNAL_ICC_SPY);
            CelNames.Add(EDrawEventValue.Event_Vr, SIGNAL_Vr);
            CelNames.Add(EDrawEventValue.Event_Vmax, SIGNAL_Vmax);
            CelNames.Add(EDrawEventValue.Event_Ir, SIGNAL_Ir);
            CelNames.Add(EDrawEventValue.Event_Char_Dclb, SIGNAL_CHAR_DCLB);
            CelNames.Add(EDrawEventValue.Event_Measure_Vrms, SIGNAL_RF_MEAS);
            CelNames.Add(EDrawEventValue.Event_Measure_VoltageVrms, SIGNAL_RF_MEAS_VOLT);
            CelNames.Add(EDrawEventValue.Event_DataRate_Dclb, SIGNAL_CHANGE_DCLB_DATA_RATE);
            CelNames.Add(EDrawEventValue.Event_Spi_Char_Mosi, SIGNAL_CHAR_SPI_MASTER);
            CelNames.Add(EDrawEventValue.Event_Spi_Char_Miso, SIGNAL_CHAR_SPI_SLAVE);
            CelNames.Add(EDrawEventValue.Event_Char_Qi, SIGNAL_CHARS_QI);
            CelNames.Add(EDrawEventValue.Event_Trigger_Software, SIGNAL_SOFTWARE_TRIGGER);
            // Hardware triggers A to D are shown as 1 to 4, matching the Tomato entries in the
            // color table.
            CelNames.Add(EDrawEventValue.Event_Trigger_Hardware, SIGNAL_HARDWARE_TRIGGER1);
            CelNames.Add(EDrawEventValue.Event_Trigger_Hardware_B, SIGNAL_HARDWARE_TRIGGER2);
            CelNames.Add(EDrawEventValue.Event_Trigger_Hardware_C, SIGNAL_HARDWARE_TRIGGER3);
            CelNames.Add(EDrawEventValue.Event_Trigger_Hardware_D, SIGNAL_HARDWARE_TRIGGER4);
            CelNames.Add(EDrawEventValue.Event_Power, SIGNAL_Power);

            CelNames.Add(EDrawEventValue.Event_PowerTransmitter0Crossing, SIGNAL_PowerTransmitter0Crossing);

            // Names the power-signal measures by the side they come from: the plain key is the
            // external one and the Transmitter0 key is TPT.
            CelNames.Add(EDrawEventValue.Event_Measure_T_RFoff, SIGNAL_QI_POWER_SIGNAL_EXT);
            CelNames.Add(EDrawEventValue.Event_Measure_T_RFoff_Transmitter0, SIGNAL_QI_POWER_SIGNAL);
            CelNames.Add(EDrawEventValue.Event_Command, SIGNAL_MODULATION_TRANSMITTER);
            CelNames.Add(EDrawEventValue.Event_Response, SIGNAL_MODULATION_RECEIVER);
            CelNames.Add(EDrawEventValue.Event_WpcLoad, SIGNAL_WpcLoad);
            CelNames.Add(EDrawEventValue.Event_Vcoil, SIGNAL_Vcoil);
            CelNames.Add(EDrawEventValue.Event_Tp1Tp2, SIGNAL_Tp1Tp2);
            CelNames.Add(EDrawEventValue.Event_Temperature, SIGNAL_Temperature);
            CelNames.Add(EDrawEventValue.Event_Vcc_Class, VCC_CLASS);
            // PEER_A and PEER_B appear only here. The color table uses other PROT_SUBPROT keys.
            CelNames.Add(EDrawEventValue.PROT_SUBPROT_PEER_A, "Peer A");
            CelNames.Add(EDrawEventValue.PROT_SUBPROT_PEER_B, "Peer B");
            // Keys that the MP500 drawing selector returns.
            CelNames.Add(EDrawEventValue.SByUsed, "Standby Bytes");
            CelNames.Add(EDrawEventValue.SByNot, "Standby Bytes Not");
            CelNames.Add(EDrawEventValue.SByXX, "Standby Bytes Illegal");
            // Several MP500 keys with "Color" in their names get ordinary labels here. For
            // example, DefaultSignalColor shows "Signal" and DefaultSignalColor2 shows "Step
            // Counter".
            CelNames.Add(EDrawEventValue.DefaultSignalColor, "Signal");
            CelNames.Add(EDrawEventValue.DefaultSignalColor2, "Step Counter");
            // SequenceColor reuses SIGNAL_SEQUENCE, so it shows the same "Sequence" label as
            // Event_Sequence.
            CelNames.Add(EDrawEventValue.SequenceColor, SIGNAL_SEQUENCE);
            CelNames.Add(EDrawEventValue.SequenceColor2, "MCA Sequence");
            CelNames.Add(EDrawEventValue.SequenceColor3, "Pre Standby");
            CelNames.Add(EDrawEventValue.SequenceCounterColor, "Sequence Counter");
            CelNames.Add(EDrawEventValue.SequenceCounterColor2, "Sequence Counter 2");
            CelNames.Add(EDrawEventValue.TriggerCtrPreE, "Emission");
            CelNames.Add(EDrawEventValue.TriggerOOS, "Out Of Service");
            CelNames.Add(EDrawEventValue.TriggerBtnSelect, "Button Select");
            CelNames.Add(EDrawEventValue.TriggerLocked, "Lockout");
            CelNames.Add(EDrawEventValue.TriggerBtnStart, "Button Start");
            CelNames.Add(EDrawEventValue.TraceError, "Transitions");
            CelNames.Add(EDrawEventValue.MeasurementError, "Measures");
            // DefaultEvent is labelled "Chars" through SIGNAL_CHARS.
            CelNames.Add(EDrawEventValue.DefaultEvent, SIGNAL_CHARS);
            CelNames.Add(EDrawEventValue.FlagBtnStartResetThd, "Button Start Flag");
            CelNames.Add(EDrawEventValue.FlagStm32WDCBitReset, "Watchdog Flag");
            CelNames.Add(EDrawEventValue.FlagBootUp, "Boot Up Flag");
            CelNames.Add(EDrawEventValue.FlagGRAgitation, "General Reset");
            CelNames.Add(EDrawEventValue.FlagGRAgitationOff, "No General Reset");
            CelNames.Add(EDrawEventValue.FlagIllegalWake, "Illegal Wake");
            CelNames.Add(EDrawEventValue.FlagTimePos1, "Time Position 1");
            CelNames.Add(EDrawEventValue.FlagTimePos2, "Time Position 2");
            CelNames.Add(EDrawEventValue.FlagTimePos3, "Time Position 3");
            CelNames.Add(EDrawEventValue.FlagTimePos4, "Time Position 4");
            CelNames.Add(EDrawEventValue.ValidityFlag, "Validity");
            CelNames.Add(EDrawEventValue.StatusFlag1, "Status Flag 1");
            CelNames.Add(EDrawEventValue.StatusFlag2, "Status Flag 2");
            CelNames.Add(EDrawEventValue.StatusFlag3, "Status Flag 3");
            CelNames.Add(EDrawEventValue.StatusFlag4, "Status Flag 4");
            CelNames.Add(EDrawEventValue.StatusFlag5, "Status Flag 5");
            // The slot labels do not follow the key names: UsedSlot is "First Slot" and ComSent is
            // "Second Slot". Only the label text changes the display; the keys stay as they are.
            CelNames.Add(EDrawEventValue.UsedSlot, "First Slot");
            CelNames.Add(EDrawEventValue.ComSent, "Second Slot");
            CelNames.Add(EDrawEventValue.ThirdSlot, "Third Slot");
            CelNames.Add(EDrawEventValue.FlagResultMerit, "Result Merit");
            CelNames.Add(EDrawEventValue.PpgMEasResult, "Measure Computation");
            CelNames.Add(EDrawEventValue.MarkerColor, "Markers");
            // ComputedParam shows "Vntc" and ApiEventColor shows "Capacity". Both are colored with
            // COLOR_STANDARD in the color table.
            CelNames.Add(EDrawEventValue.ComputedParam, "Vntc");
            CelNames.Add(EDrawEventValue.ApiEventColor, "Capacity");
            CelNames.Add(EDrawEventValue.FlagTPsens, "TP Sensor");
            CelNames.Add(EDrawEventValue.FlagSyncHiCounter, "Line Timeout");
            CelNames.Add(EDrawEventValue.SoftApp4, "Soft App 4");
            CelNames.Add(EDrawEventValue.EmuApp, "Emulator App");
            CelNames.Add(EDrawEventValue.MpCan2, "MP CAN 2");
            CelNames.Add(EDrawEventValue.MpCan3, "MP CAN 3");
            CelNames.Add(EDrawEventValue.MpCan3CTAG, "MP CAN 3 CTAG");
            CelNames.Add(EDrawEventValue.TxFromMp500Emulator, "Emulator Tx");
            CelNames.Add(EDrawEventValue.RxOnMp500Emulator, "Emulator Rx");

            // Returned without being stored, so the caller may add or remove entries freely.
            return CelNames;
        }
    }
}

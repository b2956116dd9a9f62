/*
 * Turns decoded MP500 log events of several enum kinds into a drawing key (EDrawEventValue), then
 * turns that key into a chart color or a signal name using two dictionaries passed to the
 * constructor. Each private ChooseColor overload is a switch from one event enum to a key, with a
 * fallback key for values it does not list. The public ChooseColorfromAvailables and
 * ChooseSignalNameFromColor overloads pass that key to CheckColorInDictionary or
 * CheckSignalInDictionary. A key missing from a table gives white or the "Unknown Signal" text
 * instead of an exception. The instance keeps the dictionary references it receives, so later
 * edits by the caller change the results of lookups.
 */
#region Using declarations

using System.Collections.Generic;
using System.Drawing;
using DecoderMPLogC.Enums;
using DecodersHandler;

#endregion

namespace MelleVel.Drawers.Mp500
{
    public class CEventDrawingSelector
    {
        #region Private Attributes

        /// <summary>
        /// Text returned by CheckSignalInDictionary when SignalNames has no entry for the key, so
        /// callers always get a string back.
        /// </summary>
        private const string UnknownSignalName = "Unknown Signal";

        #endregion

        #region Protected Attributes

        /// <summary>
        /// Key-to-legend-text table read by CheckSignalInDictionary; the protected setter lets a
        /// derived class swap it after construction.
        /// </summary>
        protected Dictionary<EDrawEventValue, string> SignalNames { get; set; }
        /// <summary>
        /// Key-to-color table read by CheckColorInDictionary; several event kinds map to the same
        /// key, and those events then share one entry here.
        /// </summary>
        protected Dictionary<EDrawEventValue, Color> ChartColors { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Colors come first and names second, the opposite of the property order above. Neither
        /// argument is checked, so a null dictionary is only noticed on the first lookup, when
        /// ContainsKey throws a NullReferenceException.
        /// </summary>
        public CEventDrawingSelector(Dictionary<EDrawEventValue, Color> chartColors, Dictionary<EDrawEventValue, string> signalNames)
        {
            SignalNames = signalNames;
            ChartColors = chartColors;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any exchange byte not listed keeps the initial SByXX. SByXX is also the key for
        /// IllegalByteCode and IllegalByteId, so an unlisted value draws and is named exactly like
        /// those two.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500ExchangeByteEvent exchangeByte)
        {
            var result = EDrawEventValue.SByXX;

            switch (exchangeByte)
            {
                case EMp500ExchangeByteEvent.InitStandbyReceived:
                case EMp500ExchangeByteEvent.Mp500Stm32ResetInStandby:
                case EMp500ExchangeByteEvent.Mp500Stm32ResetByte1:
                case EMp500ExchangeByteEvent.Mp500Stm32ResetByte2:
                    result = (EDrawEventValue.SByUsed);
                    break;
                case EMp500ExchangeByteEvent.NoWake:
                case EMp500ExchangeByteEvent.IllegalByteReceived:
                case EMp500ExchangeByteEvent.IllegalByteSent:
                case EMp500ExchangeByteEvent.NoWait:
                    result = (EDrawEventValue.SByNot);
                    break;
                case EMp500ExchangeByteEvent.IllegalByteCode:
                case EMp500ExchangeByteEvent.IllegalByteId:
                    result = (EDrawEventValue.SByXX);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sequence events fall into three groups: ordinary flows, MCA runs and pre-standby entry.
        /// Any other sequence event keeps DefaultSignalColor.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500SequenceEvent sequence)
        {
            var result = EDrawEventValue.DefaultSignalColor;

            switch (sequence)
            {
                case EMp500SequenceEvent.ExecQuickFlows:
                case EMp500SequenceEvent.ExecLongFlows:
                case EMp500SequenceEvent.FinishQuick:
                    result = EDrawEventValue.SequenceColor;
                    break;
                case EMp500SequenceEvent.ExecMCAQuick:
                case EMp500SequenceEvent.ExecMCALong:
                case EMp500SequenceEvent.ExecHeavyMCAQuick:
                case EMp500SequenceEvent.ExecHeavyMCALong:
                    result = (EDrawEventValue.SequenceColor2);
                    break;
                case EMp500SequenceEvent.EnterPreStandby:
                    result = (EDrawEventValue.SequenceColor3);
                    break;
            }
            return result;

        }

        /// <summary>
        /// Only the four triggers below get their own key; every other trigger value falls back to
        /// TriggerCtrPreE.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500TriggerEvent triggerEvent)
        {
            EDrawEventValue result = EDrawEventValue.TriggerCtrPreE;

            switch (triggerEvent)
            {
                case EMp500TriggerEvent.OutOfService:
                    result = EDrawEventValue.TriggerOOS;
                    break;
                case EMp500TriggerEvent.BtnSelect:
                    result = EDrawEventValue.TriggerBtnSelect;
                    break;
                case EMp500TriggerEvent.LockoutActive:
                    result = EDrawEventValue.TriggerLocked;
                    break;
                case EMp500TriggerEvent.BtnStart:
                    result = EDrawEventValue.TriggerBtnStart;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Both edges of each flag (On/Off, Set/Cleared) and both standby directions (Enter/Exit)
        /// map to one key, so the two transitions of a signal share a color and a legend name.
        /// Values not listed give TraceError.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500TransitionEvent traceType)
        {
            var result = EDrawEventValue.TraceError;
            switch (traceType)
            {
                case EMp500TransitionEvent.BtnStartPressedOnStandbyExit:
                case EMp500TransitionEvent.BtnStartPressedOnStandbyEnter:
                    result = EDrawEventValue.FlagBtnStartResetThd;
                    break;
                case EMp500TransitionEvent.Stm32WDCBitSetOnStandbyExit:
                case EMp500TransitionEvent.Stm32WDCBitSetOnStandbyEnter:
                    result = EDrawEventValue.FlagStm32WDCBitReset;
                    break;
                case EMp500TransitionEvent.IgnitionOffOnStandbyExit:
                case EMp500TransitionEvent.IgnitionOffOnStandbyEnter:
                    result = EDrawEventValue.FlagBootUp;
                    break;
                case EMp500TransitionEvent.NoWakePressedOnStandbyExitGeneralReset:
                case EMp500TransitionEvent.IllegalWakeOnStandbyExitGeneralReset:
                case EMp500TransitionEvent.NoWakePressOnStandbyEnterGeneralReset:
                case EMp500TransitionEvent.IllegalWakeOnStandbyEnterGeneralReset:
                    result = EDrawEventValue.FlagGRAgitation;
                    break;
                case EMp500TransitionEvent.NoWakePressedOnStandbyExitNoGeneralReset:
                case EMp500TransitionEvent.IllegalWakeOnStandbyExitNoGeneralReset:
                case EMp500TransitionEvent.NoWakePressOnStandbyEnterNoGeneralReset:
                case EMp500TransitionEvent.IllegalWakeOnStandbyEnterNoGeneralReset:
                    result = EDrawEventValue.FlagGRAgitationOff;
                    break;
                case EMp500TransitionEvent.IllegalByteReceivedOnStandbyEnter:
                case EMp500TransitionEvent.IllegalByteReceivedOnStandbyExit:
                case EMp500TransitionEvent.ContinuousIllegalByteReceivedOnStandbyExit:
                case EMp500TransitionEvent.ContinuousIllegalByteReceivedOnStandbyEnter:
                    result = EDrawEventValue.FlagIllegalWake;
                    break;
                case EMp500TransitionEvent.TimePos1On:
                case EMp500TransitionEvent.TimePos1Off:
                    result = EDrawEventValue.FlagTimePos1;
                    break;
                case EMp500TransitionEvent.TimePos2On:
                case EMp500TransitionEvent.TimePos2Off:
                    result = EDrawEventValue.FlagTimePos2;
                    break;
                case EMp500TransitionEvent.TimePos3On:
                case EMp500TransitionEvent.TimePos3Off:
                    result = EDrawEventValue.FlagTimePos3;
                    break;
                case EMp500TransitionEvent.TimePos4On:
                case EMp500TransitionEvent.TimePos4Off:
                    result = EDrawEventValue.FlagTimePos4;
                    break;
                case EMp500TransitionEvent.ValidityFlagSet:
                case EMp500TransitionEvent.ValidityFlagCleared:
                    result = EDrawEventValue.ValidityFlag;
                    break;
                case EMp500TransitionEvent.StatusFlag1Set:
                case EMp500TransitionEvent.StatusFlag1Cleared:
                    result = EDrawEventValue.StatusFlag1;
                    break;
                case EMp500TransitionEvent.StatusFlag2Set:
                case EMp500TransitionEvent.StatusFlag2Cleared:
                    result = EDrawEventValue.StatusFlag2;
                    break;
                case EMp500TransitionEvent.StatusFlag3Set:
                case EMp500TransitionEvent.StatusFlag3Cleared:
                    result = EDrawEventValue.StatusFlag3;
                    break;
                case EMp500TransitionEvent.StatusFlag4Set:
                case EMp500TransitionEvent.StatusFlag4Cleared:
                    result = EDrawEventValue.StatusFlag4;
                    break;
                case EMp500TransitionEvent.StatusFlag5Set:
                case EMp500TransitionEvent.StatusFlag5Cleared:
                    result = EDrawEventValue.StatusFlag5;
                    break;
                case EMp500TransitionEvent.SlotFlagSet:
                case EMp500TransitionEvent.SlotFlagCleared:
                    result = EDrawEventValue.UsedSlot;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Several trace types borrow keys that other event kinds also use. For example, U16Vbat
        /// gives TriggerOOS, so its color and name match the OutOfService trigger. U8TimeOutSI
        /// gives FlagTPsens, the same key as the Vmax motion events. U8SteadyStateCounter names
        /// TraceError explicitly, the same key as the fallback for unlisted types.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500TraceEventType traceType)
        {

            var result = EDrawEventValue.TraceError;
            switch (traceType)
            {
                case EMp500TraceEventType.SequenceCounterMCA:
                    result = EDrawEventValue.SequenceCounterColor;
                    break;
                case EMp500TraceEventType.SequenceCounterMCA2:
                    result = EDrawEventValue.SequenceCounterColor2;
                    break;
                case EMp500TraceEventType.U16SOA:
                    result = EDrawEventValue.DefaultSignalColor;
                    break;
                case EMp500TraceEventType.U8Utsens:
                    result = EDrawEventValue.SByXX;
                    break;
                case EMp500TraceEventType.U16Vntc:
                    result = EDrawEventValue.ComputedParam;
                    break;
                case EMp500TraceEventType.U8Capacity:
                    result = EDrawEventValue.ApiEventColor;
                    break;
                case EMp500TraceEventType.U16Vbat:
                    result = EDrawEventValue.TriggerOOS;
                    break;
                case EMp500TraceEventType.U8TimeOutSI:
                case EMp500TraceEventType.U8SchedulerId:
                    result = EDrawEventValue.FlagTPsens;
                    break;
                case EMp500TraceEventType.U8LineTimeoutSI:
                    result = EDrawEventValue.FlagSyncHiCounter;
                    break;
                case EMp500TraceEventType.U8SteadyStateCounter:
                    result = EDrawEventValue.TraceError;
                    break;
                case EMp500TraceEventType.StepCounter:
                    result = EDrawEventValue.DefaultSignalColor2;
                    break;
            }

            return result;
        }

        /// <summary>
        /// The origin only matters for MpCan3: a MpCan3CTAG origin gives the MpCan3CTAG key and any
        /// other origin gives MpCan3. The other technologies ignore origin, and unlisted
        /// technologies give SByXX.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500TechnologyType technology, EMp500FrameOrigin origin)
        {
            EDrawEventValue result;
            switch (technology)
            {
                case EMp500TechnologyType.SoftApp4:
                    result = EDrawEventValue.SoftApp4;
                    break;
                case EMp500TechnologyType.EmuApp:
                    result = EDrawEventValue.EmuApp;
                    break;
                case EMp500TechnologyType.MpCan2:
                    result = EDrawEventValue.MpCan2;
                    break;
                case EMp500TechnologyType.MpCan3:
                    result = origin == EMp500FrameOrigin.MpCan3CTAG ? EDrawEventValue.MpCan3CTAG : EDrawEventValue.MpCan3;
                    break;
                default:
                    result = EDrawEventValue.SByXX;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Each Tx/Rx pair for MPS3G, MPS2G and the app shares one key, while emulator transmit and
        /// receive get separate keys. MP500SourceComponentMCAN gives MpCan3, the same key as
        /// technology MpCan3 with a non-CTAG origin. Any other origin gives SByXX.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500FrameOrigin origin)
        {
            switch (origin)
            {
                case EMp500FrameOrigin.TxFromMPS3G:
                case EMp500FrameOrigin.RxOnMPS3G:
                    return EDrawEventValue.SByUsed;
                case EMp500FrameOrigin.TxFromMPS2G:
                case EMp500FrameOrigin.RxOnMPS2G:
                    return EDrawEventValue.SByNot;
                case EMp500FrameOrigin.TxFromApp:
                case EMp500FrameOrigin.RxOnApp:
                    return EDrawEventValue.EmuApp;
                case EMp500FrameOrigin.TxFromMp500Emulator:
                    return EDrawEventValue.TxFromMp500Emulator;
                case EMp500FrameOrigin.RxOnMp500Emulator:
                    return EDrawEventValue.RxOnMp500Emulator;
                case EMp500FrameOrigin.MpCan3CTAG:
                    return EDrawEventValue.MpCan3CTAG;
                case EMp500FrameOrigin.MP500SourceComponentMCAN:
                    return EDrawEventValue.MpCan3;
                default:
                    return EDrawEventValue.SByXX;
            }
        }

        /// <summary>
        /// The frame type is ignored, so every frame event resolves to DefaultEvent and therefore
        /// to a single legend name.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500FrameEventType frameType)
        {
            return EDrawEventValue.DefaultEvent;
        }

        /// <summary>
        /// Paired outcomes share a key, e.g. ValidMeasurement and InValidMeasurement both give
        /// ValidityFlag. The marker slots 1–3 reuse UsedSlot, ComSent and ThirdSlot. Any unlisted
        /// event gives MeasurementError.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500MeasurementEvent measurementEvent)
        {
            switch (measurementEvent)
            {
                case EMp500MeasurementEvent.ValidMeasurement:
                case EMp500MeasurementEvent.InValidMeasurement:
                    return EDrawEventValue.ValidityFlag;
                case EMp500MeasurementEvent.StableMeasurement:
                case EMp500MeasurementEvent.IntermediateMeasurement:
                    return EDrawEventValue.FlagResultMerit;
                case EMp500MeasurementEvent.DefaultMeasurementComputation:
                case EMp500MeasurementEvent.NonDefaultMeasurementComputation:
                    return EDrawEventValue.PpgMEasResult;
                case EMp500MeasurementEvent.NoMinusMeasurementsMarked:
                case EMp500MeasurementEvent.NoSamples2Iccmax:
                    return EDrawEventValue.MarkerColor;
                case EMp500MeasurementEvent.MinMeasurement1Marked:
                case EMp500MeasurementEvent.MinMaxMeasurement1Marked:
                    return EDrawEventValue.UsedSlot;
                case EMp500MeasurementEvent.MinMeasurement2Marked:
                case EMp500MeasurementEvent.MinMaxMeasurement2Marked:
                    return EDrawEventValue.ComSent;
                case EMp500MeasurementEvent.MinMeasurement3Marked:
                case EMp500MeasurementEvent.MinMaxMeasurement3Marked:
                    return EDrawEventValue.ThirdSlot;
                default:
                    return EDrawEventValue.MeasurementError;
            }
        }

        /// <summary>
        /// Both motion states give FlagTPsens; every other Vmax event gives MeasurementError.
        /// </summary>
        private EDrawEventValue ChooseColor(EMp500VmaxMeasurementEvent measurementEvent)
        {
            switch (measurementEvent)
            {
                case EMp500VmaxMeasurementEvent.VmaxMeasurementDetectedMotionOn:
                case EMp500VmaxMeasurementEvent.VmaxMeasurementDetectedMotionOff:
                    return EDrawEventValue.FlagTPsens;
                default:
                    return EDrawEventValue.MeasurementError;
            }
        }

        // Routine that returns the name of the signal of the colors of the previous method
        public string ChooseSignalNameFromColor(EDrawEventValue color)
        {
            // Accepts a key directly instead of an event, so callers that already hold a key can
            // get its name. The measurement overloads further down reach CheckSignalInDictionary
            // through this method.
            return CheckSignalInDictionary(color);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sequence events have a color lookup here but no matching name lookup among these
        /// overloads.
        /// </summary>
        public Color ChooseColorfromAvailables(EMp500SequenceEvent sequence)
        {
            return CheckColorInDictionary(ChooseColor(sequence));
        }

        public Color ChooseColorfromAvailables(EMp500TransitionEvent transition)
        {
            // On/Off transitions of one flag share a key, so both return the same color.
            return CheckColorInDictionary(ChooseColor(transition));
        }

        public Color ChooseColorfromAvailables(EMp500TraceEventType traceType)
        {
            // Unlisted trace types resolve through TraceError, so they draw in whatever color that
            // key has in ChartColors.
            return CheckColorInDictionary(ChooseColor(traceType));
        }

        #endregion

        #region MeasurementsAndTriggers

        /// <summary>
        /// A key missing from ChartColors gives Color.White, not an exception; the ContainsKey
        /// check followed by the indexer means two dictionary lookups for a hit.
        /// </summary>
        private Color CheckColorInDictionary(EDrawEventValue colorKey)
        {
            if (ChartColors.ContainsKey(colorKey))
            {
                return ChartColors[colorKey];
            }

            return Color.White;
        }

        /// <summary>
        /// Same pattern as CheckColorInDictionary, but with SignalNames and UnknownSignalName as
        /// the fallback.
        /// </summary>
        private string CheckSignalInDictionary(EDrawEventValue colorKey)
        {
            if (SignalNames.ContainsKey(colorKey))
            {
                return SignalNames[colorKey];
            }

            return UnknownSignalName;
        }

        public string ChooseSignalNameFromColor(EMp500TraceEventType traceType)
        {
            // Gives the same name the color overload of this trace type would pair with, because
            // both go through the same ChooseColor key.
            return CheckSignalInDictionary(ChooseColor(traceType));
        }

        public string ChooseSignalNameFromColor(EMp500TransitionEvent traceType)
        {
            // Set and Cleared transitions of a flag return the same name, since they share one
            // key.
            return CheckSignalInDictionary(ChooseColor(traceType));
        }

        public string ChooseSignalNameFromColor(EMp500TriggerEvent triggerEvent)
        {
            // Triggers outside the four mapped ones all return the name stored for TriggerCtrPreE.
            return CheckSignalInDictionary(ChooseColor(triggerEvent));
        }

        public Color ChooseColorfromAvailables(EMp500TriggerEvent triggerEvent)
        {
            // Same key as the name lookup above, so a trigger's color and legend entry stay
            // paired.
            return CheckColorInDictionary(ChooseColor(triggerEvent));
        }

        public Color ChooseColorfromAvailables(EMp500ExchangeByteEvent exchangeByte)
        {
            // Unlisted exchange bytes return the SByXX color, the same color as IllegalByteCode
            // and IllegalByteId.
            return CheckColorInDictionary(ChooseColor(exchangeByte));
        }

        public string ChooseSignalNameFromColor(EMp500ExchangeByteEvent exchangeByte)
        {
            // Uses the same key as the exchange-byte color lookup above, so color and name stay
            // aligned.
            return CheckSignalInDictionary(ChooseColor(exchangeByte));
        }

        public string ChooseSignalNameFromColor(EMp500TechnologyType technology, EMp500FrameOrigin origin)
        {
            // Name lookup for a technology plus origin pair; for MpCan3 the origin decides between
            // the MpCan3CTAG and MpCan3 entries.
            return CheckSignalInDictionary(ChooseColor(technology, origin));
        }
        /// <summary>
        /// Color lookup by origin alone. MP500SourceComponentMCAN returns the MpCan3 color.
        /// </summary>
        public Color ChooseColorfromAvailables(EMp500FrameOrigin origin)
        {
            return CheckColorInDictionary(ChooseColor(origin));
        }

        public string ChooseSignalNameFromColor(EMp500FrameEventType frameType)
        {
            // Returns the DefaultEvent name for every frame type, or UnknownSignalName if
            // SignalNames lacks that key.
            return CheckSignalInDictionary(ChooseColor(frameType));
        }



        // Measurement events
        public Color ChooseColorfromAvailables(EMp500VmaxMeasurementEvent measurementEvent)
        {
            // Passes the key through the public EDrawEventValue overload rather than calling
            // CheckColorInDictionary directly; the result is the same.
            return ChooseColorfromAvailables(ChooseColor(measurementEvent));
        }

        // Measurement events
        public Color ChooseColorfromAvailables(EMp500MeasurementEvent measurementEvent)
        {
            // Unlisted measurement events return the MeasurementError color.
            return ChooseColorfromAvailables(ChooseColor(measurementEvent));
        }

        /// <summary>
        /// Lets a caller that already holds a drawing key get its color, with the same white
        /// fallback.
        /// </summary>
        public Color ChooseColorfromAvailables(EDrawEventValue drawEventValue)
        {
            return CheckColorInDictionary(drawEventValue);
        }

        public string ChooseSignalNameFromColor(EMp500MeasurementEvent measurementEvent)
        {
            // Resolves the name through the EDrawEventValue overload, so it returns the same text
            // that the matching color lookup's key maps to in SignalNames.
            return ChooseSignalNameFromColor(ChooseColor(measurementEvent));
        }

        public string ChooseSignalNameFromColor(EMp500VmaxMeasurementEvent measurementEvent)
        {
            // Both Vmax motion events share FlagTPsens, so they return one name, the same one used
            // by the U8TimeOutSI and U8SchedulerId traces.
            return ChooseSignalNameFromColor(ChooseColor(measurementEvent));
        }

        #endregion

    }
}

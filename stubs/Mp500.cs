// Stand-in for the MP500 part of the maker's DecoderMPLogC library (event kinds, events, header,
// and the device's unit formulas), which can't be had. Only the members that MelleVel uses.
using System;
using DecodeUtils.Enums;
using DecodeUtils.Events;
using DecoderMPLogC.Enums;

namespace DecoderMPLogC.Enums
{
	public enum EMp500TransitionEvent
	{
		FcDetected, FcDetectedExt, FsDetectedExt, PhaseStart, ModUntervDetectedExt, FcNotDetected, FieldOn,
		FieldOff, FcNotDetectedExt, FieldOnExt, FieldOffExt, FsDetected, ModUntervDetected, ModOtherDetected,
		ModOtherDetectedExt, ModPcdDetected, ModPcdDetectedExt, ModTransmitterDetected, ModTransmitterDetectedExt,
		PhaseEnd, IncidentWave, ReflectedWave, C4Detected, C4Error, Wpc_Stop, Wpc_CycleError, Wpc_Start,
		Wpc_PhaseError, Wpc_FrequencyStop, Wpc_FrequencyError, C1Detected, C1Error, C2Detected, C2Error,
		C7Detected, C7Error, S1Changed, S1Error, S2Changed, S2Error, BtnStartPressedOnStandbyExit,
		BtnStartPressedOnStandbyEnter, Stm32WDCBitSetOnStandbyExit, Stm32WDCBitSetOnStandbyEnter,
		IgnitionOffOnStandbyExit, IgnitionOffOnStandbyEnter, NoWakePressedOnStandbyExitGeneralReset,
		IllegalWakeOnStandbyExitGeneralReset, NoWakePressOnStandbyEnterGeneralReset,
		IllegalWakeOnStandbyEnterGeneralReset, NoWakePressedOnStandbyExitNoGeneralReset,
		IllegalWakeOnStandbyExitNoGeneralReset, NoWakePressOnStandbyEnterNoGeneralReset,
		IllegalWakeOnStandbyEnterNoGeneralReset, IllegalByteReceivedOnStandbyEnter,
		IllegalByteReceivedOnStandbyExit, ContinuousIllegalByteReceivedOnStandbyExit,
		ContinuousIllegalByteReceivedOnStandbyEnter, TimePos1On, TimePos1Off, TimePos2On, TimePos2Off, TimePos3On,
		TimePos3Off, TimePos4On, TimePos4Off, ValidityFlagSet, ValidityFlagCleared, StatusFlag1Set,
		StatusFlag1Cleared, StatusFlag2Set, StatusFlag2Cleared, StatusFlag3Set, StatusFlag3Cleared, StatusFlag4Set,
		StatusFlag4Cleared, StatusFlag5Set, StatusFlag5Cleared, SlotFlagSet, SlotFlagCleared
	}

	public enum EMp500ExchangeByteEvent
	{
		InitStandbyReceived, Mp500Stm32ResetInStandby, Mp500Stm32ResetByte1, Mp500Stm32ResetByte2, NoWake,
		IllegalByteReceived, IllegalByteSent, NoWait, IllegalByteCode, IllegalByteId
	}

	public enum EMp500SequenceEvent
	{
		Error, ExecQuickFlows, ExecLongFlows, FinishQuick, ExecMCAQuick, ExecMCALong, ExecHeavyMCAQuick,
		ExecHeavyMCALong, EnterPreStandby
	}

	public enum EMp500TriggerEvent
	{
		Emission, EmissionEnd, MeasureStart, WfEmission, WfReception, OutOfService, BtnSelect, LockoutActive,
		BtnStart
	}

	public enum EMp500TraceEventType
	{
		TransitionEvent, GenerationEvent, EmissionEnd, MeasureStart, WfEmissionStart, WfReceptionStart,
		TransmissionEvent, SequenceEvent, TriggerEvent, ExchangeByteEvent, FrameEvent, Measurement,
		VmaxMeasurement, SequenceCounterMCA, SequenceCounterMCA2, U16SOA, U8Utsens, U16Vntc, U8Capacity, U16Vbat,
		U8TimeOutSI, U8SchedulerId, U8LineTimeoutSI, U8SteadyStateCounter, StepCounter
	}

	public enum EMp500TechnologyType
	{
		Iso14443_B3Layer, SoftApp4, EmuApp, MpCan2, MpCan3
	}

	public enum EMp500FrameOrigin
	{
		MpCan3CTAG, TxFromMPS3G, RxOnMPS3G, TxFromMPS2G, RxOnMPS2G, TxFromApp, RxOnApp, TxFromMp500Emulator,
		RxOnMp500Emulator, MP500SourceComponentMCAN
	}

	public enum EMp500FrameEventType
	{
		SxEnabled, SxDisabled
	}

	public enum EMp500MeasurementEvent
	{
		MeanCurrent, Vin, Vrms, FcError, Frequency, Phase, ValidMeasurement, InValidMeasurement, StableMeasurement,
		IntermediateMeasurement, DefaultMeasurementComputation, NonDefaultMeasurementComputation,
		NoMinusMeasurementsMarked, NoSamples2Iccmax, MinMeasurement1Marked, MinMaxMeasurement1Marked,
		MinMeasurement2Marked, MinMaxMeasurement2Marked, MinMeasurement3Marked, MinMaxMeasurement3Marked
	}

	public enum EMp500VmaxMeasurementEvent
	{
		MaxVrms, VmaxMeasurementDetectedMotionOn, VmaxMeasurementDetectedMotionOff
	}

	/// <summary>The first state of a transition, Falling, is drawn high.</summary>
	public enum EMp500TransitionState
	{
		Rising, Falling
	}

	/// <summary>The values are the drawn trigger levels.</summary>
	public enum EMp500TriggerState
	{
		Off = 0,
		On = 1,
		Reserved = 2
	}

	public enum EBurstRfRange
	{
		X1, X10
	}
}

namespace DecoderMPLogC.Business.Events.Mp500
{
	public class CMp500LogEvent : CEventBase
	{
		public CMp500LogEvent() { }

		public CMp500LogEvent(EMp500TraceEventType eventType)
		{
			LogEventType.Mp500EventType = eventType;
		}

		public CLogEventType LogEventType { get; } = new CLogEventType();

		/// <summary>Tells whether this event is of the given kind.</summary>
		public bool Equals(EMp500TraceEventType eventType)
		{
			return LogEventType.Mp500EventType == eventType;
		}
	}
}

namespace DecoderMPLogC.Business.Events.Mp500.Contactless
{
	public class Mp500TransitionEvent : CMp500LogEvent
	{
		public Mp500TransitionEvent() : base(EMp500TraceEventType.TransitionEvent) { }

		public EMp500TransitionEvent TransitionType { get; set; }
		public EMp500TransitionState TransitionState { get; set; }
	}

	public class Mp500SequenceEvent : CMp500LogEvent
	{
		public Mp500SequenceEvent() : base(EMp500TraceEventType.SequenceEvent) { }

		public EMp500SequenceEvent SequenceType { get; set; }
	}

	public class Mp500TriggerEvent : CMp500LogEvent
	{
		public Mp500TriggerEvent() : base(EMp500TraceEventType.TriggerEvent) { }

		public EMp500TriggerEvent TriggerType { get; set; }
		public EMp500TriggerState TriggerState { get; set; }
	}

	public class Mp500ExchangeByteEvent : CMp500LogEvent
	{
		public Mp500ExchangeByteEvent() : base(EMp500TraceEventType.ExchangeByteEvent) { }

		public EMp500FrameOrigin FrameOrigin { get; set; }
		public EMp500TechnologyType TechnologyType { get; set; }
		public EProtocol EventProtocol { get; set; }
	}

	public class Mp500FrameEvent : CMp500LogEvent
	{
		public Mp500FrameEvent() : base(EMp500TraceEventType.FrameEvent) { }

		public EMp500TechnologyType TechnologyType { get; set; }
		public EMp500FrameOrigin FrameOrigin { get; set; }
		public EMp500FrameEventType FrameType { get; set; }
	}

	public class Mp500MeasurementEvent : CMp500LogEvent
	{
		public Mp500MeasurementEvent() : base(EMp500TraceEventType.Measurement) { }

		public bool ContainsCompleteMeasure { get; set; }
		public EMp500MeasurementEvent MeasurementType { get; set; }
		/// <summary>Raw device count; CFormulas turns it into a unit.</summary>
		public double MeasuredValue { get; set; }
	}

	public class Mp500VmaxMeasurementEvent : CMp500LogEvent
	{
		public Mp500VmaxMeasurementEvent() : base(EMp500TraceEventType.VmaxMeasurement) { }

		public bool ContainsCompleteMeasure { get; set; }
		public EMp500VmaxMeasurementEvent MeasurementType { get; set; }
		public double MeasuredValue { get; set; }
	}

	/// <summary>One RF burst sample; its value is in ValueNode.</summary>
	public class BurstRfEvent : CEventBase
	{
		public EBurstRfRange Range { get; set; }
	}
}

namespace DecoderMPLogC.Business.Mp500
{
	[Serializable]
	public class CMp500HeaderContactLess : CHeaderContactLess
	{
		public string MachineIdentifier { get; set; } = "";
		public bool IsMp007Trace { get; set; }
	}
}

namespace DecoderMPLogC.Tools
{
	/// <summary>
	/// Plain stand-in for the device's unit formulas, which can't be known: raw counts are taken
	/// to be in the base unit (Hz, tenths, mV, nA) and are only scaled.
	/// </summary>
	public static class CFormulas
	{
		public static double ConvertsFrequencyMeasureTo_kHz(decimal value) { return (double)value / 1e3; }
		public static double ConvertsFrequencyMeasureTo_MHz(decimal value) { return (double)value / 1e6; }
		public static double ConvertsDutyCycleMeasureTo_tenthPercent(decimal value) { return (double)value / 10; }
		public static double ConvertsPhaseMeasureTo_tenthdegre(decimal value) { return (double)value / 10; }
		public static double ConvertsVoltageMeasureTo_etu(decimal value) { return (double)value; }
		public static double ConvertsVoltageMeasureTo_mV(decimal value) { return (double)value; }
		public static double ConvertsCurrentMeasureTo_nA(decimal value) { return (double)value; }
	}
}

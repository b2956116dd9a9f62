// Stand-in for the MP300 log events of the maker's DecoderMPLogC library, which can't be had.
// Only the members that MelleVel uses. Names that the contact path and the "007" path use for
// the same thing share a value.
using DecodeUtils.Enums;
using DecodeUtils.Events;
using DecoderMPLogC.Business.Events.Mp300.Contactless;
using EType = DecoderMPLogC.CMPLogType.EMPLogEventType;

namespace DecoderMPLogC.Business.Events.Mp300
{
	public class CMp300LogEvent : CMPLogEvent
	{
		public CMp300LogEvent(EType eventType)
		{
			LogEventType.Mp300EventType = eventType;
		}

		public CLogEventType LogEventType { get; } = new CLogEventType();
		public double Duration { get; set; }

		public override CEventType EventType
		{
			get { return new CEventType { EventType = CMPLogType.GetEventTypeLabel(LogEventType.Mp300EventType) }; }
		}
	}
}

namespace DecoderMPLogC.Business.Events.Mp300.Contact
{
	public class CMpSignalStateChangedEvent : CMp300LogEvent
	{
		/// <summary>Contacts; the value is the contact's slot in InitialStateOfPins.</summary>
		public enum EContacts : byte
		{
			C1, C2, C3, C4, Clk, C6, C7, C8, C9, C16, C17, C18, C19, Trc, Lft, Aux,
			IsoVccChanged = C1,
			IsoRstChanged = C2,
			C7816Changed = C3,
			IsoInChanged = C4,
			SwpClfChanged = C6,
			IoChanged = C7,
			IsoIoChanged = C8,
			SwpUiccChanged = C9,
			RstlClfChanged = C16,
			RstlUiccChanged = C17,
			SIO_Changed = C18,
			VioModeChanged = C19,
			VioModeByMux = Trc,
			V33Changed = Lft,
			AuxiliaryChange = Aux
		}

		public enum EEdgeStatusEvent { Fall, Both, Stable = Fall }
		public enum EEdge { Falling, Rising, Low = Falling, High = Rising }

		private static readonly string[] ContactNames = { "C1", "C2", "C3", "C4", "CLK", "C6", "C7", "C8", "C9", "C16", "C17", "C18", "C19", "TRC", "LFT", "AUX" };

		public CMpSignalStateChangedEvent() : base(EType.Signal_State_Change_Event) { }

		public EContacts Contact { get; set; }
		public EEdgeStatusEvent EdgeStatus { get; set; }
		public EEdge Edge { get; set; }

		/// <summary>Chart name of a contact's trace.</summary>
		public static string GetSignalContactsName(EContacts contact, bool uiccFiltering)
		{
			return ContactNames[(int)contact];
		}

		public static EContacts GetSignalByName(string name)
		{
			return (EContacts)System.Array.IndexOf(ContactNames, name);
		}
	}

	public class CMpAuxiliarySignalsChangedContactEvent : CMp300LogEvent
	{
		public enum EEventAuxiliarySignals
		{
			None, NewFrequency, RSTLEnable, RSTROutEnable, RSTL_OUT_STATE,
			ImuOutReset = None,
			ImuInReset = NewFrequency,
			Swp = RSTLEnable,
			Swp2 = RSTROutEnable,
			ClfWcoloc = RSTL_OUT_STATE
		}

		public enum EEdgeStatusEvent { Fall, Rise, Falling = Fall }

		public CMpAuxiliarySignalsChangedContactEvent() : base(EType.Auxiliary_Signals_Changed_Event) { }

		public EEventAuxiliarySignals Event { get; set; }
		public EEdgeStatusEvent EdgeStatus { get; set; }

		public static string GetAuxSignalEventName(EEventAuxiliarySignals auxSignal)
		{
			return auxSignal.ToString();
		}
	}

	public class CMpCharacterEvent : CMp300LogEvent
	{
		public enum EType { Slave, Master }

		public CMpCharacterEvent() : base(CMPLogType.EMPLogEventType.Character_Event) { }

		public EProtocol Protocol { get; set; }
		public byte Char { get; set; }
		public ESender Sender { get; set; }
		public EType Type { get; set; }
	}

	public class CMpStartBiteEvent : CMp300LogEvent
	{
		public CMpStartBiteEvent() : base(EType.Character_StartBit_Event) { }

		public EProtocol Protocol { get; set; }
		public ESender Sender { get; set; }
		public bool IsSequence { get; set; }
		public CMpSequenceEvent.ESequenceType SequenceType { get; set; }
		public bool IsHCR { get; set; }
	}

	public class CMpCharacterErrorEvent : CMp300LogEvent
	{
		public enum ECharacterErrorType
		{
			Parity, AbortReceived, ErrorSignal, BadCRCATR, BadCRCPTSresp, NACK, BadCtrlFlag,
			ParityAtr = AbortReceived,
			CrcA = BadCRCATR,
			CrcB = BadCRCPTSresp,
			Nack = NACK,
			Unknown = BadCtrlFlag
		}

		public CMpCharacterErrorEvent() : base(EType.Character_Error_Event) { }

		public ECharacterErrorType Error { get; set; }
	}

	public class CMpOtherEventsEvent : CMp300LogEvent
	{
		public enum EOtherEvents
		{
			SOF_SWP_CLF, SOF_SWP_UICC, EOF_SWP_CLF, EOF_SWP_UICC, CLF_EXTEND_S1, UICC_EXTEND_S2,
			SYNCHRO, EOP, I2C_START, I2C_STOP, CHBF, RHBF, CBF, RBF, CSOF, ROSOF, COEOF, ROEOF,
			ASucess, MSucess,
			Sofs1 = SOF_SWP_CLF,
			Sofs2 = SOF_SWP_UICC,
			Eofs1 = EOF_SWP_CLF,
			Eofs2 = EOF_SWP_UICC,
			StuffingHost = CLF_EXTEND_S1,
			StuffingTerminal = UICC_EXTEND_S2
		}

		public CMpOtherEventsEvent() : base(EType.Other_Event) { }

		public EOtherEvents Event { get; set; }
	}

	public class CMpColisionEvent : CMp300LogEvent
	{
		public enum EColisionStatus { Static, Dynamic, Start = Static, End = Dynamic }

		public CMpColisionEvent() : base(EType.Collision_Event) { }

		public EColisionStatus StatusDetect { get; set; }
	}

	public class CMpEtuChangeEvent : CMp300LogEvent
	{
		public CMpEtuChangeEvent() : base(EType.ETU_Changed_Event) { }

		public bool isDclb { get; set; }
		/// <summary>Data rate code: 0 for 106 kbit/s, doubling with each step.</summary>
		public int ChangedEtu { get; set; }

		public static string GetDclbBaudrate(int changedEtu)
		{
			return (106 << changedEtu) + " kbit/s";
		}
	}

	public class CMpEtuValueEvent : CMp300LogEvent
	{
		public enum EChangedBit { Etu, NoChanged = Etu }

		public CMpEtuValueEvent() : base(EType.ETU_Value_Event) { }

		public EChangedBit ChangedBit { get; set; }
		public double EtuValue { get; set; }
	}

	public class CMpVccClassEvent : CMp300LogEvent
	{
		public enum EVccClass { A, B, C }

		public CMpVccClassEvent() : base(EType.MpVccClass) { }

		public EVccClass VccClass { get; set; }

		public static string GetVccClassName(EVccClass vccClass)
		{
			return "Class " + vccClass;
		}
	}

	public class CMpClockEvent : CMp300LogEvent
	{
		public enum EClockEvent
		{
			LockDown, LockDownStop, LockUp, LockUpStop, LostFiling, ParityError,
			Off = LockDown,
			IdentifiedClf = LockDownStop,
			IdentifiedUicc = LockUp,
			StartClock = LockUpStop,
			StopClock = LostFiling,
			MsgStopClock = ParityError,
			ClockStart = LockUp,
			ClockStop = LockUpStop
		}

		public CMpClockEvent() : base(EType.Clock_Mesure_Event) { }

		public EClockEvent ClockEvent { get; set; }
		/// <summary>Clock frequency in Hz.</summary>
		public double Frequency { get; set; }
	}

	/// <summary>One fragment of a spy measure; the low nibble says which.</summary>
	public class CMpIccMeasurementEvent : CMp300LogEvent
	{
		public CMpIccMeasurementEvent() : base(EType.Actual_Current_Event) { }

		public int Value { get; set; }
	}

	public class CMpIccMaxMeasurementEvent : CMp300LogEvent
	{
		public CMpIccMaxMeasurementEvent() : base(EType.Icc_Max_Mesurement_Event) { }

		public int Value { get; set; }
	}
}

namespace DecoderMPLogC.Business.Events.Mp300.Contactless
{
	/// <summary>Two-state events: OFF is 0 and ON is 1, as drawn.</summary>
	public class CMpFcDetectEvent : CMp300LogEvent
	{
		public enum EFcDetectStatus { OFF, ON }

		public CMpFcDetectEvent() : base(EType.FC_DETECT_STATUS) { }

		public EFcDetectStatus StatusDetect { get; set; }

		public static string GetFcDetectStatusName(EFcDetectStatus status)
		{
			return status.ToString();
		}
	}

	public class CMpFcDetectExtEvent : CMp300LogEvent
	{
		public enum EFcDetectExtStatus { OFF, ON }

		public CMpFcDetectExtEvent() : base(EType.FC_DETECT_EXT_STATUS) { }

		public EFcDetectExtStatus StatusDetect { get; set; }

		public static string GetFcDetectExtStatusName(EFcDetectExtStatus status)
		{
			return status.ToString();
		}
	}

	public class CMpFsDetectEvent : CMp300LogEvent
	{
		public enum EFsDetectStatus { OFF, ON }

		public CMpFsDetectEvent() : base(EType.FS_DETECT_STATUS) { }

		public EFsDetectStatus StatusDetect { get; set; }

		public static string GetFsDetectName(EFsDetectStatus status)
		{
			return status.ToString();
		}
	}

	public class CMpTriggerInEvent : CMp300LogEvent
	{
		public enum ETriggerInEventField { OFF, ON }

		public CMpTriggerInEvent() : base(EType.TRIGGER_IN) { }

		public ETriggerInEventField StatusDetect { get; set; }
	}

	public class CMpTriggerOutEvent : CMp300LogEvent
	{
		public enum ETriggerOutEventField { OFF, ON }

		public CMpTriggerOutEvent() : base(EType.TRIGGER_OUT) { }

		public ETriggerOutEventField StatusDetect { get; set; }
	}

	public class CMpPhaseEvent : CMp300LogEvent
	{
		public enum EPhaseStatus { OFF, ON }

		public CMpPhaseEvent() : base(EType.PHASE_STATUS) { }

		public EPhaseStatus StatusDetect { get; set; }

		public static string GetPhaseStatusName(EPhaseStatus status)
		{
			return status.ToString();
		}
	}

	public class CMpModulationStateEvent : CMp300LogEvent
	{
		public enum EModulationState { OFF, ON }

		public CMpModulationStateEvent() : base(EType.MODULATION_STATE) { }

		public EModulationState State { get; set; }
	}

	/// <summary>Character frame; its exact kind is given by the log event type.</summary>
	public class CMpCharsEvent : CMp300LogEvent
	{
		public enum ECharsType { Data }

		public CMpCharsEvent() : base(EType.PROT_SUBPROT_FRAME_PCD) { }

		public byte Character { get; set; }
		public ECharsType Type { get; set; }

		public static string GetCharsTypeName(ECharsType type)
		{
			return type.ToString();
		}
	}

	/// <summary>Sequence frame; its exact kind is given by the log event type.</summary>
	public class CMpSequenceEvent : CMp300LogEvent
	{
		public enum ESequenceType { SequenceX, SequenceY, SequenceZ, SequenceEofPcd, SequenceD, SequenceE, SequenceF }

		public CMpSequenceEvent() : base(EType.PROT_SUBPROT_STACK_TARGET_0X48) { }

		public ESequenceType SequenceType { get; set; }

		/// <summary>Short name of a sequence: its letter, or "EOF".</summary>
		public static string GetSequenceTypeName(ESequenceType sequenceType)
		{
			return sequenceType == ESequenceType.SequenceEofPcd ? "EOF" : sequenceType.ToString().Substring("Sequence".Length);
		}
	}

	/// <summary>Message events: other types and data-rate messages.</summary>
	public class CMpOtherEvent : CMp300LogEvent
	{
		public enum EOtherType { RfOn, RfOff, Reset }

		public CMpOtherEvent() : base(EType.OTHER_TYPES) { }

		public EOtherType OtherType { get; set; }
		public int Data { get; set; }

		public static string GetOtherTypeName(EOtherType otherType)
		{
			return otherType.ToString();
		}
	}
}

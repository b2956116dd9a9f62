// Stand-in for the maker's DecoderMPLogC library: log headers, log event types and trace types.
// It can't be had; only the members that MelleVel uses. The decoder itself is in CDecoderMPLogC.cs.
using System;
using DecodeUtils.Events;
using DecoderMPLogC.Enums;

namespace DecoderMPLogC
{
	[Serializable]
	public class CConfigurationFlags
	{
		/// <summary>Unit of event dates; the names for nanoseconds share one value.</summary>
		public enum EEventDateUnit
		{
			EventDateUnitTime,
			EventDateUnitClock,
			ns = EventDateUnitTime,
			NS = EventDateUnitTime
		}

		public EEventDateUnit EventDateUnit { get; set; }
	}

	/// <summary>Header of a log; "MPSM" identifies a contact log.</summary>
	[Serializable]
	public class CHeader
	{
		public enum EMeasuredContact : byte
		{
			None = 0xFF
		}

		public string Identifier { get; set; } = "";
		public CConfigurationFlags ConfigurationFlags { get; set; } = new CConfigurationFlags();
		public CTraceEvents.ETraceType TraceType { get; set; }
		public double BurstDelay { get; set; }
	}

	[Serializable]
	public class CHeaderContact : CHeader
	{
		public uint OpenLogEventsMask { get; set; }
		/// <summary>Level of each contact at the start of the log, indexed by contact.</summary>
		public byte[] InitialStateOfPins { get; set; } = new byte[16];
		public int Thresholds { get; set; }
		public int ClockDivider { get; set; } = 1;
		/// <summary>Sampling period of burst measures.</summary>
		public int Ficc { get; set; }
		public int MeasuredOnPin { get; set; } = (int)EMeasuredContact.None;
	}

	[Serializable]
	public class CHeaderContactLess : CHeader
	{
		/// <summary>Sampling frequency of RF bursts.</summary>
		public double FRf { get; set; }
	}

	/// <summary>First event of a log: carries the header.</summary>
	public class CHeaderEvent : CEventBase
	{
		public CHeader Header { get; set; }
	}

	public class CTraceEvents
	{
		public enum ETraceType
		{
			Contact_Trace,
			ICC_Current_Measure_Trace,
			VCC_Voltage_Measure_Trace,
			DEVICE_MESSAGE,
			DEVICE_MESSAGE_CONTINUOUS_RF,
			Rfer,
			TracingRx = Contact_Trace
		}
	}

	/// <summary>Kind of a log event, for the MP300 and the MP500 event families.</summary>
	public class CLogEventType
	{
		public CMPLogType.EMPLogEventType Mp300EventType { get; set; }
		public EMp500TraceEventType Mp500EventType { get; set; }
	}

	public class CMPLogType
	{
		/// <summary>
		/// MP300 event types. The contact event types of the "007" path are the same events as
		/// those of the contact path, so they share values.
		/// </summary>
		public enum EMPLogEventType
		{
			Signal_State_Change_Event,
			Auxiliary_Signals_Changed_Event,
			Character_Event,
			LTE_Sent_Character_Event,
			LTE_Received_Character_Event,
			Character_StartBit_Event,
			Character_Error_Event,
			Other_Event,
			Collision_Event,
			ETU_Changed_Event,
			ETU_Value_Event,
			Clock_Mesure_Event,
			Actual_Current_Event,
			OverRun_Event,
			Icc_Max_Mesurement_Event,
			MpCharacterEnd,
			MpData,
			MpVccClass,
			FC_DETECT_STATUS,
			FC_DETECT_EXT_STATUS,
			FS_DETECT_STATUS,
			TRIGGER_IN,
			TRIGGER_OUT,
			PHASE_STATUS,
			MODULATION_STATE,
			PROT_SUBPROT_STACK_ORG_0X44,
			PROT_SUBPROT_STACK_TARGET_0X48,
			PROT_SUBPROT_WUP_A_0X45,
			PROT_SUBPROT_WUP_B_0X46,
			PROT_SUBPROT_HALT_0X49,
			PROT_SUBPROT_ATTRIB_0X4A,
			PROT_SUBPROT_ATTRIB_RSP_0X4B,
			PROT_SUBPROT_DESELECT_0X4C,
			PROT_SUBPROT_COLL_0X44,
			PROT_SUBPROT_COLL_0X47,
			PROT_SUBPROT_REQ_A_0X52,
			PROT_SUBPROT_REQ_B_0X55,
			PROT_SUBPROT_SELECT_A,
			PROT_SUBPROT_SELECT_B,
			PROT_SUBPROT_RSP_A_0X51,
			PROT_SUBPROT_ANTICOLL_A_0X50,
			PROT_SUBPROT_ATTRIB_A_0X51,
			PROT_SUBPROT_ATTRIB_A_0X54,
			PROT_SUBPROT_ATTRIB_B_0X56,
			PROT_SUBPROT_ATTRIB_RSP_A,
			PROT_SUBPROT_ANTICOLL_B,
			PROT_SUBPROT_ATTRIB_RSP_B,
			PROT_SUBPROT_SELECT_RSP,
			PROT_SUBPROT_FRAME_PCD,
			PROT_SUBPROT_FRAME_PICC,
			OTHER_TYPES,
			OTHER_TYPES_EXT,
			AUTO_RF_OFF_CURRENT_RATE_MESSSAGE,
			MpSignalStateChanged = Signal_State_Change_Event,
			MpAuxiliarySignalsChanged = Auxiliary_Signals_Changed_Event,
			MpCharacter = Character_Event,
			MpStartBite = Character_StartBit_Event,
			MpCharacterError = Character_Error_Event,
			MpOtherEvents = Other_Event,
			MpColision = Collision_Event,
			MpEtuValue = ETU_Value_Event,
			MpClock = Clock_Mesure_Event,
			ContactClock = Clock_Mesure_Event,
			MpMessageOverRun = OverRun_Event
		}

		/// <summary>The label that events of this type carry in their EventType.</summary>
		public static string GetEventTypeLabel(EMPLogEventType eventType)
		{
			return eventType.ToString();
		}
	}
}

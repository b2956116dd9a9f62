// Stand-in for the maker's DecodeUtils library (decoded events and blocks, sender and protocol
// enums), which can't be had. Only the members that MelleVel uses.
using System;
using System.Collections.Generic;

namespace DecodeUtils.Events
{
	/// <summary>Named node of a decoded event; Value holds its text ("Header Event", a sample value...).</summary>
	public class CEventNode
	{
		public string Value { get; set; }
	}

	/// <summary>Base of every decoded event.</summary>
	public class CEventBase
	{
		public CEventNode ValueNode { get; set; } = new CEventNode();
		public DecodeUtils.Enums.ESender Direction { get; set; }
		public double EventDate { get; set; }
		public double EventDateEnd { get; set; }
		public bool EventShouldNotBeDisplayed { get; set; }
	}

	/// <summary>Label of an event's type, as the decoder wrote it.</summary>
	public class CEventType
	{
		public string EventType { get; set; }
	}

	/// <summary>Event of an MP log; its type label comes from the log event type.</summary>
	public class CMPLogEvent : CEventBase
	{
		public virtual CEventType EventType { get { return null; } }
	}

	/// <summary>One block of decoded events; NumberOfBlock counts the blocks still to come, -1 on the final call.</summary>
	public class CEventBlock
	{
		public List<CEventBase> EventList { get; set; } = new List<CEventBase>();
		public int NumberOfBlock { get; set; }
	}
}

namespace DecodeUtils.Enums
{
	/// <summary>Who sent an event. Names used for the same side share a value.</summary>
	public enum ESender
	{
		ISO8Off,
		ME,
		UICC,
		CLF,
		SWP_UICC,
		SPI_Master,
		SPI_Slave,
		DCLB_Command,
		DCLB_Response,
		DCLB_OpenCommand,
		DCLB_OpenResponse,
		DCLB_HCR,
		Host = ME,
		SwpClf = CLF,
		SwpUicc = SWP_UICC
	}

	/// <summary>Protocol of a character. Names used for the same protocol share a value.</summary>
	public enum EProtocol
	{
		ISO7816,
		SWP_CLF,
		USB,
		I2C,
		SPI,
		DCLB,
		Iso7816_IsoCard,
		Iso7816_PpsProprietary,
		Iso7816_PpsIso,
		Iso7816_SpecifPps,
		StmTriggerOn,
		INVALID_PROTOCOL_eDT,
		Wwt1,
		IsoIec7816And14443TypeA = ISO7816,
		SecureElement = SWP_CLF
	}

	/// <summary>Bits of the open-log events mask of a contact header.</summary>
	[Flags]
	public enum ESpyEvents : uint
	{
		Target_Flags_cmd_re_registration = 0x1
	}

	public static class CSenderLabel
	{
		/// <summary>Chart lane of an event: one lane per sender.</summary>
		public static byte DirectionIndex(ESender direction)
		{
			return (byte)direction;
		}
	}
}

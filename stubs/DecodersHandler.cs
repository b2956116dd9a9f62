// Stand-in for the host's DecodersHandler library (decoders, their manager, the decoder's output
// strategy, and the drawing keys), which can't be had. Only the members that MelleVel uses, plus
// what the host calls to register and run a decoder.
using System;
using System.Collections.Generic;
using DecodersHandler.Implementation;
using DecodeUtils.Events;
using MPCacheUtils.CacheFactory;

namespace DecodersHandler
{
	/// <summary>What a decoder run does: decode the log, and save or load the cache.</summary>
	[Flags]
	public enum EDecoderModes
	{
		Decode = 1,
		CacheSaving = 4,
		CacheLoading = 8
	}

	public enum ECacheType
	{
		None,
		Read,
		Cpoint
	}

	/// <summary>
	/// Keys of the signal name and colour tables.
	/// </summary>
	public enum EDrawEventValue
	{
		Event_NotEnoughResources = 0,
		Event_NoData,
		Event_Input,
		Event_Char_Clf,
		Event_Char_Uicc,
		Event_Char_Usb,
		Event_Char_I2C,
		Event_Char_Nfc,
		Event_Parity_Error,
		Event_Atr,
		Event_Pts,
		Event_Char_Flow,
		Event_CollisionProtocolError,
		Event_Etu,
		Event_Type_DreQualification,
		Event_ErrorCondition,
		Event_IccMaxAlarm,
		Event_FC_Detect,
		Event_FC_Detect_Ext,
		Event_FS_Detect,
		Event_Trigger_In,
		Event_Trigger_In_Nfc,
		Event_Trigger_Out,
		Event_Trigger_Out_Nfc,
		Event_Phase,
		Event_Modulation,
		Event_Modulation_Collision,
		Event_Sequence_Def,
		Event_Sequence_Xyz,
		Event_DataRate_Digital_Cl,
		Event_DataRate_Q_Nfc,
		Event_Char_Parity,
		Event_DataRate_Q_Nfc_Framing,
		Event_Char_Dclb,
		Event_DataRate_Dclb,
		Event_Spi_Char_Mosi,
		Event_Spi_Char_Miso,
		Event_Char_Qi,
		Event_Trigger_Software,
		Event_Trigger_Hardware,
		Event_Trigger_Hardware_B,
		Event_Trigger_Hardware_C,
		Event_Trigger_Hardware_D,
		Event_Measure_Vrms,
		Event_Sequence = 44,
		Event_Measure_VoltageVrms,
		Event_Measure_T_RFoff,
		Event_Measure_T_RFoff_Transmitter0,
		Event_Command,
		Event_Response,
		Event_Char_IsoCl = 50,
		Event_Char_Vic = 51,
		Event_WpcLoad,
		Event_Vcc_Class,
		Event_Blank,
		Event_Standard_C1,
		Event_Standard_C7,
		Event_Standard_C2,
		Event_Standard_S1,
		Event_Standard_S2,
		Event_Clock_Measure,
		Event_Frequency_Measure,
		Event_Clock_Inverter_Measure,
		Event_I_Measure,
		Event_V_Measure,
		Event_DataRate_Analog_Cl,
		Event_Sign_Start,
		Event_Sign_Stop,
		Event_Char_Other,
		Event_Char_Unknown,
		Event_Vcc_Spy,
		Event_Icc_Spy,
		Event_Vr,
		Event_Vmax,
		Event_Ir,
		Event_Power,
		Event_PowerTransmitter0Crossing,
		Event_Vcoil,
		Event_Tp1Tp2,
		Event_Temperature,
		// Names that mean the same signal as an Event_ key.
		FC_DETECT_STATUS = Event_FC_Detect,
		FC_DETECT_EXT_STATUS = Event_FC_Detect_Ext,
		FS_DETECT_STATUS = Event_FS_Detect,
		TRIGGER_IN = Event_Trigger_In_Nfc,
		TRIGGER_OUT = Event_Trigger_Out_Nfc,
		PHASE_STATUS = Event_Phase,
		MODULATION_STATE = Event_Modulation,
		OTHER_TYPES = Event_Char_Other,
		OTHER_TYPES_EXT = Event_DataRate_Analog_Cl,
		AUTO_RF_OFF_CURRENT_RATE_MESSSAGE = Event_DataRate_Digital_Cl,
		BURSTRFAMPL = Event_Measure_Vrms,
		BURST_RF_MEASUREMENT_0 = Event_Measure_Vrms,
		BURST_RF_MEASUREMENT_1 = Event_Measure_VoltageVrms,
		WAVE = Event_Measure_T_RFoff_Transmitter0,
		Trama = Event_Char_Unknown,
		ContactIO = Event_Char_Unknown,
		SwpClf = Event_Char_Clf,
		CharASWP = Event_Char_Clf,
		SwpUicc = Event_Char_Uicc,
		CharBSWP = Event_Char_Uicc,
		CharDCL = Event_Char_Dclb,
		CharI2C = Event_Char_I2C,
		CharUSB = Event_Char_Usb,
		CharSPIMaster = Event_Spi_Char_Mosi,
		CharSPISlave = Event_Spi_Char_Miso,
		Unknown = Event_Char_Other,
		CharOther = Event_Char_Other,
		CommError = Event_Parity_Error,
		SignalError = Event_Parity_Error,
		Colision = Event_CollisionProtocolError,
		SignalCollision = Event_CollisionProtocolError,
		MsgOverrun = Event_ErrorCondition,
		OverRun = Event_ErrorCondition,
		EtuValue = Event_Etu,
		ETUChange = Event_Etu,
		VccClass = Event_Vcc_Class,
		ClkFrequency = Event_Clock_Measure,
		ClockState = Event_Clock_Measure,
		SignalDclb = Event_DataRate_Dclb,
		SignalMaxCurrent = Event_IccMaxAlarm,
		BurstCurrent = Event_I_Measure,
		BurstVoltage = Event_V_Measure,
		ICC_Spy_current = Event_Icc_Spy,
		VCC_Spy_current = Event_Vcc_Spy,
		SequenceDCL = Event_Sequence,
		SequenceDCL_PCD = Event_Sequence_Xyz,
		SequenceDCL_PICC = Event_Sequence_Def,
		// Signals of their own, each with rows in DrawerResources.
		PROT_SUBPROT_STACK_ORG = 100,
		PROT_SUBPROT_STACK_TARGET,
		PROT_SUBPROT_STACK_CMD,
		PROT_SUBPROT_COLL,
		PROT_SUBPROT_COLL_RSP,
		PROT_SUBPROT_PEER_A,
		PROT_SUBPROT_PEER_B,
		CommFromHost,
		CommFromTerminal,
		StuffingHost,
		StuffingTerminal,
		ContactIO_ME,
		ContactIO_UICC,
		ExtendedGlitch,
		CharASWP_STUFFING,
		CharBSWP_STUFFING,
		CharDCLCommand,
		CharDCLResponse,
		CharUSBMaster,
		SByUsed,
		SByNot,
		SByXX,
		DefaultSignalColor,
		DefaultSignalColor2,
		SequenceColor,
		SequenceColor2,
		SequenceColor3,
		SequenceCounterColor,
		SequenceCounterColor2,
		TriggerCtrPreE,
		TriggerOOS,
		TriggerBtnSelect,
		TriggerLocked,
		TriggerBtnStart,
		TraceError,
		MeasurementError,
		DefaultEvent,
		FlagBtnStartResetThd,
		FlagStm32WDCBitReset,
		FlagBootUp,
		FlagGRAgitation,
		FlagGRAgitationOff,
		FlagIllegalWake,
		FlagTimePos1,
		FlagTimePos2,
		FlagTimePos3,
		FlagTimePos4,
		ValidityFlag,
		StatusFlag1,
		StatusFlag2,
		StatusFlag3,
		StatusFlag4,
		StatusFlag5,
		UsedSlot,
		ComSent,
		ThirdSlot,
		FlagResultMerit,
		PpgMEasResult,
		MarkerColor,
		ComputedParam,
		ApiEventColor,
		FlagTPsens,
		FlagSyncHiCounter,
		SoftApp4,
		EmuApp,
		MpCan2,
		MpCan3,
		MpCan3CTAG,
		TxFromMp500Emulator,
		RxOnMp500Emulator
	}

	/// <summary>A log decoder as the host configures it.</summary>
	public class CDecoder
	{
		public EDecoderModes DecoderMode { get; set; } = EDecoderModes.Decode;
		public ECacheType CacheType { get; set; }
		public CEventToOutputsStrategy EventToOutputStrategy { get; set; }
		public double CutFrom { get; set; }
		public double CutTo { get; set; } = double.MaxValue;
		public string EntryFileName { get; set; } = "";
		public string CacheFileName { get; set; } = "";
		public long PreviousEventDecodedCount { get; set; }
		public double FromPercent { get; set; }
		public double ToPercent { get; set; } = 100;
		public CCacheContainerManager CacheContainerManager { get; private set; }

		public void SetCacheManager(CCacheContainerManager manager)
		{
			CacheContainerManager = manager;
		}

		/// <summary>The cache is kept in the container under the cache file's name.</summary>
		public string GetCacheContainerKey()
		{
			return CacheFileName;
		}
	}

	/// <summary>Keeps the host's decoders by name.</summary>
	public class CDecodersManager
	{
		private readonly Dictionary<string, CDecoder> _decoders = new Dictionary<string, CDecoder>();

		public void AddDecoder(string name, CDecoder decoder)
		{
			_decoders[name] = decoder;
		}

		public CDecoder GetDecoder(string name)
		{
			return _decoders[name];
		}
	}
}

namespace DecodersHandler.Implementation
{
	/// <summary>Hands a decoder's blocks to its handlers, between decoding started and ended.</summary>
	public class CEventToOutputsStrategy
	{
		public delegate void CEventDecodedHandler(object sender, CEventBlock eventBlock);

		private readonly List<CEventDecodedHandler> _handlers = new List<CEventDecodedHandler>();

		public event EventHandler EvtDecodingStarted;
		public event EventHandler EvtDecodingEnded;

		/// <summary>What the second flag selects in the host is not known here; it changes nothing.</summary>
		public CEventToOutputsStrategy(bool showInViewer, bool secondFlag, CEventDecodedHandler handler)
		{
			AddDecodedEvent(handler, showInViewer);
		}

		public void AddDecodedEvent(CEventDecodedHandler handler, bool showInViewer)
		{
			_handlers.Add(handler);
		}

		internal void DecodingStarted(object sender)
		{
			EvtDecodingStarted?.Invoke(sender, EventArgs.Empty);
		}

		/// <summary>Every handler gets the block once, in the order they were added.</summary>
		internal void Dispatch(object sender, CEventBlock block)
		{
			foreach (var handler in _handlers.ToArray())
			{
				handler(sender, block);
			}
		}

		internal void DecodingEnded(object sender)
		{
			EvtDecodingEnded?.Invoke(sender, EventArgs.Empty);
		}
	}
}

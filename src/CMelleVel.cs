/*
 * Takes decoded event blocks from a decoder's output strategy and routes them into drawing state.
 * InitDrawer must run first: it picks the entry decoder from the manager, attaches
 * LoadAllLogInformationEvent as the decoded-block handler and resets per-run state through
 * InitValues. Each block then either triggers a cache load, when the decoder is decoding from a
 * read cache, or is parsed. Parsing needs a header, taken from a block whose first event is
 * "Header Event", and chooses the contact loader for "MPSM" headers or the contactless loader
 * otherwise. When the decoder is saving a CPoint cache, a state delta is saved after each parsed
 * block.
 */
using System;
using System.Collections.Generic;
using DecodeUtils.Events;
using DecoderMPLogC;
using DecodersHandler;
using DecodersHandler.Implementation;
using MelleVel.Drawers.Mp500;
using System.Runtime.Serialization.Formatters.Binary;
using MPCacheUtils.CacheDelta;


// clk=0 off,1 on
// mode=0 hclk,1 12MHz
namespace MelleVel
{
	public partial class CMelleVel
	{
		/// <summary>
		/// The values 0 to 4 match the five rows of _clkEvents.
		/// </summary>
		private const int ClkDetectOn = 0;
		private const int ClkDetectOff = 1;
		private const int ClkStartMeas = 2;
		private const int ClkEndMeas = 3;
		private const int ClkChangeMeas = 4;
		/// <summary>
		/// The values 0 and 1 match the two columns in each row of _clkEvents.
		/// </summary>
		private const int ClkUnitNs = 0;
		private const int ClkUnitEtu = 1;
		#region Properties and Test

		//Clk Detect ON->0, Off->1
		//For HClk and 12Mhz, start/end Measure->2 and End->3
		private double[,] _clkEvents = {
			{
				-1,
				-1
			},
			{
				-1,
				-1
			},
			{
				-1,
				-1
			},
			{
				-1,
				-1
			},
			{
				-1,
				-1
			}
		};
		//Searched glitches points per css and Io, Pin5.
		Dictionary<string, CPoint> _previousGlitches;
		/// <summary>
		/// Readonly and created only in the constructor, unlike _previousGlitches, which InitValues
		/// replaces with the caller's dictionary.
		/// </summary>
		readonly Dictionary<string, CPoint> _previousStablePosition;
		/// <summary>
		/// InitValues sets this back to true.
		/// </summary>
		private bool _UnknownFreq = true;
		/// <summary>
		/// Calcul ETU value : (ETU value, ETU date)
		/// </summary>
		protected List<double> _etuThresholdDates = new List<double>();
		/// <summary>
		/// These three lists run in parallel. InitValues gives them new instances instead of
		/// clearing them, so a list fetched earlier through a property keeps the old run's values.
		/// </summary>
		protected List<double> _etuThresholdFreq = new List<double>();
		protected List<double> _etuThresholdValues = new List<double>();
		public List<double> EtuThresholdDates {
			get { return _etuThresholdDates; }
			set { _etuThresholdDates = value; }
		}
		public List<double> EtuThresholdFreq {
			get { return _etuThresholdFreq; }
			set { _etuThresholdFreq = value; }
		}
		public List<double> EtuThresholdValues {
			get { return _etuThresholdValues; }
			set { _etuThresholdValues = value; }
		}
	
		/// <summary>
		/// Annulation
		/// </summary>
		protected bool _Cancel;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
		protected double _firstSwpTick;
		protected double _SwpTickVariation;
		protected double _etuValue;
		protected double _freq;
		protected double _freqForce;
		protected CDecoder _entryDecoder;
		public bool EnableEtuConversion;

		public CDecodersManager DecoderManager { get; set; }

		/// <summary>
		/// Custom .NET numeric format with group separators and at most two decimals. For example,
		/// 12345.678 formats as "12,345.68" in an invariant-style culture.
		/// </summary>
		public string CURSOR_POSITION_ACCURACY = "#,##0.##";

		protected string _timeUnity;
		#endregion

		private bool _ClockToogle = false;
		#region Clock measurement
		protected int _measurementPeriod;
		protected double _measurementDelay;
		protected double _measurementRfPeriod;
		/// <summary>
		/// Set only from a header event. InitValues does not reset it, so a run whose blocks carry
		/// no header keeps using the previous header.
		/// </summary>
		private DecoderMPLogC.CHeader _header;

		#endregion
		/// <summary>
		/// InitValues clears these burst lists in place and creates them only if they are null.
		/// </summary>
		List<DecodeUtils.Events.CEventBase> _burstCurrentEventList;
		List<DecodeUtils.Events.CEventBase> _burstVoltageEventList;
		List<DecodeUtils.Events.CEventBase> _burstRfEventList;
		//Icc max fragments not yet joined into a value
		readonly List<double> _iccMaxScan = new List<double>();
		#region Chars start/Stop Variables
		private bool _CharIsoRunning;
		private bool _CharSwpClfRunning;
		private bool _CharSwpUiccRunning;
		private bool _CharUsbRunning;
		private bool _CharI2cRunning;
		private bool _CharSpiMasterRunning;
		private bool _CharSpiSlaveRunning;
		private bool _CharDclbRunning;
		private bool _CharDclbHcrRunning;
		private bool _FrameDclbRunning;
		/// <summary>
		/// InitValues does not reset this field or the _firstC* fields below it, so their values
		/// carry across runs.
		/// </summary>
		private double _PreviousDclSeqDate;
		private bool _isFirstDclbSeq;
		private bool _enableLogicalS1;
		private bool _enableLogicalS2;
		private bool _firstC1Detect;
		private CPoint _firstC1;
		private bool _firstC2Detect;
		private CPoint _firstC2;
		private bool _firstC7Detect;
		private CPoint _firstC7;
		#endregion
		//Store measure events
		protected double _startBurstMeasureTime = -1;
		protected int[] _measuredPin = new int[2];
		//Spy value measurement
		double _VccSpyMeasurePrevious;
		double _IccSpyMeasurePrevious;
		int _VccSpyMeasureCounter;
		int _VccSpyMeasure;
		int _IccSpyMeasureCounter;
		int _IccSpyMeasure;
		//rf optimization start
		protected double _startRfBurstMeasureTime = -1;


		private int _burstRfCounter;
		DecodeUtils.Enums.ESender _lastISOSender = DecodeUtils.Enums.ESender.ISO8Off;

		private double _lastEventDate;
		//rf optimization end

		private readonly CacheDeltaManager _CacheDeltaManager;


		public Dictionary<string, CPoint> PreviousGlitches {
			get { return _previousGlitches; }
			set { _previousGlitches = value; }
		}
		public double Freq {
			get { return this._freq; }
			set { this._freq = value; }
		}
		public double FreqForce {
			get { return this._freqForce; }
			set { this._freqForce = value; }
		}
		public string TimeUnity {
			get { return _timeUnity; }
			set { _timeUnity = value; }
		}
		/// <summary>
		/// All the lists exist before any InitValues call, so InitValues takes its Clear branches.
		/// </summary>
		public CMelleVel(CDecodersManager decoderManager)
		{
			DecoderManager = decoderManager;
			_previousGlitches = new Dictionary<string, CPoint>();
			_previousStablePosition = new Dictionary<string, CPoint>();
			_burstCurrentEventList = new List<DecodeUtils.Events.CEventBase>();
			_burstVoltageEventList = new List<DecodeUtils.Events.CEventBase>();
			_burstRfEventList = new List<DecodeUtils.Events.CEventBase>();
			_CacheDeltaManager = new CacheDeltaManager();


		}
		/// <summary>
		/// Resets per-run state and installs the caller's data points and glitch dictionary. Every
		/// _clkEvents cell becomes -1, and all character and frame running flags become false.
		/// </summary>
		public void InitValues(double etuValue, double freq, double freqForce, string timeUnity, Dictionary<string, List<CPoint>> dataPoints, Dictionary<string, CPoint> previousGlitches, ConvertToEtu convertToEtu)
		{
			_etuValue = etuValue;
			_freq = freq;
			_freqForce = freqForce;
			_timeUnity = timeUnity;
			EventModel.InitData(dataPoints);
			_previousGlitches = previousGlitches;
			_clkEvents = new double[,] {
				{
					-1,
					-1
				},
				{
					-1,
					-1
				},
				{
					-1,
					-1
				},
				{
					-1,
					-1
				},
				{
					-1,
					-1
				}
			};

			_UnknownFreq = true;
			this._ClockToogle = false;
			this._CharIsoRunning = false;
			this._CharSwpClfRunning = false;
			this._CharSwpUiccRunning = false;
			this._CharUsbRunning = false;
			this._CharI2cRunning = false;
			this._CharSpiMasterRunning = false;
			this._CharSpiSlaveRunning = false;
			this._CharDclbRunning = false;
			this._CharDclbHcrRunning = false;
			this._FrameDclbRunning = false;
			this._isFirstDclbSeq = false;
			this._enableLogicalS1 = false;
			this._enableLogicalS2 = false;
			if (_burstCurrentEventList == null) {
				_burstCurrentEventList = new List<DecodeUtils.Events.CEventBase>();
			} else {
				_burstCurrentEventList.Clear();
			}
			if (_burstVoltageEventList == null) {
				_burstVoltageEventList = new List<DecodeUtils.Events.CEventBase>();
			} else {
				_burstVoltageEventList.Clear();
			}
			if (_burstRfEventList == null) {
				_burstRfEventList = new List<DecodeUtils.Events.CEventBase>();
			} else {
				_burstRfEventList.Clear();
			}
			_iccMaxScan.Clear();


			_VccSpyMeasurePrevious = 0;
			_VccSpyMeasureCounter = 0;
			_VccSpyMeasure = 0;
			_IccSpyMeasurePrevious = 0;
			_IccSpyMeasureCounter = 0;
			_IccSpyMeasure = 0;
			_lastISOSender = DecodeUtils.Enums.ESender.ISO8Off;
			_firstSwpTick = 0;
			_SwpTickVariation = 0;
			this._etuThresholdDates = new List<double>();
			this._etuThresholdFreq = new List<double>();
			this._etuThresholdValues = new List<double>();
			this._lastEventDate = 0;
			_burstRfCounter = 0;
	
			// The drawer is reinitialised with the same conversion delegate that InitDrawer then
			// subscribes.
			SignalEventDrawer.Reinit(convertToEtu);

		}
		/// <summary>
		/// Entry point for a decoding run: choose the decoder, hook the block handler and the
		/// start/end events, then reset state.
		/// </summary>
		public void InitDrawer(string decoderName, double etuValue, double freq, double freqForce, string timeUnity, Dictionary<string, List<CPoint>> dataPoints, Dictionary<string, CPoint> previousGlitches, ConvertToEtu convertToEtu, bool enableEtuConversion, bool showInViewer = true)
		{
			// Clears the model before InitValues loads the new data points into it.
			EventModel.ClearData();
			var decoder = DecoderManager.GetDecoder(decoderName);
			_entryDecoder = decoder;
			// A decoder without a strategy gets a new one built around the handler. An existing
			// strategy gets the handler added to it.
			if (decoder.EventToOutputStrategy == null) {
				decoder.EventToOutputStrategy = new CEventToOutputsStrategy(showInViewer, true,
					new CEventToOutputsStrategy.CEventDecodedHandler(LoadAllLogInformationEvent));

			} else {
				decoder.EventToOutputStrategy.AddDecodedEvent(new CEventToOutputsStrategy.CEventDecodedHandler(LoadAllLogInformationEvent), showInViewer);
			}
			decoder.EventToOutputStrategy.EvtDecodingStarted += EventToOutputStrategy_Evt_DecodingStarted;
			decoder.EventToOutputStrategy.EvtDecodingEnded += EventToOutputStrategy_Evt_DecodingEnded;

			EnableEtuConversion = enableEtuConversion;
			InitValues(etuValue, freq, freqForce, timeUnity, dataPoints, previousGlitches, convertToEtu);
			// Removing the delegate before adding it keeps one registration. Calling InitDrawer
			// twice with the same delegate still leaves it subscribed once.
			if (ConvertToEtuEvent != null)
				ConvertToEtuEvent -= convertToEtu;

			ConvertToEtuEvent += convertToEtu;
			_startBurstMeasureTime = -1;
			_startRfBurstMeasureTime = -1;

		}

		/// <summary>
		/// Changes only the entry decoder. It attaches no handler and resets no state.
		/// </summary>
		public void AddDecoder(string decoderName)
		{
			var decoder = DecoderManager.GetDecoder(decoderName);
			this._entryDecoder = decoder;
		}

		/// <summary>
		/// Each block is counted. After more than 20 blocks, total managed memory is read, and the
		/// count restarts only when memory is above the threshold.
		/// </summary>
		public void LoadAllLogInformationEvent(object sender, CEventBlock l_eventBlock)
		{
			LoadAllLogInformationEvent_2(null, l_eventBlock);
			_gcBlockCount++;
			if (_gcBlockCount > 20)
			{
				var memory = System.GC.GetTotalMemory(false);
				if (memory > 800000000)
				{
					_gcBlockCount = 0;
				}
			}
		}
		int _gcBlockCount = 0;


		public void LoadAllLogInformationEvent_2(object sender, CEventBlock l_eventBlock)
		{
			// In this branch the block itself is not read, and the data comes from LoadCacheData.
			if (_entryDecoder.DecoderMode.HasFlag(EDecoderModes.Decode) && _entryDecoder.CacheType == ECacheType.Read)
				// if the mode is Decode only and cachetype is Read,
				// It's the second pass, the decoder doesn't need to decode
				// It's a pass to get information from the cache right here
			{
				LoadCacheData();
			}
			else
			{
				if (l_eventBlock == null) return;
				// Guards every link down to the first event's value node before comparing its
				// text.
				if (l_eventBlock.EventList != null && l_eventBlock.EventList.Count > 0  && l_eventBlock.EventList[0] != null && l_eventBlock.EventList[0].ValueNode != null)
				{
					if (l_eventBlock.EventList[0].ValueNode.Value == "Header Event")
					{
						var headerEvt = l_eventBlock.EventList[0] as CHeaderEvent;
						if (headerEvt == null) return;//should never be null
						_header = headerEvt.Header;
					}
				}
				// Blocks that arrive before any header has been seen are dropped.
				if (_header == null) return; //only if no cache and not not "header event", should never happen.

				// Tells the model whether event dates in the log are in nanoseconds, as set by the
				// header's configuration flags.
				EventModel.DateUnitIsNs = (_header.ConfigurationFlags.EventDateUnit == CConfigurationFlags.EEventDateUnit.ns);
				try {
					// Any identifier other than "MPSM" uses the contactless loader and also turns
					// off ETU conversion for the rest of the run.
					if (_header.Identifier == "MPSM")
						LoadInformationContactOptimizedEvent(l_eventBlock);
					else {
						EnableEtuConversion = false;
						LoadLogInformationContactLessEvent(l_eventBlock);
					}
				} catch (Exception ex) {
					throw ex;
				}
		
				// While the cache is being written, the state delta is saved after each block has
				// been loaded, so the saved delta reflects the state at the end of this block.
				if (_entryDecoder.DecoderMode.HasFlag(EDecoderModes.CacheSaving) && _entryDecoder.CacheType == ECacheType.Cpoint) {
					CacheSaveStateDelta();
				}
			}
 
		}


		#region Cache loading

		/// <summary>
		/// They start at the opposite extremes, so the first value compared narrows both bounds.
		/// </summary>
		double _cacheXValueMin = double.MaxValue;
		double _cacheXValueMax = double.MinValue;
		readonly object _lkCacheLoad = new object();
		bool _cacheLoading;
		#endregion
		#region CacheDraw
		/// <summary>
		/// Public delegate fields. InitDrawer keeps a single subscription of the caller's converter
		/// here.
		/// </summary>
		public ConvertToEtu ConvertToEtuEvent;
		public FrequencyConversion FrequencyConversionEvent;

		BinaryFormatter _cacheFormatter = null;

		#endregion //Cache drawing
	}
}

/*
 * Turns decoded MP500 log events into plot points stored in EventModel, one named signal per kind
 * of event. A single lazily created instance holds all drawing state: the last level of each step
 * signal, the buffered first C1/C2/C7 edges, the latest frequency, duty cycle and phase readings,
 * the trigger dictionaries and the burst RF buffer. This state lasts across calls until
 * ReinitDrawer clears it, which happens in the constructor and on each Reinit. DrawSignals routes
 * each event by type: transitions and triggers become step lines through AddSignalPoints, and
 * measurements update stored readings that later label marker points. DrawMeasures collects burst
 * RF samples over several blocks and plots them when the block marked "End Measure" arrives.
 * ExtendSignals repeats the last level of a fixed set of signals at an end date.
 */
using System;
using System.Collections.Generic;
using DecodersHandler;
using DecoderMPLogC.Business.Events.Mp500;
using System.Drawing;
using DecoderMPLogC.Business.Events.Mp500.Contactless;
using DecodeUtils.Events;
using DecoderMPLogC.Enums;
using DecoderMPLogC.Tools;
using DecodeUtils.Enums;
using DecoderMPLogC.Business.Mp500;
using System.Globalization;
using DecoderMPLogC;
using System.Linq;
using MPModel.Tools.ExtensionMethods;

namespace MelleVel.Drawers.Mp500
{
    /// <summary>
    /// The constructor is private, so the only instance is the one built by Lazy, and every static
    /// entry point works on the same fields.
    /// </summary>
    public sealed class SignalEventDrawer
    {
        #region Constants
        private const double ViewerStartDate = 0;
        #endregion

        #region Properties

        /// <summary>
        /// The instance is built on first access to Instance, which runs ReinitDrawer(null) through
        /// the constructor.
        /// </summary>
        private static readonly Lazy<SignalEventDrawer> Lazy = new
        Lazy<SignalEventDrawer>(() => new SignalEventDrawer());

        private static SignalEventDrawer Instance
        {
            get { return Lazy.Value; }
        }

        /// <summary>
        /// Frequency handed to the ETU conversion while _frequence is still 0. Each C4Error
        /// overwrites it with the last measured frequency, and ReinitDrawer does not reset it, so a
        /// value set before a Reinit stays in effect afterwards.
        /// </summary>
        private double PreviewFrequence = 3.25;
        /// <summary>
        /// ReinitDrawer copies this into _etuValue, which is passed as the third argument to every
        /// ConvertToEtuEvent call.
        /// </summary>
        private const double DefaultEtu = 372;

        /// <summary>
        /// Set once the extra origin points of the FS signal have been added. This only happens
        /// when isMp007 is true.
        /// </summary>
        private bool _firstFSDetect;

        /// <summary>
        /// Last level, 0 or 1, drawn on the FS signal. The next FS edge uses it as its starting
        /// level.
        /// </summary>
        private double _lastFsDetect;

        /// <summary>
        /// Last level shared by the whole group of Mod* transitions other than the transmitter
        /// ones.
        /// </summary>
        private double _lastModulation;

        /// <summary>
        /// Last level of the ModTransmitter transitions.
        /// </summary>
        private double _lastModulationTransmitter;

        /// <summary>
        /// Last level shared by FcDetected, FcNotDetected, FieldOn and FieldOff.
        /// </summary>
        private double _lastFcDetect;

        /// <summary>
        /// Last level shared by the four *Ext variants of the Fc and Field transitions.
        /// </summary>
        private double _lastFcDetectExt;

        /// <summary>
        /// Last level shared by the PhaseStart, PhaseEnd, IncidentWave and ReflectedWave
        /// transitions.
        /// </summary>
        private double _lastPhaseChange;

        /// <summary>
        /// Last level drawn on the C1 signal. It is 0 until the buffered first edge has been drawn.
        /// </summary>
        private double _lastC1Change;

        private double _lastC2Change;

        private double _lastC7Change;

        /// <summary>
        /// Last level drawn on the S1 signal. The first S1 step starts from it.
        /// </summary>
        private double _lastC6S1Change;

        private double _lastC6S2Change;

        /// <summary>
        /// Burst delay from the Rfer header. It is added to the start date to get the time of
        /// sample 0.
        /// </summary>
        private double _measurementDelay;

        /// <summary>
        /// Spacing between burst samples, computed as 1000000 / FRf from the header.
        /// </summary>
        private double _measurementRfPeriod;

        /// <summary>
        /// Burst RF events collected over several blocks. Cleared only after a block marked "End
        /// Measure" has been plotted, or by ReinitDrawer.
        /// </summary>
        private List<CEventBase> _burstRfEventList;

        /// <summary>
        /// Current level of each trigger signal, keyed by signal name. Its key set also tells
        /// whether a signal's first trigger has been seen.
        /// </summary>
        private Dictionary<string, int> _triggersValues;

        /// <summary>
        /// Level of the first trigger on each signal. That trigger is held back until a second
        /// trigger arrives on the same signal.
        /// </summary>
        private Dictionary<string, int> _triggersFirstPointY;

        /// <summary>
        /// 1 while only the first trigger of a signal has been recorded, 2 once that first trigger
        /// has been drawn.
        /// </summary>
        private Dictionary<string, int> _triggersCount;

        /// <summary>
        /// Date of the held-back first trigger of each signal.
        /// </summary>
        private Dictionary<string, double> _triggersDate;

        /// <summary>
        /// True after an Fc or Field transition and false after their *Ext variants. While true,
        /// Vrms measures are drawn on the WAVE signal.
        /// </summary>
        private bool _tptEmulation;

        /// <summary>
        /// The first C1 edge is not drawn when it arrives. It is kept in the three fields below
        /// until a second C1 event comes in.
        /// </summary>
        private bool _firstC1Detect;

        /// <summary>
        /// Date of the buffered first C1 edge, or -1 once it has been drawn or before any C1 event.
        /// </summary>
        private double _firstC1Date;

        private int _firstC1Y;

        private bool _firstC2Detect;

        private double _firstC2Date;

        private int _firstC2Y;

        private bool _firstC7Detect;

        private double _firstC7Date;

        private int _firstC7Y;

        /// <summary>
        /// Set by C4Detected. Decides whether a C4Error needs an anchor point or is skipped.
        /// </summary>
        private bool _firstC4Detected;

        /// <summary>
        /// Set once S2 has received its initial level-0 step at x = 30.
        /// </summary>
        private bool _firstS2Detected;

        private bool _firstS1Detected;

        /// <summary>
        /// True between an SxEnabled frame and the next SxDisabled frame. Selects which date bound
        /// filters S1 and S2 events.
        /// </summary>
        private bool _enableLogicalSx;

        /// <summary>
        /// Date of the last SxEnabled frame, or -1 before any.
        /// </summary>
        private double _startDateLogicalSx;

        /// <summary>
        /// Date of the last SxDisabled frame. Starts at positive infinity, so every S1/S2 event
        /// passes until such a frame is seen.
        /// </summary>
        private double _endDateLogicalSx;

        /// <summary>
        /// Last carrier frequency in MHz from an MP007 Frequency measure. 0 means none is known
        /// yet; C4Error sets it back to 0.
        /// </summary>
        private double _frequence;

        /// <summary>
        /// Last FcError measure in kHz. 0 means none; Wpc_FrequencyError resets it.
        /// </summary>
        private double _frequenceWpc;

        /// <summary>
        /// Last non-MP007 Frequency measure, converted by ConvertsDutyCycleMeasureTo_tenthPercent.
        /// Shown with a "%" label.
        /// </summary>
        private double _dutyCycle;

        /// <summary>
        /// Last non-MP007 Phase measure, shown with a degree label.
        /// </summary>
        private double _phaseRadio;

        /// <summary>
        /// False until the first phase measure after a reset, so that first measure never produces
        /// a Wpc_PhaseError marker.
        /// </summary>
        private bool _firstMesurePhase_found;

        /// <summary>
        /// Public delegate called with (event date, frequency, ETU value). It returns the event's X
        /// position in ETU.
        /// </summary>
        public CMelleVel.ConvertToEtu ConvertToEtuEvent;

        private double _etuValue;

        /// <summary>
        /// -1 means the burst start date has not yet been read from the decoder.
        /// </summary>
        private double _startRfBurstMeasureTime = -1;
        #endregion

        #region Constructor
        /// <summary>
        /// Lazy calls this only once, so later resets go through the static Reinit.
        /// </summary>
        private SignalEventDrawer()
        {
            ReinitDrawer(null);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears all drawing state of the shared instance and registers the given ETU callback.
        /// </summary>
        public static void Reinit(CMelleVel.ConvertToEtu convertToEtu)
        {
            Instance.ReinitDrawer(convertToEtu);
        }

        /// <summary>
        /// Restores every state field to its starting value and gives each dictionary and the burst
        /// list a new empty instance, so points already placed in EventModel are not touched.
        /// PreviewFrequence is the only state field left as it is.
        /// </summary>
        private void ReinitDrawer(CMelleVel.ConvertToEtu convertToEtu)
        {
            _etuValue = DefaultEtu;

            _lastFsDetect = 0;
            _firstFSDetect = false;

            _lastModulation = 0;
            _lastModulationTransmitter = 0;

            _lastFcDetect = 0;
            _lastFcDetectExt = 0;

            _lastPhaseChange = 0;
            _tptEmulation = true;

            _firstC7Detect = false;
            _firstC7Date = -1;
            _firstC7Y = 0;
            _lastC7Change = 0;

            _firstC2Detect = false;
            _firstC2Date = -1;
            _firstC2Y = 0;
            _lastC2Change = 0;

            _firstC1Detect = false;
            _firstC1Date = -1;
            _firstC1Y = 0;
            _lastC1Change = 0;

            _firstS2Detected = false;
            _firstS1Detected = false;
            _lastC6S1Change = 0;
            _lastC6S2Change = 0;
            _firstC4Detected = false;
            _startDateLogicalSx = -1;
            _endDateLogicalSx = double.PositiveInfinity;

            _frequence = 0;
            _frequenceWpc = 0;
            _phaseRadio = 0;
            _dutyCycle = 0;
            _firstMesurePhase_found = false;

            _measurementDelay = 0;
            _startRfBurstMeasureTime = -1;
            _measurementRfPeriod = 0;
            _burstRfEventList = new List<CEventBase>();

            _triggersValues = new Dictionary<string, int>();
            _triggersCount = new Dictionary<string, int>();
            _triggersFirstPointY = new Dictionary<string, int>();
            _triggersDate = new Dictionary<string, double>();

            // Necessary to avoid double registration because Lazy is unbreakable. 
            if (ConvertToEtuEvent != null)
            {
                ConvertToEtuEvent -= convertToEtu;
            }

            // Adding a null delegate leaves the field unchanged, so Reinit(null) keeps any
            // callback already registered.
            ConvertToEtuEvent += convertToEtu;
        }

        /// <summary>
        /// Extends 13 fixed signals to endDate, each at its last drawn level.
        /// </summary>
        public static void ExtendSignals(double endDate)
        {
            Instance.ExtendEventSignals(endDate);
        }
        /// <summary>
        /// Each call names its signal through ChooseSignalNameFromColor, so the points go to the
        /// same signal names that DrawSignalEvents draws on.
        /// </summary>
        private void ExtendEventSignals(double endDate)
        {
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TriggerEvent.Emission), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TriggerEvent.EmissionEnd), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TriggerEvent.MeasureStart), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TriggerEvent.WfEmission), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TriggerEvent.WfReception), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500MeasurementEvent.MeanCurrent), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500MeasurementEvent.Vin), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.FcDetected), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.FcDetectedExt), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.FsDetectedExt), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.PhaseStart), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.ModUntervDetectedExt), endDate);
            ModelAddFictivePoint(EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500MeasurementEvent.Vrms), endDate);
        }

        /// <summary>
        /// A signal with no points is skipped. Otherwise a point at (endDate, last Y) is added with
        /// no color or title, which extends the line flat to endDate.
        /// </summary>
        private void ModelAddFictivePoint(string triggerSignalName, double endDate)
        {
            int nbPoints = EventModel.CountPoints(triggerSignalName);

            if (nbPoints > 0)
            {
                CPoint lastPoint = EventModel.GetPoint(triggerSignalName, nbPoints - 1);
                double yValue = lastPoint.YValue;
                CPoint fictivePoint = new CPoint(endDate, yValue);
                EventModel.AddEventToModel(triggerSignalName, fictivePoint);
            }
        }

        /// <summary>
        /// DrawSignals events on the layout according selected date and selected signals
        /// </summary>
        /// <param name="contactLessEvent">TraceEvent  </param>
        /// <param name="isMp007"></param>
        public static void DrawSignals(CMp500LogEvent contactLessEvent, bool isMp007)
        {
            Instance.DrawSignalEvents(contactLessEvent, isMp007);
        }

        /// <summary>
        /// Add signal points to top of signal ligne
        /// </summary>
        /// <param name="signalName"></param>
        /// <param name="currentEventY"></param>
        /// <param name="currentEventX"></param>
        /// <param name="previousEventY"></param>
        /// <param name="color"></param>
        /// <param name="title"></param>
        /// <param name="direction"></param>
        /// <param name="etuValue"></param>
        private void AddSignalPoints(string signalName, int currentEventY, double currentEventX, double previousEventY, Color color,
            string title, byte direction, double etuValue = 0)
        {
            // Each call adds two points: a corner at the new date on the previous level, then the
            // new level at the same date. The line runs flat from the last point and then jumps
            // straight up or down. Example: previous level 0, new level 1 at date 500 gives
            // (500,0) and (500,1).
            double firstPointX;
            double firstPointY;

            // We have to add a first point to have a straight line on the first point
            // If it is the first point then we add a second one at the same coordinates
            if (EventModel.CountPoints(signalName) == 0)
            {
                // On an empty signal previousEventY is ignored, and the line starts flat at the
                // new level from x = 0. For example, a first call with level 1 at 300 gives (0,1)
                // and (300,1).
                firstPointX = 0;
                firstPointY = currentEventY;
            }
            else
            {
                firstPointX = currentEventX;
                firstPointY = previousEventY;
            }
            
            CPoint point = new CPoint(firstPointX, firstPointY) { Color = color, Title = title, Sender = direction, EtuValue = etuValue };
            EventModel.AddEventToModel(signalName, point);

            // Second point at the final position
            point = new CPoint(currentEventX, currentEventY) { Color = color, Title = title, Sender = direction, EtuValue = etuValue };
            EventModel.AddEventToModel(signalName, point);
        }

        /// <summary>
        /// Recover the event information and call the function to draw it
        /// </summary>
        /// <param name="contactLessEvent">Contact less event to show</param>
        /// <param name="isMp007"></param>
        private void DrawSignalEvents(CMp500LogEvent contactLessEvent, bool isMp007)
        {
            // Hidden events add no points and leave every state field unchanged.
            if (contactLessEvent.EventShouldNotBeDisplayed)
            {
                return;
            }

            // The index is stored in each point's Sender field.
            byte direction = CSenderLabel.DirectionIndex(contactLessEvent.Direction);

            CPoint point;

            // Stays 0 when no ETU callback is registered, so points given this value then carry 0
            // as their ETU position.
            double eventXInEtu = 0;

            if (ConvertToEtuEvent != null)
            {
                // No etu value (frequency) in first chunk
                double frequency = (_frequence == 0) ? PreviewFrequence : _frequence;
                // While no frequency has been measured, PreviewFrequence is used instead: 3.25 at
                // first, then the value kept by the last C4Error.
                eventXInEtu = ConvertToEtuEvent(contactLessEvent.EventDate, frequency, _etuValue);
            }

            // Manage EMp500TransitionEvents
            if (contactLessEvent.Equals(EMp500TraceEventType.TransitionEvent))
            {
                Mp500TransitionEvent transition = contactLessEvent as Mp500TransitionEvent;
                Color transitionColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(transition.TransitionType);
                // Get the name of the signal
                String signalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(transition.TransitionType);
                // A Falling transition is drawn at level 1 and every other state at level 0.
                int y = (transition.TransitionState == EMp500TransitionState.Falling) ? 1 : 0;

                // Types within one case group share a single last-level field. The starting level
                // of a step therefore comes from the last event of any type in that group,
                // whichever signal name that event drew on.
                switch (transition.TransitionType)
                {
                    case EMp500TransitionEvent.FcNotDetected:
                    case EMp500TransitionEvent.FcDetected:
                    case EMp500TransitionEvent.FieldOn:
                    case EMp500TransitionEvent.FieldOff:
                        AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastFcDetect, transitionColor, transition.ValueNode.Value, direction);
                        _lastFcDetect = y;
                        // Marks that Vrms measures are drawn on the WAVE signal until an *Ext Fc
                        // or Field transition clears this flag.
                        _tptEmulation = true;
                        break;
                    case EMp500TransitionEvent.FcNotDetectedExt:
                    case EMp500TransitionEvent.FcDetectedExt:
                    case EMp500TransitionEvent.FieldOnExt:
                    case EMp500TransitionEvent.FieldOffExt:
                        AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastFcDetectExt, transitionColor, transition.ValueNode.Value, direction);
                        _tptEmulation = false;
                        _lastFcDetectExt = y;
                        break;
                    case EMp500TransitionEvent.FsDetected:
                    case EMp500TransitionEvent.FsDetectedExt:
                        // On MP007 only, the first FS or FsExt event first adds two points at
                        // (0,0). The signal then starts from the origin before the first real
                        // edge.
                        if (!_firstFSDetect && isMp007)
                        {
                            AddSignalPoints(signalTitle, 0, 0, 0, transitionColor, transition.ValueNode.Value, direction);
                            _firstFSDetect = true;
                        }
                        AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastFsDetect, transitionColor, transition.ValueNode.Value, direction);
                        _lastFsDetect = y;
                        break;
                    case EMp500TransitionEvent.ModUntervDetected:
                    case EMp500TransitionEvent.ModUntervDetectedExt:
                    case EMp500TransitionEvent.ModOtherDetected:
                    case EMp500TransitionEvent.ModOtherDetectedExt:
                    case EMp500TransitionEvent.ModPcdDetected:
                    case EMp500TransitionEvent.ModPcdDetectedExt:
                        AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastModulation, transitionColor, transition.ValueNode.Value, direction);
                        _lastModulation = y;
                        break;
                    case EMp500TransitionEvent.ModTransmitterDetected:
                    case EMp500TransitionEvent.ModTransmitterDetectedExt:
                        AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastModulationTransmitter, transitionColor, transition.ValueNode.Value, direction);
                        _lastModulationTransmitter = y;
                        break;
                    case EMp500TransitionEvent.PhaseStart:
                    case EMp500TransitionEvent.PhaseEnd:
                    case EMp500TransitionEvent.IncidentWave:
                    case EMp500TransitionEvent.ReflectedWave:
                        AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastPhaseChange, transitionColor, transition.ValueNode.Value, direction);
                        _lastPhaseChange = y;
                        break;

                    case EMp500TransitionEvent.C4Detected:
                        _firstC4Detected = true;
                        // A C4Detected mark is a single point at level 1 with its ETU position.
                        // Unlike the step signals, it draws no corner point.
                        point = new CPoint(contactLessEvent.EventDate, 1, eventXInEtu) { Color = transitionColor, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        break;
                    case EMp500TransitionEvent.C4Error:
                        if (!_firstC4Detected && _frequence == 0)
                        {//Value at end of signal
                            break;
                        }

                        // This point is only reached when a frequency is known but no C4Detected
                        // has been drawn. An extra fixed point is then placed before the labelled
                        // one.
                        if (!_firstC4Detected)
                        {//Start point at begining
                            point = new CPoint(10, 1, 0.1) { Color = transitionColor, Sender = direction };
                            EventModel.AddEventToModel(signalTitle, point);
                        }

                        // The label shows the current frequency with two decimals in en-US format.
                        // For example, 13.5612 is rounded to 13.56 and shown as "13.56 MHz".
                        string msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n} MHz", Math.Round(_frequence, 2));
                        point = new CPoint(contactLessEvent.EventDate, 1, eventXInEtu) { Color = transitionColor, Title = msg, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        // The measured frequency becomes the fallback for later ETU conversions.
                        // _frequence is then cleared so the next Frequency measure starts a new
                        // run.
                        PreviewFrequence = _frequence;
                        _frequence = 0;
                        break;
                    case EMp500TransitionEvent.Wpc_Stop:
                        point = new CPoint(contactLessEvent.EventDate, 1) { Color = transitionColor, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        break;
                    case EMp500TransitionEvent.Wpc_CycleError:
                        // The label shows one decimal. For example, a duty cycle of 47.26 gives
                        // "47.3 %". The stored value is cleared afterwards.
                        msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n1} %", Math.Round(_dutyCycle, 2));
                        point = new CPoint(contactLessEvent.EventDate, 1) { Color = transitionColor, Title = msg, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        _dutyCycle = 0;
                        break;
                    case EMp500TransitionEvent.Wpc_Start:
                        point = new CPoint(contactLessEvent.EventDate, 1) { Color = transitionColor, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        break;
                    case EMp500TransitionEvent.Wpc_PhaseError:
                        msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n1}°", Math.Round(_phaseRadio, 2));
                        point = new CPoint(contactLessEvent.EventDate, 1) { Color = transitionColor, Title = msg, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        // Only the flag is cleared, not _phaseRadio, so the next phase measure
                        // updates the value without adding a marker.
                        _firstMesurePhase_found = false;
                        break;
                    case EMp500TransitionEvent.Wpc_FrequencyStop:
                        point = new CPoint(contactLessEvent.EventDate, 1) { Color = transitionColor, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        break;
                    case EMp500TransitionEvent.Wpc_FrequencyError:
                        // The label shows the last FcError value in kHz with one decimal, and the
                        // value is then cleared.
                        msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n1} kHz", Math.Round(_frequenceWpc, 2));
                        point = new CPoint(contactLessEvent.EventDate, 1) { Color = transitionColor, Title = msg, Sender = direction };
                        EventModel.AddEventToModel(signalTitle, point);
                        _frequenceWpc = 0;
                        break;

                    case EMp500TransitionEvent.C1Detected:
                    case EMp500TransitionEvent.C1Error:
                        // The first C1 or C1Error event is only stored: its date and level are
                        // kept and nothing is drawn.
                        if (!_firstC1Detect)
                        {
                            _firstC1Detect = true;
                            _firstC1Date = contactLessEvent.EventDate;
                            _firstC1Y = y;
                        }
                        else
                        {
                            // The buffered first edge is drawn once, just before the second event.
                            // It is given this event's ETU value, and a first edge dated 0 or
                            // earlier is never drawn.
                            if (_firstC1Date > 0)
                            {
                                AddSignalPoints(signalTitle, _firstC1Y, _firstC1Date,
                                    _lastC1Change, transitionColor, transition.ValueNode.Value, direction, eventXInEtu);
                                _lastC1Change = _firstC1Y;
                                _firstC1Date = -1;
                            }

                            // Example: first edge at 100 with level 0, second at 250 with level 1,
                            // on a signal with points already on it. The first edge adds (100,0)
                            // twice, and this call adds (250,0) and (250,1).
                            AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastC1Change, transitionColor, transition.ValueNode.Value,
                                direction, eventXInEtu);
                            _lastC1Change = y;
                        }
                        break;
                    case EMp500TransitionEvent.C2Detected:
                    case EMp500TransitionEvent.C2Error:
                        // Same buffering as C1, using the C2 fields.
                        if (!_firstC2Detect)
                        {
                            _firstC2Detect = true;
                            _firstC2Date = contactLessEvent.EventDate;
                            _firstC2Y = y;
                        }
                        else
                        {
                            if (_firstC2Date > 0)
                            {
                                AddSignalPoints(signalTitle, _firstC2Y, _firstC2Date, _lastC2Change, transitionColor, transition.ValueNode.Value,
                                    direction, eventXInEtu);

                                _lastC2Change = _firstC2Y;
                                _firstC2Date = -1;
                            }
                            AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastC2Change, transitionColor, transition.ValueNode.Value,
                                direction, eventXInEtu);
                            _lastC2Change = y;
                        }
                        break;
                    case EMp500TransitionEvent.C7Detected:
                    case EMp500TransitionEvent.C7Error:
                        // Same buffering as C1, using the C7 fields.
                        if (!_firstC7Detect)
                        {
                            _firstC7Detect = true;
                            _firstC7Date = contactLessEvent.EventDate;
                            _firstC7Y = y;
                        }
                        else
                        {
                            if (_firstC7Date > 0)
                            {
                                AddSignalPoints(signalTitle, _firstC7Y, _firstC7Date, _lastC7Change, transitionColor, transition.ValueNode.Value,
                                    direction, eventXInEtu);

                                _lastC7Change = _firstC7Y;
                                _firstC7Date = -1;
                            }

                            AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastC7Change, transitionColor, transition.ValueNode.Value,
                                direction, eventXInEtu);

                            _lastC7Change = y;
                        }
                        break;
                    case EMp500TransitionEvent.S1Changed:
                    case EMp500TransitionEvent.S1Error:
                        // && binds tighter than ||. An event passes if Sx is enabled and the event
                        // is after the enable date, or if Sx is disabled and the event is before
                        // the disable date. Example: with Sx enabled at 1000, an S1 at 900 is
                        // dropped and one at 1200 is drawn.
                        if (_enableLogicalSx && contactLessEvent.EventDate > _startDateLogicalSx ||
                            !_enableLogicalSx && contactLessEvent.EventDate < _endDateLogicalSx)
                        {
                            if (!_firstS1Detected)
                            {
                                _firstS1Detected = true;
                                // The first accepted S1 event first adds a level-0 step at x = 30,
                                // starting from _lastC6S1Change, before its own edge.
                                AddSignalPoints(signalTitle, 0, 30, _lastC6S1Change, transitionColor, transition.ValueNode.Value,
                                    direction, eventXInEtu);
                            }

                            AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastC6S1Change, transitionColor, transition.ValueNode.Value,
                                direction, eventXInEtu);

                            _lastC6S1Change = y;
                        }
                        break;
                    case EMp500TransitionEvent.S2Changed:
                    case EMp500TransitionEvent.S2Error:
                        if (_enableLogicalSx && contactLessEvent.EventDate > _startDateLogicalSx ||
                            !_enableLogicalSx && contactLessEvent.EventDate < _endDateLogicalSx)
                        {
                            if (!_firstS2Detected)
                            {
                                _firstS2Detected = true;
                                // Same initial step at x = 30 as for S1.
                                AddSignalPoints(signalTitle, 0, 30, _lastC6S2Change, transitionColor, transition.ValueNode.Value,
                                    direction, eventXInEtu);
                            }

                            AddSignalPoints(signalTitle, y, contactLessEvent.EventDate, _lastC6S2Change, transitionColor, transition.ValueNode.Value,
                                direction, eventXInEtu);

                            _lastC6S2Change = y;
                        }
                        break;
                    default:
                        break;

                }

            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.GenerationEvent))
            {
                Color gnrRfColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(contactLessEvent.LogEventType.Mp500EventType);
                string gnrRfSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);
                // Generation, emission-end, measure-start, WF and transmission events are each
                // drawn as one point at level 0, labelled with the event's text.
                point = new CPoint(contactLessEvent.EventDate, 0) { Color = gnrRfColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(gnrRfSignalTitle, point);
            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.EmissionEnd))
            {
                Color color = EventModel.EventDrawingSelector.ChooseColorfromAvailables(contactLessEvent.LogEventType.Mp500EventType);
                string signalName = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);
                point = new CPoint(contactLessEvent.EventDate, 0) { Color = color, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(signalName, point);
            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.MeasureStart))
            {
                Color measureColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(contactLessEvent.LogEventType.Mp500EventType);
                string measureSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);
                point = new CPoint(contactLessEvent.EventDate, 0) { Color = measureColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(measureSignalTitle, point);
            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.WfEmissionStart))
            {
                // A WF emission start with null or empty text adds no point.
                if (string.IsNullOrEmpty(contactLessEvent.ValueNode.Value))
                {
                    return;
                }

                Color wfColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(contactLessEvent.LogEventType.Mp500EventType);
                string wfSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);
                point = new CPoint(contactLessEvent.EventDate, 0) { Color = wfColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(wfSignalTitle, point);
            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.WfReceptionStart))
            {
                Color wfrColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(contactLessEvent.LogEventType.Mp500EventType);
                string wfrSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);
                point = new CPoint(contactLessEvent.EventDate, 0) { Color = wfrColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(wfrSignalTitle, point);
            }

            else if (contactLessEvent.Equals(EMp500TraceEventType.TransmissionEvent))
            {
                Color wfrColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(contactLessEvent.LogEventType.Mp500EventType);
                string wfrSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);
                point = new CPoint(contactLessEvent.EventDate, 0) { Color = wfrColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(wfrSignalTitle, point);
            }

            else if (contactLessEvent.Equals(EMp500TraceEventType.SequenceEvent))
            {
                Mp500SequenceEvent sequence = contactLessEvent as Mp500SequenceEvent;
                // The color comes from the sequence subtype, but the signal name comes from the
                // log event type.
                Color sequenceColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(sequence.SequenceType);
                string sequenceSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(contactLessEvent.LogEventType.Mp500EventType);

                if (!contactLessEvent.EventShouldNotBeDisplayed)
                {
                    bool isError = sequence.SequenceType == EMp500SequenceEvent.Error;

                    // A sequence is drawn as two level-1 points at its start and end dates. Both
                    // are flagged IsError when the subtype is Error.
                    point = new CPoint(contactLessEvent.EventDate, 1) { Title = contactLessEvent.ValueNode.Value, Color = sequenceColor, Sender = direction, IsError = isError };
                    EventModel.AddEventToModel(sequenceSignalTitle, point);

                    point = new CPoint(contactLessEvent.EventDateEnd, 1) { Title = contactLessEvent.ValueNode.Value, Color = sequenceColor, Sender = direction, IsError = isError };
                    EventModel.AddEventToModel(sequenceSignalTitle, point);
                }
            }

            else if (contactLessEvent.Equals(EMp500TraceEventType.TriggerEvent))
            {
                Mp500TriggerEvent trigger = contactLessEvent as Mp500TriggerEvent;
                Color triggerColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(trigger.TriggerType);

                // Get the name of the signal
                string signalName = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(trigger.TriggerType);

                if (contactLessEvent.EventShouldNotBeDisplayed)
                {
                    return;
                }

                // All four trigger dictionaries get their keys together, so a key in
                // _triggersValues means the first trigger was already recorded. That first trigger
                // is only stored, not drawn.
                if (!_triggersValues.ContainsKey(signalName))
                {
                    // Reserved counts as level 0; every other state is drawn at its integer enum
                    // value.
                    int firstValue = trigger.TriggerState.Equals(EMp500TriggerState.Reserved) ? 0 : (int)trigger.TriggerState;
                    _triggersFirstPointY.Add(signalName, firstValue);
                    _triggersValues.Add(signalName, 1);
                    _triggersCount.Add(signalName, 1);
                    _triggersDate.Add(signalName, contactLessEvent.EventDate);
                }
                else
                {
                    // On the second trigger of a signal, the held-back first trigger is drawn
                    // before the new one. Example: first trigger level 0 at 100, second level 1 at
                    // 200, on an empty signal. The points are (0,1), (0,1), (100,1), (100,0),
                    // (200,0), (200,1).
                    if (_triggersCount.ContainsKey(signalName) && _triggersCount[signalName] == 1)
                    {
                        // Draw line end of mire
                        AddSignalPoints(signalName, 1, 0, _triggersFirstPointY[signalName], triggerColor, contactLessEvent.ValueNode.Value, direction);

                        // Draw the first one which corresponds to the emission of the source ON
                        AddSignalPoints(signalName, _triggersFirstPointY[signalName], _triggersDate[signalName], 1, triggerColor,
                            contactLessEvent.ValueNode.Value, direction);

                        _triggersValues[signalName] = _triggersFirstPointY[signalName];

                        // Count 2 keeps the held-back trigger from being drawn a second time.
                        _triggersCount[signalName] = 2;
                    }

                    int newYValue = trigger.TriggerState.Equals(EMp500TriggerState.Reserved) ? 0 : (int)trigger.TriggerState;
                    // Draw the new value
                    AddSignalPoints(signalName, newYValue, contactLessEvent.EventDate, _triggersValues[signalName], triggerColor,
                        contactLessEvent.ValueNode.Value, direction);

                    // The new level becomes the starting level of the next trigger's step.
                    _triggersValues[signalName] = newYValue;
                }
            }

            else if (contactLessEvent.Equals(EMp500TraceEventType.ExchangeByteEvent))
            {
                Mp500ExchangeByteEvent exchangeByteEvent = contactLessEvent as Mp500ExchangeByteEvent;

                Color exchangeByteColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(exchangeByteEvent.FrameOrigin);

                string dataSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(exchangeByteEvent.TechnologyType, exchangeByteEvent.FrameOrigin);

                // An exchange is drawn as two level-1 points at its start and end dates.
                point = new CPoint(contactLessEvent.EventDate, 1) { Color = exchangeByteColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                // Only contact protocols get an ETU position. Both points get the ETU value
                // computed from the start date.
                if (IsContactProtocol(exchangeByteEvent.EventProtocol))
                {
                    point.EtuValue = eventXInEtu;
                }
                EventModel.AddEventToModel(dataSignalTitle, point);

                point = new CPoint(contactLessEvent.EventDateEnd, 1) { Color = exchangeByteColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                if (IsContactProtocol(exchangeByteEvent.EventProtocol))
                {
                    point.EtuValue = eventXInEtu;
                }
                EventModel.AddEventToModel(dataSignalTitle, point);
            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.FrameEvent))
            {

                Mp500FrameEvent frameEvent = contactLessEvent as Mp500FrameEvent;

                // Manage sending Sx frames
                if (frameEvent.TechnologyType == EMp500TechnologyType.Iso14443_B3Layer)
                {
                    // ISO 14443 B3-layer frames all go to the fixed "Flow Control" signal at level
                    // 0, whatever their origin.
                    Color color = EventModel.EventDrawingSelector.ChooseColorfromAvailables(frameEvent.FrameOrigin);
                    point = new CPoint(contactLessEvent.EventDate, 0) { Color = color, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                    EventModel.AddEventToModel("Flow Control", point);

                    // SxEnabled and SxDisabled frames open or close the date window that filters
                    // S1 and S2 transitions. Only the bound for the new state is updated.
                    if (frameEvent.FrameType == EMp500FrameEventType.SxEnabled)
                    {
                        _enableLogicalSx = true;
                        _startDateLogicalSx = contactLessEvent.EventDate;
                    }
                    else if (frameEvent.FrameType == EMp500FrameEventType.SxDisabled)
                    {
                        _enableLogicalSx = false;
                        _endDateLogicalSx = contactLessEvent.EventDate;
                    }
                }
                else
                {
                    Color frameColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(frameEvent.FrameOrigin);
                    string frameSignalTitle =
                        EventModel.EventDrawingSelector.ChooseSignalNameFromColor(frameEvent.TechnologyType, frameEvent.FrameOrigin);


                    // Other frames are drawn as two level-1 points at their start and end dates,
                    // on a signal picked by technology and origin.
                    point = new CPoint(contactLessEvent.EventDate, 1) { Color = frameColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                    EventModel.AddEventToModel(frameSignalTitle, point);

                    point = new CPoint(contactLessEvent.EventDateEnd, 1) { Color = frameColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                    EventModel.AddEventToModel(frameSignalTitle, point);
                }
            }

            else if (contactLessEvent.Equals(EMp500TraceEventType.Measurement))
            {

                Mp500MeasurementEvent measure = contactLessEvent as Mp500MeasurementEvent;
                // Measures without a complete value are ignored.
                if (measure.ContainsCompleteMeasure)
                {
                    Color measureColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(measure.MeasurementType);
                    string measureSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(measure.MeasurementType);

                    if (measure.MeasurementType.Equals(EMp500MeasurementEvent.FcError))
                    {
                        double wpcfrequence = measure.MeasuredValue;
                        double lastFrequenceWpc = _frequenceWpc;
                        // The new reading is stored before the check below, which compares it
                        // against the previous one.
                        _frequenceWpc = CFormulas.ConvertsFrequencyMeasureTo_kHz((decimal)wpcfrequence);
                        // When a non-zero previous reading differs from the new one, a pair of
                        // points at the measure date and date + 1 is added on the
                        // Wpc_FrequencyStop signal. The pair is labelled with the previous value.
                        // A first reading after a reset (previous 0) adds no marker.
                        if (!lastFrequenceWpc.MpEqual10DigitsPrecision(0) && !lastFrequenceWpc.MpEqual10DigitsPrecision(_frequenceWpc))
                        {
                            string markerSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.Wpc_FrequencyStop);
                            string msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n1} kHz", Math.Round(lastFrequenceWpc, 2));
                            point = new CPoint(measure.EventDate, 1) { Title = msg, Color = measureColor, Sender = direction };
                            EventModel.AddEventToModel(markerSignalTitle, point);
                            point = new CPoint(measure.EventDate + 1, 1) { Color = measureColor, Sender = direction };
                            EventModel.AddEventToModel(markerSignalTitle, point);
                        }
                    }
                    // Specific behaviours if it is Voltage or Frequency and HighMin doesn't exist, then LowMax
                    else if (measure.ContainsCompleteMeasure)
                    {
                        // Specific case for frequency measure
                        if (measure.MeasurementType.Equals(EMp500MeasurementEvent.Frequency))
                        {
                            double measuredValue = measure.MeasuredValue;
                            // On MP007 a Frequency measure is the carrier frequency in MHz.
                            // Otherwise it is handled as a duty cycle.
                            if (isMp007)
                            {
                                double lastfrequence = _frequence;
                                _frequence = CFormulas.ConvertsFrequencyMeasureTo_MHz((decimal)measuredValue);
                                // Example: the stored frequency is 13.56 and the new reading is
                                // 13.60. A marker labelled "13.56 MHz" is placed on the C4Detected
                                // signal, with its second point at date + 1 and ETU + 0.01.
                                if (!lastfrequence.MpEqual10DigitsPrecision(0) && !lastfrequence.MpEqual10DigitsPrecision(_frequence))
                                {
                                    string markerSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.C4Detected);
                                    string msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n} MHz", Math.Round(lastfrequence, 2));
                                    point = new CPoint(measure.EventDate, 1, eventXInEtu) { Color = measureColor, Title = msg, Sender = direction };
                                    EventModel.AddEventToModel(markerSignalTitle, point);
                                    point = new CPoint(measure.EventDate + 1, 1, eventXInEtu + 0.01) { Color = measureColor, Sender = direction };
                                    EventModel.AddEventToModel(markerSignalTitle, point);
                                }
                            }
                            else
                            {
                                double lastdutyCycle = _dutyCycle;
                                _dutyCycle = CFormulas.ConvertsDutyCycleMeasureTo_tenthPercent((decimal)measuredValue);
                                // Same marker rule as above, using the duty cycle and the Wpc_Stop
                                // signal.
                                if (!lastdutyCycle.MpEqual10DigitsPrecision(0) && !lastdutyCycle.MpEqual10DigitsPrecision(_dutyCycle))
                                {
                                    string markerSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.Wpc_Stop);
                                    string msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n1} %", Math.Round(lastdutyCycle, 2));
                                    point = new CPoint(measure.EventDate, 1) { Color = measureColor, Title = msg, Sender = direction };
                                    EventModel.AddEventToModel(markerSignalTitle, point);
                                    point = new CPoint(measure.EventDate + 1, 1) { Color = measureColor, Sender = direction };
                                    EventModel.AddEventToModel(markerSignalTitle, point);
                                }
                            }
                        }
                        else if (measure.MeasurementType.Equals(EMp500MeasurementEvent.Phase))
                        {
                            double measuredValue = measure.MeasuredValue;
                            if (isMp007)
                            {
                                // On MP007 the phase is converted with
                                // ConvertsVoltageMeasureTo_etu and drawn as a level-0 point with
                                // that value as its label.
                                var stm = CFormulas.ConvertsVoltageMeasureTo_etu((decimal)measuredValue);
                                string msg = stm.ToString();
                                point = new CPoint(contactLessEvent.EventDate, 0) { Color = measureColor, Title = msg, Sender = direction };
                                EventModel.AddEventToModel(measureSignalTitle, point);
                            }
                            else
                            {
                                var lastphaseRadio = _phaseRadio;
                                _phaseRadio = CFormulas.ConvertsPhaseMeasureTo_tenthdegre((decimal)measuredValue);
                                // After the first phase measure, any change adds a marker pair on
                                // the Wpc_PhaseError signal, labelled with the previous value.
                                if (_firstMesurePhase_found && !lastphaseRadio.MpEqual10DigitsPrecision(_phaseRadio))
                                {
                                    string markerSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EMp500TransitionEvent.Wpc_PhaseError);
                                    string msg = string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:n1}°", Math.Round(lastphaseRadio, 2));
                                    point = new CPoint(measure.EventDate, 1) { Color = measureColor, Title = msg, Sender = direction };
                                    EventModel.AddEventToModel(markerSignalTitle, point);
                                    point = new CPoint(measure.EventDate + 1, 1) { Color = measureColor, Sender = direction };
                                    EventModel.AddEventToModel(markerSignalTitle, point);
                                }
                                _firstMesurePhase_found = true;
                            }
                        }
                        else
                        {
                            double measuredValue = measure.MeasuredValue;
                            // Mean current is drawn in nA, and Vin and Vrms in mV. Any other type
                            // is drawn with its raw value.
                            if (measure.MeasurementType.Equals(EMp500MeasurementEvent.MeanCurrent))
                            {
                                measuredValue = CFormulas.ConvertsCurrentMeasureTo_nA((decimal)measuredValue);
                            }
                            else if (measure.MeasurementType.Equals(EMp500MeasurementEvent.Vin))
                            {
                                measuredValue = CFormulas.ConvertsVoltageMeasureTo_mV((decimal)measuredValue);
                            }
                            else if (measure.MeasurementType.Equals(EMp500MeasurementEvent.Vrms))
                            {
                                // While the last Fc/Field transition was not an *Ext one, Vrms
                                // goes to the WAVE signal with its color instead of its own
                                // signal.
                                if (_tptEmulation)
                                {
                                    measureColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(EDrawEventValue.WAVE);
                                    measureSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(EDrawEventValue.WAVE);
                                }
                                measuredValue = CFormulas.ConvertsVoltageMeasureTo_mV((decimal)measuredValue);
                            }

                            int nbPoints = EventModel.CountPoints(measureSignalTitle);

                            // When the signal already has at least two points, the last level is
                            // repeated at this date first, so the line runs flat and then jumps.
                            // Example: last 3300 at 100, new 3200 at 200 gives (200,3300) and
                            // (200,3200).
                            if (nbPoints > 1)
                            {
                                double lastYValue = EventModel.GetPoint(measureSignalTitle, nbPoints - 1).YValue;
                                CPoint fictivePoint = new CPoint(contactLessEvent.EventDate, lastYValue) { Color = measureColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                                EventModel.AddEventToModel(measureSignalTitle, fictivePoint);
                            }

                            point = new CPoint(contactLessEvent.EventDate, measuredValue) { Color = measureColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                            EventModel.AddEventToModel(measureSignalTitle, point);
                        }
                    }
                    }
            }
            else if (contactLessEvent.Equals(EMp500TraceEventType.VmaxMeasurement))
            {
                Mp500VmaxMeasurementEvent measure = contactLessEvent as Mp500VmaxMeasurementEvent;

                // Incomplete Vmax measures are ignored.
                if (!measure.ContainsCompleteMeasure)
                {
                    return;
                }

                Color measureColor = EventModel.EventDrawingSelector.ChooseColorfromAvailables(measure.MeasurementType);
                string measureSignalTitle = EventModel.EventDrawingSelector.ChooseSignalNameFromColor(measure.MeasurementType);
                double measuredValue = measure.MeasuredValue;

                if (measure.MeasurementType.Equals(EMp500VmaxMeasurementEvent.MaxVrms))
                {
                    // Only MaxVrms is converted to mV; any other Vmax type is drawn raw.
                    measuredValue = CFormulas.ConvertsVoltageMeasureTo_mV((decimal)measuredValue);
                }

                int nbPoints = EventModel.CountPoints(measureSignalTitle);

                // Same flat-then-jump step as for ordinary measures.
                if (nbPoints > 1)
                {
                    double lastYValue = EventModel.GetPoint(measureSignalTitle, nbPoints - 1).YValue;
                    CPoint fictivePoint = new CPoint(contactLessEvent.EventDate, lastYValue) { Color = measureColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                    EventModel.AddEventToModel(measureSignalTitle, fictivePoint);
                }

                point = new CPoint(contactLessEvent.EventDate, measuredValue) { Color = measureColor, Title = contactLessEvent.ValueNode.Value, Sender = direction };
                EventModel.AddEventToModel(measureSignalTitle, point);
            }
        }

        /// <summary>
        /// Draws the BurstRf measures associated with RFError AttenuatorError and BurstRf
        /// </summary>
        /// <param name="cMp500HeaderContactLess"></param>
        /// <param name="eventsList"></param>
        /// <param name="eventBlockNumber"></param>
        /// <param name="blockContainsHeader"></param>
        /// <param name="entryDecoder"></param>
        /// <param name="mpLogDecoder"></param>
        /// <returns></returns>
        public static double DrawMeasures(CMp500HeaderContactLess cMp500HeaderContactLess, List<CEventBase> eventsList, int eventBlockNumber,
            bool blockContainsHeader, CDecoder entryDecoder, CDecoderMPLogC mpLogDecoder)
        {
            return Instance.DrawMeasureEvents(cMp500HeaderContactLess, eventsList, eventBlockNumber, blockContainsHeader, entryDecoder, mpLogDecoder);
        }

        /// <summary>
        /// Returns the date of the last burst sample plotted, or 0 when this block plots nothing.
        /// </summary>
        private double DrawMeasureEvents(CMp500HeaderContactLess cMp500HeaderContactLess, List<CEventBase> eventsList, int eventBlockNumber,
            bool blockContainsHeader, CDecoder entryDecoder, CDecoderMPLogC mpLogDecoder)
        {
            if (eventsList == null || eventsList.Count == 0)
            {
                return 0;
            }

            // A block whose first event is "End Measure" closes a burst and triggers plotting of
            // the buffered samples.
            bool containsMeasurementEnd = eventsList[0].ValueNode.Value == "End Measure";

            // true if measure contains a BurstRf measurement
            if (cMp500HeaderContactLess.TraceType == CTraceEvents.ETraceType.Rfer)
            {
                // Example: FRf of 1000 gives a period of 1000 between samples.
                _measurementRfPeriod = 1000000 / cMp500HeaderContactLess.FRf;
                _measurementDelay = cMp500HeaderContactLess.BurstDelay;
                // Only numbered blocks without a header, and other than the closing one, add their
                // events to the buffer.
                if (eventBlockNumber != -1 && !blockContainsHeader && !containsMeasurementEnd)
                {
                    _burstRfEventList.AddRange(eventsList);
                }
            }

            // The burst start date is read from the decoder only once, then kept until
            // ReinitDrawer.
            if (_startRfBurstMeasureTime == -1 && !blockContainsHeader && mpLogDecoder != null)
            {
                _startRfBurstMeasureTime = mpLogDecoder.BurstMeasureStartDate;
            }

            double newStartDate = 0;

            // If contains the end of the measure, draw measures
            if (containsMeasurementEnd && _startRfBurstMeasureTime != -1 && !blockContainsHeader && _burstRfEventList.Count > 0)
            {
                BurstRfEvent burstRf = _burstRfEventList[0] as BurstRfEvent;

                string signalTitle;

                // The first buffered event picks the signal registered with AddKey. A non-BurstRf
                // event or range X1 selects measurement 0; any other range selects measurement 1.
                if (burstRf == null || burstRf.Range == EBurstRfRange.X1)
                {
                    signalTitle = EventModel.SignalNames[EDrawEventValue.BURST_RF_MEASUREMENT_0];
                }
                else
                {
                    signalTitle = EventModel.SignalNames[EDrawEventValue.BURST_RF_MEASUREMENT_1];
                }

                EventModel.AddKey(signalTitle);

                int i = 0;
                // The predicate does not depend on the element, so this yields every buffered
                // event when eventBlockNumber is not -1 and none when it is -1.
                IEnumerable<CEventBase> burstRfEvents = _burstRfEventList.TakeWhile(eventBase => eventBlockNumber != -1);
                foreach (CEventBase eventBase in burstRfEvents)
                {
                    burstRf = eventBase as BurstRfEvent;
                    double value = Convert.ToDouble(eventBase.ValueNode.Value);

                    if (burstRf == null || burstRf.Range == EBurstRfRange.X1)
                    {
                        signalTitle = EventModel.SignalNames[EDrawEventValue.BURST_RF_MEASUREMENT_0];
                        // 200mV max in X1
                        value = value * 200d / 65536d;
                    }
                    else
                    {
                        signalTitle = EventModel.SignalNames[EDrawEventValue.BURST_RF_MEASUREMENT_1];
                        value = CFormulas.ConvertsVoltageMeasureTo_mV((decimal)value);
                    }

                    // Do not display measures before most recent current date
                    if (_startRfBurstMeasureTime + _measurementDelay + i * _measurementRfPeriod < entryDecoder.CutFrom)
                    {// begin according x cursor
                        ++i;
                    }
                    else if (_startRfBurstMeasureTime + _measurementDelay + i * _measurementRfPeriod > entryDecoder.CutTo)
                    {// end according x cursor
                        // The first sample past CutTo ends the loop, and any later samples are not
                        // drawn.
                        break;
                    }
                    else
                    { // draw
                        // The window check uses the computed time, but the point is plotted at the
                        // event's own date.
                        EventModel.AddPoint(signalTitle, new CPoint(eventBase.EventDate, value));
                        newStartDate = eventBase.EventDate;
                        ++i;
                    }
                }

                // Clear the RfBurst measure event list
                _burstRfEventList.Clear();
            }

            return newStartDate;
        }

        /// <summary>
        /// Protocols listed here give exchange-byte points an ETU position; any other protocol
        /// leaves it unset.
        /// </summary>
        private bool IsContactProtocol(EProtocol protocol)
        {
            switch (protocol)
            {
                case EProtocol.Iso7816_IsoCard:
                case EProtocol.Iso7816_PpsProprietary:
                case EProtocol.Iso7816_PpsIso:
                case EProtocol.StmTriggerOn:
                case EProtocol.Iso7816_SpecifPps:
                case EProtocol.INVALID_PROTOCOL_eDT:
                case EProtocol.Wwt1:
                    return true;
                default:
                    return false;
            }
        }
        #endregion
    }
}

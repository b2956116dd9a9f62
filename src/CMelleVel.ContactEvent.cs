/*
 * Turns each decoded MP300 contact log event into points on the EventModel chart, or into state
 * that later events read. Before dispatch it records the event date, computes an ETU position
 * through the ConvertToEtuEvent delegate when one is attached, and appends frequency changes to
 * the parallel ETU threshold lists. A switch on the event type then draws contact edges as
 * two-level or three-level traces, auxiliary and SWP signals, ISO and SWP character frames, and
 * titled markers for errors, collisions, ETU values, VCC class, clock changes and overruns. Fields
 * carry state across calls: the held first edges of C1, C2 and C7, the open-frame flags, the
 * logical SOF/EOF flags, the SWP tick shift, and the _clkEvents matrix that clock events fill and
 * the ETU checks read. Many branches read or remove the last point of a signal, so the drawing
 * depends on the order in which events are passed in.
 */
using DecodeUtils.Enums;
using DecodersHandler;
using MelleVel.Drawers.Mp500;
using CEventBase = DecodeUtils.Events.CEventBase;

namespace MelleVel
{
    using System;
    using DecodeUtils.Events;
    using System.Globalization;
    using CMPLogType = DecoderMPLogC.CMPLogType;
    using CMp300LogEvent = DecoderMPLogC.Business.Events.Mp300.CMp300LogEvent;
    using CMpSignalStateChangedEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpSignalStateChangedEvent;
    using CMpAuxiliarySignalsChangedContactEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpAuxiliarySignalsChangedContactEvent;
    using CMpCharacterEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpCharacterEvent;
    using CMpStartBiteEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpStartBiteEvent;
    using CMpCharacterErrorEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpCharacterErrorEvent;
    using CMpOtherEventsEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpOtherEventsEvent;
    using CMpColisionEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpColisionEvent;
    using CMpEtuValueEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpEtuValueEvent;
    using CMpClockEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpClockEvent;
    using CMpVccClassEvent = DecoderMPLogC.Business.Events.Mp300.Contact.CMpVccClassEvent;

    public partial class CMelleVel
    {
        /// <summary>
        /// Takes one decoded event and turns it into chart points or state changes; nothing is
        /// returned. An event that is not a CMp300LogEvent, null included, leaves the model and all
        /// fields untouched, because the type check comes before any assignment. Branches that
        /// return early skip only the drawing that follows them; the date, ETU and threshold
        /// bookkeeping at the top has already run by then.
        /// </summary>
        internal void LoadContactEvent(CEventBase eventBase)
        {
            // A fixed en-US culture is used for the clock frequency titles, so "{0:n}" always
            // prints a dot as the decimal separator. For example, 3.5712 rounded to 3.57 prints
            // "3.57 MHz" whatever the machine locale is.
            var cultureInfo = CultureInfo.GetCultureInfo(@"en-US");
            var logEvent = eventBase as CMp300LogEvent;
            // Stays 0 when no ConvertToEtuEvent delegate is attached, so every point then carries
            // an ETU position of 0.
            double etuValue = 0;
            var etu = 0;
            
            if (null == logEvent)
            {
                return;
            }
            CPoint pointEventModel;
            // The event's direction, reduced to a byte index; every point built below is stamped
            // with it as Sender.
            byte indexSender = DecodeUtils.Enums.CSenderLabel.DirectionIndex(eventBase.Direction);
            
            var eventDate = logEvent.EventDate;
            // Updated before any branch, so it holds this event's date even when the event ends up
            // drawing nothing.
            _lastEventDate = eventDate;

            // The ETU position of this event is computed by the attached delegate from the date,
            // the clock frequency and the current ETU value. While no UICC frequency has been
            // identified (_freq is 0), the forced frequency is copied into _freq and kept there,
            // so later events and the threshold lists see it too.
            if (ConvertToEtuEvent != null)
            {
                if (_freq == 0)
                {
                    _freq = _freqForce;
                }
                etuValue = ConvertToEtuEvent(eventDate, _freq, _etuValue);
            }

            // The three _etuThreshold lists are kept parallel: entry i holds a date, plus the
            // frequency and ETU value in force from that date. A frequency change appends a new
            // entry dated now. The very first entry is dated double.MinValue, so it covers every
            // event. Example: with empty lists, _freq 3.57 and _etuValue 372 give (MinValue, 3.57,
            // 372). A later event with _freq 4 appends (date, 4, 372), and a further event with
            // _freq still 4 appends nothing. ETU value changes are appended in the MpEtuValue
            // branch.
            if (etu == 0)
            {
                if (_etuThresholdFreq.Count > 0 && _etuThresholdFreq[_etuThresholdFreq.Count - 1] != _freq)
                {
                    _etuThresholdDates.Add(eventDate);
                    _etuThresholdFreq.Add(_freq);
                    _etuThresholdValues.Add(_etuValue);
                }
                else if (_etuThresholdFreq.Count <= 0)
                {
                    _etuThresholdDates.Add(double.MinValue);
                    _etuThresholdFreq.Add(_freq);
                    _etuThresholdValues.Add(_etuValue);
                }
            }

            // Start of the drawn range. A signal seen for the first time gets its first point at
            // this X, so its trace begins here rather than at its first edge.
            var cutFrom = _entryDecoder.CutFrom;

            // Dispatch on the MP300 event type. Types without a case draw nothing, although the
            // bookkeeping above has already run for them.
            switch (logEvent.LogEventType.Mp300EventType)
            {
                case CMPLogType.EMPLogEventType.MpSignalStateChanged:
                    // Contact edges: the contact is turned into the signal name that keys its
                    // points in EventModel.
                    CMpSignalStateChangedEvent stateChangeEvent = (CMpSignalStateChangedEvent)logEvent;
                    string name = CMpSignalStateChangedEvent.GetSignalContactsName(stateChangeEvent.Contact, false);
                    // Only the first event for a signal enters this block. It creates the key and
                    // draws the starting level; for C1, C2 and C7 it also replays the held first
                    // edge.
                    if (!EventModel.ContainsPointsKey(name))
                    {
                        switch (stateChangeEvent.Contact)
                        {
                            // For C1, C2 and C7 the very first edge is only stored in _firstC1,
                            // _firstC2 or _firstC7, and the method returns without creating the
                            // key. The second edge of that contact then reaches the key creation
                            // below, and the stored point is appended right after the start point.
                            // The detection flags are not cleared in this method, so each contact
                            // is held back once.
                            case CMpSignalStateChangedEvent.EContacts.C1:
                                if (_firstC1Detect == false)
                                {
                                    _firstC1Detect = true;
                                    // A Stable edge status counts as the low level 0; any other
                                    // status counts as 1.
                                    bool isLow = stateChangeEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Stable;
                                    _firstC1 = new CPoint(eventDate, isLow ? 0 : 1, etuValue){Sender = indexSender};
                                    return;
                                }
                                break;
                            case CMpSignalStateChangedEvent.EContacts.C2:
                                if (_firstC2Detect == false)
                                {
                                    _firstC2Detect = true;
                                    bool isLow = stateChangeEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Stable;
                                    _firstC2 = new CPoint(eventDate, isLow ? 0 : 1, etuValue){Sender = indexSender};
                                    return;
                                }
                                break;
                            case CMpSignalStateChangedEvent.EContacts.C7:
                                if (_firstC7Detect == false)
                                {
                                    _firstC7Detect = true;
                                    bool isLow = stateChangeEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Stable;
                                    _firstC7 = new CPoint(eventDate, isLow ? 0 : 1, etuValue){Sender = indexSender};
                                    return;
                                }
                                break;
                        }

                        // From here on the signal exists, so later events for it skip this whole
                        // block.
                        EventModel.AddKey(name);
                        // Only the contacts listed here get a start point at cutFrom. Every other
                        // contact gets its key with no start point.
                        switch (stateChangeEvent.Contact)
                        {
                            case CMpSignalStateChangedEvent.EContacts.C1:
                            case CMpSignalStateChangedEvent.EContacts.C2:
                            case CMpSignalStateChangedEvent.EContacts.C3:
                            case CMpSignalStateChangedEvent.EContacts.C4:
                            case CMpSignalStateChangedEvent.EContacts.C6:
                            case CMpSignalStateChangedEvent.EContacts.C7:
                            case CMpSignalStateChangedEvent.EContacts.C8:
                            case CMpSignalStateChangedEvent.EContacts.C9:
                                {
                                    // Starting level: with cutFrom at 0 the trace starts low.
                                    // Otherwise the level comes from this event's edge status,
                                    // Stable giving 0 and anything else 1. Example: cutFrom 1500
                                    // with a non-stable status gives a start point of (1500, 1).
                                    double firstValue;
                                    if (cutFrom == 0)
                                    {
                                        firstValue = 0;
                                    }
                                    else
                                    {
                                        firstValue = stateChangeEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Stable ? 0 : 1;
                                    }

                                    // An event marked not to be displayed draws the opposite of
                                    // firstValue, so 1 becomes 0 and 0 becomes 1. Only a displayed
                                    // event stores its start point in _previousGlitches under the
                                    // signal name.
                                    if (eventBase.EventShouldNotBeDisplayed)
                                    {
                                        pointEventModel = new CPoint(cutFrom, firstValue == 0 ? 1 : 0, etuValue){Sender = indexSender};
                                    }
                                    else
                                    {
                                        pointEventModel = new CPoint(cutFrom, firstValue, etuValue){Sender = indexSender};
                                        _previousGlitches[name] = pointEventModel;
                                    }

                                    AddAndCheckContactPoint(name, pointEventModel);
                                    break;
                                }
                        }

                        // The held first edges of C1, C2 and C7 are appended after the start point
                        // at cutFrom. The trace therefore has its start level followed by the edge
                        // that was seen first.
                        switch (stateChangeEvent.Contact)
                        {
                            case CMpSignalStateChangedEvent.EContacts.C1:
                                AddAndCheckContactPoint(name, _firstC1);
                                break;
                            case CMpSignalStateChangedEvent.EContacts.C2:
                                AddAndCheckContactPoint(name, _firstC2);
                                break;
                            case CMpSignalStateChangedEvent.EContacts.C7:
                                AddAndCheckContactPoint(name, _firstC7);
                                break;
                        }

                    }
                    // Hidden events stop here. For a new signal they only decided its starting
                    // level; for a known signal they draw nothing.
                    if (eventBase.EventShouldNotBeDisplayed)
                    {
                        return;
                    }
                    // C16 to C19, Trc, Lft and Aux are drawn as a three-level trace. A rising edge
                    // opens a 0.5 segment, and the matching falling edge goes back to the level
                    // stored when the segment opened. Only Aux points carry an ETU position; the
                    // others use the two-argument point.
                    switch (stateChangeEvent.Contact)
                    {
                        case CMpSignalStateChangedEvent.EContacts.C16:
                        case CMpSignalStateChangedEvent.EContacts.C17:
                        case CMpSignalStateChangedEvent.EContacts.C18:
                        case CMpSignalStateChangedEvent.EContacts.C19:
                        case CMpSignalStateChangedEvent.EContacts.Trc:
                        case CMpSignalStateChangedEvent.EContacts.Lft:
                        case CMpSignalStateChangedEvent.EContacts.Aux:
                            {
                                if (stateChangeEvent.Edge == CMpSignalStateChangedEvent.EEdge.Rising)
                                {
                                    // Rising edge: the current level is the Y of the last point,
                                    // or 0 for an empty trace. A point at that level and a point
                                    // at 0.5 are added at the same date, giving a vertical step
                                    // into the middle band. The first of the two is kept in
                                    // _previousStablePosition for the falling edge. Example: last
                                    // Y 1 and a rising edge at 200 give (200, 1), then (200, 0.5).
                                    double lastValue = 0;
                                    string signalName = CMpSignalStateChangedEvent.GetSignalContactsName(stateChangeEvent.Contact, false);
                                    int pointsCount = EventModel.CountPoints(signalName);
                                    if (0 < pointsCount)
                                    {
                                        lastValue = EventModel.GetPoint(signalName, pointsCount - 1).YValue;
                                    }

                                    pointEventModel = stateChangeEvent.Contact == CMpSignalStateChangedEvent.EContacts.Aux ? new CPoint(eventDate, lastValue, etuValue){Sender = indexSender} : new CPoint(eventDate, lastValue){Sender = indexSender};
                                    _previousStablePosition[signalName] = pointEventModel;

                                    AddAndCheckContactPoint(signalName, pointEventModel);

                                    pointEventModel = stateChangeEvent.Contact == CMpSignalStateChangedEvent.EContacts.Aux ? new CPoint(eventDate, 0.5, etuValue){Sender = indexSender} : new CPoint(eventDate, 0.5){Sender = indexSender};

                                    AddAndCheckContactPoint(signalName, pointEventModel);
                                    return;
                                }
                                else
                                {
                                    // Falling edge: it only draws when the last point is still at
                                    // 0.5, that is, while a rising edge is pending. It adds (date,
                                    // 0.5) to end the middle band, then a point at the stored
                                    // stable level. Continuing the example, a falling edge at 350
                                    // adds (350, 0.5) and (350, 1). With no pending 0.5 point
                                    // nothing is drawn, because the break below leaves the contact
                                    // switch.
                                    var fallingEdgeSignalName = CMpSignalStateChangedEvent.GetSignalContactsName(stateChangeEvent.Contact, false);
                                    var pointsCount = EventModel.CountPoints(fallingEdgeSignalName);
                                    if (0 < pointsCount)
                                    {
                                        if (EventModel.GetPoint(fallingEdgeSignalName, pointsCount - 1).YValue == 0.5)
                                        {
                                            pointEventModel = stateChangeEvent.Contact == CMpSignalStateChangedEvent.EContacts.Aux ? new CPoint(eventDate, 0.5, etuValue){Sender = indexSender} : new CPoint(eventDate, 0.5){Sender = indexSender};
                                            AddAndCheckContactPoint(fallingEdgeSignalName, pointEventModel);
                                            pointEventModel = stateChangeEvent.Contact == CMpSignalStateChangedEvent.EContacts.Aux ? new CPoint(eventDate, _previousStablePosition[fallingEdgeSignalName].YValue, etuValue){Sender = indexSender} : new CPoint(eventDate, _previousStablePosition[fallingEdgeSignalName].YValue){Sender = indexSender};
                                            AddAndCheckContactPoint(fallingEdgeSignalName, pointEventModel);
                                            return;
                                        }
                                    }

                                }
                                break;
                            }

                        // Clk and every other contact, C1 to C9 among them, are drawn as a 0/1
                        // square wave with two points per edge at the same date.
                        case CMpSignalStateChangedEvent.EContacts.Clk:
                        default:
                            {
                                // Position of the last point. It is read only when the trace holds
                                // at least two points; otherwise xValue and yValue stay 0, so the
                                // C7 checks compare against date 0 and the level counts as low.
                                double xValue = 0;
                                double yValue = 0;
                                int pointsCount = EventModel.CountPoints(name);
                                if (pointsCount > 1)
                                {
                                    CPoint lastPoint = EventModel.GetPoint(name, pointsCount - 1);
                                    xValue = lastPoint.XValue;
                                    yValue = lastPoint.YValue;
                                }

                                double etuValueClk = etuValue;

                                // Only C7 keeps an ETU position for its points; for every other
                                // contact the else branch sets it to 0.
                                if (stateChangeEvent.Contact == CMpSignalStateChangedEvent.EContacts.C7)
                                {
                                    // -1 in the ClkDetectOn row marks that no clock-off is
                                    // pending; an off or stop event dated after the last edge also
                                    // makes the ETU position unusable.
                                    if (_clkEvents == null || _clkEvents[ClkDetectOn, ClkUnitNs] == -1 || _clkEvents[ClkDetectOn, ClkUnitNs] > xValue || _clkEvents[ClkChangeMeas, ClkUnitNs] > xValue)
                                    {
                                        etuValueClk = 0;
                                    }
                                    else if (_etuThresholdValues != null && _etuThresholdDates != null && _etuThresholdValues.Count > 1 && _etuThresholdDates.Count > 1 && _etuThresholdDates[_etuThresholdDates.Count - 1] > xValue && _etuThresholdValues[_etuThresholdValues.Count - 2] != _etuThresholdValues[_etuThresholdValues.Count - 1])
                                    {
                                        // Here the newest threshold entry is dated after the last
                                        // edge, and its ETU value differs from the entry before
                                        // it, so the ETU position is dropped. Example: threshold
                                        // values 372 then 512, with the newest dated 900 and the
                                        // last edge at 800, give an ETU position of 0.
                                        etuValueClk = 0;
                                    }
                                }
                                else
                                {
                                    etuValueClk = 0;
                                }

                                // A Stable status only draws on a rising edge: (date, 0) then
                                // (date, 1), with the second point left out when the last level is
                                // already 1. Example: last Y 0 and a rising edge at 1000 give
                                // (1000, 0) and (1000, 1). A stable falling edge draws nothing.
                                if (stateChangeEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Stable)
                                {
                                    if (stateChangeEvent.Edge != CMpSignalStateChangedEvent.EEdge.Rising)
                                    {
                                        break;
                                    }
                                    pointEventModel = new CPoint(eventDate, 0, etuValueClk) {Sender = indexSender};
                                    AddAndCheckContactPoint(name, pointEventModel);
                                    if (yValue != 1)
                                    {
                                        pointEventModel = new CPoint(eventDate, 1, etuValueClk) {Sender = indexSender};
                                        AddAndCheckContactPoint(name, pointEventModel);
                                    }

                                }
                                else
                                {
                                    // Any other status only draws on a falling edge: (date, 1)
                                    // then (date, 0), with the second point left out when the last
                                    // level is already 0. A non-stable rising edge draws nothing.
                                    if (stateChangeEvent.Edge != CMpSignalStateChangedEvent.EEdge.Falling)
                                    {
                                        break;
                                    }
                                    pointEventModel = new CPoint(eventDate, 1, etuValueClk) {Sender = indexSender};
                                    AddAndCheckContactPoint(name, pointEventModel);
                                    if (yValue != 0)
                                    {
                                        pointEventModel = new CPoint(eventDate, 0, etuValueClk) {Sender = indexSender};
                                        AddAndCheckContactPoint(name, pointEventModel);
                                    }

                                }

                            }
                            break;
                    }
                    break;
                // Auxiliary signals: each event kind has its own trace name. IMU reset events get
                // no trace and only drive the SWP tick shift.
                case CMPLogType.EMPLogEventType.MpAuxiliarySignalsChanged:
                    {
                        CMpAuxiliarySignalsChangedContactEvent auxEvent = (CMpAuxiliarySignalsChangedContactEvent)logEvent;
                        string auxSignalEvent = CMpAuxiliarySignalsChangedContactEvent.GetAuxSignalEventName(auxEvent.Event);

                        if (auxEvent.Event != CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.ImuInReset &&
                            auxEvent.Event != CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.ImuOutReset)
                        {
                            // The first event of an auxiliary signal creates its key, with a start
                            // point at cutFrom that carries ETU 0. SWP or SWP2 arriving while the
                            // matching logical S1 or S2 flag is off starts low. Otherwise a
                            // displayed falling edge starts high and a displayed rising edge
                            // starts low, which is the level before the edge; hidden events start
                            // at the opposite level.
                            if (!EventModel.ContainsPointsKey(auxSignalEvent))
                            {
                                EventModel.AddKey(auxSignalEvent);

                                if ((auxEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.Swp && !_enableLogicalS1) || (auxEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.Swp2 && !_enableLogicalS2))
                                {
                                    AddAndCheckContactPoint(auxSignalEvent, new CPoint(cutFrom, 0, 0){Sender = indexSender});
                                }
                                else
                                {
                                    if (auxEvent.EdgeStatus == CMpAuxiliarySignalsChangedContactEvent.EEdgeStatusEvent.Falling)
                                    {
                                        AddAndCheckContactPoint(auxSignalEvent, (eventBase.EventShouldNotBeDisplayed) ? new CPoint(cutFrom, 0, 0){Sender = indexSender} : new CPoint(cutFrom, 1, 0){Sender = indexSender});
                                    }
                                    else
                                    {
                                        AddAndCheckContactPoint(auxSignalEvent, (eventBase.EventShouldNotBeDisplayed) ? new CPoint(cutFrom, 1, 0){Sender = indexSender} : new CPoint(cutFrom, 0, 0){Sender = indexSender});
                                    }
                                }
                            }

                            // Set when SWP or SWP2 arrives while its logical flag is off. It then
                            // limits which points the edge may add below.
                            bool checkSwpDetection = false;
                            switch (auxEvent.Event)
                            {
                                case CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.Swp:
                                    {
                                        // Shifts SWP events back by the distance from the
                                        // IMU-in-reset tick to the first SWP edge after it, so
                                        // that edge lands on the tick and later ones keep their
                                        // spacing; the ETU position is recomputed from the
                                        // shifted date.
                                        if (_firstSwpTick != 0)
                                        {
                                            // _SwpTickVariation is 0 right after an IMU-in-reset,
                                            // so the first SWP or SWP2 edge after it sets the
                                            // shift, and the following edges of both signals reuse
                                            // it. Example: a tick at 10000 and a first edge at
                                            // 10250 give a shift of 250, so that edge moves to
                                            // 10000 and an edge at 10400 moves to 10150. Hidden
                                            // edges also set the shift, because the return for
                                            // them comes later.
                                            if (_SwpTickVariation == 0)
                                            {
                                                _SwpTickVariation = eventDate - _firstSwpTick;
                                            }
                                            eventDate -= _SwpTickVariation;

                                            // The ETU position is recomputed from the shifted
                                            // date, so the point and its ETU agree.
                                            if (ConvertToEtuEvent != null)
                                            {
                                                if (_freq == 0)
                                                {
                                                    _freq = _freqForce;
                                                }
                                                etuValue = ConvertToEtuEvent(eventDate, _freq, _etuValue);
                                            }
                                        }
                                        // With logical S1 off, an SWP falling edge is only drawn
                                        // from a high level, and a rising edge leaves the trace
                                        // low (see below).
                                        checkSwpDetection = (_enableLogicalS1 == false);
                                        break;
                                    }
                                case CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.Swp2:
                                    {
                                        // Same shift as for SWP, sharing _firstSwpTick and
                                        // _SwpTickVariation; whichever of SWP or SWP2 comes first
                                        // after the reset sets it.
                                        if (_firstSwpTick != 0)
                                        {
                                            if (_SwpTickVariation == 0)
                                            {
                                                _SwpTickVariation = eventDate - _firstSwpTick;
                                            }
                                            eventDate -= _SwpTickVariation;

                                            if (ConvertToEtuEvent != null)
                                            {
                                                if (_freq == 0)
                                                {
                                                    _freq = _freqForce;
                                                }
                                                etuValue = ConvertToEtuEvent(eventDate, _freq, _etuValue);
                                            }
                                        }

                                        checkSwpDetection = (_enableLogicalS2 == false);
                                        break;
                                    }
                            }

                            // Each edge yields two points at the same date: the first is added
                            // here if the event is displayed, and the second at the end. ClfWcoloc
                            // follows the plain pattern; the other signals add the SWP detection
                            // limits.
                            if (auxEvent.Event != CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.ClfWcoloc)
                            {
                                // Falling edge: (date, 1) then (date, 0). Under SWP detection the
                                // 1 point is only added when the last point is already at 1, so a
                                // falling edge cannot lift a low trace. The 0 point is always
                                // prepared for the end.
                                if (auxEvent.EdgeStatus == CMpAuxiliarySignalsChangedContactEvent.EEdgeStatusEvent.Falling)
                                {
                                    pointEventModel = new CPoint(eventDate, 1, etuValue){Sender = indexSender};
                                    if (checkSwpDetection)
                                    {
                                        var pointsCount = EventModel.CountPoints(auxSignalEvent);
                                        if (pointsCount > 0 && EventModel.GetPoint(auxSignalEvent, pointsCount - 1).YValue == 1 && eventBase.EventShouldNotBeDisplayed == false)
                                        {
                                            AddAndCheckContactPoint(auxSignalEvent, pointEventModel);
                                        }
                                    }
                                    else
                                    {
                                        if (eventBase.EventShouldNotBeDisplayed == false)
                                        {
                                            AddAndCheckContactPoint(auxSignalEvent, pointEventModel);
                                        }
                                    }
                                    pointEventModel = new CPoint(eventDate, 0, etuValue){Sender = indexSender};
                                }
                                else
                                {
                                    // Rising edge: (date, 0) then (date, 1). Under SWP detection
                                    // the point added at the end is this same 0 point, so the
                                    // trace stays low.
                                    pointEventModel = new CPoint(eventDate, 0, etuValue){Sender = indexSender};
                                    if (eventBase.EventShouldNotBeDisplayed == false)
                                    {
                                        AddAndCheckContactPoint(auxSignalEvent, pointEventModel);
                                    }
                                    if (checkSwpDetection == false)
                                    {
                                        pointEventModel = new CPoint(eventDate, 1, etuValue){Sender = indexSender};
                                    }
                                }
                            }
                            else
                            {
                                // ClfWcoloc: a falling edge gives (date, 1) then (date, 0), and a
                                // rising edge gives (date, 0) then (date, 1), with no SWP
                                // detection check.
                                if (auxEvent.EdgeStatus == CMpAuxiliarySignalsChangedContactEvent.EEdgeStatusEvent.Falling)
                                {
                                    pointEventModel = new CPoint(eventDate, 1, etuValue){Sender = indexSender};
                                    if (eventBase.EventShouldNotBeDisplayed == false)
                                    {
                                        AddAndCheckContactPoint(auxSignalEvent, pointEventModel);
                                    }
                                    pointEventModel = new CPoint(eventDate, 0, etuValue){Sender = indexSender};
                                }
                                else
                                {
                                    pointEventModel = new CPoint(eventDate, 0, etuValue){Sender = indexSender};
                                    if (eventBase.EventShouldNotBeDisplayed == false)
                                    {
                                        AddAndCheckContactPoint(auxSignalEvent, pointEventModel);
                                    }
                                    pointEventModel = new CPoint(eventDate, 1, etuValue){Sender = indexSender};
                                }
                            }
                            // Hidden events add no second point. They still set the start level of
                            // a new signal and, for SWP, the tick shift.
                            if (eventBase.EventShouldNotBeDisplayed)
                            {
                                return;
                            }

                            AddAndCheckContactPoint(auxSignalEvent, pointEventModel);
                        }
                        else
                        {
                            // ImuOutReset passes through with no effect.
                            if (auxEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.ImuInReset)
                            {
                                // Records the reference tick that later SWP and SWP2 edges are
                                // shifted back to; the next edge measures the shift again.
                                _firstSwpTick = eventDate;
                                _SwpTickVariation = 0;
                            }
                        }

                        break;
                    }
                // MpCharacter, MpCharacterEnd and MpData are all handled as a CMpCharacterEvent.
                // Protocols other than the two below draw nothing, but the SWP running flags are
                // cleared either way.
                case CMPLogType.EMPLogEventType.MpCharacter:
                case CMPLogType.EMPLogEventType.MpCharacterEnd:
                case DecoderMPLogC.CMPLogType.EMPLogEventType.MpData:
                    {
                        // Any character event ends the open SWP frames: an SWP character draws
                        // its own start and end points, so the next start bit keeps them.
                        _CharSwpClfRunning = false;
                        _CharSwpUiccRunning = false;

                        CMpCharacterEvent charEvent = (CMpCharacterEvent)logEvent;
                        switch (charEvent.Protocol)
                        {
                            case EProtocol.IsoIec7816And14443TypeA:
                                {
                                    // ISO: a character closes the frame opened by the last start
                                    // bit. Without an open frame the character is ignored.
                                    if (_CharIsoRunning == false)
                                    {
                                        break;
                                    }
                                    if (ConvertToEtuEvent != null)
                                    {
                                        if (_freq == 0)
                                        {
                                            _freq = _freqForce;
                                        }
                                        // The end point is placed at the character's end date.
                                        etuValue = ConvertToEtuEvent(charEvent.EventDateEnd, _freq, _etuValue);
                                    }

                                    var tramaName = EventModel.SignalNames[EDrawEventValue.Trama];
                                    EventModel.AddKey(tramaName);

                                    // End point at the character's end date, at level 1. It is
                                    // colored as host when the last start bit came from the host,
                                    // and as terminal otherwise. The title shows the character as
                                    // two upper-case hex digits in brackets; for example, 10 gives
                                    // "(0A)".
                                    pointEventModel = new CPoint(charEvent.EventDateEnd, 1, etuValue){Sender = indexSender};
                                    if (_lastISOSender == ESender.Host)
                                    {
                                        pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.CommFromHost];
                                        pointEventModel.Title = @"(" + charEvent.Char.ToString(@"X2") + @")";
                                        EventModel.AddPoint(tramaName, pointEventModel);

                                    }
                                    else
                                    {
                                        pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.CommFromTerminal];
                                        pointEventModel.Title = @"(" + charEvent.Char.ToString(@"X2") + @")";
                                        EventModel.AddPoint(tramaName, pointEventModel);
                                    }
                                    // Closing the frame keeps the next start bit from removing
                                    // this end point.
                                    _CharIsoRunning = false;
                                    break;
                                }

                            // SWP character: only the SwpClf and SwpUicc senders draw, each on its
                            // own line and in its own color. Both the start point at the event
                            // date and the titled end point at EventDateEnd are added here, at
                            // level 1 and with no ETU position.
                            case DecodeUtils.Enums.EProtocol.SecureElement:
                                if (charEvent.Sender == ESender.SwpClf || charEvent.Sender == ESender.SwpUicc)
                                {
                                    var swpName=charEvent.Sender == ESender.SwpClf ? EventModel.SignalNames[EDrawEventValue.SwpClf] : EventModel.SignalNames[EDrawEventValue.SwpUicc];
                                    EventModel.AddKey(swpName);
                                    pointEventModel = new CPoint(eventDate, 1){Sender = indexSender, Color = charEvent.Sender == ESender.SwpClf ? EventModel.ChartColors[EDrawEventValue.SwpClf] : EventModel.ChartColors[EDrawEventValue.SwpUicc]};
                                    EventModel.AddPoint(swpName, pointEventModel);

                                    pointEventModel = new CPoint(charEvent.EventDateEnd, 1){Sender = indexSender};
                                    if (charEvent.Sender == ESender.SwpClf)
                                    {
                                        pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.SwpClf];
                                        pointEventModel.Title = @"(" + charEvent.Char.ToString(@"X2") + @")";
                                    }
                                    else
                                    {
                                        pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.SwpUicc];
                                        pointEventModel.Title = @"(" + charEvent.Char.ToString(@"X2") + @")";
                                    }
                                    EventModel.AddPoint(swpName, pointEventModel);
                                }
                                break;
                        }
                    }
                    break;
                // A start bit opens a frame by adding a provisional high start point that the
                // following character completes.
                case CMPLogType.EMPLogEventType.MpStartBite:
                    {
                        var startBiteEvent = (CMpStartBiteEvent)logEvent;
                        switch (startBiteEvent.Protocol)
                        {
                            case EProtocol.IsoIec7816And14443TypeA:
                                {
                                    var trama = EventModel.SignalNames[EDrawEventValue.Trama];
                                    EventModel.AddKey(trama);
                                    var tramaCount = EventModel.CountPoints(trama);
                                    // A frame that is still open means the previous start bit had
                                    // no character. Its start point, the last one on the line, is
                                    // removed and the count is lowered, so only one start point is
                                    // pending.
                                    if (_CharIsoRunning && tramaCount > 0)
                                    {
                                        EventModel.RemovePoint(trama, --tramaCount);
                                    }

                                    // X of the last remaining frame point, or 0 on an empty line;
                                    // it plays the role that xValue plays in the C7 check.
                                    var ultimaTrama = 0.0;
                                    if (tramaCount > 0)
                                    {
                                        ultimaTrama = EventModel.GetPoint(trama, tramaCount - 1).XValue;
                                    }

                                    // OtherIndication becomes 1 under the same tests that zero the
                                    // C7 ETU position, here measured against the last frame point:
                                    // a null matrix, an empty ClkDetectOn slot, a clock off or
                                    // stop dated after that point, or a newer threshold entry that
                                    // changed the ETU value. Example: ClkDetectOn at 700,
                                    // ClkChangeMeas at -1 and a last frame point at 600 give 1.
                                    byte other = 0;
                                    if (_clkEvents == null || _clkEvents[ClkDetectOn, ClkUnitNs] == -1 || _clkEvents[ClkDetectOn, ClkUnitNs] > ultimaTrama || _clkEvents[ClkChangeMeas, ClkUnitNs] > ultimaTrama)
                                    {
                                        other = 1;
                                    }
                                    else if (_etuThresholdValues != null && _etuThresholdDates != null && _etuThresholdValues.Count > 1 && _etuThresholdDates.Count > 1 && _etuThresholdDates[_etuThresholdDates.Count - 1] > ultimaTrama && _etuThresholdValues[_etuThresholdValues.Count - 2] != _etuThresholdValues[_etuThresholdValues.Count-1])
                                    {
                                        other = 1;
                                    }

                                    pointEventModel = new CPoint(eventDate,1, etuValue){Sender = indexSender, OtherIndication = other};
                                    // The sender is remembered so that the closing character can
                                    // pick the host or terminal color; any sender other than Host
                                    // is colored as terminal.
                                    _lastISOSender = startBiteEvent.Sender;
                                    pointEventModel.Color = startBiteEvent.Sender == ESender.Host ? EventModel.ChartColors[EDrawEventValue.CommFromHost] : EventModel.ChartColors[EDrawEventValue.CommFromTerminal];
                                    EventModel.AddPoint(trama, pointEventModel);
                                    _CharIsoRunning = true;
                                }
                                break;

                            case EProtocol.SecureElement:
                                {
                                    // SWP start bit: a sender other than SwpClf is drawn on the
                                    // UICC line. If that link's frame is still open, its last
                                    // point is removed first, so a start bit with no character
                                    // leaves no stray point.
                                    var swpName = startBiteEvent.Sender == ESender.SwpClf ? EventModel.SignalNames[EDrawEventValue.SwpClf] : EventModel.SignalNames[EDrawEventValue.SwpUicc];
                                    EventModel.AddKey(swpName);

                                    var swpCount = EventModel.CountPoints(swpName);
                                    if (((startBiteEvent.Sender == ESender.SwpClf && _CharSwpClfRunning) || (startBiteEvent.Sender == ESender.SwpUicc && _CharSwpUiccRunning)) && swpCount > 0)
                                    {
                                        EventModel.RemovePoint(swpName, swpCount - 1);
                                    }

                                    pointEventModel = new CPoint(eventDate, 1){Sender = indexSender};
                                    pointEventModel.Color = startBiteEvent.Sender == ESender.SwpClf ? EventModel.ChartColors[EDrawEventValue.SwpClf] : EventModel.ChartColors[EDrawEventValue.SwpUicc];
                                    EventModel.AddPoint(swpName, pointEventModel);

                                    // Running flags are set only for SwpClf and SwpUicc; another
                                    // sender draws a point but opens no frame.
                                    if (startBiteEvent.Sender == ESender.SwpClf)
                                    {
                                        _CharSwpClfRunning = true;
                                    }
                                    else if (startBiteEvent.Sender == ESender.SwpUicc)
                                    {
                                        _CharSwpUiccRunning = true;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                // Character errors become titled markers at level 0 on the error line.
                case CMPLogType.EMPLogEventType.MpCharacterError:
                    {
                        CMpCharacterErrorEvent evt = (CMpCharacterErrorEvent) logEvent;
                        pointEventModel = new CPoint(eventDate, 0)
                        {
                            Sender = indexSender,
                            Color = EventModel.ChartColors[EDrawEventValue.CommError]
                        };

                        // Error types with no case keep a null title but are still drawn. Only
                        // Unknown is dropped, by the return below.
                        switch (evt.Error)
                        {
                            case CMpCharacterErrorEvent.ECharacterErrorType.Parity:
                            case CMpCharacterErrorEvent.ECharacterErrorType.ParityAtr:
                                pointEventModel.Title = @"PARITY";
                                break;

                            case CMpCharacterErrorEvent.ECharacterErrorType.ErrorSignal:
                                pointEventModel.Title = @"Error" + "\n" + @"Signal";
                                break;

                            case CMpCharacterErrorEvent.ECharacterErrorType.CrcA:
                            case CMpCharacterErrorEvent.ECharacterErrorType.CrcB:
                                pointEventModel.Title = @"CRC";
                                break;
                            case CMpCharacterErrorEvent.ECharacterErrorType.Nack:
                                pointEventModel.Title = @"NACK";
                                break;
                            case CMpCharacterErrorEvent.ECharacterErrorType.Unknown:
                                pointEventModel.Title = @"?";
                                break;
                        }

                        if (evt.Error == CMpCharacterErrorEvent.ECharacterErrorType.Unknown)
                        {
                            return;
                        }

                        pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.CommError];
                        EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.CommError], pointEventModel);
                    }
                    break;
                // Other events: hidden ones only update the logical SOF/EOF flags and draw
                // nothing. Displayed ones also draw a titled marker on the Unknown line.
                case CMPLogType.EMPLogEventType.MpOtherEvents:
                    {
                        CMpOtherEventsEvent evt = (CMpOtherEventsEvent)logEvent;
                        if (eventBase.EventShouldNotBeDisplayed)
                        {
                            // SOF sets, and EOF clears, the logical S1 or S2 flag that the
                            // auxiliary branch reads for SWP and SWP2. Success events and any
                            // others change nothing.
                            switch (evt.Event)
                            {
                                case CMpOtherEventsEvent.EOtherEvents.ASucess:
                                case CMpOtherEventsEvent.EOtherEvents.MSucess:
                                    break;

                                case CMpOtherEventsEvent.EOtherEvents.Sofs1:
                                    _enableLogicalS1 = true;
                                    break;
                                case CMpOtherEventsEvent.EOtherEvents.Sofs2:
                                    _enableLogicalS2 = true;
                                    break;
                                case CMpOtherEventsEvent.EOtherEvents.Eofs1:
                                    _enableLogicalS1 = false;
                                    break;
                                case CMpOtherEventsEvent.EOtherEvents.Eofs2:
                                    _enableLogicalS2 = false;
                                    break;

                            }
                            return;
                        }

                        // Every displayed other event is drawn at level 0. The switch only picks
                        // its title and color, and events without a case show "?".
                        pointEventModel = new CPoint(eventDate, 0){Sender = indexSender};
                        switch (evt.Event)
                        {
                            case CMpOtherEventsEvent.EOtherEvents.Sofs1:
                                pointEventModel.Title = @"SOF";
                                pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.SwpClf];
                                _enableLogicalS1 = true;
                                break;
                            case CMpOtherEventsEvent.EOtherEvents.StuffingHost:
                                pointEventModel.Title = @"STUFFING";
                                pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.StuffingHost];
                                break;
                            case CMpOtherEventsEvent.EOtherEvents.StuffingTerminal:
                                pointEventModel.Title = @"STUFFING";
                                pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.StuffingTerminal];
                                break;
                            case CMpOtherEventsEvent.EOtherEvents.Sofs2:
                                pointEventModel.Title = @"SOF";
                                pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.SwpUicc];
                                _enableLogicalS2 = true;
                                break;
                            // EOF on the CLF link: if the last SWP CLF point has no title, it is a
                            // start point with no character after it, so it is removed and the
                            // frame is closed. Character end points carry a title and are kept.
                            case CMpOtherEventsEvent.EOtherEvents.Eofs1:
                                {
                                    var ultimoSegmento = EventModel.SignalNames[EDrawEventValue.SwpClf];
                                    var numPuntos = EventModel.CountPoints(ultimoSegmento);
                                    if (numPuntos > 0)
                                    {
                                        if (EventModel.GetPoint(ultimoSegmento, numPuntos - 1).Title == null)
                                        {
                                            EventModel.RemovePoint(ultimoSegmento, numPuntos - 1);
                                            _CharSwpClfRunning = false;
                                        }
                                    }
                                    pointEventModel.Title = @"EOF";
                                    pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.SwpClf];
                                    _enableLogicalS1 = false;
                                }
                                break;
                            // Same cleanup for the UICC link, clearing its running flag and the
                            // logical S2 flag.
                            case CMpOtherEventsEvent.EOtherEvents.Eofs2:
                                {
                                    var ultimoSegmento = EventModel.SignalNames[EDrawEventValue.SwpUicc];
                                    var numPuntos = EventModel.CountPoints(ultimoSegmento);
                                    if (numPuntos > 0)
                                    {
                                        if (EventModel.GetPoint(ultimoSegmento, numPuntos - 1).Title == null)
                                        {
                                            EventModel.RemovePoint(ultimoSegmento, numPuntos - 1);
                                            _CharSwpUiccRunning = false;
                                        }
                                    }

                                    pointEventModel.Title = @"EOF";
                                    pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.SwpUicc];
                                    _enableLogicalS2 = false;
                                }
                                break;
                            default:
                                pointEventModel.Title = @"?";
                                pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.Unknown];
                                break;
                        }

                        // All other events share the Unknown signal line and are told apart by
                        // title and color.
                        EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.Unknown], pointEventModel);
                    }
                    break;
                // Collisions are drawn as error markers. Start and End share the same title, and
                // any other status shows "?".
                case CMPLogType.EMPLogEventType.MpColision:
                    {
                        var evt = (CMpColisionEvent) logEvent;

                        pointEventModel = new CPoint(eventDate, 0){Color = EventModel.ChartColors[EDrawEventValue.Colision], IsError = true, Sender = indexSender};

                        switch (evt.StatusDetect)
                        {
                            case CMpColisionEvent.EColisionStatus.Start:
                            case CMpColisionEvent.EColisionStatus.End:
                                pointEventModel.Title = @"COLLISION";
                                break;
                            default:
                                pointEventModel.Title = @"?";
                                break;
                        }

                        EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.Colision], pointEventModel);
                    }
                    break;
                // ETU value events act only when ChangedBit is NoChanged; any other value draws
                // nothing and leaves _etuValue as it is.
                case CMPLogType.EMPLogEventType.MpEtuValue:
                    {
                        var evt = (CMpEtuValueEvent) logEvent;
                        if (evt.ChangedBit == CMpEtuValueEvent.EChangedBit.NoChanged)
                        {
                            // The new value is used by every later ETU conversion. A threshold
                            // entry dated now is appended when the value differs from the newest
                            // stored one; the list is never empty here, because the top of the
                            // method adds a first entry.
                            _etuValue = evt.EtuValue;
                            if (_etuThresholdValues.Count > 0 && _etuThresholdValues[_etuThresholdValues.Count - 1] != _etuValue)
                            {
                                _etuThresholdDates.Add(eventDate);
                                _etuThresholdFreq.Add(_freq);
                                _etuThresholdValues.Add(_etuValue);
                            }

                            // Marker at level 0, titled with the ETU value.
                            pointEventModel = new CPoint(eventDate, 0){Color = EventModel.ChartColors[EDrawEventValue.EtuValue], Title = evt.EtuValue.ToString(), Sender = indexSender};
                            EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.EtuValue], pointEventModel);

                            // If the last frame point lies after this event, its ETU position is
                            // recomputed with the new value and the current frequency. Example: a
                            // frame point at 5200 and an ETU event at 5000 give that point a new
                            // EtuValue, while a point at 4800 keeps its own.
                            var trama = EventModel.SignalNames[EDrawEventValue.Trama];
                            if (ConvertToEtuEvent != null && 0 < EventModel.CountPoints(trama))
                            {
                                var npoints = EventModel.CountPoints(trama);
                                CPoint pe = EventModel.GetPoint(trama, npoints - 1);
                                if (pe.XValue > pointEventModel.XValue)
                                {
                                    pe.EtuValue = ConvertToEtuEvent(pe.XValue, _freq, _etuValue);
                                }
                            }
                        }
                    }
                    break;
                // VCC class marker, titled with the class name that CMpVccClassEvent gives.
                case CMPLogType.EMPLogEventType.MpVccClass:
                    {
                        var evt = (CMpVccClassEvent) logEvent;
                        pointEventModel = new CPoint(eventDate, 0){Color = EventModel.ChartColors[EDrawEventValue.VccClass], Title = CMpVccClassEvent.GetVccClassName(evt.VccClass), Sender = indexSender};

                        EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.VccClass], pointEventModel);
                    }
                    break;
                // Clock events fill the _clkEvents matrix and draw the frequency line, whose
                // segments open at level 1 and close at level 0.
                case CMPLogType.EMPLogEventType.MpClock:
                    {
                        CMpClockEvent evt = (CMpClockEvent) logEvent;
                        switch (evt.ClockEvent)
                        {
                            case CMpClockEvent.EClockEvent.Off:
                                // Clock off opens a frequency segment, drawn high from the last
                                // UICC identification time if one is stored (ClkStartMeas not
                                // -1) and otherwise from this event. _ClockToogle tracks whether a
                                // segment is open, so repeated offs add only one start point.
                                if(_ClockToogle == false)
                                {
                                    // Example: a UICC identified at 4000 and a clock off at 4500
                                    // give the start point (4000, 1); with no stored UICC time the
                                    // point is (4500, 1).
                                    if (_clkEvents[ClkStartMeas, ClkUnitNs] == -1)
                                    {
                                        pointEventModel = new CPoint(eventDate,1) { OtherIndication = 1, Sender = indexSender };
                                    }
                                    else
                                    {
                                        pointEventModel = new CPoint(_clkEvents[ClkStartMeas, ClkUnitNs],1) { OtherIndication = 1, Sender = indexSender };
                                    }
                                    pointEventModel.Color = EventModel.ChartColors[EDrawEventValue.ClkFrequency];
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClkFrequency], pointEventModel);
                                    _ClockToogle = !_ClockToogle;

                                }
                                // _clkEvents rows hold date and ETU pairs: ClkDetectOn off,
                                // ClkDetectOff CLF identified, ClkStartMeas UICC identified,
                                // ClkEndMeas start, ClkChangeMeas stop. -1 marks an empty slot,
                                // and a date of 0 is never tested for.
                                _clkEvents[ClkDetectOn, ClkUnitNs] = eventDate;
                                _clkEvents[ClkDetectOn, ClkUnitEtu] = etuValue;
                                // The frequency label stays off until the next UICC identification
                                // sets _freq.
                                _UnknownFreq = true;
                                break;

                            // CLF identification closes an open segment with a point at 0. The
                            // point is titled with the frequency rounded to two decimals when the
                            // frequency is known; for example, 3.5712 gives "3.57 MHz".
                            case CMpClockEvent.EClockEvent.IdentifiedClf:
                                _clkEvents[ClkDetectOff, ClkUnitNs] = eventDate;
                                _clkEvents[ClkDetectOff, ClkUnitEtu] = etuValue;
                                if (_ClockToogle)
                                {
                                    pointEventModel = new CPoint(eventDate, 0) { OtherIndication = 1, Color = EventModel.ChartColors[EDrawEventValue.ClkFrequency], Sender = indexSender };
                                    if (_freq > 0 && !_UnknownFreq)
                                    {
                                        pointEventModel.Title = String.Format(cultureInfo, "{0:n} MHz",  Math.Round(_freq, 2));
                                    }
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClkFrequency], pointEventModel);
                                    _ClockToogle = !_ClockToogle;
                                }
                                _UnknownFreq = true;
                                // After CLF identification, every row except ClkDetectOff is
                                // reset to -1, so the ETU checks above treat the clock as running
                                // again.
                                _clkEvents[ClkDetectOn, ClkUnitNs] = -1;
                                _clkEvents[ClkDetectOn, ClkUnitEtu] = -1;
                                _clkEvents[ClkStartMeas, ClkUnitNs] = -1;
                                _clkEvents[ClkStartMeas, ClkUnitEtu] = -1;
                                _clkEvents[ClkEndMeas, ClkUnitNs] = -1;
                                _clkEvents[ClkEndMeas, ClkUnitEtu] = -1;
                                _clkEvents[ClkChangeMeas, ClkUnitNs] = -1;
                                _clkEvents[ClkChangeMeas, ClkUnitEtu] = -1;
                                break;

                            // The frequency arrives in Hz and is kept in MHz, so 3571200 gives
                            // 3.5712. Its date is stored so that the next clock off can open its
                            // segment from it.
                            case CMpClockEvent.EClockEvent.IdentifiedUicc:
                                _UnknownFreq = true;
                                _freq = evt.Frequency / 1000000d;
                                _UnknownFreq = false;
                                _clkEvents[ClkStartMeas, ClkUnitNs] = eventDate;
                                _clkEvents[ClkStartMeas, ClkUnitEtu] = etuValue;

                                break;

                            // The clock start date is stored and the UICC time cleared, so a later
                            // off opens its segment at its own date.
                            case CMpClockEvent.EClockEvent.StartClock:
                                _clkEvents[ClkEndMeas, ClkUnitNs] = eventDate;
                                _clkEvents[ClkEndMeas, ClkUnitEtu] = etuValue;
                                _clkEvents[ClkStartMeas, ClkUnitNs] = -1;
                                _clkEvents[ClkStartMeas, ClkUnitEtu] = -1;
                                break;

                            // Stop stores its date, which the ETU checks compare against. An open
                            // segment gets two 0 points at the same date, the first with the
                            // frequency title. _ClockToogle is not flipped, so the segment stays
                            // open until a later CLF identification closes it.
                            case CMpClockEvent.EClockEvent.StopClock:
                            case CMpClockEvent.EClockEvent.MsgStopClock:
                                _clkEvents[ClkChangeMeas, ClkUnitNs] = eventDate;
                                _clkEvents[ClkChangeMeas, ClkUnitEtu] = etuValue;
                                if (_ClockToogle)
                                {
                                    pointEventModel = new CPoint(eventDate, 0) { OtherIndication = 1, Color = EventModel.ChartColors[EDrawEventValue.ClkFrequency], Sender = indexSender };
                                    if (_freq > 0 && !_UnknownFreq)
                                    {
                                        pointEventModel.Title = String.Format(cultureInfo, "{0:n} MHz", Math.Round(_freq, 2));
                                    }
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClkFrequency], pointEventModel);

                                    pointEventModel = new CPoint(eventDate, 0) { OtherIndication = 1, Color = EventModel.ChartColors[EDrawEventValue.ClkFrequency], Sender = indexSender };
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClkFrequency], pointEventModel);
                                }
                                _UnknownFreq = true;
                                break;
                        }
                    }
                    break;
                // Message overrun marker on its own line, at level 0.
                case CMPLogType.EMPLogEventType.MpMessageOverRun:
                    {
                        pointEventModel = new CPoint(eventDate, 0){Sender = indexSender, Color = EventModel.ChartColors[EDrawEventValue.MsgOverrun], Title = @"OVERRUN"};
                        EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.MsgOverrun], pointEventModel);
                    }
                    break;
            }
        }
    }
}

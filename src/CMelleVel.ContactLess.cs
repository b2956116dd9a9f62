/*
 * Turns one decoded block of contactless log events into chart points on EventModel. The path
 * depends on the header type. Mp500 headers are handed to SignalEventDrawer, either event by event
 * or as a whole block. Mp300 device-message events are drawn here, one case per event type.
 * Continuous-RF amplitude samples are buffered across blocks and placed on a computed timeline.
 * State carried between calls lives in fields (_lastEventDate, _burstRfEventList, _burstRfCounter,
 * _startRfBurstMeasureTime, _timeUnity), so blocks must arrive in trace order, and a block
 * numbered -1 acts as the final block: it draws no events of its own.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Drawing;
using DecodeUtils.Events;
using DecodeUtils.Enums;
using MelleVel.Drawers.Mp500;
using DecoderMPLogC.Business.Events.Mp300;
using DecoderMPLogC.Business.Events.Mp300.Contactless;
using DecoderMPLogC.Business.Events.Mp500;
using DecoderMPLogC.Business.Mp500;
using DecoderMPLogC;
using DecodersHandler;

namespace MelleVel
{
    public partial class CMelleVel
    {
        #region contactless log

        /// <summary>
        /// Called once per block. Every call only adds to EventModel and to the shared fields;
        /// nothing here resets them between calls. A null block returns at once. A block processed
        /// while _header is null also returns without drawing, after only the header-event check
        /// has run.
        /// </summary>
        public void LoadLogInformationContactLessEvent(CEventBlock eventBlock)
        {
            if (eventBlock == null)
            {
                return;
            }

            // Start index for the per-event loops. It stays 0 unless the block opens with a header
            // event, which is then skipped: a block [Header Event, A, B] draws only A and B.
            int offSet = 0;

            // Null when the entry decoder is not a CDecoderMPLogC. DrawMeasures then receives
            // null, and the burst start-date lookup near the end is skipped.
            var decoder = _entryDecoder as CDecoderMPLogC;

            // Needs a non-empty list and a non-null ValueNode on the first event. The text must
            // match exactly, so any other spelling or case is treated as a data event.
            var isEventHeaderBlock = eventBlock.EventList != null &&
                          eventBlock.EventList.Count > 0 &&
                          eventBlock.EventList[0].ValueNode != null &&
                          eventBlock.EventList[0].ValueNode.Value == "Header Event";

            if (isEventHeaderBlock)
            {
                offSet = 1;
            }

            // Both branches read the trace type from _header, so nothing can be drawn without it.
            if (_header == null)
            {
                return;
            }

            // decodedEvents is a new list and is never null. When the block has no events it is
            // simply empty, so later code needs only Count checks.
            List<CEventBase> decodedEvents = new List<CEventBase>();
            if (eventBlock.EventList != null && eventBlock.EventList.Count > 0)
            {
                decodedEvents = new List<CEventBase>(eventBlock.EventList);
            }

            // The time unit label is refreshed only when ETU conversion is off; otherwise
            // _timeUnity keeps its earlier value. An NS date unit gives "ns"; any other unit gives
            // "clk".
            if (!EnableEtuConversion)
            {
				_timeUnity = _header.ConfigurationFlags.EventDateUnit.Equals(CConfigurationFlags.EEventDateUnit.NS) ? "ns" : "clk";
            }

            //Mp500
            if (_header is CMp500HeaderContactLess)
            {
                // Any exception in the Mp500 branch is written to the console and swallowed. The
                // method then returns, so a failing event stops the rest of that block but later
                // calls still run.
                try
                {
                    var mp500Header = (CMp500HeaderContactLess) _header;
                    // Device-message traces are drawn one event at a time. Every other Mp500 trace
                    // type is passed whole to DrawMeasures.
                    if (mp500Header.TraceType.Equals(CTraceEvents.ETraceType.DEVICE_MESSAGE))
                    {
                        for (; offSet < decodedEvents.Count; offSet++)
                        {
                            // Cancellation is checked before each event. Returning leaves points
                            // already drawn for earlier events in the model and skips the
                            // final-block extension below.
                            if (_Cancel)
                            {
                                return;
                            }
                            // A block numbered -1 draws none of its events; it only triggers the
                            // signal extension after the loop.
                            if (eventBlock.NumberOfBlock != -1)
                            {
                                var mp500LogEvent = decodedEvents[offSet] as CMp500LogEvent;
								// Events that are not CMp500LogEvent go to LoadContactEvent only
								// when the machine identifier contains "007", so one block from
								// such a machine may hold events of both kinds.
								if (mp500LogEvent == null && mp500Header.MachineIdentifier.Contains("007"))
                                {
                                    LoadContactEvent(decodedEvents[offSet]);
                                }
                                else
                                {
                                    SignalEventDrawer.DrawSignals(mp500LogEvent,mp500Header.IsMp007Trace);
                                    // _lastEventDate is a running maximum over all blocks, not
                                    // just this one; the final block uses it to place the
                                    // extension.
                                    if (mp500LogEvent.EventDate > _lastEventDate)
                                    {
                                        _lastEventDate = mp500LogEvent.EventDate;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The whole list goes in together with the header flag, so offSet is not
                        // used on this path. The returned date feeds the same running maximum.
                        var date = SignalEventDrawer.DrawMeasures(mp500Header, decodedEvents, eventBlock.NumberOfBlock,
                                                                  isEventHeaderBlock, _entryDecoder, decoder);
                        if (date > _lastEventDate)
                        {
                            _lastEventDate = date;
                        }
                    }


                    // This runs for both Mp500 trace-type paths once the final block arrives.
                    if (eventBlock.NumberOfBlock == -1)
                    {
                        // The tail grows with the date: a last date of 2000 gives 2000 + 20 =
                        // 2020. A last date of 0 gives no tail at all.
                        var extendedSignalDate = _lastEventDate + _lastEventDate*0.01;
                        SignalEventDrawer.ExtendSignals(extendedSignalDate);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                // The Mp500 branch always returns here, so the burst RF section below applies only
                // to Mp300 headers.
                return;
            }

            //Mp300
            var mp300Header = (CHeaderContactLess) _header;
            // Any header that is not Mp500 is taken as CHeaderContactLess. The cast sits outside
            // this branch because the burst section after the loop also reads mp300Header.
            if (mp300Header.TraceType.Equals(CTraceEvents.ETraceType.DEVICE_MESSAGE))
            {
                // Read once per block. It is passed with the first point of each edge and with the
                // extra modulation point; the second point of each edge is added without it.
                var cutFrom = _entryDecoder.CutFrom;
                //for contactless
                for (; offSet < decodedEvents.Count; offSet++)
                {
                    // As on the Mp500 path, cancelling leaves earlier points in place and also
                    // skips the burst RF section.
                    if (_Cancel)
                    {
                        return;
                    }

                    // Same rule as Mp500: the final block draws no individual events.
                    if (eventBlock.NumberOfBlock != -1)
                    {
                        // Events of any other type are skipped without drawing.
                        var mpEvent = decodedEvents[offSet] as CMp300LogEvent;
                        if (mpEvent == null)
                        {
                            continue;
                        }

                        // Every point drawn for this event carries the direction index as its
                        // Sender.
                        var offset = CSenderLabel.DirectionIndex(mpEvent.Direction);
                        var duration = mpEvent.Duration;
                        var date = mpEvent.EventDate;
                        // currentPointAmplitude and carrierFrequencyValue stay 0.0 for every event
                        // in this method. They are passed unchanged to the point constructors and
                        // to both Create helpers.
                        var currentPointAmplitude = 0.0;
                        var carrierFrequencyValue = 0.0;
                        // strPoint and drawedEventName are created fresh for each event, so text
                        // or a signal name set by one case never carries into the next event.
                        var strPoint = new StringBuilder();
                        var drawedEventName = string.Empty;

                        // Event types without a case fall through the switch and draw nothing.
                        switch (mpEvent.LogEventType.Mp300EventType)
                        {
                            case CMPLogType.EMPLogEventType.FC_DETECT_STATUS:
                                // Inside the switch, continue applies to the enclosing for loop:
                                // it moves to the next event rather than just leaving the switch.
                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }

                                // Each status change adds two points at the same date: first the
                                // previous level, then the new one. This draws a vertical edge.
                                // |state - 1| gives the previous level for a two-state value, so 1
                                // gives 0 and 0 gives 1. The last argument passes 0 for ON and 1
                                // otherwise. The cases below repeat this pattern.
                                CPoint point = new CPoint(date, Math.Abs((int) ((CMpFcDetectEvent) mpEvent).StatusDetect - 1), currentPointAmplitude)
                                {
                                    // Only the first point of each pair sets a Color.
                                    Color = EventModel.ChartColors[EDrawEventValue.FC_DETECT_STATUS],
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.FC_DETECT_STATUS], point, cutFrom, ((CMpFcDetectEvent)mpEvent).StatusDetect == CMpFcDetectEvent.EFcDetectStatus.ON ? 0 : 1);

                                point = new CPoint(date, (int) ((CMpFcDetectEvent) mpEvent).StatusDetect, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.FC_DETECT_STATUS],
                                                           point);

                                strPoint.Append(" (" +
                                                CMpFcDetectEvent.GetFcDetectStatusName(((CMpFcDetectEvent) mpEvent).StatusDetect) +
                                                ")");
                                break;
                            // Same two-point edge as the detect status case, on the
                            // extended-detect signal and using that event's own ON value for the
                            // last argument.
                            case CMPLogType.EMPLogEventType.FC_DETECT_EXT_STATUS:
                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }

                                point = new CPoint(date, Math.Abs((int) ((CMpFcDetectExtEvent) mpEvent).StatusDetect - 1), currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.FC_DETECT_EXT_STATUS],
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.FC_DETECT_EXT_STATUS], point, cutFrom, ((CMpFcDetectExtEvent)mpEvent).StatusDetect == CMpFcDetectExtEvent.EFcDetectExtStatus.ON ? 0 : 1);

                                point = new CPoint(date, (int) ((CMpFcDetectExtEvent) mpEvent).StatusDetect, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.FC_DETECT_EXT_STATUS],
                                                           point);

                                strPoint.Append(" (" +
                                                CMpFcDetectExtEvent.GetFcDetectExtStatusName(
                                                    ((CMpFcDetectExtEvent) mpEvent).StatusDetect) + ")");
                                break;
                            // Same edge pattern on the FS detect signal.
                            case CMPLogType.EMPLogEventType.FS_DETECT_STATUS:
                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }

                                point = new CPoint(date, Math.Abs((int) ((CMpFsDetectEvent) mpEvent).StatusDetect - 1), currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.FS_DETECT_STATUS],
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.FS_DETECT_STATUS], point, cutFrom, ((CMpFsDetectEvent)mpEvent).StatusDetect == CMpFsDetectEvent.EFsDetectStatus.ON ? 0 : 1);

                                point = new CPoint(date, (int) ((CMpFsDetectEvent) mpEvent).StatusDetect, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.FS_DETECT_STATUS],
                                                           point);

                                strPoint.Append(" (" + CMpFsDetectEvent.GetFsDetectName(((CMpFsDetectEvent)mpEvent).StatusDetect) + ")");
                                break;
                            // The trigger cases draw the same edge but build no status text.
                            case CMPLogType.EMPLogEventType.TRIGGER_IN:
                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }

                                point = new CPoint(date, Math.Abs((int) ((CMpTriggerInEvent) mpEvent).StatusDetect - 1), currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.TRIGGER_IN],
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.TRIGGER_IN], point, cutFrom, ((CMpTriggerInEvent)mpEvent).StatusDetect == CMpTriggerInEvent.ETriggerInEventField.ON ? 0 : 1);

                                point = new CPoint(date, (int) ((CMpTriggerInEvent) mpEvent).StatusDetect, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.TRIGGER_IN],
                                                           point);
                                break;
                            case CMPLogType.EMPLogEventType.TRIGGER_OUT:
                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }

                                point = new CPoint(date, Math.Abs((int) ((CMpTriggerOutEvent) mpEvent).StatusDetect - 1), currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.TRIGGER_OUT],
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.TRIGGER_OUT], point, cutFrom, ((CMpTriggerOutEvent)mpEvent).StatusDetect == CMpTriggerOutEvent.ETriggerOutEventField.ON ? 0 : 1);

                                point = new CPoint(date, (int) ((CMpTriggerOutEvent) mpEvent).StatusDetect, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.TRIGGER_OUT],
                                                           point);
                                break;
                            case CMPLogType.EMPLogEventType.PHASE_STATUS:
                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }

                                point = new CPoint(date, Math.Abs((int) ((CMpPhaseEvent) mpEvent).StatusDetect - 1), currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.PHASE_STATUS],
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.PHASE_STATUS], point, cutFrom, ((CMpPhaseEvent)mpEvent).StatusDetect == CMpPhaseEvent.EPhaseStatus.ON ? 0 : 1);

                                point = new CPoint(date, (int) ((CMpPhaseEvent) mpEvent).StatusDetect, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.PHASE_STATUS],
                                                           point);

                                strPoint.Append(" (" + CMpPhaseEvent.GetPhaseStatusName(((CMpPhaseEvent)mpEvent).StatusDetect) + ")");
                                break;
                            case CMPLogType.EMPLogEventType.MODULATION_STATE:
                                // The signal name is set before the display check because the
                                // point lookup below needs it.
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.MODULATION_STATE];

                                if (mpEvent.EventShouldNotBeDisplayed)
                                {
                                    continue;
                                }
                                // The extra point is considered only when the signal already has
                                // at least two points; with zero or one, only the normal edge is
                                // drawn.
                                var ptQty = EventModel.CountPoints(drawedEventName);
                                if (ptQty > 1)
                                {
                                    var lastPoint = EventModel.GetPoint(drawedEventName, ptQty - 1);
                                    var yValue = lastPoint.YValue;
                                    var xValue = lastPoint.XValue;
                                    // If the new state equals the last plotted level and the event
                                    // is later, the flat line is first carried forward to this
                                    // date. Last point (100, 1), state 1 at date 150 adds (150,
                                    // 1), then the edge (150, 0), (150, 1). With state 0 instead,
                                    // the level differs, so only the edge (150, 1), (150, 0) is
                                    // added.
                                    if (Math.Abs((int) ((CMpModulationStateEvent) mpEvent).State) == yValue &&
                                        date > xValue)
                                    {
                                        var newPoint = new CPoint(date,
                                                                  (int)((CMpModulationStateEvent)mpEvent).State, currentPointAmplitude)
                                        {
                                            Color = EventModel.ChartColors[EDrawEventValue.MODULATION_STATE],
                                            Sender = offset
                                        };

                                        EventModel.AddEventToModel(drawedEventName, newPoint, cutFrom, ((CMpModulationStateEvent)mpEvent).State == CMpModulationStateEvent.EModulationState.OFF ? 0 : 1);
                                    }
                                }

                                // The normal edge follows the same previous-then-new pattern as
                                // the detect status cases.
                                point = new CPoint(date,
                                                           Math.Abs((int) ((CMpModulationStateEvent) mpEvent).State - 1), currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.MODULATION_STATE],
                                    Sender = offset
                                };

                                EventModel.AddEventToModel(drawedEventName, point, cutFrom, ((CMpModulationStateEvent)mpEvent).State == CMpModulationStateEvent.EModulationState.ON ? 0 : 1);

                                point = new CPoint(date,
                                                           (int)((CMpModulationStateEvent)mpEvent).State, currentPointAmplitude)
                                            {
                                                Sender = offset
                                            };

                                EventModel.AddEventToModel(drawedEventName, point);
                                break;
                            // Sequence events go to CreateSEQPoint. Only this stack-origin case
                            // passes true as the final flag. The stack-target color is shared by
                            // target, wake-up A and wake-up B; the command color is shared by
                            // halt, attrib, attrib response and deselect.
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_STACK_ORG_0X44:
                                var color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_ORG];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude, carrierFrequencyValue,
                                               offset, true);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_STACK_TARGET_0X48:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_TARGET];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_WUP_A_0X45:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_TARGET];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_WUP_B_0X46:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_TARGET];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_HALT_0X49:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_CMD];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_0X4A:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_CMD];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_RSP_0X4B:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_CMD];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_DESELECT_0X4C:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_STACK_CMD];
                                CreateSEQPoint(mpEvent, color, strPoint, date, duration, currentPointAmplitude,
                                               carrierFrequencyValue, offset, false);
                                break;
                            // Character events go to CreateCHARPoint. The flag before offset is
                            // true for the collision, request and select cases and false for the
                            // response, anticollision, attribute and frame cases. Only some cases
                            // set a peer A or peer B signal name.
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_COLL_0X44:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_A];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, true, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_COLL_0X47:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_A];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, true, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_REQ_A_0X52:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_B];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, true, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_REQ_B_0X55:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_B];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, true, offset);
                                break;
                            // drawedEventName is not set here, so it keeps its per-event value,
                            // string.Empty. The same holds for every CHAR case below that leaves
                            // the name alone.
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_SELECT_A:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, true, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_SELECT_B:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, true, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_RSP_A_0X51:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ANTICOLL_A_0X50:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_A_0X51:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_A];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_A_0X54:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_B_0X56:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_B];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_RSP_A:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_A];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ANTICOLL_B:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_ATTRIB_RSP_B:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                drawedEventName = EventModel.SignalNames[EDrawEventValue.PROT_SUBPROT_PEER_B];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_SELECT_RSP:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_FRAME_PCD:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            case CMPLogType.EMPLogEventType.PROT_SUBPROT_FRAME_PICC:
                                color = EventModel.ChartColors[EDrawEventValue.PROT_SUBPROT_COLL_RSP];
                                CreateCHARPoint(mpEvent, color, strPoint, drawedEventName,
                                                date, duration, currentPointAmplitude, carrierFrequencyValue, false, offset);
                                break;
                            // A single point at level 0, titled with the type name.
                            case CMPLogType.EMPLogEventType.OTHER_TYPES:

                                strPoint.Append(CMpOtherEvent.GetOtherTypeName(((CMpOtherEvent) mpEvent).OtherType));
                                point = new CPoint(date, 0, currentPointAmplitude)
                                            {
                                                Color = EventModel.ChartColors[EDrawEventValue.OTHER_TYPES],
                                                Title = strPoint.ToString(),
                                                Sender = offset
                                            };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.OTHER_TYPES], point);
                                break;
                            // Takes its color from the auto-RF-off entry but its series name from
                            // OTHER_TYPES_EXT, the same row the next case uses.
                            case CMPLogType.EMPLogEventType.OTHER_TYPES_EXT:
                                strPoint.Append(CMpOtherEvent.GetOtherTypeName(((CMpOtherEvent)mpEvent).OtherType));
                                point = new CPoint(date, 0, currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.AUTO_RF_OFF_CURRENT_RATE_MESSSAGE],
                                    Title = strPoint.ToString(),
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.OTHER_TYPES_EXT], point);
                                break;
                            case CMPLogType.EMPLogEventType.AUTO_RF_OFF_CURRENT_RATE_MESSSAGE:
                                var otherEvent = (CMpOtherEvent) mpEvent;
                                // Bits 4 to 7 choose the title format. Data 0x345 gives (0x345 &
                                // 0xF0) >> 4 = 4.
                                var typeToFilter = (otherEvent.Data & 0xF0) >> 4;

                                // Values 4 and 5 give a "period | plan | carrier" title; anything
                                // else is read as a data-rate pair.
                                if (typeToFilter == 4 || typeToFilter == 5)
                                {
                                    string detectCarrierTypeName;
                                    switch (typeToFilter)
                                    {
                                        case 4:
                                            detectCarrierTypeName = "One";
                                            break;

                                        case 5:
                                            detectCarrierTypeName = "Dual";
                                            break;
                                        default:
                                            detectCarrierTypeName = "?";
                                            break;
                                    }
                                    // Bit 9 picks the period text and bit 8 the plan text. For
                                    // 0x345 both bits are set, so the title becomes "1/4 | High |
                                    // One".
                                    var samplePeriodSeq = (otherEvent.Data & 0x200) >> 9;
                                    var samplePeriodSeqString = samplePeriodSeq == 0 ? "1/256" : "1/4";
                                    var detectProtocolPlan = (otherEvent.Data & 0x100) >> 8;
                                    var detectProtocolPlanString = detectProtocolPlan == 0 ? "Low" : "High";
                                    strPoint.Append(samplePeriodSeqString + " | " + detectProtocolPlanString + " | " +
                                                    detectCarrierTypeName);
                                }
                                else
                                {
                                    // Bits 0 and 1 hold tx and bits 2 and 3 hold rx, and the title
                                    // lists rx first. Data 0x06 gives tx = 2, rx = 1, so the title
                                    // is GetDataRateLabel(1) + "/" + GetDataRateLabel(2).
                                    var txDR = otherEvent.Data & 0x3;
                                    var rxDR = (otherEvent.Data & 0xC) >> 2;
                                    strPoint.Append(  GetDataRateLabel(rxDR) + "/" + GetDataRateLabel(txDR));
                                }

                                // The point is plotted on the OTHER_TYPES_EXT series, so both
                                // extended event kinds share one row.
                                point = new CPoint(date, 0, currentPointAmplitude)
                                {
                                    Color = EventModel.ChartColors[EDrawEventValue.AUTO_RF_OFF_CURRENT_RATE_MESSSAGE],
                                    Title = strPoint.ToString(),
                                    Sender = offset
                                };
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.OTHER_TYPES_EXT],
                                                           point);
                                break;
                        }
                    }
                }
            }
            
            // Reached for every Mp300 block: after the event loop for device-message traces, or
            // directly for other trace types. The Count check stops an empty block before [0] is
            // read.
            if (decodedEvents == null || decodedEvents.Count == 0)
            {
                return;
            }

            // The first event must have a ValueNode. Unlike the header check, this read is not
            // null-guarded.
            var eventValue = decodedEvents[0].ValueNode.Value;

            // A block whose first event is "End Measure" is neither buffered nor plotted.
            const string endMeasureStr = "End Measure";
            var isEndMeasureEvent = eventValue == endMeasureStr;

            if (mp300Header.TraceType == CTraceEvents.ETraceType.DEVICE_MESSAGE_CONTINUOUS_RF)
            {
                // The period is 1,000,000 divided by FRf: FRf 500 gives 2000.0. Because this is
                // double division, an FRf of 0 gives positive infinity rather than an exception.
                _measurementRfPeriod = 1000000.0/mp300Header.FRf;
                _measurementDelay = mp300Header.BurstDelay;

                // The final, header and end-measure blocks are never buffered. Data blocks
                // accumulate in _burstRfEventList until they are plotted below.
                if (eventBlock.NumberOfBlock != -1 && !isEventHeaderBlock && !isEndMeasureEvent)
                {
                    _burstRfEventList.AddRange(decodedEvents);
                }
            }

            // -1 means the burst start is not yet known. It is latched once from the decoder and
            // stays fixed for the rest of the trace, since nothing in this method sets it back.
            if (decoder != null && _startRfBurstMeasureTime == -1 && decoder.BurstMeasureStartDate != -1 &&
                !isEventHeaderBlock)
            {
                _startRfBurstMeasureTime = decoder.BurstMeasureStartDate;
            }

            // While the start date is unknown, buffered events wait across blocks. The first block
            // after it becomes known plots the whole backlog.
            if (!isEndMeasureEvent && _startRfBurstMeasureTime != -1 && !isEventHeaderBlock)
            {
                // Returning here, before AddKey, means the burst series is created only once there
                // is something to plot.
                if (_burstRfEventList.Count <= 0)
                {
                    return;
                }

                var drawedEventName = EventModel.SignalNames[EDrawEventValue.BURSTRFAMPL];
                EventModel.AddKey(drawedEventName);

                // The predicate ignores the element: for the final block it takes nothing,
                // otherwise it takes every buffered event in order.
                foreach (var eventBase in _burstRfEventList.TakeWhile(eventBase => eventBlock.NumberOfBlock != -1))
                {
                    // Sample time is start + delay + counter × period. Start 1000, delay 50,
                    // period 2000 and counter 3 give 7050. A sample before CutFrom advances the
                    // counter without adding a point, so that event still uses up its time slot.
                    if ((_startRfBurstMeasureTime + _measurementDelay + (_burstRfCounter*_measurementRfPeriod)) < _entryDecoder.CutFrom)
                    {
                        _burstRfCounter++;
                    }
                    else
                    {
                        // Past CutTo the loop stops without advancing the counter, so any later
                        // block stops at the same slot.
                        if ((_startRfBurstMeasureTime + _measurementDelay + (_burstRfCounter*_measurementRfPeriod)) >
                            _entryDecoder.CutTo)
                        {
                            break;
                        }

                        EventModel.AddPoint(drawedEventName, new CPoint(_startRfBurstMeasureTime + _measurementDelay + (_burstRfCounter++ * _measurementRfPeriod),
                                                                        (Convert.ToDouble(eventBase.ValueNode.Value) * 200.0) / 65536.0));
                    }
                }

                // The buffer is cleared even after a CutTo stop or on the final block, so
                // unplotted events are dropped. _burstRfCounter keeps its value, so the next
                // block's samples continue from the next slot.
                _burstRfEventList.Clear();
            }
        }
        #endregion
    }
}

/*
 * Turns one decoded block of a contact trace into chart points in EventModel, and keeps in the
 * class's fields the state that has to carry from one block to the next.
 * LoadInformationContactOptimizedEvent checks the block against the current contact header and
 * settles the frequency or time unit. It then walks the events in order and sends each one to the
 * branch for its type: pin edges, auxiliary signals, character starts and ends, errors, frame
 * markers, clock, ETU, voltage and current readings. Open characters, open clock markers, glitch
 * levels, SWP tick offsets and partly built readings are held in fields, so the result depends on
 * the order in which blocks arrive. Burst current and voltage samples are gathered across blocks
 * and drawn once an end-measure block comes, while AddDclbSequencePoints draws the contactless
 * sequences met in the DCLB branch.
 */
#region using directives

using System;
using System.Collections.Generic;
using DecodeUtils.Enums;
using DecodeUtils.Events;
using DecodersHandler;
using DecoderMPLogC;
using DecoderMPLogC.Business.Events.Mp300.Contact;
using DecoderMPLogC.Business.Events.Mp300.Contactless;
using MelleVel.Drawers.Mp500;

#endregion

namespace MelleVel
{
    public partial class CMelleVel
    {       
        /// <summary>
        /// Reads the shared contact header, then, only for a contact trace, walks the events from
        /// the first one after an optional header event. Points are added through
        /// AddAndCheckContactPoint for pin series, AddPoint for character series and
        /// AddEventToModel for marker rows. Other trace types skip the walk and only reach the
        /// trailing part that stores or draws burst samples. Any exception stops the block at the
        /// event that raised it, keeps the points already added and the field state reached so far,
        /// and is shown in a modal box.
        /// </summary>
        internal void LoadInformationContactOptimizedEvent(DecodeUtils.Events.CEventBlock l_eventBlock)
        {
            // Titles that print a frequency are formatted with this fixed culture, so a frequency
            // of 4 is written as 4.00 MHz whatever the machine's regional settings are.
            System.Globalization.CultureInfo l_culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            try
            {
                // Stays null unless the block holds at least one event; a null header ends the
                // call further down before anything is drawn.
                CHeaderContact l_headerContact = null;
                // Last Icc-max fragment met in this block; its date becomes the date of the
                // assembled Icc-max marker once four fragments are held.
                CMPLogEvent l_lastIccMaxEvent = null;
                // Holds the shifted Icc-max fragments. The list is kept between blocks, so a
                // value cut across two blocks is joined by the next block.
                List<double> l_scan = _iccMaxScan;
                // Replaced below by a copy of the block's events; the walk and the burst code read
                // only this copy.
                List<CEventBase> l_eventList = new List<CEventBase>();
                // ETU position of the current event. It stays 0 when no ConvertToEtuEvent handler
                // is attached, and it is reused by every point built for the same event unless a
                // branch recomputes it for another date.
                double l_etu = 0;

                // Last point built. It lives across iterations, and the signal branch writes it
                // into _previousGlitches after each signal event, whether or not that event drew a
                // point.
                CPoint l_pointData = null;
                // Index of the first event to process: 0, or 1 when the block opens with a header
                // event, which carries no drawing data.
                int l_index = 0;

                // Check we have events in 'l_eventBlock'.
                // If yes, get the current header ('_headerContact').
                CDecoderMPLogC l_decoder = _entryDecoder as CDecoderMPLogC;

                // True when the first event's value text is exactly "Header Event". Such a block
                // starts its walk at the second event and is also kept out of the burst lists and
                // the burst drawing below.
                bool l_isContactHeader = l_eventBlock != null && l_eventBlock.EventList != null && l_eventBlock.EventList.Count > 0 && l_eventBlock.EventList[0].ValueNode != null && l_eventBlock.EventList[0].ValueNode.Value == "Header Event";
                if (l_eventBlock != null && l_eventBlock.EventList != null && l_eventBlock.EventList.Count > 0)
                {
                    // The header is taken from the shared _header field, not from the block, so it
                    // must have been decoded before. A header that is not a CHeaderContact makes
                    // this cast throw, and the catch at the end reports it.
                    l_headerContact = (CHeaderContact)_header;
                    if (l_isContactHeader)
                    {
                        l_index = 1;
                    }
                }
                // An empty or missing event list, or a null _header, ends the call here with no
                // change to the model or to any field.
                if (l_headerContact == null)
                {
                    return;
                }
                bool l_isUiccFilteringEnable = false;
                ESpyEvents le_OpenLogEventsMask = (ESpyEvents)l_headerContact.OpenLogEventsMask;
                // The UICC filtering flag is on only when the open-log mask is positive and has
                // every bit of Target_Flags_cmd_re_registration set. The flag is passed to every
                // GetSignalContactsName call below, which picks the series name for each pin.
                if (le_OpenLogEventsMask > 0 && (le_OpenLogEventsMask & ESpyEvents.Target_Flags_cmd_re_registration) == ESpyEvents.Target_Flags_cmd_re_registration)
                {
                    l_isUiccFilteringEnable = true;
                }
                // Load our events in a list.
                if (l_eventBlock.EventList != null && l_eventBlock.EventList.Count > 0)
                {
                    // Copying the list means the walk does not depend on later changes to the
                    // block's own list.
                    l_eventList = new List<CEventBase>(l_eventBlock.EventList);
                }

                // With ETU conversion on and time-based dates, a zero frequency is first computed
                // from this block's events by CalculateFrequency and, if still 0, asked from the
                // FrequencyConversionEvent handler, which receives _freq by reference together
                // with _freqForce. Without conversion only the unit label is chosen: ns for
                // time-based dates, clk otherwise. With conversion on, _timeUnity keeps its old
                // value.
                if (EnableEtuConversion)
                {
                    if (_header.ConfigurationFlags.EventDateUnit == CConfigurationFlags.EEventDateUnit.EventDateUnitTime)
                    {
                        if (_freq == 0 && l_eventList.Count > 0)
                        {
                            CalculateFrequency(l_eventList, l_headerContact, l_headerContact.TraceType);
                        }
                        if (_freq == 0 && FrequencyConversionEvent != null)
                        {
                            FrequencyConversionEvent(ref _freq, _freqForce);
                        }
                    }
                }
                else if (_header.ConfigurationFlags.EventDateUnit == CConfigurationFlags.EEventDateUnit.EventDateUnitTime)
                {
                    _timeUnity = "ns";
                }
                else
                {
                    _timeUnity = "clk";
                }
                

                // Only contact traces go through the event walk; an empty copy or any other trace
                // type goes straight to the burst handling after it.
                if (l_eventList.Count != 0 && l_headerContact.TraceType == CTraceEvents.ETraceType.Contact_Trace)
                {

                    // ***********************************************
                    // Run through the event list and load the events.
                    // ***********************************************
                    for (; l_index < l_eventList.Count; l_index++)
                    {
                        // Cancel.
                        if (_Cancel)
                        {
                            // Cancelling returns at once: the points already added for this block
                            // stay in the model, and the burst handling for the block is skipped.
                            return;
                        }

                        // Cast event to a MPLog event
                        CMPLogEvent l_event = l_eventList[l_index] as CMPLogEvent;

                        #region Switch Box
                        // Entries that are not CMPLogEvent are skipped.
                        if (l_event != null)
                        {
                            //Get the direction code                        
                            Byte l_indexSender = DecodeUtils.Enums.CSenderLabel.DirectionIndex(l_event.Direction);
                            // A block numbered -1 stops the walk at its first CMPLogEvent, before
                            // any point is drawn for it; the burst code below also skips work for
                            // such a block.
                            if (l_eventBlock.NumberOfBlock == -1)
                            {
                                break;
                            }
                            double l_dDate = l_event.EventDate;
                            // Keeps the date of the latest event walked; after the loop it places
                            // the level-1 ClockState point of a block numbered 0.
                            _lastEventDate = l_dDate;

                            if (ConvertToEtuEvent != null)
                            {
                                if (_freq == 0)
                                    _freq = _freqForce;
                                // ETU position of this event, computed once here and reused by
                                // most branches. A zero _freq is replaced by _freqForce first, and
                                // that value stays in _freq for later events and blocks.
                                l_etu = ConvertToEtuEvent(l_dDate, _freq, _etuValue);
                            }
                            // Runs only at index 0, that is, for a block with no leading header
                            // event, and only when the first event is a CMPLogEvent. The three
                            // threshold lists form rows of date, frequency and ETU value. The
                            // first row ever is dated double.MinValue so it covers every earlier
                            // date; later rows are added only when the frequency differs from the
                            // last row. For example, with _freq 4 and no rows, the lists start as
                            // (MinValue, 4, current ETU); a later block at frequency 4 adds
                            // nothing.
                            if (l_index == 0)
                            {
                                // Store bit rate change only if it represents a new slope in the graph
                                if (_etuThresholdFreq.Count > 0 && _etuThresholdFreq[_etuThresholdFreq.Count - 1] != _freq)
                                {
                                    _etuThresholdDates.Add(l_dDate);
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
                            // Start of the cut window. New series get their opening point at this
                            // date; when it is 0 the header's initial pin states give the opening
                            // level instead of a level taken from the edge.
                            double l_cutFrom = _entryDecoder.CutFrom;
                            #region Signal State Changed
                            // ****************
                            // CONTACTS CHANGES
                            // ****************
                            if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Signal_State_Change_Event))
                            {
                                // Cast event.
                                CMpSignalStateChangedEvent l_mpEvent = (CMpSignalStateChangedEvent)l_event;

                                // Series name for the pin, chosen with the UICC filtering flag.
                                // The same name keys the series in EventModel and the entries of
                                // _previousGlitches and _previousStablePosition.
                                string l_contactname = CMpSignalStateChangedEvent.GetSignalContactsName(l_mpEvent.Contact, l_isUiccFilteringEnable);
                                // If the key doesn't exist, add it and add the beginning of this contact to the list
                                if (!EventModel.ContainsPointsKey(l_contactname))
                                {
                                    // The first edge seen on a pin creates its series. The seven
                                    // ISO and SWP pins listed below and the SWP UICC pin get an
                                    // opening point at the cut start; any other pin, such as the
                                    // auxiliary-style pins handled further down, gets an empty
                                    // series.
                                    EventModel.AddKey(l_contactname);
                                    switch (l_mpEvent.Contact)
                                    {
                                        case CMpSignalStateChangedEvent.EContacts.IsoInChanged:
                                        case CMpSignalStateChangedEvent.EContacts.SwpClfChanged:
                                        case CMpSignalStateChangedEvent.EContacts.IoChanged:
                                        case CMpSignalStateChangedEvent.EContacts.C7816Changed:
                                        case CMpSignalStateChangedEvent.EContacts.IsoRstChanged:
                                        case CMpSignalStateChangedEvent.EContacts.IsoVccChanged:
                                        case CMpSignalStateChangedEvent.EContacts.IsoIoChanged:
                                            {
                                                if (l_cutFrom == 0)
                                                {
                                                    // At cut 0 the opening level comes from the header's
                                                    // initial pin states, indexed by the pin's enum
                                                    // value, so that value must be a valid index into
                                                    // the array.
                                                    l_pointData = new CPoint(l_cutFrom, l_headerContact.InitialStateOfPins[(byte)l_mpEvent.Contact]);
                                                }
                                                else
                                                {
                                                    // After a cut the opening level is set from the edge
                                                    // alone: 0 for a falling edge and 1 for any other.
                                                    l_pointData = new CPoint(l_cutFrom, l_mpEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Fall ? 0 : 1);
                                                }
                                                // A hidden event flips the opening level; a shown
                                                // one also records the opening point in
                                                // _previousGlitches. For example, after a cut a
                                                // falling edge opens at 0 when shown and at 1 when
                                                // hidden.
                                                if (l_event.EventShouldNotBeDisplayed)
                                                {
                                                    l_pointData = new CPoint(l_cutFrom, l_pointData.YValue == 0 ? 1 : 0, l_etu) { Sender = l_indexSender };
                                                }
                                                else
                                                {
                                                    l_pointData = new CPoint(l_cutFrom, l_pointData.YValue, l_etu) { Sender = l_indexSender };
                                                    _previousGlitches[l_contactname] = l_pointData;
                                                }
                                                // Every pin point in this section goes through
                                                // AddAndCheckContactPoint, while character series
                                                // use AddPoint and marker rows use AddEventToModel.
                                                AddAndCheckContactPoint(l_contactname, l_pointData);
                                            }
                                            break;
                                        case CMpSignalStateChangedEvent.EContacts.SwpUiccChanged:
                                            {
                                                if (l_cutFrom == 0)
                                                {
                                                    // The SWP UICC pin reads its initial state from slot
                                                    // 5 of the header's array rather than from its enum
                                                    // value.
                                                    l_pointData = new CPoint(l_cutFrom, l_headerContact.InitialStateOfPins[5]);
                                                }
                                                else
                                                {
                                                    l_pointData = new CPoint(l_cutFrom, l_mpEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Fall ? 0 : 1);
                                                }
                                                if (l_event.EventShouldNotBeDisplayed)
                                                {
                                                    l_pointData = new CPoint(l_cutFrom, l_pointData.YValue == 0 ? 1 : 0, l_etu) { Sender = l_indexSender };
                                                }
                                                else
                                                {
                                                    l_pointData = new CPoint(l_cutFrom, l_pointData.YValue, l_etu) { Sender = l_indexSender };
                                                    _previousGlitches[l_contactname] = l_pointData;
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointData);
                                            }
                                            break;
                                    }
                                }
                                // Hidden events add no edge points beyond the opening point of a
                                // new series; they only reach the _previousGlitches update at the
                                // end of this section.
                                if (!l_event.EventShouldNotBeDisplayed)
                                {
                                    // If it's a RST change and RST Mux is enable then change the contact name to RSTL 
                                    if (l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.AuxiliaryChange
                                        || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.RstlClfChanged
                                        || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.RstlUiccChanged
                                        || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.SIO_Changed
                                        || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.VioModeChanged
                                        || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.VioModeByMux
                                        || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.V33Changed
                                        )
                                    {

                                        // For the seven auxiliary-style pins an edge to Low opens
                                        // an undefined 'X' stretch: the current level is stored in
                                        // _previousStablePosition, drawn once at this date, and
                                        // then a 0.5 point follows. Only AuxiliaryChange points
                                        // carry an ETU value; the other six pins draw points
                                        // without one.
                                        if (l_mpEvent.Edge == CMpSignalStateChangedEvent.EEdge.Low)
                                        {
                                            // Same name as l_contactname, since it is built from
                                            // the same pin and the same filtering flag.
                                            string l_contactAuxName = CMpSignalStateChangedEvent.GetSignalContactsName(l_mpEvent.Contact, l_isUiccFilteringEnable);
                                            // get last point
                                            int l_count = EventModel.CountPoints(l_contactAuxName);
                                            // With no points yet, the level comes from the
                                            // header's initial state of the pin found by name;
                                            // otherwise it is the Y of the last point drawn on the
                                            // series.
                                            double l_oldStatus = (0 >= l_count) ? l_headerContact.InitialStateOfPins[(byte)CMpSignalStateChangedEvent.GetSignalByName(l_contactAuxName)]
                                                    : EventModel.GetPoint(l_contactAuxName, l_count - 1).YValue;
                                            l_pointData =
                                                l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.AuxiliaryChange ? new CPoint(l_dDate, l_oldStatus, l_etu) { Sender = l_indexSender }
                                                : new CPoint(l_dDate, l_oldStatus) { Sender = l_indexSender };
                                            // Stored before the 0.5 point is added, because the
                                            // closing branch below reads this entry whenever the
                                            // series' last point is 0.5.
                                            _previousStablePosition[l_contactAuxName] = l_pointData;
                                            // Low
                                            AddAndCheckContactPoint(l_contactAuxName, l_pointData);
                                            // Close glitch
                                            l_pointData = l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.AuxiliaryChange ? new CPoint(l_dDate, 0.5f, l_etu) { Sender = l_indexSender }
                                                : new CPoint(l_dDate, 0.5f) { Sender = l_indexSender };
                                            AddAndCheckContactPoint(l_contactAuxName, l_pointData);
                                        }
                                        else
                                        {
                                            // Check with RSTL OUT ( RSTIN + RSTL )
                                            string l_contactInOutName = CMpSignalStateChangedEvent.GetSignalContactsName(l_mpEvent.Contact, l_isUiccFilteringEnable);
                                            // Any other edge closes an open 'X': when the last
                                            // point is 0.5, another 0.5 point ends the stretch at
                                            // this date and the stored stable level is drawn
                                            // again. For example, Low at 100 on a line at 1 and
                                            // then High at 180 give (100,1), (100,0.5), (180,0.5),
                                            // (180,1). With no open 'X' such an edge draws
                                            // nothing.
                                            int l_count = EventModel.CountPoints(l_contactInOutName);
                                            // Close the glitch if necessary
                                            if (0 < l_count && EventModel.GetPoint(l_contactInOutName, l_count - 1).YValue == 0.5f) // 0.5f <=> 'X' <=> Glitch
                                            {
                                                l_pointData =
                                                    l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.AuxiliaryChange ? new CPoint(l_dDate, 0.5f, l_etu) { Sender = l_indexSender }
                                                    : new CPoint(l_dDate, 0.5f) { Sender = l_indexSender };
                                                AddAndCheckContactPoint(l_contactInOutName, l_pointData);
                                                l_pointData =
                                                    l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.AuxiliaryChange ? new CPoint(l_dDate, _previousStablePosition[l_contactInOutName].YValue, l_etu) { Sender = l_indexSender }
                                                    : new CPoint(l_dDate, _previousStablePosition[l_contactInOutName].YValue) { Sender = l_indexSender };
                                                AddAndCheckContactPoint(l_contactInOutName, l_pointData);

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Both stay 0 while the series holds only its opening
                                        // point, so in the checks below a lone opening point
                                        // counts as a low line at date 0.
                                        double previousDate = 0;
                                        double previousPosition = 0;

                                        // Get the previous point
                                        int l_count = EventModel.CountPoints(l_contactname);

                                        // Needs at least two points, so the opening point alone is
                                        // never read as the previous edge.
                                        if (l_count > 1)
                                        {
                                            CPoint previousPoint = EventModel.GetPoint(l_contactname, l_count - 1);

                                            previousDate = previousPoint.XValue;
                                            previousPosition = previousPoint.YValue;
                                        }
                                        // Every point of the four edge cases below uses the ETU
                                        // position of this event's date.
                                        double contactEtu = l_etu;
                                        // Falling Edge ?
                                        if (l_mpEvent.EdgeStatus == CMpSignalStateChangedEvent.EEdgeStatusEvent.Fall)
                                        {
                                            // Falling Edge ( Low Level )
                                            if (l_mpEvent.Edge == CMpSignalStateChangedEvent.EEdge.Low)
                                            {
                                                // Add a close point if necessary
                                                bool l_isCloseAGlitch = false;
                                                // Falling edge to Low. When the last recorded point
                                                // for the pin did not end at 0, the last drawn level
                                                // is not 0 and this event is later than it, that
                                                // level is drawn again at this date so the line runs
                                                // flat up to the edge. A last level of 0.5 means an
                                                // 'X' stretch is being closed; then the closing
                                                // point and the falling point both take the
                                                // ExtendedGlitch color.
                                                l_count = EventModel.CountPoints(l_contactname);
                                                if (l_count > 1 && _previousGlitches[l_contactname].YValue != 0)
                                                {
                                                    if ((previousPosition != 0) && (l_event.EventDate > previousDate))
                                                    {
                                                        CPoint l_pointToClose = new CPoint(l_event.EventDate, previousPosition, contactEtu) { Sender = l_indexSender };
                                                        // If it is a close point
                                                        if (previousPosition == 0.5) // 0.5f <=> 'X' <=> Glitch
                                                        {
                                                            l_pointToClose.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                                            l_isCloseAGlitch = true;
                                                        }
                                                        AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                                    }
                                                }
                                                // Add a falling point
                                                l_pointData = new CPoint(l_event.EventDate, 0, contactEtu) { Sender = l_indexSender };
                                                if (l_isCloseAGlitch)
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointData);
                                                // With thresholds set, or on the SWP UICC pin, the
                                                // edge becomes a pulse: 0 and then 1 at the same
                                                // date, so the line ends high again. Without them
                                                // the line stays at 0 after the edge.
                                                if (l_headerContact.Thresholds != 0 || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.SwpUiccChanged) // Datalogs are the exception on 7816-3
                                                {
                                                    // Add a rising point
                                                    l_pointData = new CPoint(l_event.EventDate, 1, contactEtu) { Sender = l_indexSender };
                                                    AddAndCheckContactPoint(l_contactname, l_pointData);
                                                }
                                            }
                                            // Rising Edge ( High Level )
                                            else
                                            {
                                                // Add a close point if necessary
                                                bool l_isCloseAGlitch = false;
                                                // Falling edge to High. The flat closing point is
                                                // added only when the last recorded point did not
                                                // end at 1, the last drawn level is not 0, and this
                                                // event is later than that point; a 0.5 level again
                                                // gives the ExtendedGlitch color.
                                                if (EventModel.CountPoints(l_contactname) > 1 && _previousGlitches[l_contactname].YValue != 1 && previousPosition != 0 && l_event.EventDate > previousDate)
                                                {
                                                    CPoint l_pointToClose = new CPoint(l_event.EventDate, previousPosition, contactEtu) { Sender = l_indexSender };
                                                    // If it is a close point
                                                    if (previousPosition == 0.5) // 0.5f <=> 'X' <=> Glitch
                                                    {
                                                        l_pointToClose.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                                        l_isCloseAGlitch = true;
                                                    }
                                                    AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                                }
                                                // With thresholds set or on SWP UICC, a 0 point
                                                // comes first, so the line dips and returns to 1 at
                                                // the same date.
                                                if (l_headerContact.Thresholds != 0 || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.SwpUiccChanged) // Datalogs are the exception on 7816-3
                                                {
                                                    // Add a falling point
                                                    l_pointData = new CPoint(l_event.EventDate, 0, contactEtu) { Sender = l_indexSender };
                                                    AddAndCheckContactPoint(l_contactname, l_pointData);
                                                }
                                                // Add a rising point
                                                l_pointData = new CPoint(l_event.EventDate, 1, contactEtu) { Sender = l_indexSender };
                                                if (l_isCloseAGlitch)
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                                }
                                                // A rise on the IO pin takes the color of the side
                                                // that sent the last ISO start bit, UICC or ME; any
                                                // other sender leaves the color as set above.
                                                if (l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.IoChanged)
                                                {
                                                    if (_lastISOSender == ESender.UICC)
                                                    {
                                                        l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ContactIO_UICC];
                                                    }
                                                    else if (_lastISOSender == ESender.ME)
                                                    {
                                                        l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ContactIO_ME];
                                                    }
                                                }
                                                // When the last recorded point was at 1, two 0.75
                                                // points span from its date to this one before the
                                                // rising point; only the IO pin copies ETU values
                                                // onto them. For example, a record at (200,1) and
                                                // this edge at 260 add (200,0.75), (260,0.75) and
                                                // then (260,1).
                                                if (_previousGlitches[l_contactname].YValue == 1)
                                                {
                                                    CPoint l_pointToClose = new CPoint { XValue = _previousGlitches[l_contactname].XValue, YValue = 0.75f };
                                                    if (l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.IoChanged)
                                                    {
                                                        l_pointToClose.EtuValue = _previousGlitches[l_contactname].EtuValue;
                                                    }
                                                    AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                                    l_pointToClose = new CPoint { XValue = l_dDate, YValue = 0.75f };
                                                    if (l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.IoChanged)
                                                    {
                                                        l_pointToClose.EtuValue = l_etu;
                                                    }
                                                    AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointData);
                                            }
                                        }
                                        // Both Edge
                                        else if (l_mpEvent.Edge == CMpSignalStateChangedEvent.EEdge.High)
                                        {
                                            // Add a close point if necessary
                                            bool l_isCloseAGlitch = false;
                                            // Edge not reported as falling, level High. A 0
                                            // closing point is added when the last record did not
                                            // end at 0, the last drawn level is not 1 and the date
                                            // moved on; then a 1 point, and with thresholds or on
                                            // SWP UICC a 0 point right after, so the line ends
                                            // low.
                                            if (EventModel.CountPoints(l_contactname) > 1 && _previousGlitches[l_contactname].YValue != 0 && previousPosition != 1 && l_event.EventDate > previousDate)
                                            {
                                                CPoint l_pointToClose = new CPoint(l_event.EventDate, 0, contactEtu) { Sender = l_indexSender };
                                                // If it is a close point
                                                if (previousPosition == 0.5) // 0.5f <=> 'X' <=> Glitch
                                                {
                                                    l_pointToClose.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                                    l_isCloseAGlitch = true;
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                            }
                                            // Add a falling point
                                            l_pointData = new CPoint(l_event.EventDate, 1, contactEtu) { Sender = l_indexSender };
                                            if (l_isCloseAGlitch)
                                            {
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                            }
                                            AddAndCheckContactPoint(l_contactname, l_pointData);
                                            if (l_headerContact.Thresholds != 0 || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.SwpUiccChanged) // Datalogs are the exception on 7816-3
                                            {
                                                // Add a rising point
                                                l_pointData = new CPoint(l_event.EventDate, 0, contactEtu) { Sender = l_indexSender };
                                                AddAndCheckContactPoint(l_contactname, l_pointData);
                                            }
                                        }
                                        // Rising Edge ( Low Level )
                                        else
                                        {
                                            // Add a close point if necessary
                                            bool l_isCloseAGlitch = false;
                                            // Edge not falling, level Low. The same closing rule
                                            // applies, with the _previousGlitches entry also
                                            // checked for null before its Y is read.
                                            if (EventModel.CountPoints(l_contactname) > 1 && _previousGlitches[l_contactname] != null && _previousGlitches[l_contactname].YValue != 0 && previousPosition != 1 && l_event.EventDate > previousDate)
                                            {
                                                CPoint l_pointToClose = new CPoint(l_event.EventDate, 0, contactEtu) { Sender = l_indexSender };
                                                // If it is a close point
                                                if (previousPosition == 0.5) // 0.5f <=> 'X' <=> Glitch
                                                {
                                                    l_pointToClose.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                                    l_isCloseAGlitch = true;
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                            }
                                            // With thresholds set or on SWP UICC a 1 point comes
                                            // first; this one carries no Sender.
                                            if (l_headerContact.Thresholds != 0 || l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.SwpUiccChanged) // Datalogs are the exception on 7816-3
                                            {
                                                // Add a falling point
                                                l_pointData = new CPoint(l_event.EventDate, 1, contactEtu);
                                                AddAndCheckContactPoint(l_contactname, l_pointData);
                                            }
                                            // Add a rising point
                                            l_pointData = new CPoint(l_event.EventDate, 0, contactEtu) { Sender = l_indexSender };
                                            if (l_isCloseAGlitch)
                                            {
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ExtendedGlitch];
                                            }
                                            // When the last record ended at 0, two cyan 0.25
                                            // points mark the stretch from its date to this one,
                                            // and the edge point turns cyan too. For example, a
                                            // record at (300,0) and this edge at 340 add
                                            // (300,0.25), (340,0.25) and then a cyan (340,0).
                                            if (0 != EventModel.CountPoints(l_contactname) && _previousGlitches[l_contactname].YValue == 0)
                                            {
                                                CPoint l_pointToClose = new CPoint { XValue = _previousGlitches[l_contactname].XValue, YValue = 0.25f, Color = System.Drawing.Color.Cyan };
                                                if (l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.IoChanged)
                                                {
                                                    l_pointToClose.EtuValue = _previousGlitches[l_contactname].EtuValue;
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                                l_pointToClose = new CPoint { XValue = l_dDate, YValue = 0.25f, Color = System.Drawing.Color.Cyan };
                                                if (l_mpEvent.Contact == CMpSignalStateChangedEvent.EContacts.IoChanged)
                                                {
                                                    l_pointToClose.EtuValue = l_etu;
                                                }
                                                AddAndCheckContactPoint(l_contactname, l_pointToClose);
                                                l_pointData.Color = System.Drawing.Color.Cyan;
                                            }
                                            AddAndCheckContactPoint(l_contactname, l_pointData);
                                        }
                                    }
                                }
                                // Update the glitch list
                                _previousGlitches[l_contactname] = l_pointData;
                            }
                            #endregion
                            #region Auxiliary Signals Changed
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Auxiliary_Signals_Changed_Event))
                            {
                                // Cast event.
                                CMpAuxiliarySignalsChangedContactEvent l_mpEvent = (CMpAuxiliarySignalsChangedContactEvent)l_event;
                                // Series name for the auxiliary event; None and NewFrequency
                                // events draw nothing, and NewFrequency only resets the SWP tick
                                // below.
                                string l_auxSignalEventName = CMpAuxiliarySignalsChangedContactEvent.GetAuxSignalEventName(l_mpEvent.Event);
                                if (l_mpEvent.Event != CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.None
                                    && l_mpEvent.Event != CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.NewFrequency)
                                {
                                    if (!EventModel.ContainsPointsKey(l_auxSignalEventName))
                                    {
                                        EventModel.AddKey(l_auxSignalEventName);
                                        // A new series opens at the cut start at 0 when its SWP
                                        // side is not logically enabled: RSTL needs S1 and
                                        // RSTR-out needs S2. Otherwise a falling event opens at 1
                                        // and a rising one at 0, swapped for hidden events, so a
                                        // shown line starts at the level before its edge.
                                        if ((l_mpEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.RSTLEnable && !_enableLogicalS1)
                                             || (l_mpEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.RSTROutEnable && !_enableLogicalS2))
                                        {
                                            AddAndCheckContactPoint(l_auxSignalEventName, new CPoint(l_cutFrom, 0, 0) { Sender = l_indexSender });
                                        }
                                        else if (l_mpEvent.EdgeStatus == CMpAuxiliarySignalsChangedContactEvent.EEdgeStatusEvent.Fall)
                                        {
                                            AddAndCheckContactPoint(l_auxSignalEventName, l_event.EventShouldNotBeDisplayed ? new CPoint(l_cutFrom, 0, 0) { Sender = l_indexSender } : new CPoint(l_cutFrom, 1, 0) { Sender = l_indexSender });
                                        }
                                        else
                                        {
                                            AddAndCheckContactPoint(l_auxSignalEventName, l_event.EventShouldNotBeDisplayed ? new CPoint(l_cutFrom, 1, 0) { Sender = l_indexSender } : new CPoint(l_cutFrom, 0, 0) { Sender = l_indexSender });
                                        }
                                    }
                                    // True when the RSTL or RSTR-out line belongs to an SWP side
                                    // that the last SOF and EOF events left disabled; edges on
                                    // such a line cannot raise it.
                                    bool l_eventShouldNotBeTakeIntoAccount = false;
                                    // Triger on swp time stamp
                                    if (l_mpEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.RSTLEnable)
                                    {
                                        // Once a NewFrequency tick is known, RSTL and RSTR-out
                                        // dates are moved back by the offset of the first edge
                                        // after it, kept in _SwpTickVariation. Worked numbers:
                                        // tick 1000, edges 1250 and 1400 give an offset of 250,
                                        // and the points are drawn at 1000 and 1150.
                                        if (_firstSwpTick != 0)
                                        {
                                            // The offset is measured once per tick and reused
                                            // until the next NewFrequency event resets it; the ETU
                                            // position is recomputed for the moved date.
                                            if (_SwpTickVariation == 0)
                                                _SwpTickVariation = l_dDate - _firstSwpTick;
                                            l_dDate = l_dDate - _SwpTickVariation;
                                            if (ConvertToEtuEvent != null)
                                            {
                                                if (_freq == 0)
                                                    _freq = _freqForce;
                                                l_etu = ConvertToEtuEvent(l_dDate, _freq, _etuValue);
                                            }
                                        }
                                        // RSTL follows S1, which SOF_SWP_CLF switches on and
                                        // EOF_SWP_CLF switches off.
                                        l_eventShouldNotBeTakeIntoAccount = !_enableLogicalS1;
                                    }
                                    else if (l_mpEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.RSTROutEnable)
                                    {
                                        if (_firstSwpTick != 0)
                                        {
                                            if (_SwpTickVariation == 0)
                                                _SwpTickVariation = l_dDate - _firstSwpTick;
                                            l_dDate = l_dDate - _SwpTickVariation;
                                            if (ConvertToEtuEvent != null)
                                            {
                                                if (_freq == 0)
                                                    _freq = _freqForce;
                                                l_etu = ConvertToEtuEvent(l_dDate, _freq, _etuValue);
                                            }
                                        }
                                        // RSTR-out follows S2, which the UICC side's SOF and EOF
                                        // events switch on and off.
                                        l_eventShouldNotBeTakeIntoAccount = !_enableLogicalS2;
                                    }
                                    // For every event but RSTL_OUT_STATE, a falling edge draws
                                    // (date,1) then (date,0) and a rising edge draws (date,0) then
                                    // (date,1). A disabled line draws its falling 1 point only
                                    // when its last point is already 1, and on a rising edge keeps
                                    // 0 for the second point, so it never rises. Hidden events
                                    // draw nothing.
                                    if (l_mpEvent.Event != CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.RSTL_OUT_STATE)
                                    {
                                        if (l_mpEvent.EdgeStatus == CMpAuxiliarySignalsChangedContactEvent.EEdgeStatusEvent.Fall)
                                        {
                                            l_pointData = new CPoint(l_dDate, 1, l_etu) { Sender = l_indexSender };
                                            // Add closure point
                                            if (l_eventShouldNotBeTakeIntoAccount)
                                            {
                                                // Get the value of the last point
                                                int l_count = EventModel.CountPoints(l_auxSignalEventName);
                                                // Only an already-high line is closed at 1; a low
                                                // line stays low, with no upward spike before the 0
                                                // point.
                                                if (0 < l_count && EventModel.GetPoint(l_auxSignalEventName, l_count - 1).YValue == 1)
                                                {
                                                    if (!l_event.EventShouldNotBeDisplayed)
                                                    {
                                                        AddAndCheckContactPoint(l_auxSignalEventName, l_pointData);
                                                    }
                                                }
                                            }
                                            else if (!l_event.EventShouldNotBeDisplayed)
                                            {
                                                AddAndCheckContactPoint(l_auxSignalEventName, l_pointData);
                                            }
                                            // Final falling level, added after this if/else when
                                            // the event is shown.
                                            l_pointData = new CPoint(l_dDate, 0, l_etu) { Sender = l_indexSender };
                                        }
                                        else
                                        {
                                            l_pointData = new CPoint(l_dDate, 0, l_etu) { Sender = l_indexSender };
                                            // Add closure point
                                            if (!l_event.EventShouldNotBeDisplayed)
                                            {
                                                AddAndCheckContactPoint(l_auxSignalEventName, l_pointData);
                                            }
                                            if (!l_eventShouldNotBeTakeIntoAccount)
                                            {
                                                l_pointData = new CPoint(l_dDate, 1, l_etu) { Sender = l_indexSender };
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // RSTL_OUT_STATE ignores the SWP frame state: when shown
                                        // it steps from 1 to 0 on a falling edge and from 0 to 1
                                        // otherwise.
                                        if (l_mpEvent.EdgeStatus == CMpAuxiliarySignalsChangedContactEvent.EEdgeStatusEvent.Fall)
                                        {
                                            l_pointData = new CPoint(l_dDate, 1, l_etu) { Sender = l_indexSender };
                                            // Add closure point
                                            if (!l_event.EventShouldNotBeDisplayed)
                                            {
                                                AddAndCheckContactPoint(l_auxSignalEventName, l_pointData);
                                            }
                                            l_pointData = new CPoint(l_dDate, 0, l_etu) { Sender = l_indexSender };
                                        }
                                        else
                                        {
                                            l_pointData = new CPoint(l_dDate, 0, l_etu) { Sender = l_indexSender };
                                            // Add closure point
                                            if (!l_event.EventShouldNotBeDisplayed)
                                            {
                                                AddAndCheckContactPoint(l_auxSignalEventName, l_pointData);
                                            }
                                            l_pointData = new CPoint(l_dDate, 1, l_etu) { Sender = l_indexSender };
                                        }
                                    }
                                    // Adds the final level of the edge built in the branches
                                    // above; hidden events add nothing here either.
                                    if (!l_event.EventShouldNotBeDisplayed)
                                    {
                                        AddAndCheckContactPoint(l_auxSignalEventName, l_pointData);
                                    }
                                }
                                else if (l_mpEvent.Event == CMpAuxiliarySignalsChangedContactEvent.EEventAuxiliarySignals.NewFrequency)
                                {
                                    // Sets the reference tick that later RSTL and RSTR-out edges
                                    // are moved onto; the next edge measures the offset again.
                                    _firstSwpTick = l_dDate;
                                    _SwpTickVariation = 0;
                                }
                            }
                            #endregion
                            #region Characters
                            // ******************
                            // CONTACT CHARACTERS
                            // ******************
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Character_Event)
                                     || CheckType(l_event.EventType, CMPLogType.EMPLogEventType.LTE_Sent_Character_Event)
                                     || CheckType(l_event.EventType, CMPLogType.EMPLogEventType.LTE_Received_Character_Event))
                            {
                                // Cast event.
                                CMpCharacterEvent l_mpEvent = (CMpCharacterEvent)l_event;

                                // End of a character. Each protocol draws a titled point only
                                // while its start bit is open, then clears the open flag. The
                                // start bit's untitled point and this titled one together form the
                                // character's span; an end with no open start is ignored.
                                switch (l_mpEvent.Protocol)
                                {
                                    case EProtocol.ISO7816:
                                        {
                                            if (_CharIsoRunning)
                                            {
                                                if (ConvertToEtuEvent != null)
                                                {
                                                    if (_freq == 0)
                                                        _freq = _freqForce;
                                                    // ISO ends take the ETU position of the character's
                                                    // end date, not the start date used at the top of
                                                    // the loop.
                                                    l_etu = ConvertToEtuEvent(l_event.EventDateEnd, _freq, _etuValue);
                                                }

                                                // ISO characters go to the ContactIO series; AddKey
                                                // runs before every point, so the series exists even
                                                // if no start bit created it.
                                                string l_isoCharName = EventModel.SignalNames[EDrawEventValue.ContactIO];
                                                EventModel.AddKey(l_isoCharName);

                                                // The point sits at the character's end date at
                                                // level 1 and is titled with the byte in two hex
                                                // digits, for example (3B) for 0x3B; its color
                                                // follows the sender of the last ISO start bit.
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1, l_etu) { Sender = l_indexSender };
                                                if (_lastISOSender == ESender.UICC)
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ContactIO_UICC];
                                                    l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                    EventModel.AddPoint(l_isoCharName, l_pointData);
                                                }
                                                else
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ContactIO_ME];
                                                    l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                    EventModel.AddPoint(l_isoCharName, l_pointData);
                                                }
                                                _CharIsoRunning = false;
                                            }
                                        }
                                        break;
                                    case EProtocol.SWP_CLF:
                                        {
                                            // A CLF end closes only an open CLF start, and an SWP
                                            // UICC end only an open UICC start; CLF characters use
                                            // the CharASWP series and other senders CharBSWP.
                                            if (_CharSwpClfRunning && l_mpEvent.Sender == ESender.CLF || _CharSwpUiccRunning && l_mpEvent.Sender == ESender.SWP_UICC)
                                            {
                                                string l_SWPCharName = l_mpEvent.Sender == ESender.CLF ? EventModel.SignalNames[EDrawEventValue.CharASWP] : EventModel.SignalNames[EDrawEventValue.CharBSWP];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_SWPCharName);
                                                // SWP end points are built without an ETU value.
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Sender = l_indexSender };
                                                if (l_mpEvent.Sender == ESender.CLF)
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharASWP];
                                                    l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                }
                                                else
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharBSWP];
                                                    l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                }
                                                EventModel.AddPoint(l_SWPCharName, l_pointData);

                                                if (l_mpEvent.Sender == ESender.CLF)
                                                {
                                                    _CharSwpClfRunning = false;
                                                }
                                                else if (l_mpEvent.Sender == ESender.SWP_UICC)
                                                {
                                                    _CharSwpUiccRunning = false;
                                                }
                                            }
                                        }
                                        break;
                                    case EProtocol.USB:
                                        {
                                            if (_CharUsbRunning)
                                            {
                                                string l_ContactUsbCharName = EventModel.SignalNames[EDrawEventValue.CharUSB];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_ContactUsbCharName);
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Sender = l_indexSender };
                                                // Master characters get their own color; every other
                                                // type uses the plain USB color.
                                                l_pointData.Color = l_mpEvent.Type == CMpCharacterEvent.EType.Master ? EventModel.ChartColors[EDrawEventValue.CharUSBMaster] : EventModel.ChartColors[EDrawEventValue.CharUSB];
                                                l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";

                                                // Before the end point is added, the point before
                                                // the last one is removed when it is untitled, which
                                                // means an older start that never got its end. For
                                                // example, points [start A, start B] become [start
                                                // B, end B].
                                                int l_pointsCount = EventModel.CountPoints(l_ContactUsbCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactUsbCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactUsbCharName, l_pointsCount - 2);
                                                    }
                                                }

                                                EventModel.AddPoint(l_ContactUsbCharName, l_pointData);
                                                _CharUsbRunning = false;
                                            }
                                        }
                                        break;
                                    case EProtocol.I2C:
                                        {
                                            if (_CharI2cRunning)
                                            {
                                                string l_ContactI2cCharName = EventModel.SignalNames[EDrawEventValue.CharI2C];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_ContactI2cCharName);
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Color = EventModel.ChartColors[EDrawEventValue.CharI2C] };
                                                l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                l_pointData.Sender = l_indexSender;

                                                // I2C ends apply the same removal of an older
                                                // untitled start as USB ends before adding the
                                                // titled point.
                                                int l_pointsCount = EventModel.CountPoints(l_ContactI2cCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactI2cCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactI2cCharName, l_pointsCount - 2);
                                                    }
                                                }

                                                EventModel.AddPoint(l_ContactI2cCharName, l_pointData);
                                                _CharI2cRunning = false;
                                            }
                                        }
                                        break;
                                    case EProtocol.SPI:
                                        {
                                            // SPI master and slave keep separate open flags and
                                            // series; an end from one side leaves the other side's
                                            // open start alone.
                                            if (l_mpEvent.Sender == ESender.SPI_Master && _CharSpiMasterRunning)
                                            {
                                                string l_spiMasterCharName = EventModel.SignalNames[EDrawEventValue.CharSPIMaster];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_spiMasterCharName);
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharSPIMaster];
                                                l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                EventModel.AddPoint(l_spiMasterCharName, l_pointData);
                                                _CharSpiMasterRunning = false;
                                            }
                                            else if (l_mpEvent.Sender == ESender.SPI_Slave && _CharSpiSlaveRunning)
                                            {
                                                string l_spiSlaveCharName = EventModel.SignalNames[EDrawEventValue.CharSPISlave];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_spiSlaveCharName);
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharSPISlave];
                                                l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                EventModel.AddPoint(l_spiSlaveCharName, l_pointData);
                                                _CharSpiSlaveRunning = false;
                                            }
                                        }
                                        break;
                                    case EProtocol.DCLB:
                                        {
                                            // The four DCLB command and response senders share the
                                            // CharDCL series and one open flag; commands and open
                                            // commands get the command color, the other two the
                                            // response color.
                                            if ((l_mpEvent.Sender == ESender.DCLB_OpenResponse
                                                 || l_mpEvent.Sender == ESender.DCLB_OpenCommand
                                                 || l_mpEvent.Sender == ESender.DCLB_Response
                                                 || l_mpEvent.Sender == ESender.DCLB_Command) && _CharDclbRunning)
                                            {
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_ContactDclbCharName);
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Sender = l_indexSender };
                                                if (l_mpEvent.Sender == ESender.DCLB_Command || l_mpEvent.Sender == ESender.DCLB_OpenCommand)
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCLCommand];
                                                }
                                                else
                                                {
                                                    l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCLResponse];
                                                }
                                                l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";

                                                // The same removal of an older untitled start as for
                                                // USB runs before the end point is added.
                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    }
                                                }

                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                _CharDclbRunning = false;
                                            }
                                            else if (l_mpEvent.Sender == ESender.DCLB_HCR && _CharDclbHcrRunning)
                                            {
                                                // HCR characters use their own open flag but the
                                                // same CharDCL series and the plain CharDCL color.
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_ContactDclbCharName);
                                                l_pointData = new CPoint(l_event.EventDateEnd, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCL];
                                                l_pointData.Title = "(" + l_mpEvent.Char.ToString("X2") + ")";
                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                _CharDclbHcrRunning = false;
                                            }
                                        }
                                        break;
                                }
                            }
                            #endregion
                            #region Start Bite
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Character_StartBit_Event))
                            {
                                // Cast event.
                                CMpStartBiteEvent l_mpEvent = (CMpStartBiteEvent)l_event;

                                // Start of a character. A start that arrives while the same
                                // protocol's previous start is still open first removes that open,
                                // untitled point; then an untitled level-1 point is added at the
                                // start date and the open flag is set.
                                switch (l_mpEvent.Protocol)
                                {
                                    case EProtocol.ISO7816:
                                        {
                                            string l_isoCharName = EventModel.SignalNames[EDrawEventValue.ContactIO];
                                            EventModel.AddKey(l_isoCharName);
                                            int l_pointsCount = EventModel.CountPoints(l_isoCharName);
                                            // An open ISO start is removed and the count lowered,
                                            // so the date read below belongs to the point before
                                            // it.
                                            if (_CharIsoRunning)
                                            {
                                                if (l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_isoCharName, l_pointsCount - 1);
                                                    l_pointsCount--;
                                                }
                                            }

                                            // Look for error event to know if an extended glitch is needed
                                            double previousDate = 0;
                                            // Date of the last IO point kept, or 0 when the series
                                            // is empty; the two marking checks below compare later
                                            // events against it.
                                            if (l_pointsCount > 0)
                                            {
                                                previousDate = EventModel.GetPoint(l_isoCharName, l_pointsCount - 1).XValue;
                                            }
                                            byte otherIndication = 0;
                                            // An ISO start is marked when the clock state is
                                            // uncertain since the last IO point. That covers no
                                            // clock data, no lock-down on record, or a lock-down
                                            // or error later than that point. Note that
                                            // _clkEvents[ClkDetectOn, ClkUnitNs] == -1 also marks it.
                                            if (_clkEvents == null || _clkEvents[ClkDetectOn, ClkUnitNs] == -1 || _clkEvents[ClkDetectOn, ClkUnitNs] > previousDate || _clkEvents[ClkChangeMeas, ClkUnitNs] > previousDate)
                                            {
                                                otherIndication = 1;
                                            }
                                            else if (_etuThresholdValues != null && _etuThresholdDates != null && _etuThresholdValues.Count > 1 && _etuThresholdDates.Count > 1 && _etuThresholdDates[_etuThresholdDates.Count - 1] > previousDate && _etuThresholdValues[_etuThresholdValues.Count - 2] != _etuThresholdValues[_etuThresholdValues.Count - 1])
                                            {
                                                // Otherwise the start is also marked when the last
                                                // threshold row is dated after the last IO point and
                                                // changed the ETU value against the row before it.
                                                // For example, rows with ETU 10 and then 20, the
                                                // second dated after the last IO point, mark the
                                                // start; rows of 10 and 10 do not.
                                                otherIndication = 1;
                                            }
                                            // OtherIndication carries the mark; the ETU position
                                            // is the one computed for this start date.
                                            l_pointData = new CPoint(l_event.EventDate, 1, l_etu) { Sender = l_indexSender, OtherIndication = otherIndication };
                                            // Updated here and read by ISO character ends and IO
                                            // pin rises to choose the UICC or ME color.
                                            _lastISOSender = l_mpEvent.Sender;
                                            if (_lastISOSender == ESender.UICC)
                                            {
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ContactIO_UICC];
                                            }
                                            else
                                            {
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ContactIO_ME];
                                            }
                                            EventModel.AddPoint(l_isoCharName, l_pointData);
                                            _CharIsoRunning = true;
                                        }
                                        break;
                                    case EProtocol.SWP_CLF:
                                        {
                                            // CLF starts go to the CharASWP series and any other
                                            // sender to CharBSWP, but only CLF and SWP UICC
                                            // senders set an open flag.
                                            string l_swpCharName = l_mpEvent.Sender == ESender.CLF ? EventModel.SignalNames[EDrawEventValue.CharASWP] : EventModel.SignalNames[EDrawEventValue.CharBSWP];

                                            // Create data entry if doesn't exist
                                            EventModel.AddKey(l_swpCharName);

                                            // Needed by date measurement on double-click with middle mouse button
                                            int l_pointsCount = EventModel.CountPoints(l_swpCharName);

                                            // If we find another start bit after a startbit with no Eof, we remove it !
                                            if ((l_mpEvent.Sender == ESender.CLF && _CharSwpClfRunning)
                                                  || (l_mpEvent.Sender == ESender.SWP_UICC && _CharSwpUiccRunning))
                                            {
                                                // Removes the last point of the series, the untitled
                                                // start left open by the same side.
                                                if (l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_swpCharName, l_pointsCount - 1);
                                                }
                                            }
                                            // Else, start a new measure !
                                            l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                            if (l_mpEvent.Sender == ESender.CLF)
                                            {
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharASWP];
                                            }
                                            else
                                            {
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharBSWP];
                                            }
                                            EventModel.AddPoint(l_swpCharName, l_pointData);

                                            if (l_mpEvent.Sender == ESender.CLF)
                                            {
                                                _CharSwpClfRunning = true;
                                            }
                                            else if (l_mpEvent.Sender == ESender.SWP_UICC)
                                            {
                                                _CharSwpUiccRunning = true;
                                            }

                                        }
                                        break;
                                    case EProtocol.USB:
                                        {
                                            string l_ContactUsbCharName = EventModel.SignalNames[EDrawEventValue.CharUSB];

                                            // Create data entry if doesn't exist
                                            EventModel.AddKey(l_ContactUsbCharName);

                                            // Needed by date measurement on double-click with middle mouse button
                                            int l_pointsCount = EventModel.CountPoints(l_ContactUsbCharName);

                                            // If we find another start bit after a startbit with no Eof, we remove it !
                                            if (_CharUsbRunning)
                                            {
                                                if (l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_ContactUsbCharName, l_pointsCount - 1);
                                                }
                                            }
                                            // Else, start a new measure !
                                            l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                            EventModel.AddPoint(l_ContactUsbCharName, l_pointData);
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharUSB];
                                            _CharUsbRunning = true;
                                        }
                                        break;
                                    case EProtocol.I2C:
                                        {
                                            string l_ContactI2cCharName = EventModel.SignalNames[EDrawEventValue.CharI2C];

                                            // Create data entry if doesn't exist
                                            EventModel.AddKey(l_ContactI2cCharName);

                                            // Needed by date measurement on double-click with middle mouse button
                                            int l_pointsCount = EventModel.CountPoints(l_ContactI2cCharName);

                                            // If we find another start bit after a startbit with no Eof, we remove it !
                                            if (_CharI2cRunning)
                                            {
                                                if (l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_ContactI2cCharName, l_pointsCount - 1);
                                                }

                                            }
                                            // Else, start a new measure !
                                            l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharI2C];

                                            EventModel.AddPoint(l_ContactI2cCharName, l_pointData);
                                            _CharI2cRunning = true;
                                        }
                                        break;
                                    case EProtocol.SPI:
                                        {
                                            // SPI starts from senders other than master or slave
                                            // are ignored and draw nothing.
                                            if (l_mpEvent.Sender == ESender.SPI_Master)
                                            {
                                                string l_spiMasterCharName = EventModel.SignalNames[EDrawEventValue.CharSPIMaster];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_spiMasterCharName);
                                                int l_pointsCount = EventModel.CountPoints(l_spiMasterCharName);

                                                // If we find another start bit after a startbit with no Eof, we remove it !
                                                if (_CharSpiMasterRunning && l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_spiMasterCharName, l_pointsCount - 1);
                                                }
                                                // Uses the event's date, the same value as
                                                // EventDate, with the master color set in the
                                                // initializer.
                                                l_pointData = new CPoint(l_dDate, 1) { Sender = l_indexSender, Color = EventModel.ChartColors[EDrawEventValue.CharSPIMaster] };
                                                EventModel.AddPoint(l_spiMasterCharName, l_pointData);
                                                _CharSpiMasterRunning = true;
                                            }
                                            else if (l_mpEvent.Sender == ESender.SPI_Slave)
                                            {
                                                string l_spiSlaveCharName = EventModel.SignalNames[EDrawEventValue.CharSPISlave];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_spiSlaveCharName);
                                                int l_pointsCount = EventModel.CountPoints(l_spiSlaveCharName);

                                                // If we find another start bit after a startbit with no Eof, we remove it !
                                                if (_CharSpiSlaveRunning && l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_spiSlaveCharName, l_pointsCount - 1);
                                                }
                                                l_pointData = new CPoint(l_dDate, 1) { Sender = l_indexSender, Color = EventModel.ChartColors[EDrawEventValue.CharSPISlave] };
                                                EventModel.AddPoint(l_spiSlaveCharName, l_pointData);
                                                _CharSpiSlaveRunning = true;
                                            }
                                        }
                                        break;
                                    case EProtocol.DCLB:
                                        {
                                            // DCLB starts split three ways: command and response
                                            // characters, open-command and open-response senders
                                            // (either sequences or characters), and HCR starts
                                            // from any other sender.
                                            if (l_mpEvent.Sender == ESender.DCLB_Command || l_mpEvent.Sender == ESender.DCLB_Response)
                                            {
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_ContactDclbCharName);
                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);

                                                // If we find another start bit after a startbit with no Eof, we remove it !
                                                if (_CharDclbRunning && l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 1);
                                                }
                                                l_pointData = new CPoint(l_dDate, 1) { Sender = l_indexSender };
                                                l_pointData.Color = l_mpEvent.Sender == ESender.DCLB_Command ? EventModel.ChartColors[EDrawEventValue.CharDCLCommand] : EventModel.ChartColors[EDrawEventValue.CharDCLResponse];
                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                _CharDclbRunning = true;
                                            }
                                            else if (l_mpEvent.Sender == ESender.DCLB_OpenCommand || l_mpEvent.Sender == ESender.DCLB_OpenResponse)
                                            {
                                                // Sequence events drive a frame state machine. Z and
                                                // D open a frame without drawing, since the first
                                                // sequence has no width yet; later sequences in an
                                                // open frame draw through AddDclbSequencePoints;
                                                // EofPcd and F end the frame. _PreviousDclSeqDate
                                                // moves to this date in every case, so each drawn
                                                // sequence spans from the previous one.
                                                if (l_mpEvent.IsSequence)
                                                {
                                                    switch (l_mpEvent.SequenceType)
                                                    {
                                                        case CMpSequenceEvent.ESequenceType.SequenceZ:
                                                            if (_FrameDclbRunning)
                                                            {
                                                                // PCD-side sequences Z, X, Y and EofPcd use the PCD
                                                                // color and title the frame's opening point (Z),
                                                                // with the first sequence mirrored.
                                                                AddDclbSequencePoints(l_mpEvent, l_dDate, l_indexSender, EventModel.ChartColors[EDrawEventValue.SequenceDCL_PCD], "(Z)", true, false);
                                                            }
                                                            else
                                                            {
                                                                _FrameDclbRunning = true;
                                                                _isFirstDclbSeq = true;
                                                            }
                                                            _PreviousDclSeqDate = l_dDate;
                                                            break;
                                                        case CMpSequenceEvent.ESequenceType.SequenceX:
                                                        case CMpSequenceEvent.ESequenceType.SequenceY:
                                                            if (_FrameDclbRunning)
                                                            {
                                                                AddDclbSequencePoints(l_mpEvent, l_dDate, l_indexSender, EventModel.ChartColors[EDrawEventValue.SequenceDCL_PCD], "(Z)", true, false);
                                                            }
                                                            _PreviousDclSeqDate = l_dDate;
                                                            break;
                                                        case CMpSequenceEvent.ESequenceType.SequenceEofPcd:
                                                            if (_FrameDclbRunning)
                                                            {
                                                                AddDclbSequencePoints(l_mpEvent, l_dDate, l_indexSender, EventModel.ChartColors[EDrawEventValue.SequenceDCL_PCD], "(Z)", true, false);
                                                            }
                                                            _PreviousDclSeqDate = l_dDate;
                                                            _FrameDclbRunning = false;
                                                            break;
                                                        case CMpSequenceEvent.ESequenceType.SequenceD:
                                                            if (_FrameDclbRunning)
                                                            {
                                                                // PICC-side sequences D, E and F use the PICC color
                                                                // and title the frame's opening point (D).
                                                                AddDclbSequencePoints(l_mpEvent, l_dDate, l_indexSender, EventModel.ChartColors[EDrawEventValue.SequenceDCL_PICC], "(D)", true, false);
                                                            }
                                                            else
                                                            {
                                                                _FrameDclbRunning = true;
                                                                _isFirstDclbSeq = true;
                                                            }
                                                            _PreviousDclSeqDate = l_dDate;
                                                            break;
                                                        case CMpSequenceEvent.ESequenceType.SequenceE:
                                                            if (_FrameDclbRunning)
                                                            {
                                                                // E is drawn with mirroring off, so if it is the
                                                                // first drawn sequence of the frame, its opening
                                                                // point is placed at its own date instead of a
                                                                // mirrored one.
                                                                AddDclbSequencePoints(l_mpEvent, l_dDate, l_indexSender, EventModel.ChartColors[EDrawEventValue.SequenceDCL_PICC], "(D)", false, false);
                                                            }
                                                            _PreviousDclSeqDate = l_dDate;
                                                            break;
                                                        case CMpSequenceEvent.ESequenceType.SequenceF:
                                                            if (_FrameDclbRunning)
                                                            {
                                                                // F also removes an open DCLB character start,
                                                                // clears that flag and ends the frame.
                                                                AddDclbSequencePoints(l_mpEvent, l_dDate, l_indexSender, EventModel.ChartColors[EDrawEventValue.SequenceDCL_PICC], "(D)", true, true);
                                                            }
                                                            _FrameDclbRunning = false;
                                                            _PreviousDclSeqDate = l_dDate;
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    // A non-sequence start from an open sender draws a
                                                    // DCLB character start without removing an open one,
                                                    // and sets the shared open flag.
                                                    string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];

                                                    // Create data entry if doesn't exist
                                                    EventModel.AddKey(l_ContactDclbCharName);
                                                    l_pointData = new CPoint(l_dDate, 1) { Sender = l_indexSender, Color = l_mpEvent.Sender == ESender.DCLB_OpenCommand ? EventModel.ChartColors[EDrawEventValue.CharDCLCommand] : EventModel.ChartColors[EDrawEventValue.CharDCLResponse] };
                                                    EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                    _CharDclbRunning = true;
                                                }
                                            }
                                            else if (l_mpEvent.IsHCR)
                                            {
                                                // Any other sender with the HCR flag starts an HCR
                                                // character, removing an open HCR start first.
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];

                                                // Create data entry if doesn't exist
                                                EventModel.AddKey(l_ContactDclbCharName);
                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);

                                                // If we find another start bit after a startbit with no Eof, we remove it !
                                                if (_CharDclbHcrRunning && l_pointsCount > 0)
                                                {
                                                    EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 1);
                                                }
                                                l_pointData = new CPoint(l_dDate, 1) { Sender = l_indexSender, Color = EventModel.ChartColors[EDrawEventValue.CharDCL] };
                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                _CharDclbHcrRunning = true;
                                            }
                                        }
                                        break;
                                }
                            }
                            #endregion
                            #region Character Errors
                            // **********************
                            // CONTACT CHARACTER ERRORS
                            // **********************
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Character_Error_Event))
                            {
                                // Cast event
                                CMpCharacterErrorEvent l_mpEvent = (CMpCharacterErrorEvent)l_event;

                                // Common features to all parity errors
                                l_pointData = new CPoint(l_event.EventDate, 0) { Color = EventModel.ChartColors[EDrawEventValue.SignalError], Sender = l_indexSender };

                                // Error markers go to the SignalError row at level 0. The title
                                // names the class: parity and abort share PARITY, the two bad-CRC
                                // types share CRC, and unknown types stay untitled.
                                switch (l_mpEvent.Error)
                                {
                                    case CMpCharacterErrorEvent.ECharacterErrorType.Parity:
                                    case CMpCharacterErrorEvent.ECharacterErrorType.AbortReceived:
                                        l_pointData.Title = "PARITY";
                                        break;
                                    case CMpCharacterErrorEvent.ECharacterErrorType.ErrorSignal:
                                        l_pointData.Title = "Error\nSignal";
                                        break;
                                    case CMpCharacterErrorEvent.ECharacterErrorType.BadCRCATR:
                                    case CMpCharacterErrorEvent.ECharacterErrorType.BadCRCPTSresp:
                                        l_pointData.Title = "CRC";
                                        break;
                                    case CMpCharacterErrorEvent.ECharacterErrorType.NACK:
                                        l_pointData.Title = "NACK";
                                        break;
                                    case CMpCharacterErrorEvent.ECharacterErrorType.BadCtrlFlag:
                                        l_pointData.Title = "?";
                                        l_pointData.Color = EventModel.ChartColors[EDrawEventValue.SignalError];
                                        break;
                                    default:
                                        break;
                                }
                                // The marker goes to the SignalError event row rather than to a
                                // pin series.
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.SignalError], l_pointData);
                            }
                            #endregion
                            #region Other Events
                            // ***********************
                            // CONTACT EVENTS : OTHERS
                            // ***********************
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Other_Event))
                            {
                                // Cleared by frame markers that only update state or that draw on
                                // the CharDCL series instead.
                                bool l_display = true;
                                // Cast event.
                                CMpOtherEventsEvent l_mpEvent = (CMpOtherEventsEvent)l_event;

                                // Hidden events still track the SWP frames: each side's SOF and
                                // EOF switch S1 or S2 on and off, which decides whether the RSTL
                                // and RSTR-out lines may rise. Nothing is drawn and the walk moves
                                // to the next event.
                                if (l_event.EventShouldNotBeDisplayed)
                                {
                                    switch (l_mpEvent.Event)  // SOF
                                    {
                                        case CMpOtherEventsEvent.EOtherEvents.SOF_SWP_CLF:
                                            {
                                                _enableLogicalS1 = true;
                                            }
                                            break;
                                        case CMpOtherEventsEvent.EOtherEvents.SOF_SWP_UICC:
                                            {
                                                _enableLogicalS2 = true;
                                            }
                                            break;
                                        case CMpOtherEventsEvent.EOtherEvents.EOF_SWP_CLF:
                                            {
                                                _enableLogicalS1 = false;
                                            }
                                            break;
                                        case CMpOtherEventsEvent.EOtherEvents.EOF_SWP_UICC:
                                            {
                                                _enableLogicalS2 = false;
                                            }
                                            break;
                                    }
                                    continue;
                                }
                                // Default marker at level 0 for the CharOther row; each case below
                                // sets its title and color.
                                l_pointData = new CPoint(l_event.EventDate, 0) { Sender = l_indexSender };
                                switch (l_mpEvent.Event)  // SOF
                                {
                                    case CMpOtherEventsEvent.EOtherEvents.SOF_SWP_CLF:
                                        {
                                            l_pointData.Title = "SOF";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharASWP];
                                            _enableLogicalS1 = true;
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.CLF_EXTEND_S1:
                                        {
                                            l_pointData.Title = "STUFFING";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharASWP_STUFFING];
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.UICC_EXTEND_S2:
                                        {
                                            l_pointData.Title = "STUFFING";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharBSWP_STUFFING];
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.SOF_SWP_UICC:
                                        {
                                            l_pointData.Title = "SOF";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharBSWP];
                                            _enableLogicalS2 = true;
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.EOF_SWP_CLF:
                                        {
                                            // An SWP EOF removes an untitled last CLF point, an
                                            // open start with no end, and clears the CLF open
                                            // flag; the EOF marker is drawn in every case and S1
                                            // is switched off.
                                            string l_data = EventModel.SignalNames[EDrawEventValue.CharASWP];
                                            int l_count = EventModel.CountPoints(l_data);
                                            if (l_count > 0 && EventModel.GetPoint(l_data, l_count - 1).Title == null)
                                            {
                                                EventModel.RemovePoint(l_data, l_count - 1);
                                                _CharSwpClfRunning = false;
                                            }
                                            l_pointData.Title = "EOF";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharASWP];
                                            _enableLogicalS1 = false;
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.EOF_SWP_UICC:
                                        {
                                            string l_data = EventModel.SignalNames[EDrawEventValue.CharBSWP];
                                            int l_count = EventModel.CountPoints(l_data);
                                            if (l_count > 0 && EventModel.GetPoint(l_data, l_count - 1).Title == null)
                                            {
                                                EventModel.RemovePoint(l_data, l_count - 1);
                                                _CharSwpUiccRunning = false;
                                            }
                                            l_pointData.Title = "EOF";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharBSWP];
                                            _enableLogicalS2 = false;
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.SYNCHRO:
                                        {
                                            l_pointData.Title = "SYNC";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharUSB];
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.EOP:
                                        {
                                            // EOP clears any open USB flag; an untitled last point
                                            // is an open start and is removed before the EOP
                                            // marker is drawn.
                                            if (_CharUsbRunning)
                                            {
                                                _CharUsbRunning = false;
                                            }
                                            string l_contactUsbCharName = EventModel.SignalNames[EDrawEventValue.CharUSB];

                                            // Needed by date measurement on double-click with middle mouse button
                                            int l_pointsCount = EventModel.CountPoints(l_contactUsbCharName);

                                            if (l_pointsCount > 0)
                                            {
                                                CPoint l_previousPoint = EventModel.GetPoint(l_contactUsbCharName, l_pointsCount - 1);
                                                // If there is a start bit without end bit, we remove it and don't add an 'EOP'
                                                if (l_previousPoint.Title == null)
                                                {
                                                    EventModel.RemovePoint(l_contactUsbCharName, l_pointsCount - 1);
                                                }
                                            }

                                            l_pointData.Title = "EOP";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharUSB];
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.I2C_START:
                                        {
                                            // I2C START only clears the open flag and keeps any
                                            // open start point; STOP below also removes an
                                            // untitled last point.
                                            if (_CharI2cRunning)
                                            {
                                                _CharI2cRunning = false;
                                            }
                                            l_pointData.Title = "Start";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharI2C];
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.I2C_STOP:
                                        {
                                            // STOP clears the open flag and removes an untitled
                                            // last I2C point before its marker is drawn.
                                            if (_CharI2cRunning)
                                            {
                                                _CharI2cRunning = false;
                                            }
                                            string l_contactI2cCharName = EventModel.SignalNames[EDrawEventValue.CharI2C];

                                            // Needed by date measurement on double-click with middle mouse button
                                            int l_pointsCount = EventModel.CountPoints(l_contactI2cCharName);

                                            if (l_pointsCount > 0)
                                            {
                                                CPoint l_previousPoint = EventModel.GetPoint(l_contactI2cCharName, l_pointsCount - 1);
                                                // If there is a start bit without end bit, we remove it and don't add an 'EOP'
                                                if (l_previousPoint.Title == null)
                                                {
                                                    EventModel.RemovePoint(l_contactI2cCharName, l_pointsCount - 1);
                                                }
                                            }

                                            l_pointData.Title = "Stop";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharI2C];
                                        }
                                        break;
                                    // Header begin frames reset the DCLB frame state and are not
                                    // drawn. An open DCLB start point is removed, while its open
                                    // flag is left set.
                                    case CMpOtherEventsEvent.EOtherEvents.CHBF: // Command Header Begin Frame
                                    case CMpOtherEventsEvent.EOtherEvents.RHBF: // Response Header Begin Frame
                                        {
                                            l_display = false;
                                            _FrameDclbRunning = false;
                                            _isFirstDclbSeq = false;
                                            string l_contactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];

                                            // Needed by date measurement on double-click with middle mouse button
                                            int l_pointsCount = EventModel.CountPoints(l_contactDclbCharName);

                                            if (l_pointsCount > 0)
                                            {
                                                CPoint l_previousPoint = EventModel.GetPoint(l_contactDclbCharName, l_pointsCount - 1);
                                                // If there is a start bit without end bit, we remove it
                                                if (_CharDclbRunning && string.IsNullOrEmpty(l_previousPoint.Title))
                                                {
                                                    EventModel.RemovePoint(l_contactDclbCharName, l_pointsCount - 1);
                                                }
                                            }
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.CBF: // Command Begin Frame
                                    case CMpOtherEventsEvent.EOtherEvents.RBF: // Response Begin Frame
                                        // Command and response begin frames are not drawn and
                                        // change no state.
                                        l_display = false;
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.CSOF: // Command Open Start Of Frame
                                        {
                                            // While a DCLB character is open, an open-frame SOF
                                            // ends it on the CharDCL series, titled (SOF) in the
                                            // command color, after the usual removal of an older
                                            // untitled start. The marker is then kept off the
                                            // CharOther row. With no open character, an untitled
                                            // marker goes to CharOther.
                                            if (_CharDclbRunning)
                                            {
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];
                                                EventModel.AddKey(l_ContactDclbCharName);

                                                if (ConvertToEtuEvent != null)
                                                {
                                                    if (_freq == 0)
                                                        _freq = _freqForce;
                                                    l_etu = ConvertToEtuEvent(l_event.EventDate, _freq, _etuValue);
                                                }

                                                l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCLCommand];
                                                l_pointData.Title = "(SOF)";

                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    }
                                                }

                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);

                                                // Remove the measure !
                                                l_display = false;
                                                _CharDclbRunning = false;
                                            }
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.ROSOF: // Response Open Start Of Frame
                                        {
                                            // Same handling for the response side's open SOF, in
                                            // the response color.
                                            if (_CharDclbRunning)
                                            {
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];
                                                EventModel.AddKey(l_ContactDclbCharName);

                                                if (ConvertToEtuEvent != null)
                                                {
                                                    if (_freq == 0)
                                                        _freq = _freqForce;
                                                    l_etu = ConvertToEtuEvent(l_event.EventDate, _freq, _etuValue);
                                                }

                                                l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCLResponse];
                                                l_pointData.Title = "(SOF)";

                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    }
                                                }

                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                // Remove the measure !
                                                l_display = false;
                                                _CharDclbRunning = false;
                                            }
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.COEOF: // Command Open End Of Frame
                                        {
                                            // End-of-frame counterpart on the command side, titled
                                            // (EOF); no ETU position is computed for it.
                                            if (_CharDclbRunning)
                                            {
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];
                                                EventModel.AddKey(l_ContactDclbCharName);

                                                l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCLCommand];
                                                l_pointData.Title = "(EOF)";
                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    }
                                                }

                                                // Remove the measure !
                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                l_display = false;
                                                _CharDclbRunning = false;
                                            }
                                        }
                                        break;
                                    case CMpOtherEventsEvent.EOtherEvents.ROEOF: // Response Open End Of Frame
                                        {
                                            // End-of-frame counterpart on the response side,
                                            // titled (EOF) in the response color.
                                            if (_CharDclbRunning)
                                            {
                                                string l_ContactDclbCharName = EventModel.SignalNames[EDrawEventValue.CharDCL];
                                                EventModel.AddKey(l_ContactDclbCharName);

                                                l_pointData = new CPoint(l_event.EventDate, 1) { Sender = l_indexSender };
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharDCLResponse];
                                                l_pointData.Title = "(EOF)";
                                                // Remove the measure !
                                                int l_pointsCount = EventModel.CountPoints(l_ContactDclbCharName);
                                                if (l_pointsCount > 1)
                                                {
                                                    CPoint l_previousPoint = EventModel.GetPoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    if (l_previousPoint.Title == null)
                                                    {
                                                        EventModel.RemovePoint(l_ContactDclbCharName, l_pointsCount - 2);
                                                    }
                                                }
                                                EventModel.AddPoint(l_ContactDclbCharName, l_pointData);
                                                l_display = false;
                                                _CharDclbRunning = false;
                                            }
                                        }
                                        break;
                                    default:
                                        {
                                            // Unknown other events are drawn as ? markers in the
                                            // CharOther color.
                                            l_pointData.Title = "?";
                                            l_pointData.Color = EventModel.ChartColors[EDrawEventValue.CharOther];
                                        }
                                        break;
                                }
                                // Markers still flagged for display go to the CharOther event row.
                                if (l_display)
                                {
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.CharOther], l_pointData);
                                }
                            }
                            #endregion
                            #region Collision Event
                            // ******************
                            // COLLISION EVENTS
                            // ******************
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Collision_Event))
                            {
                                // Cast event.
                                CMpColisionEvent l_mpEvent = (CMpColisionEvent)l_event;
                                // Common features to all collision events
                                l_pointData = new CPoint(l_event.EventDate, 0) { Color = EventModel.ChartColors[EDrawEventValue.SignalCollision], IsError = true, Sender = l_indexSender };
                                // Static and dynamic collisions are titled COLLISION and any other
                                // status ?; every collision marker is flagged as an error.
                                switch (l_mpEvent.StatusDetect)
                                {
                                    case CMpColisionEvent.EColisionStatus.Static:
                                    case CMpColisionEvent.EColisionStatus.Dynamic:
                                        l_pointData.Title = "COLLISION";
                                        break;
                                    default:
                                        l_pointData.Title = "?";
                                        break;
                                }

                                // Add the event in the good event view
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.SignalCollision], l_pointData);
                            }
                            #endregion
                            #region Speed Change Event: Etu, Clfa, Clfb
                            // ***********
                            // SPEED CHANGE EVENT
                            // ***********
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.ETU_Changed_Event))
                            {
                                //Cast event.     
                                CMpEtuChangeEvent l_mpEvent = (CMpEtuChangeEvent)l_event;

                                // Only DCLB speed changes are drawn, titled with the baud-rate
                                // text for the new ETU; other ETU change events add nothing.
                                if (l_mpEvent.isDclb)
                                {
                                    //Log event to screen.     
                                    l_pointData = new CPoint(l_event.EventDate, 0) { Sender = l_indexSender, Color = EventModel.ChartColors[EDrawEventValue.SignalDclb], Title = CMpEtuChangeEvent.GetDclbBaudrate(l_mpEvent.ChangedEtu) };
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.SignalDclb], l_pointData);
                                }
                            }
                            #endregion
                            #region Etu Value Event
                            // ***********
                            // ETU VALUE EVENT
                            // ***********
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.ETU_Value_Event))
                            {
                                //Cast event.     
                                CMpEtuValueEvent l_mpEvent = (CMpEtuValueEvent)l_event;
                                // Only changes of the ETU bit are handled; the new value is used
                                // for every later ETU conversion.
                                if (l_mpEvent.ChangedBit == CMpEtuValueEvent.EChangedBit.Etu)
                                {
                                    _etuValue = l_mpEvent.EtuValue;

                                    // A row is appended only when the lists already hold one and
                                    // the value changed; the first row comes from the first event
                                    // of a block.
                                    if (_etuThresholdValues.Count > 0 && _etuThresholdValues[_etuThresholdValues.Count - 1] != _etuValue)
                                    {
                                        _etuThresholdDates.Add(l_dDate);
                                        _etuThresholdFreq.Add(_freq);
                                        _etuThresholdValues.Add(_etuValue);
                                    }
                                    //Log event to screen.     
                                    l_pointData = new CPoint(l_event.EventDate, 0) { Sender = l_indexSender, Title = l_mpEvent.EtuValue.ToString(), Color = EventModel.ChartColors[EDrawEventValue.ETUChange] };
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ETUChange], l_pointData);

                                    string contactIO = EventModel.SignalNames[EDrawEventValue.ContactIO];
                                    // The last IO point, if it is dated after this change, gets
                                    // its ETU position recomputed with the new ETU value.
                                    if (ConvertToEtuEvent != null)
                                    {
                                        int count = EventModel.CountPoints(contactIO);
                                        if (0 < count)
                                        {
                                            CPoint previousPoint = EventModel.GetPoint(contactIO, count - 1);
                                            if (previousPoint.XValue > l_pointData.XValue)
                                            {
                                                previousPoint.EtuValue = ConvertToEtuEvent(previousPoint.XValue, _freq, _etuValue);
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region Clock Event
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Clock_Mesure_Event))
                            {
                                CMpClockEvent l_mpEvent = (CMpClockEvent)l_event;
                                // Clock events keep _clkEvents, a table of dates with a ns column
                                // and an ETU column per marker, where -1 means none. _ClockToogle
                                // is true while a clock-state marker is open on the ClockState
                                // row.
                                switch (l_mpEvent.ClockEvent)
                                {
                                    // Clock Lock Down
                                    case CMpClockEvent.EClockEvent.LockDown:
                                        {
                                            // A lock-down opens a marker only when none is open,
                                            // placed at the stored lock-up start date when there
                                            // is one, or else at this event's date.
                                            if (!_ClockToogle)
                                            {
                                                if (_clkEvents[ClkStartMeas, ClkUnitNs] == -1)
                                                {
                                                    l_pointData = new CPoint(l_event.EventDate, 1, l_etu) { OtherIndication = 1, Sender = l_indexSender };
                                                }
                                                else
                                                {
                                                    l_pointData = new CPoint(_clkEvents[ClkStartMeas, ClkUnitNs], 1, _clkEvents[ClkStartMeas, ClkUnitEtu]) { OtherIndication = 1, Sender = l_indexSender };
                                                }
                                                l_pointData.Color = EventModel.ChartColors[EDrawEventValue.ClockState];
                                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClockState], l_pointData);
                                                _ClockToogle = !_ClockToogle;
                                            }
                                            // The lock-down date is stored even when a marker was
                                            // already open; ISO start bits compare it with the
                                            // last IO point.
                                            _clkEvents[ClkDetectOn, ClkUnitNs] = l_dDate;
                                            _clkEvents[ClkDetectOn, ClkUnitEtu] = l_etu;
                                            // The frequency is unknown from here until a lock-up
                                            // stop measures it, so no MHz title is printed
                                            // meanwhile.
                                            _UnknownFreq = true;
                                        }
                                        break;
                                    // Clock Lock Down Stop
                                    case CMpClockEvent.EClockEvent.LockDownStop:
                                        {
                                            _clkEvents[ClkDetectOff, ClkUnitNs] = l_dDate;
                                            _clkEvents[ClkDetectOff, ClkUnitEtu] = l_etu;
                                            // The closing marker carries a MHz title only for
                                            // time-based dates with a positive frequency that has
                                            // been measured since the last reset.
                                            if (_ClockToogle)
                                            {
                                                // We should have a frequency here
                                                l_pointData = new CPoint(l_event.EventDate, 0, l_etu) { OtherIndication = 1, Color = EventModel.ChartColors[EDrawEventValue.ClockState], Sender = l_indexSender };
                                                if (_header.ConfigurationFlags.EventDateUnit == CConfigurationFlags.EEventDateUnit.EventDateUnitTime
                                                    && _freq > 0
                                                    && _UnknownFreq == false)
                                                {
                                                    l_pointData.Title = string.Format(l_culture, "{0:n} MHz", Math.Round(_freq, 2));
                                                }
                                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClockState], l_pointData);
                                                _ClockToogle = !_ClockToogle;
                                            }
                                            // From a lock-down stop on, the frequency counts as
                                            // unknown again.
                                            _UnknownFreq = true;
                                            // All clock markers go back to -1, meaning "none".
                                            // The ClkDetectOff row keeps the stop date.
                                            _clkEvents[ClkDetectOn, ClkUnitNs] = -1;
                                            _clkEvents[ClkDetectOn, ClkUnitEtu] = -1;
                                            _clkEvents[ClkStartMeas, ClkUnitNs] = -1;
                                            _clkEvents[ClkStartMeas, ClkUnitEtu] = -1;
                                            _clkEvents[ClkEndMeas, ClkUnitNs] = -1;
                                            _clkEvents[ClkEndMeas, ClkUnitEtu] = -1;
                                            _clkEvents[ClkChangeMeas, ClkUnitNs] = -1;
                                            _clkEvents[ClkChangeMeas, ClkUnitEtu] = -1;
                                        }
                                        break;
                                    // Clock Lock Up
                                    case CMpClockEvent.EClockEvent.LockUp:
                                        {
                                            _UnknownFreq = true;
                                            // A lock-up stores the start of a measurement window,
                                            // in ns and in ETU.
                                            _clkEvents[ClkStartMeas, ClkUnitNs] = l_dDate;
                                            _clkEvents[ClkStartMeas, ClkUnitEtu] = l_etu;
                                        }
                                        break;
                                    // Clock Lock Up Stop
                                    case CMpClockEvent.EClockEvent.LockUpStop:
                                        {
                                            _clkEvents[ClkEndMeas, ClkUnitNs] = l_dDate;
                                            _clkEvents[ClkEndMeas, ClkUnitEtu] = l_etu;
                                            // Clock-based dates skip the measurement; time-based
                                            // ones compute the frequency only when a window start
                                            // is stored.
                                            if (_header.ConfigurationFlags.EventDateUnit != CConfigurationFlags.EEventDateUnit.EventDateUnitClock)
                                            {
                                                if (_clkEvents[ClkStartMeas, ClkUnitNs] != -1)
                                                {
                                                    // Frequency from the window width and the header's
                                                    // clock divider. For example, start 0, end 2000 and
                                                    // divider 8 give 1/(2000/8)*1000 = 4, printed as
                                                    // 4.00 MHz.
                                                    _freq = ((1 / ((_clkEvents[ClkEndMeas, ClkUnitNs] - _clkEvents[ClkStartMeas, ClkUnitNs]) / (l_headerContact.ClockDivider))) * 1000);
                                                    // A zero result falls back to _freqForce.
                                                    if (_freq == 0)
                                                        _freq = _freqForce;
                                                    // A threshold row is appended when the frequency
                                                    // differs from the last row, so later dates convert
                                                    // with the new frequency.
                                                    if (_etuThresholdFreq.Count > 0 && _etuThresholdFreq[_etuThresholdFreq.Count - 1] != _freq)
                                                    {
                                                        _etuThresholdDates.Add(l_dDate);
                                                        _etuThresholdFreq.Add(_freq);
                                                        _etuThresholdValues.Add(_etuValue);
                                                    }
                                                    _UnknownFreq = false;
                                                }
                                            }
                                            // The window start is cleared in every case, so a
                                            // second lock-up stop with no lock-up before it
                                            // measures nothing.
                                            _clkEvents[ClkStartMeas, ClkUnitNs] = -1;
                                            _clkEvents[ClkStartMeas, ClkUnitEtu] = -1;
                                        }
                                        break;
                                    // Parity Error / lost filing  
                                    case CMpClockEvent.EClockEvent.LostFiling:
                                    // Parity errors and lost filings store their date, which ISO
                                    // start bits read. When a marker is open they add a titled
                                    // point and then an untitled one at the same date, leaving the
                                    // marker open; the frequency becomes unknown.
                                    case CMpClockEvent.EClockEvent.ParityError:
                                        {
                                            _clkEvents[ClkChangeMeas, ClkUnitNs] = l_dDate;
                                            _clkEvents[ClkChangeMeas, ClkUnitEtu] = l_etu;
                                            if (_ClockToogle)
                                            {
                                                l_pointData = new CPoint(l_event.EventDate, 0, l_etu) { OtherIndication = 1, Color = EventModel.ChartColors[EDrawEventValue.ClockState], Sender = l_indexSender };
                                                if (_header.ConfigurationFlags.EventDateUnit == CConfigurationFlags.EEventDateUnit.EventDateUnitTime
                                                    && _freq > 0
                                                    && _UnknownFreq == false)
                                                {
                                                    l_pointData.Title = string.Format(l_culture, "{0:n} MHz", Math.Round(_freq, 2));
                                                }
                                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClockState], l_pointData);
                                                l_pointData = new CPoint(l_event.EventDate, 0, l_etu) { OtherIndication = 1, Color = EventModel.ChartColors[EDrawEventValue.ClockState], Sender = l_indexSender };
                                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClockState], l_pointData);
                                            }
                                            _UnknownFreq = true;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            #endregion
                            #region Current And Voltage Event Measure
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Actual_Current_Event))
                            {
                                // Measurement events carry a fragment index in the low nibble and
                                // data above it: value 0 marks the burst start, indices 3 to 6
                                // build a Vcc reading and 7 to 10 an Icc reading; other indices
                                // are ignored.
                                CMpIccMeasurementEvent l_mpEvent = (CMpIccMeasurementEvent)l_event;

                                if (l_mpEvent.Value == 0)
                                {
                                    // Burst start date, clamped to 0 so that no negative date
                                    // reaches the burst drawing below.
                                    _startBurstMeasureTime = l_dDate;
                                    if (_startBurstMeasureTime < 0)
                                    {
                                        _startBurstMeasureTime = 0;
                                    }
                                }
                                else if ((l_mpEvent.Value & 0xF) >= 3 && (l_mpEvent.Value & 0xF) <= 6)
                                {
                                    // Index 3 starts a new Vcc reading and drops any partial one.
                                    if ((l_mpEvent.Value & 0xF) == 3)
                                    {
                                        _VccSpyMeasure = 0;
                                        _VccSpyMeasureCounter = 0;
                                    }

                                    _VccSpyMeasureCounter++;
                                    // Each fragment shifts the reading down a byte, keeps the low
                                    // 24 bits and puts bits 4 to 11 of the event value in the top
                                    // byte, so after four fragments the first one is the lowest
                                    // byte. For example, values 0xE83, 0x034, 0x005 and 0x006 give
                                    // 0x000003E8, that is 1000.
                                    _VccSpyMeasure >>= 8;
                                    _VccSpyMeasure &= 0xffffff;
                                    _VccSpyMeasure |= (l_mpEvent.Value & 0xff0) << 20;

                                    // After the fourth fragment two points are added at this date:
                                    // the previous reading, when the series already has points, so
                                    // the line stays flat until now, then the new reading. Counter
                                    // and reading then reset for the next four fragments.
                                    if (_VccSpyMeasureCounter == 4)
                                    {
                                        #region Create former Vcc measure point
                                        string l_vccPointName = EventModel.SignalNames[EDrawEventValue.VCC_Spy_current];
                                        EventModel.AddKey(l_vccPointName);

                                        if (EventModel.CountPoints(l_vccPointName) != 0)
                                        {
                                            l_pointData = new CPoint(l_dDate, _VccSpyMeasurePrevious) { Sender = l_indexSender };

                                            // Readings at or beyond plus or minus 1000 are titled
                                            // in V, smaller ones in mV.
                                            if ((_VccSpyMeasurePrevious <= -1000) || (_VccSpyMeasurePrevious >= 1000))
                                            {
                                                l_pointData.Title = (_VccSpyMeasurePrevious / 1000).ToString("#,##0.##") + " V";
                                            }
                                            else
                                            {
                                                l_pointData.Title = _VccSpyMeasurePrevious.ToString("#,##0") + " mV";
                                            }

                                            EventModel.AddPoint(l_vccPointName, l_pointData);
                                        }
                                        #endregion

                                        #region Create current Vcc measure point
                                        l_pointData = new CPoint(l_dDate, _VccSpyMeasure) { Sender = l_indexSender };

                                        // For example, 1500 gives 1.5 V and 999 gives 999 mV.
                                        if ((_VccSpyMeasure <= -1000) || (_VccSpyMeasure >= 1000))
                                        {
                                            l_pointData.Title = ((double)_VccSpyMeasure / 1000).ToString("#0.##") + " V";
                                        }
                                        else
                                        {
                                            l_pointData.Title = _VccSpyMeasure.ToString("#,##0") + " mV";
                                        }

                                        EventModel.AddPoint(l_vccPointName, l_pointData);

                                        // The reading is kept so that the next completed reading
                                        // can first extend this level up to its own date.
                                        _VccSpyMeasurePrevious = _VccSpyMeasure;

                                        // Reset values
                                        _VccSpyMeasureCounter = 0;
                                        _VccSpyMeasure = 0;
                                        #endregion
                                    }
                                }
                                else if ((l_mpEvent.Value & 0xF) >= 7 && (l_mpEvent.Value & 0xF) <= 10)
                                {
                                    // Icc readings use indices 7 to 10 and the same byte assembly,
                                    // counting and two-point drawing as Vcc readings.
                                    if ((l_mpEvent.Value & 0xF) == 7)
                                    {
                                        _IccSpyMeasure = 0;
                                        _IccSpyMeasureCounter = 0;
                                    }

                                    _IccSpyMeasureCounter++;
                                    _IccSpyMeasure >>= 8;
                                    _IccSpyMeasure &= 0xffffff;
                                    _IccSpyMeasure |= (l_mpEvent.Value & 0xff0) << 20;

                                    if (_IccSpyMeasureCounter == 4)
                                    {
                                        #region Create former Icc measure point
                                        string l_iccPointName = EventModel.SignalNames[EDrawEventValue.ICC_Spy_current];
                                        EventModel.AddKey(l_iccPointName);

                                        if (EventModel.CountPoints(l_iccPointName) != 0)
                                        {
                                            l_pointData = new CPoint(l_dDate, _IccSpyMeasurePrevious) { Sender = l_indexSender };

                                            // Titles use mA from plus or minus 1000000, µA from
                                            // plus or minus 1000, and nA below that.
                                            if ((_IccSpyMeasurePrevious <= -1000000) || (_IccSpyMeasurePrevious >= 1000000))
                                            {
                                                l_pointData.Title = (_IccSpyMeasurePrevious / 1000000).ToString("#,##0.##") + " mA";
                                            }
                                            else if ((_IccSpyMeasurePrevious <= -1000) || (_IccSpyMeasurePrevious >= 1000))
                                            {
                                                l_pointData.Title = (_IccSpyMeasurePrevious / 1000).ToString("#,##0.##") + " µA";
                                            }
                                            else
                                            {
                                                l_pointData.Title = _IccSpyMeasurePrevious.ToString("#,##0") + " nA";
                                            }

                                            EventModel.AddPoint(l_iccPointName, l_pointData);
                                        }
                                        #endregion

                                        #region Create current Icc measure point
                                        l_pointData = new CPoint(l_dDate, _IccSpyMeasure) { Sender = l_indexSender };

                                        // For example, 2500 gives 2.5 µA and 1500000 gives 1.5 mA.
                                        if ((_IccSpyMeasure <= -1000000) || (_IccSpyMeasure >= 1000000))
                                        {
                                            l_pointData.Title = ((double)_IccSpyMeasure / 1000000).ToString("#,##0.##") + " mA";
                                        }
                                        else if ((_IccSpyMeasure <= -1000) || (_IccSpyMeasure >= 1000))
                                        {
                                            l_pointData.Title = ((double)_IccSpyMeasure / 1000).ToString("#,##0.##") + " µA";
                                        }
                                        else
                                        {
                                            l_pointData.Title = _IccSpyMeasure.ToString("#,##0") + " nA";
                                        }

                                        EventModel.AddPoint(l_iccPointName, l_pointData);

                                        _IccSpyMeasurePrevious = _IccSpyMeasure;

                                        // Reset values
                                        _IccSpyMeasureCounter = 0;
                                        _IccSpyMeasure = 0;
                                        #endregion
                                    }
                                }
                            }
                            #endregion
                            #region OverRun Event
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.OverRun_Event))
                            {

                                // Overruns are drawn as OVERRUN markers on their own event row.
                                l_pointData = new CPoint(l_event.EventDate, 0) { Sender = l_indexSender, Color = EventModel.ChartColors[EDrawEventValue.OverRun], Title = "OVERRUN" };

                                // Add the event in the good event view
                                EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.OverRun], l_pointData);
                            }
                            #endregion
                            #region Icc Max measure
                            else if (CheckType(l_event.EventType, CMPLogType.EMPLogEventType.Icc_Max_Mesurement_Event))
                            {
                                // Four Icc-max fragments make one reading: each drops its low
                                // nibble and is shifted up by eight bits per fragment already
                                // held, so the values in the list add up to the reading in nA.
                                CMpIccMaxMeasurementEvent l_mpEvent = (CMpIccMaxMeasurementEvent)l_event;

                                if (l_lastIccMaxEvent == null)
                                {
                                    l_lastIccMaxEvent = l_event;
                                    l_scan.Add((l_mpEvent.Value >> 4) << (l_scan.Count * 8));
                                }
                                else
                                {
                                    l_lastIccMaxEvent = l_event;
                                    l_scan.Add((l_mpEvent.Value >> 4) << (l_scan.Count * 8));
                                }
                                // For example, fragments 0xE80, 0x030, 0 and 0 give 232 + 768 =
                                // 1000, shown as 1µA at the date of the last fragment.
                                if (l_scan.Count == 4)
                                {
                                    string unit = "nA";
                                    double value = 0;
                                    foreach (double dval in l_scan)
                                    {
                                        value += dval;
                                    }


                                    // The unit moves up in steps of 1000 from nA through µA and mA
                                    // to A, and the value is printed with at most two decimals;
                                    // 1234567 gives 1.23mA.
                                    if (value / 1e3 >= 1)
                                    {
                                        if (value / 1e6 >= 1)
                                        {
                                            if (value / 1e9 >= 1)
                                            {
                                                unit = "A";
                                                value = value / 1e9;
                                            }
                                            else
                                            {
                                                unit = "mA";
                                                value = value / 1e6;
                                            }
                                        }
                                        else
                                        {
                                            unit = "µA";
                                            value = value / 1e3;
                                        }
                                    }
                                    if (ConvertToEtuEvent != null)
                                    {
                                        if (_freq == 0)
                                            _freq = _freqForce;
                                        ConvertToEtuEvent(l_lastIccMaxEvent.EventDate, _freq, _etuValue);
                                    }

                                    // The marker is dated at the last fragment, which may sit in a
                                    // later block than the first one.
                                    l_pointData = new CPoint(l_lastIccMaxEvent.EventDate, 0) { Sender = l_indexSender, Title = value.ToString("0.##") + unit, Color = EventModel.ChartColors[EDrawEventValue.SignalMaxCurrent] };
                                    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.SignalMaxCurrent], l_pointData);
                                    l_lastIccMaxEvent = l_event;

                                    // Clearing the shared list starts the next reading from the
                                    // lowest byte.
                                    l_scan.Clear();
                                }
                            }
                            #endregion
                        }
                        #endregion
                    }
                    // Set the measure start date.

                    if (l_eventBlock.NumberOfBlock == 0 && _clkEvents[ClkDetectOn, ClkUnitNs] != -1)
                    {
                        if (ConvertToEtuEvent != null)
                            l_etu = ConvertToEtuEvent(_lastEventDate, _freq, _etuValue);
                        l_pointData = new CPoint(_lastEventDate, 1, l_etu);
                        if (_header.ConfigurationFlags.EventDateUnit == CConfigurationFlags.EEventDateUnit.EventDateUnitTime
                                && _freq > 0
                                && _UnknownFreq == false)
                        {
                            l_pointData.Title = string.Format(l_culture, "{0:n} MHz", Math.Round(_freq, 2));
                        }
                        EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.ClockState], l_pointData);
                    }
                }

                {
                    // A block whose first event's value text is exactly "End Measure" closes a
                    // burst and triggers the drawing below.
                    bool l_isBurstBlock = l_eventList[0].ValueNode.Value == "End Measure";
                    // Measure events !
                    if (l_headerContact.TraceType == CTraceEvents.ETraceType.ICC_Current_Measure_Trace)
                    {
                        // Period and delay come from the header and are shared by current and
                        // voltage bursts; the measured pin is kept per kind, slot 0 for current
                        // and slot 1 for voltage.
                        _measurementPeriod = l_headerContact.Ficc;
                        _measurementDelay = l_headerContact.BurstDelay;
                        _measuredPin[0] = l_headerContact.MeasuredOnPin;


                        // If the current block is on the foreground and it is time to close it, we don't add new data to huge event list
                        if (l_eventBlock.NumberOfBlock != -1 && l_isContactHeader == false && l_isBurstBlock == false)
                        {
                            // .AddRange is supposed to be faster than .Add when dealing with huge list
                            _burstCurrentEventList.AddRange(l_eventList);
                        }
                    }
                    else if (l_headerContact.TraceType == CTraceEvents.ETraceType.VCC_Voltage_Measure_Trace)
                    {
                        // Voltage bursts store the same header values and gather their samples in
                        // their own list under the same block rules.
                        _measurementPeriod = l_headerContact.Ficc;
                        _measurementDelay = l_headerContact.BurstDelay;
                        _measuredPin[1] = l_headerContact.MeasuredOnPin;

                        // If the current block is on the foreground and it is time to close it, we don't add new data to huge event list
                        if (l_eventBlock.NumberOfBlock != -1 && l_isContactHeader == false && l_isBurstBlock == false)
                        {
                            // .AddRange is supposed to be faster than .Add when dealing with huge list
                            _burstVoltageEventList.AddRange(l_eventList);
                        }
                    }
                    // Needed if we measure a Burst fragmented in several block
                    if (_startBurstMeasureTime == -1 && l_decoder.BurstMeasureStartDate != -1 && l_isContactHeader == false && l_decoder != null)
                        _startBurstMeasureTime = l_decoder.BurstMeasureStartDate;

                    // Add the measured burst points in contact view
                    if (l_isBurstBlock && _startBurstMeasureTime != -1 && l_isContactHeader == false)
                    {

                        // Burst drawing happens only on an end block with a known start date that
                        // is not a header block; each list is drawn once and then cleared.
                        if (_burstCurrentEventList.Count > 0)
                        {
                            string l_currentPointName = string.Empty;
                            // A measured pin adds a prefix to the series name: pin value 2 gives
                            // "C3 " before the burst name, and None gives no prefix.
                            if (_measuredPin[0] != (byte)CHeader.EMeasuredContact.None)
                            {
                                l_currentPointName = "C" + (_measuredPin[0] + 1) + " ";
                            }
                            l_currentPointName += EventModel.SignalNames[EDrawEventValue.BurstCurrent];
                            EventModel.AddKey(l_currentPointName);
                            // Sample i is placed at start + delay + offset × period. The offset
                            // rises for every sample, drawn or dropped, so the samples stay evenly
                            // spaced.
                            int l_offset = 0;
                            for (int l_i = 0; l_i < _burstCurrentEventList.Count; l_i++)
                            {
                                if (l_eventBlock.NumberOfBlock == -1)
                                {
                                    break;
                                }
                                // Samples before the cut start are dropped, one period each.
                                // Worked numbers: start 0, delay 10, period 5 and cut 12 drop
                                // the sample at 10 and draw the next one at 15.
                                if (_startBurstMeasureTime + _measurementDelay + l_offset * _measurementPeriod < _entryDecoder.CutFrom)
                                {
                                    l_offset++;
                                    continue;
                                }
                                // A sample later than the cut end stops the loop; the rest of the
                                // list is dropped by the Clear below.
                                if (_startBurstMeasureTime + _measurementDelay + l_offset * _measurementPeriod > _entryDecoder.CutTo)
                                    break;
                                // The sample value is the event's value text converted to double.
                                EventModel.AddPoint(l_currentPointName, new CPoint(_startBurstMeasureTime + _measurementDelay + (l_offset++) * _measurementPeriod, Convert.ToDouble(_burstCurrentEventList[l_i].ValueNode.Value)));
                            }
                            _burstCurrentEventList.Clear();
                        }
                        // Voltage samples follow the same placement and cut rules on their own
                        // series.
                        if (_burstVoltageEventList.Count > 0)
                        {
                            string l_streamNameV = string.Empty;
                            if (_measuredPin[1] != (byte)CHeader.EMeasuredContact.None)
                            {
                                l_streamNameV = "C" + (_measuredPin[1] + 1) + " ";
                            }
                            l_streamNameV += EventModel.SignalNames[EDrawEventValue.BurstVoltage];
                            if (_startBurstMeasureTime == -1)
                            {
                                _startBurstMeasureTime = 0;
                            }
                            EventModel.AddKey(l_streamNameV);
                            int l_offset = 0;
                            for (int l_i = 0; l_i < _burstVoltageEventList.Count; l_i++)
                            {
                                if (l_eventBlock.NumberOfBlock == -1 || l_isContactHeader)
                                {
                                    break;
                                }
                                // Voltage samples before the cut start are dropped, as current
                                // samples are.
                                if (_startBurstMeasureTime + _measurementDelay + l_offset * _measurementPeriod < _entryDecoder.CutFrom)
                                    l_offset++;
                                else
                                {
                                    if (_startBurstMeasureTime + _measurementDelay + l_offset * _measurementPeriod > _entryDecoder.CutTo)
                                        break;
                                    EventModel.AddPoint(l_streamNameV, new CPoint(_startBurstMeasureTime + _measurementDelay + (l_offset++) * _measurementPeriod, Convert.ToDouble(_burstVoltageEventList[l_i].ValueNode.Value)));
                                }
                            }
                            // Clearing leaves the voltage list empty for the next burst.
                            _burstVoltageEventList.Clear();
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // The message is shown in a modal box and the method returns normally; the fields
                // keep the state reached by the event that failed.
                MPModel.Tools.Wpf.MessageBoxTools.ShowModal(e.Message);
            }

        }

        /// <summary>
        /// Adds the points of a contactless sequence inside a running frame.
        /// The first sequence of a frame is drawn with an opening point before it.
        /// </summary>
        private void AddDclbSequencePoints(CMpStartBiteEvent l_mpEvent, double l_dDate, byte l_sender, System.Drawing.Color l_color, string l_firstTitle, bool l_mirrorFirst, bool l_closeCharacter)
        {
            // Every sequence point goes to the SequenceDCL series, and AddKey runs before the
            // first one.
            string l_sequenceName = EventModel.SignalNames[EDrawEventValue.SequenceDCL];
            EventModel.AddKey(l_sequenceName);
            // The first drawn sequence of a frame also draws the opening sequence, which was only
            // dated when it arrived. The flag is cleared first, so only one opening is drawn per
            // frame.
            if (_isFirstDclbSeq)
            {
                _isFirstDclbSeq = false;
                // With mirroring, the opening start is placed as far before its date as the
                // current sequence is after it: opening at 100 and current at 130 put the first
                // point at 70, then a point at 100 titled with l_firstTitle.
                double l_firstDate = l_mirrorFirst ? _PreviousDclSeqDate - (l_dDate - _PreviousDclSeqDate) : l_dDate;
                EventModel.AddPoint(l_sequenceName, new CPoint(l_firstDate, 1) { Sender = l_sender, Color = l_color });
                EventModel.AddPoint(l_sequenceName, new CPoint(_PreviousDclSeqDate, 1) { Sender = l_sender, Color = l_color, Title = l_firstTitle });
            }
            CPoint l_previousPoint;
            // When closing is asked, an open DCLB character start is removed from CharDCL and its
            // flag cleared; the point at the previous sequence date is then built without a
            // Sender.
            if (l_closeCharacter)
            {
                // A started character without end is removed
                if (_CharDclbRunning)
                {
                    string l_charName = EventModel.SignalNames[EDrawEventValue.CharDCL];
                    int l_count = EventModel.CountPoints(l_charName);
                    if (0 < l_count)
                    {
                        EventModel.RemovePoint(l_charName, l_count - 1);
                    }
                }
                _CharDclbRunning = false;
                l_previousPoint = new CPoint(_PreviousDclSeqDate, 1) { Color = l_color };
            }
            else
            {
                l_previousPoint = new CPoint(_PreviousDclSeqDate, 1) { Sender = l_sender, Color = l_color };
            }
            // Each call ends with a point at the previous sequence date and one at this date
            // titled with the sequence type name in parentheses, so each sequence spans from the
            // previous one; in the example above these are at 100 and 130.
            EventModel.AddPoint(l_sequenceName, l_previousPoint);
            EventModel.AddPoint(l_sequenceName, new CPoint(l_dDate, 1) { Sender = l_sender, Color = l_color, Title = "(" + CMpSequenceEvent.GetSequenceTypeName(l_mpEvent.SequenceType) + ")" });
        }
    }
}

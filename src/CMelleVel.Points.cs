/*
 * Turns decoded log events into chart points and adds them to named signals in EventModel. The two
 * Create methods each add a start point at the event time and an end point at the time plus
 * duration, both at Y 1.0, with times given in two units. AddAndCheckContactPoint adds a point but
 * first drops the previous point when it would sit in a flat run.
 */
using System;
using System.Drawing;
using System.Text;

using MelleVel.Drawers.Mp500;
using DecodeUtils.Events;
using DecodersHandler;

namespace MelleVel
{
    public partial class CMelleVel
    {
	private void CreateCHARPoint(CMPLogEvent cEventField, Color currentColor, StringBuilder label, string currentLabel, double eventDate, double duration, double eventDateEtu, double durationEtu, bool vicinity, byte sender)
	{
	    // With no label given, the character's two-digit uppercase hex code is used, then its type
	    // name.
	    if (currentLabel == string.Empty)
	    {
		currentLabel = ((DecoderMPLogC.Business.Events.Mp300.Contactless.CMpCharsEvent)cEventField).Character.ToString("X2");
		if (currentLabel == string.Empty)
		{
		    currentLabel = DecoderMPLogC.Business.Events.Mp300.Contactless.CMpCharsEvent.GetCharsTypeName(((DecoderMPLogC.Business.Events.Mp300.Contactless.CMpCharsEvent)cEventField).Type);
		}
	    }
	    string eventType = EventModel.SignalNames[EDrawEventValue.Event_Char_IsoCl];
	    // Vicinity events go to their own signal, not the ISO one.
	    if (vicinity)
	    {
		eventType = EventModel.SignalNames[EDrawEventValue.Event_Char_Vic];
	    }
	    CPoint startPoint = new CPoint(eventDate, 1.0, eventDateEtu)
	    {
		Color = currentColor,
		Title = label.Append("(" + currentLabel + ")").ToString(),
		Sender = sender
	    };
	    EventModel.AddEventToModel(eventType, startPoint);
	    // Append changed label in place, so the end title equals the start title.
	    CPoint endPoint = new CPoint(eventDate + duration, 1.0, eventDateEtu + durationEtu)
	    {
		Color = currentColor,
		Title = label.ToString(),
		Sender = sender
	    };
	    EventModel.AddEventToModel(eventType, endPoint);
	}

	private void CreateSEQPoint(CMPLogEvent cEventField, Color currentColor, StringBuilder label, double eventDate, double duration, double eventDateEtu, double durationEtu, byte sender, bool isError)
	{
	    // Appends the sequence type name to the caller's label, so the end point's title also
	    // carries it.
	    CPoint startPoint = new CPoint(eventDate, 1.0, eventDateEtu)
	    {
		Title = label.Append("(" + DecoderMPLogC.Business.Events.Mp300.Contactless.CMpSequenceEvent.GetSequenceTypeName(((DecoderMPLogC.Business.Events.Mp300.Contactless.CMpSequenceEvent)cEventField).SequenceType) + ")").ToString(),
		Color = currentColor,
		Sender = sender,
		IsError = isError
	    };
	    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.Event_Sequence], startPoint);
	    CPoint endPoint = new CPoint(eventDate + duration, 1.0, eventDateEtu + durationEtu)
	    {
		Title = label.ToString(),
		Color = currentColor,
		Sender = sender,
		IsError = isError
	    };
	    EventModel.AddEventToModel(EventModel.SignalNames[EDrawEventValue.Event_Sequence], endPoint);
	}

	private void AddAndCheckContactPoint(string eventType, CPoint point)
	{
	    int iCounter = EventModel.CountPoints(eventType);
	    // At least two stored points are needed to compare the last two Y values.
	    if (iCounter > 1)
	    {
		double first = EventModel.GetPoint(eventType, iCounter - 2).YValue;
		double second = EventModel.GetPoint(eventType, iCounter - 1).YValue;
		// For Y values 0,1,1 and a new 1, the last 1 is removed, leaving 0,1,1, so a flat run
		// keeps only its two ends.
		if (first == second && second == point.YValue)
		{
		    EventModel.RemovePoint(eventType, iCounter - 1);
		}
	    }
	    EventModel.AddPoint(eventType, point);
	}
    }
}

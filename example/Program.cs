// The host's part and no more: registers the decoder for a trace file, creates CMelleVel, runs the
// decoder, then prints each signal's points as a viewer takes them.
// Usage: <trace> [--save | --load FROM TO]   (FROM and TO in percent of the X range)
using System;
using System.Collections.Generic;
using System.Globalization;
using DecoderMPLogC;
using DecodersHandler;
using MelleVel;
using MelleVel.Drawers.Mp500;

var decoder = new CDecoderMPLogC { EntryFileName = args[0] };
if (args.Length > 1)
{
	// The cache of the trace, beside it.
	decoder.CacheType = ECacheType.Cpoint;
	decoder.CacheFileName = "points";
	if (args[1] == "--save")
	{
		decoder.DecoderMode = EDecoderModes.Decode | EDecoderModes.CacheSaving;
	}
	else
	{
		decoder.DecoderMode = EDecoderModes.CacheLoading;
		decoder.FromPercent = double.Parse(args[2], CultureInfo.InvariantCulture);
		decoder.ToPercent = double.Parse(args[3], CultureInfo.InvariantCulture);
	}
}
var decoders = new CDecodersManager();
decoders.AddDecoder("MPLog", decoder);

var drawer = new CMelleVel(decoders);
// Dates in ns and the clock in MHz give clock cycles, then ETUs of etuValue cycles.
CMelleVel.ConvertToEtu convertToEtu = (date, freq, etuValue) => etuValue == 0 ? 0 : date * freq / 1000 / etuValue;
drawer.InitDrawer("MPLog", 372, 0, 3.57, "ns", new Dictionary<string, List<CPoint>>(), new Dictionary<string, CPoint>(), convertToEtu, true);
decoder.Run();

foreach (var key in EventModel.PointKeys())
{
	Console.WriteLine(key);
	foreach (var point in EventModel.GetPoints_Lod(key))
	{
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  X={0} Y={1} ETU={2:0.##} {3}", point.XValue, point.YValue, point.EtuValue, point.Title?.Replace("\n", " ")));
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DecoderMPLogC;
using DecodersHandler;
using MelleVel.Drawers.Mp500;

namespace MelleVel.Tests
{
	/// <summary>Runs a trace as the host does and takes the points as the viewer does.</summary>
	internal static class Decoding
	{
		public static string Sample(string name)
		{
			return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "traces", name));
		}

		public static Dictionary<string, List<CPoint>> Run(string trace, Action<CDecoderMPLogC> setup = null, CMelleVel.ConvertToEtu convertToEtu = null, Action<CMelleVel> created = null)
		{
			var path = Path.Combine(Path.GetTempPath(), "mellevel-test.trace");
			File.WriteAllText(path, trace);
			var decoder = new CDecoderMPLogC { EntryFileName = path };
			setup?.Invoke(decoder);
			var decoders = new CDecodersManager();
			decoders.AddDecoder("log", decoder);
			var drawer = new CMelleVel(decoders);
			drawer.InitDrawer("log", 372, 0, 3.57, "ns", new Dictionary<string, List<CPoint>>(), new Dictionary<string, CPoint>(),
				convertToEtu ?? ((date, freq, etu) => date * freq / 1000 / etu), true);
			created?.Invoke(drawer);
			decoder.Run();
			return EventModel.PointKeys().ToDictionary(key => key, key => EventModel.GetPoints_Lod(key));
		}

		/// <summary>A signal's points as "X:Y" or "X:Y:title".</summary>
		public static string[] Shape(this List<CPoint> points)
		{
			return points.Select(p => p.Title == null ? p.XValue + ":" + p.YValue : p.XValue + ":" + p.YValue + ":" + p.Title).ToArray();
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using DecoderMPLogC;
using DecodersHandler;
using MelleVel.Drawers.Mp500;
using Xunit;

namespace MelleVel.Tests
{
	// Saving the cache at decoding end, and loading a window of it at decoding start.
	public class CacheTests
	{
		private static Action<CDecoderMPLogC> Cache(EDecoderModes mode, double fromPercent = 0, double toPercent = 100)
		{
			return decoder =>
			{
				decoder.DecoderMode = mode;
				decoder.CacheType = ECacheType.Cpoint;
				decoder.CacheFileName = "points";
				decoder.FromPercent = fromPercent;
				decoder.ToPercent = toPercent;
			};
		}

		private static Dictionary<string, string[]> Shapes(Dictionary<string, List<CPoint>> signals)
		{
			return signals.ToDictionary(signal => signal.Key, signal => signal.Value.Shape());
		}

		[Fact]
		public void SavedPointsAndSettingsLoadBack()
		{
			CMelleVel saver = null, loader = null;
			var decoded = Decoding.Run(Decoding.Sample("contact.trace"), Cache(EDecoderModes.Decode | EDecoderModes.CacheSaving), created: drawer => saver = drawer);
			var loaded = Decoding.Run("", Cache(EDecoderModes.CacheLoading), created: drawer => { loader = drawer; drawer.TimeUnity = "clk"; });

			Assert.Equal(Shapes(decoded), Shapes(loaded));
			Assert.Equal(saver.EtuThresholdDates, loader.EtuThresholdDates);
			Assert.Equal(saver.EtuThresholdValues, loader.EtuThresholdValues);
			Assert.Equal("ns", loader.TimeUnity);
		}

		[Fact]
		public void EachBlockIsCachedSoViewedPointsLeaveMemoryWhileDecoding()
		{
			var inMemory = -1;
			var trace = "header CHeaderContact Identifier=MPSM TraceType=Contact_Trace\n" +
				string.Concat(Enumerable.Range(1, 150).Select(i => "CMpCharacterErrorEvent EventDate=" + i + " Error=Parity\n")) +
				"block\nCMpCharacterErrorEvent EventDate=5000 Error=Parity\n";
			Decoding.Run(trace, Cache(EDecoderModes.Decode | EDecoderModes.CacheSaving), (date, freq, etu) =>
			{
				if (date == 5000)
				{
					// The viewer takes all but the newest hundred, which the cache took at the
					// first block's end.
					EventModel.GetPoints_Lod("Errors");
					inMemory = EventModel.CountPoints("Errors");
				}
				return 0;
			});

			Assert.Equal(100, inMemory);
		}

		[Fact]
		public void WindowLoadsOnlyItsPartOfTheXRange()
		{
			Decoding.Run(Decoding.Sample("contact.trace"), Cache(EDecoderModes.Decode | EDecoderModes.CacheSaving));
			var loaded = Decoding.Run("", Cache(EDecoderModes.CacheLoading, 0, 50));

			Assert.Equal(new[] { "0:0", "200:1" }, loaded["C1"].Shape());
			Assert.Equal(new[] { "50:1" }, loaded["Clock"].Shape());
			Assert.True(loaded.Values.SelectMany(points => points).All(point => point.XValue <= 4500));
		}

		[Fact]
		public void WindowEndingInALaterChunkLoadsEveryPointOfTheWindow()
		{
			// 60000 points make two chunks of the saved signal; 0 to 90 % ends at X 539991, in the second.
			var trace = "header CHeaderContactLess Identifier=MP300CL TraceType=DEVICE_MESSAGE\n" +
				string.Concat(Enumerable.Range(0, 60000).Select(i => "CMpOtherEvent EventDate=" + i * 10 + "\n"));
			Decoding.Run(trace, Cache(EDecoderModes.Decode | EDecoderModes.CacheSaving));
			var loaded = Decoding.Run("", Cache(EDecoderModes.CacheLoading, 0, 90));

			Assert.Equal(Enumerable.Range(0, 54000).Select(i => i * 10d), loaded["Other"].Select(point => point.XValue));
		}
	}
}

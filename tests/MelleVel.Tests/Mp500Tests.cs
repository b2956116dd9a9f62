using System.Linq;
using Xunit;

namespace MelleVel.Tests
{
	// MP500 device messages (SignalEventDrawer.DrawSignals) and RF measures (DrawMeasures).
	public class Mp500Tests
	{
		private const string Header = "header CMp500HeaderContactLess Identifier=MP500 IsMp007Trace=true TraceType=DEVICE_MESSAGE\n";

		[Fact]
		public void DeviceMessagesAreDrawnUnderTheirSignalsAndExtended()
		{
			var signals = Decoding.Run(Decoding.Sample("mp500.trace"));

			Assert.Equal(new[] { "500:1:A5", "520:1:A5" }, signals["MP CAN 2"].Shape());
			Assert.Equal(new[] { "600:1:02 00 A4", "650:1:02 00 A4" }, signals["Emulator App"].Shape());
			Assert.Equal(new[] { "0:1:Emission", "200:1:Emission", "800:1:Emission", "800:0:Emission", "1010:0" }, signals["Emission"].Shape().Distinct());
			Assert.Equal(new[] { "1000:1200", "1010:1200" }, signals["Measures"].Shape().Distinct());
			Assert.Contains("400:1:Quick Flows", signals["Transitions"].Shape());
		}

		[Fact]
		public void EmptySignalStartsAtZeroAndEachFamilyKeepsItsLastLevel()
		{
			var signals = Decoding.Run(Header +
				"Mp500TransitionEvent EventDate=100 TransitionType=FieldOn TransitionState=Falling\n" +
				"Mp500TransitionEvent EventDate=300 TransitionType=ModPcdDetected TransitionState=Falling\n" +
				"Mp500TransitionEvent EventDate=400 TransitionType=FieldOff TransitionState=Rising\n");

			Assert.Equal(new[] { "0:1", "100:1", "300:0", "300:1", "400:1", "400:0", "404:0" }, signals["Transitions"].Shape().Distinct());
		}

		[Fact]
		public void FrequencyChangeIsMarkedWithTheOldValueButNotTheFirstValue()
		{
			var signals = Decoding.Run(Header +
				"Mp500MeasurementEvent EventDate=700 ContainsCompleteMeasure=true MeasurementType=Frequency MeasuredValue=13560000\n" +
				"Mp500MeasurementEvent EventDate=720 ContainsCompleteMeasure=true MeasurementType=Frequency MeasuredValue=13560000\n" +
				"Mp500MeasurementEvent EventDate=750 ContainsCompleteMeasure=true MeasurementType=Frequency MeasuredValue=13570000\n");

			Assert.Equal(new[] { "750:1:13.56 MHz", "751:1", "757.5:1" }, signals["Transitions"].Shape().Distinct());
		}

		[Fact]
		public void BurstRfSamplesAreDrawnWhenTheMeasureEnds()
		{
			var signals = Decoding.Run(Decoding.Sample("mp500-measure.trace"));

			Assert.Equal(new[] { "1050:100", "2050:200", "3050:50" }, signals["Analog View"].Shape());
		}

		[Fact]
		public void BurstRfSamplesOutsideTheCutAreLeftOut()
		{
			var signals = Decoding.Run(Decoding.Sample("mp500-measure.trace"), decoder => { decoder.CutFrom = 1500; decoder.CutTo = 2500; });

			Assert.Equal(new[] { "2050:200" }, signals["Analog View"].Shape());
		}
	}
}

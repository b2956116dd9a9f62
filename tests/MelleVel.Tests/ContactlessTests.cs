using Xunit;

namespace MelleVel.Tests
{
	// MP300 device messages, the continuous-RF burst, and cancelling.
	public class ContactlessTests
	{
		private const string Header = "header CHeaderContactLess Identifier=MP300CL TraceType=DEVICE_MESSAGE\n";

		[Fact]
		public void DeviceMessagesAreDrawnPerSignal()
		{
			var signals = Decoding.Run(Decoding.Sample("contactless.trace"));

			Assert.Equal(new[] { "0:0", "100:0", "100:1", "2000:1", "2000:0" }, signals["FC Detect"].Shape());
			Assert.Equal(new[] { "0:0", "200:0", "200:1", "1800:1", "1800:0" }, signals["Trigger In (CL)"].Shape());
			Assert.Equal(new[] { "1000:1:(Z)", "1020:1:(Z)" }, signals["Sequence"].Shape());
			Assert.Equal(new[] { "1100:1:(52)", "1180:1:(52)", "1300:1:(44)", "1380:1:(44)" }, signals["ISO 14443 Char"].Shape());
			Assert.Equal(new[] { "1500:0:212/424" }, signals["Data Rate"].Shape());
		}

		[Fact]
		public void RepeatedModulationStateHoldsItsLevelUpToTheNewEdge()
		{
			var signals = Decoding.Run(Header +
				"CMpModulationStateEvent EventDate=100 State=ON\n" +
				"CMpModulationStateEvent EventDate=300 State=ON\n");

			Assert.Equal(new[] { "0:0", "100:0", "100:1", "300:1", "300:0", "300:1" }, signals["Modulation State"].Shape());
		}

		[Fact]
		public void BurstSamplesArePlacedEveryPeriodFromStartPlusDelay()
		{
			var signals = Decoding.Run(Decoding.Sample("burst-rf.trace"));

			Assert.Equal(new[] { "1050:100", "2050:200", "3050:50" }, signals["Analog View"].Shape());
		}

		[Fact]
		public void BurstSamplesOutsideTheCutAreLeftOut()
		{
			var signals = Decoding.Run(Decoding.Sample("burst-rf.trace"), decoder => { decoder.CutFrom = 1500; decoder.CutTo = 3000; });

			Assert.Equal(new[] { "2050:200" }, signals["Analog View"].Shape());
		}

		[Fact]
		public void CancelStopsTheRestOfTheBlock()
		{
			CMelleVel drawer = null;
			var signals = Decoding.Run("header CHeaderContact Identifier=MPSM TraceType=Contact_Trace\n" +
				"CMpCharacterErrorEvent EventDate=10 Error=Parity\n" +
				"CMpCharacterErrorEvent EventDate=20 Error=Parity\n" +
				"CMpCharacterErrorEvent EventDate=30 Error=Parity\n",
				convertToEtu: (date, freq, etu) => { drawer.Cancel = date >= 20; return 0; },
				created: created => drawer = created);

			Assert.Equal(new[] { "10:0:PARITY", "20:0:PARITY" }, signals["Errors"].Shape());
		}
	}
}

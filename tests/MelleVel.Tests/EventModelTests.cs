using System.Linq;
using MelleVel;
using MelleVel.Drawers.Mp500;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelleVel.Tests
{
	// The viewer's two passes over the drawn points.
	public class EventModelTests
	{
		private static void AddPoints(int count)
		{
			for (var i = 0; i < count; i++)
			{
				EventModel.AddEventToModel("S", new CPoint(i, i % 2));
			}
		}

		[Fact]
		public void CachePassHoldsBackTheNewestHundredUntilDecodingEnds()
		{
			EventModel.InitModelData();
			AddPoints(150);

			Assert.Equal(50, EventModel.GetPoints_Cache("S").Count);
			EventModel.IsDecodingEnded = true;
			var rest = EventModel.GetPoints_Cache("S");

			Assert.Equal(Enumerable.Range(50, 100).Select(i => (double)i), rest.Select(p => p.XValue));
			Assert.Equal(150, EventModel.GetSignalStats("S").Count);
			Assert.Equal(149, EventModel.GetSignalStats("S").MaxX);
		}

		[Fact]
		public void PointLeavesMemoryOnlyOnceBothPassesTookIt()
		{
			EventModel.InitModelData();
			EventModel.IsDecodingEnded = true;
			AddPoints(10);

			Assert.Equal(10, EventModel.GetPoints_Cache("S").Count);
			Assert.Equal(10, EventModel.CountPoints("S"));
			Assert.Equal(10, EventModel.GetPoints_Lod("S").Count);
			Assert.Equal(0, EventModel.CountPoints("S"));

			AddPoints(4);
			Assert.Equal(4, EventModel.GetPoints_Lod("S").Count);
			EventModel.RemovePointsFromModel();
			Assert.Equal(4, EventModel.CountPoints("S"));
			Assert.Equal(4, EventModel.GetPoints_Cache("S").Count);
			Assert.Equal(0, EventModel.CountPoints("S"));
		}

		[Fact]
		public void ClearedKeyHandsOutItsNewPoints()
		{
			EventModel.InitModelData();
			EventModel.IsDecodingEnded = true;
			AddPoints(10);
			EventModel.GetPoints_Lod("S");

			EventModel.ClearData();
			AddPoints(4);
			Assert.Equal(4, EventModel.GetPoints_Lod("S").Count);
			Assert.Equal(4, EventModel.GetPoints_Cache("S").Count);
			Assert.Equal(4, EventModel.GetSignalStats("S").Count);
		}
	}
}

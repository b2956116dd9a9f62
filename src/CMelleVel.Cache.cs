/*
 * Saves decoded chart points to a cache container and later reloads a chosen X range of them.
 * While decoding runs, points are appended per signal key to temporary delta files, each with a
 * 4-byte length prefix, and then dropped from the model. When decoding ends, each key's temp file
 * is re-read in chunks, deflate-compressed and written as one segment. A trailer follows: segment
 * sizes, segment count, global X min and max, then serialized extra data ending with its own
 * length. Loading walks this trailer backwards from the stream end, so reads must mirror the write
 * order exactly and share _cacheFormatter and the _cacheXValueMin/_cacheXValueMax fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using DecoderMPLogC;
using DecodersHandler;
using DecoderMPLogC.Business.Events.Mp300.Contact;
using DecodeUtils.Events;
using MPCacheUtils.CacheDelta;
using MPCacheUtils.CacheFactory;
using MPCacheUtils.SerUtils;
using MelleVel.CacheMng;
using MelleVel.Drawers.Mp500;
using MPModel.Tools.ExtensionMethods;

namespace MelleVel {
	/// ------------------------------------------------------------------------
	/// <summary>
	/// CMelleVel main.
	/// </summary>
	/// ------------------------------------------------------------------------
	public partial class CMelleVel {
		public delegate void FrequencyConversion(ref double freq,
		                                         double freqForce);
		public delegate double ConvertToEtu(double date,
		                                    double freq,
		                                    double freqForce);
		
		/// <summary>
		/// Maximum number of points per compressed chunk in a saved segment; the first X of each
		/// chunk becomes that chunk's seek index when loading.
		/// </summary>
		private static int _cacheDefaultChunkSize = 50000;
		
		/// <summary>
		/// Sets _freq from the first ClockStart/ClockStop pair of contact clock events, dividing
		/// the measured interval by the header's clock divider; _freq is left unchanged when no
		/// such pair exists.
		/// </summary>
		private void CalculateFrequency(List<CEventBase> l_eventsList,
		                                CHeaderContact l_contactHeader,
		                                CTraceEvents.ETraceType l_traceType) {
			// Only Rx traces carry the clock events used here; empty or null lists leave _freq
			// untouched.
			if(l_eventsList == null || l_eventsList.Count <= 0 || l_traceType != CTraceEvents.ETraceType.TracingRx) {
				return;
			}
			
			var lastEventDate = .0d;
			for(var i=0;i<l_eventsList.Count;i++) {
				var l_event = l_eventsList[i] as CMPLogEvent;
				if(l_event == null) {
					continue;
				}
				
				if(!CheckType(l_event.EventType, CMPLogType.EMPLogEventType.ContactClock)) {
					continue;
				}

				var clockEvent = (CMpClockEvent) l_event;

				if(clockEvent.ClockEvent == CMpClockEvent.EClockEvent.ClockStart) {
					lastEventDate = l_event.EventDate;
				}

				// A ClockStop seen before any ClockStart (lastEventDate still 0) is ignored, so a
				// start dated exactly 0 is also treated as missing.
				if(clockEvent.ClockEvent != CMpClockEvent.EClockEvent.ClockStop ||
				   !(lastEventDate > .0d)) {
					continue;
				}
				
				// For example, start 100, stop 104 and divider 2 give 1 / (4 / 2) * 1000 = 500.
				_freq = 1.0d /
					((l_event.EventDate - lastEventDate) /
					 l_contactHeader.ClockDivider) *
					1000.0d;
					
					// Only the first complete start/stop pair is used; later pairs do not change
					// _freq.
					break;
			}
		}
		
		/// <summary>
		/// Returns the label for data codes 0 to 3 and an empty string for any other code.
		/// </summary>
		private string GetDataRateLabel(int dataCode) {
			switch(dataCode) {
				case 0:
					return "106";
				case 1:
					return "212";
				case 2:
					return "424";
				case 3:
					return "848";
			}
			
			return "";
		}
		
		/// <summary>
		/// Matches by comparing the event's type label string with the label registered for the
		/// enum value.
		/// </summary>
		protected bool CheckType(CEventType cEventType, CMPLogType.EMPLogEventType eMPLogEventType) {
			return cEventType.EventType == CMPLogType.GetEventTypeLabel(eMPLogEventType);
		}		
		
		/// <summary>
		/// Runs once when decoding ends: it flushes the remaining points to the delta temp files,
		/// then, only in Cpoint cache-saving mode with a cache file name, writes the full cache
		/// layout into the container stream.
		/// </summary>
		private void EventToOutputStrategy_Evt_DecodingEnded(object sender, EventArgs e) {
			EventModel.IsDecodingEnded = true;

			// Send last export chunk in cache
			CacheDelta_DataPoints(true);
			
			if(_entryDecoder.CacheFileName.Length == 0) {
				return;
			}
			if(!_entryDecoder.DecoderMode.HasFlag(EDecoderModes.CacheSaving) ||
			   _entryDecoder.CacheType != ECacheType.Cpoint) {
				return;
			}

			// Reset so the per-segment writer can widen the range from each key's stats; with no
			// keys the written min stays double.MaxValue and the max stays double.MinValue.
			_cacheXValueMin = double.MaxValue;
			_cacheXValueMax = double.MinValue;

			// The container manager is created on first use from the entry file name; the loader
			// does the same, so saving and loading resolve the same container.
			if(_entryDecoder.CacheContainerManager == null) {
				var containerName = MPCacheFactory.ContainerNameFromMplogName(_entryDecoder.EntryFileName);
				_entryDecoder.SetCacheManager(
				MPCacheFactory.CreateInstance(containerName, true));
			}
			
			var cacheKey = _entryDecoder.GetCacheContainerKey();
			var fileStream = _entryDecoder.CacheContainerManager.GetFileStream(cacheKey);
			if(_cacheFormatter == null) {
				_cacheFormatter = new BinaryFormatter();
			}

			CHeader cacheHeader = null;

			var dec = _entryDecoder.Cast<CDecoderMPLogC>();
			if(dec != null) {
				cacheHeader = dec.Header;
			}

			// The header is written only when the decoder casts to CDecoderMPLogC; the loader
			// never reads it because it works backwards from the stream end.
			if(cacheHeader != null) {
				_cacheFormatter.Serialize(fileStream, cacheHeader);
			}

			_cacheFormatter.Serialize(fileStream, _entryDecoder.PreviousEventDecodedCount);
			var segmentsSizes = new List<long>(_CacheDeltaManager.GetDeltaSignaturesCount());
			CPointCompact.CreatePaletteReversed();

			foreach(var key in _CacheDeltaManager.DeltaSignatureKeys) {
				var deltaTmpFile = _CacheDeltaManager.GetTmpFile(key);
				// Each segment's byte length is measured from the stream position before and after
				// it is written; these sizes go into the trailer.
				var fileSegmentStartPosition = fileStream.Position;
				CacheWriteSKVSegment_Delta(new KeyValuePair<string, System.IO.FileStream>(key, deltaTmpFile.FileStream), fileStream);
				var currentSegmentSize = fileStream.Position - fileSegmentStartPosition; 
				segmentsSizes.Add(currentSegmentSize);
			}

			// The delta manager is cleared only after every segment has been copied out of its
			// temp file.
			_CacheDeltaManager.Clear();
				
			// The trailer order is fixed: sizes list, count, min, max, extra data.
			// CacheReadSKVList and CacheReadXValueMinMax read these fields back from the end in
			// reverse order.
			CacheSerialUtils.CacheWriteListLongReversed(segmentsSizes, fileStream);
			CacheSerialUtils.CacheWriteInt(segmentsSizes.Count, fileStream);
			CacheSerialUtils.CacheWriteDouble(_cacheXValueMin, fileStream);
			CacheSerialUtils.CacheWriteDouble(_cacheXValueMax, fileStream);
			CacheWriteExtraData (fileStream);
			
			// The handler unsubscribes itself so a later end-of-decoding event does not append a
			// second layout to the same stream.
			_entryDecoder.EventToOutputStrategy.EvtDecodingEnded -= EventToOutputStrategy_Evt_DecodingEnded;
			fileStream.Flush();
			EventModel.RemovePointsFromModel();
		}

		/// <summary>
		/// Writes one key's segment as the serialized key, its byte length as a long, the point
		/// count as an int, the compressed chunks, and then the reversed lists of chunk sizes and
		/// chunk first-X values.
		/// </summary>
		private void CacheWriteSKVSegment_Delta(KeyValuePair<string, System.IO.FileStream> kp, System.IO.Stream fileStream) {
			List<long> chunksSizes = new List<long>();
			List<double> chunksXValues = new List<double>();

			//header
			var fileHeaderStartPosition = fileStream.Position;
			_cacheFormatter.Serialize(fileStream, kp.Key);
			var headerSize = fileStream.Position - fileHeaderStartPosition;
			// The key's length is stored after the key so a reader moving backwards can step over
			// the serialized key.
			CacheSerialUtils.CacheWriteLong(headerSize, fileStream);

			//stats
			int totalCount = 0;

			if (kp.Value != null) {
				// The point count and X range come from the model's signal stats, not from the
				// temp file; the count decides how many chunks are read.
				var signalKeyStats = EventModel.GetSignalStats(kp.Key);
				totalCount = signalKeyStats.Count;
				var xValueMin = signalKeyStats.MinX;
				var xValueMax = signalKeyStats.MaxX;
				_cacheXValueMin = Math.Min(_cacheXValueMin, xValueMin);
				_cacheXValueMax = Math.Max(_cacheXValueMax, xValueMax);
			}
			CacheSerialUtils.CacheWriteInt(totalCount, fileStream);

			// The temp file was written by appending, so it is rewound before being read in
			// chunks.
			kp.Value.Position = 0;

			// For example, 120000 points give three reads of up to 50000, 50000 and 20000 points;
			// a read that finds nothing is skipped, so no size or X entry is added for it.
			for (int i = 0; i < totalCount; i += _cacheDefaultChunkSize) {
				List<CPoint> deltaPointsList = CacheDelta_SegmentReadChunk(kp.Value, _cacheDefaultChunkSize);            

				if(deltaPointsList.Count == 0)
					continue;

				var cPointBytesList = deltaPointsList.Select(x => CPointCompact.CPointToBytes(x)).ToList();
				byte[] cPointsChunkCompressed;

				using(var compressedStream = new MemoryStream()) {
					using(var compressor = new DeflateStream(compressedStream, CompressionMode.Compress))
					{
						// Inside the compressed chunk each point keeps its 4-byte length prefix,
						// which CacheReadChunk uses to split the decompressed bytes.
						cPointBytesList.ForEach(ptBytes => {
							compressor.Write(BitConverter.GetBytes(ptBytes.Length), 0, 4);
							compressor.Write(ptBytes, 0, ptBytes.Length);
						});
						// The compressor must be closed before ToArray so that the final deflate
						// block is in the memory stream.
						compressor.Close();
						cPointsChunkCompressed = compressedStream.ToArray();
					}
				}

				// A chunk's first X is its lower bound for range seeks, which assumes points
				// arrive in ascending X order.
				double chunkXValue = deltaPointsList.First().XValue;
				fileStream.Write(cPointsChunkCompressed, 0, cPointsChunkCompressed.Length);

				long chunkSize = cPointsChunkCompressed.Length;
				chunksSizes.Add(chunkSize);
				chunksXValues.Add(chunkXValue);
			}
			
			CacheSerialUtils.CacheWriteListLongReversed(chunksSizes, fileStream);
			CacheSerialUtils.CacheWriteListDoubleReversed(chunksXValues, fileStream);
		}
		
		/// <summary>
		/// Serializes the chart and ETU settings and then their total byte length as a trailing
		/// long, so the block can be found from the stream end.
		/// </summary>
		private void CacheWriteExtraData(System.IO.Stream fileStream) {
			var pos = fileStream.Position;
			_cacheFormatter.Serialize(fileStream, EtuThresholdDates);
			_cacheFormatter.Serialize(fileStream, EtuThresholdFreq);
			_cacheFormatter.Serialize(fileStream, EtuThresholdValues);
			_cacheFormatter.Serialize(fileStream, PreviousGlitches);
			_cacheFormatter.Serialize(fileStream, TimeUnity);
			_cacheFormatter.Serialize(fileStream, Freq);
			_cacheFormatter.Serialize(fileStream, FreqForce);
			_cacheFormatter.Serialize(fileStream, EventModel.SignalNames);
			_cacheFormatter.Serialize(fileStream, EventModel.ChartColors);
			_cacheFormatter.Serialize(fileStream, CPointCompact.Palette);
			var extraDataSize = fileStream.Position - pos;
			CacheSerialUtils.CacheWriteLong(extraDataSize, fileStream);
		}

		/// <summary>
		/// Reads the extra data block from the end of the stream and restores the caller's
		/// position. It returns the block size plus the 8-byte length field, which is the total
		/// number of trailing bytes used.
		/// </summary>
		private long CacheReadExtraData(System.IO.Stream fileStream) {
			var pos = fileStream.Position;
			fileStream.Position = fileStream.Length - 8;

			var extraDataSize = CacheSerialUtils.CacheReadLong(fileStream);
			fileStream.Position = fileStream.Length - 8 - extraDataSize;
			
			EtuThresholdDates = _cacheFormatter.Deserialize(fileStream) as List<double>;
			EtuThresholdFreq = _cacheFormatter.Deserialize(fileStream) as List<double>;
			EtuThresholdValues = _cacheFormatter.Deserialize(fileStream) as List<double>;
			PreviousGlitches = _cacheFormatter.Deserialize(fileStream) as Dictionary<string, CPoint>;
			TimeUnity = _cacheFormatter.Deserialize(fileStream) as string;
			// A missing or non-double value becomes 0 instead of throwing.
			Freq = (_cacheFormatter.Deserialize(fileStream) as double?) ?? 0d;
			FreqForce = (_cacheFormatter.Deserialize(fileStream) as double?) ?? 0d;
			EventModel.SignalNames = _cacheFormatter.Deserialize(fileStream) as Dictionary<EDrawEventValue, string>;
			EventModel.ChartColors = _cacheFormatter.Deserialize(fileStream) as Dictionary<EDrawEventValue, Color>;
			var palette = _cacheFormatter.Deserialize(fileStream) as Dictionary<int, byte>;
			// The palette restored here is used by CPointCompact when decoding points, so it must
			// be set before any chunk is read.
			CPointCompact.SetPalette(palette);

			fileStream.Position = pos;
			return extraDataSize + 8;
		}

		/// <summary>
		/// Either loads the cached points or starts an empty model, and then unsubscribes so this
		/// runs only once.
		/// </summary>
		private void EventToOutputStrategy_Evt_DecodingStarted(object sender, EventArgs e) {
			EventModel.IsDecodingEnded = false;
			if(_entryDecoder.DecoderMode.HasFlag(EDecoderModes.CacheLoading)) {
				LoadCacheData();
			}
			else {
				EventModel.InitModelData(false);
			}				
			_entryDecoder.EventToOutputStrategy.EvtDecodingStarted -= EventToOutputStrategy_Evt_DecodingStarted;
		}
		
		/// <summary>
		/// Loads the points whose X falls within the FromPercent..ToPercent share of the cached X
		/// range.
		/// </summary>
		private void LoadCacheData() {

			// The lock only guards the check-and-set of _cacheLoading, so a second concurrent call
			// returns immediately; the early exits below clear the flag again.
			lock(_lkCacheLoad) {
				if(_cacheLoading) {
					return;
				}
				_cacheLoading = true;
			}
			if(_entryDecoder.CacheFileName.Length == 0) {
				_cacheLoading = false;				
				return;
			}
			if(!_entryDecoder.DecoderMode.HasFlag(EDecoderModes.CacheLoading) ||
			   _entryDecoder.CacheType != ECacheType.Cpoint) {
				_cacheLoading = false;
				return;
			}
			if(_cacheFormatter == null) {
				_cacheFormatter = new BinaryFormatter();
			}
			EventModel.InitModelData(true);

			var fromPercent = _entryDecoder.FromPercent;
			var toPercent = _entryDecoder.ToPercent;

			if(_entryDecoder.CacheContainerManager == null) {
				var containerName = MPCacheFactory.ContainerNameFromMplogName(_entryDecoder.EntryFileName);
				_entryDecoder.SetCacheManager(MPCacheFactory.CreateInstance(containerName, true));
			}

			var fileStream = _entryDecoder.CacheContainerManager.GetFileStream(_entryDecoder.GetCacheContainerKey());

			var extraDataSize = CacheReadExtraData(fileStream);
			// This places the stream at the start of the extra data block, which is the position
			// CacheReadXValueMinMax steps back from.
			fileStream.Position = fileStream.Length - extraDataSize;
			CacheReadXValueMinMax(fileStream);

			// For example, min 0, max 200, FromPercent 25 and ToPercent 75 give the window 50 to
			// 150.
			double fromXValue = _cacheXValueMin + (_cacheXValueMax - _cacheXValueMin) * fromPercent / 100d;
			double toXValue = _cacheXValueMin + (_cacheXValueMax - _cacheXValueMin) * toPercent / 100d;
			CacheReadSKVList(fileStream, fromXValue, toXValue);
		}
		
		/// <summary>
		/// Reads the segment count and the sizes list backwards, then reads segments from last to
		/// first; each segment read leaves the stream at its own start, where the previous segment
		/// ends.
		/// </summary>
		private void CacheReadSKVList(System.IO.Stream fileStream, double fromXValue, double toXValue) {
			int skvCount = CacheSerialUtils.CacheReadIntReversed(fileStream);
			CacheSerialUtils.CacheReadListLongReversed(fileStream); // segment sizes, written before the count
			
			for(int i = 0; i < skvCount; i++) {
			    CacheReadSKVSegment(fileStream, fromXValue, toXValue);
			}
		}

		/// <summary>
		/// Reads the chunk X list and then the chunk sizes backwards from the segment end. It then
		/// steps over the data block and the point-count int to reach the key's length and, through
		/// it, the key's start.
		/// </summary>
		private void CacheReadSKVSegment(System.IO.Stream fileStream, double fromXValue, double toXValue) {
			List<double> chunksXValue = CacheReadListDoubleReversed(fileStream);
			List<long> chunksSize = CacheSerialUtils.CacheReadListLongReversed(fileStream);
			var absEndCacheKeySignatures = fileStream.Position;
			var dataBlockSize = chunksSize.Sum();
			fileStream.Position -= dataBlockSize + sizeof(int); // the int written after the header size
			var dataSegmentSize = CacheSerialUtils.CacheReadLongReversed(fileStream);
			fileStream.Position -= dataSegmentSize;

			// Empty segments return with the stream already at the segment start, which is what
			// the caller's next backward read expects.
			if(chunksXValue == null || chunksXValue.Count == 0) {
				return;
			}
			if(chunksSize == null || chunksSize.Count == 0) {
				return;
			}

			var absStartCacheKeySignature = fileStream.Position;
			string keyName = (string) _cacheFormatter.Deserialize(fileStream);
			fileStream.Position = absEndCacheKeySignatures;

			int firstValidChunkIdx = 0;
			int lastValidChunkIdx = 0;
			
			if(chunksXValue.Count() > 0) {
				// Counts chunk start values at or below each bound. For example, starts [0, 10,
				// 20] with the window 15 to 25 give first index 2-1 = 1 and last index 3-1 = 2;
				// bounds below every start clamp to chunk 0.
				firstValidChunkIdx = Math.Max(0, chunksXValue.Where(x => x <= fromXValue).Count() - 1);
				lastValidChunkIdx = Math.Max(0, chunksXValue.Where(x => x <= toXValue).Count() - 1);
			}

			var sumOfPrecedingChunksSizes = firstValidChunkIdx > 0 ? chunksSize.Take(firstValidChunkIdx).Sum() : 0;
			// absEndCacheKeySignatures is the end of the data block, so subtracting its size gives
			// the first chunk, and adding the skipped sizes lands on the first selected chunk.
			var posCacheKeySignatures = absEndCacheKeySignatures - dataBlockSize + sumOfPrecedingChunksSizes;
			fileStream.Position = posCacheKeySignatures;
			// The chunks are contiguous, so each read leaves the stream at the start of the next
			// chunk.
			for (int i = firstValidChunkIdx; i <= lastValidChunkIdx; i++) {
				List<CPoint> cPointList = CacheReadChunk(
				                                         fileStream, 
				                                         chunksSize[i], 
				                                         fromXValue, 
				                                         toXValue);
				EventModel.AddPointList(keyName, cPointList);
			}
			// Leaves the stream at this segment's start so the caller can read the previous
			// segment backwards.
			fileStream.Position = absStartCacheKeySignature;
		}
		
		/// <summary>
		/// Decompresses one chunk and splits it into length-prefixed points, keeping only those
		/// with X in [fromXValue, toXValue].
		/// </summary>
		private List<CPoint> CacheReadChunk(System.IO.Stream fileStream, long dataSize, double fromXValue, double toXValue) {
			if(0 == dataSize) {
				return new List<CPoint>();
			}
			
			var compressedData = new byte[dataSize];
			fileStream.Read(compressedData, 0, (int) dataSize);
			var stream = new MemoryStream();
			using(var compressedStream = new MemoryStream(compressedData)){
				using(var decompressor = new DeflateStream(compressedStream, CompressionMode.Decompress))	{
					decompressor.CopyTo(stream);
				}
			}
			var uncompressedData = stream.ToArray();
			var ret = new List<CPoint>();
			int dataLength = uncompressedData.Length;

			for(int i=0; i < dataLength; ) {//compressed
				int cpointSizeComp = BitConverter.ToInt32(uncompressedData, i);//compressed
				i += 4;//compressed
				CPoint cpt = CPointCompact.CPointFromBytes(uncompressedData, i, cpointSizeComp);//compressed
				// Stopping at the first point past the upper bound assumes ascending X within the
				// chunk; the whole chunk has already been read, so the stream position is
				// unaffected.
				if(cpt.XValue > toXValue) {
					break;
				}

				if(cpt.XValue >= fromXValue) {
					ret.Add(cpt);
				}
				
				i += cpointSizeComp;//compressed
			}

			return ret;
		}

		/// <summary>
		/// Reads count doubles ending at the current position and leaves the stream at the start of
		/// the list, ready for the next backward read.
		/// </summary>
		private List<double> CacheReadListDoubleReversed(System.IO.Stream fileStream, int count) {
			fileStream.Position -= count * sizeof(double);
			var ret = new List<double>(count);
			for(int i = 0; i < count; i++) {
			    double val = CacheSerialUtils.CacheReadDouble(fileStream);
			    ret.Add(val);
			}
			fileStream.Position -= count * sizeof(double);
			return ret;
		}

		private List<double> CacheReadListDoubleReversed(System.IO.Stream fileStream) {
			// The count is stored just after the values, so it is read first, moving backwards.
			int count = CacheSerialUtils.CacheReadIntReversed(fileStream);
			return CacheReadListDoubleReversed(fileStream, count);
		}

		/// <summary>
		/// Reads the min and max doubles that end at the current position and leaves the stream at
		/// their start, where the segment count ends.
		/// </summary>
		private void CacheReadXValueMinMax(System.IO.Stream fileStream) {
			fileStream.Position -= (sizeof(double) * 2);
			long dataBlockStart = fileStream.Position;
			_cacheXValueMin = CacheSerialUtils.CacheReadDouble(fileStream);
			_cacheXValueMax = CacheSerialUtils.CacheReadDouble(fileStream);
			fileStream.Position = dataBlockStart;
		}

		/// <summary>
		/// Moves the model's current points into the delta temp files and frees them from memory;
		/// nothing is done when the model has no keys.
		/// </summary>
		private void CacheSaveStateDelta() {
			if(EventModel.KeysCount() == 0)
				return;

			CacheDelta_DataPoints(false);

			//décharge de la mémoire, une fois les points mis en cache
			EventModel.RemovePointsFromModel();
		}

		/// <summary>
		/// Appends each key's pending points to its temp file, creating the file on the key's first
		/// appearance; flushing happens only when flush is true, as at the end of decoding.
		/// </summary>
		private void CacheDelta_DataPoints(bool flush) {

			//export en cache
			if(_CacheDeltaManager == null)
				return;
			List<string> pointKeys = EventModel.PointKeys();
			foreach(string key in pointKeys) {                
				if(!_CacheDeltaManager.DeltaSignatureKeys.Contains(key)) {
					_CacheDeltaManager.AddTempFile(key, new CacheDeltaTmpFile(key, 0));
				}

				CacheDeltaTmpFile deltaTmpFile = _CacheDeltaManager.GetTmpFile(key);
				if(deltaTmpFile == null)
					continue;

				List<CPoint> deltaPointsList = EventModel.GetPoints_Cache(key);

				if(deltaPointsList != null && 0 < deltaPointsList.Count) {
					CacheDelta_WriteDataPointSegment(deltaPointsList, deltaTmpFile.FileStream);
					// NbWrittenPoints keeps a running total across all appends for the key.
					deltaTmpFile.NbWrittenPoints += deltaPointsList.Count;
				}

				if(flush)
					if(deltaTmpFile.FileStream != null)
						deltaTmpFile.FileStream.Flush();
			}
		}

		/// <summary>
		/// Each point is written as a 4-byte length followed by its compact bytes, the same framing
		/// that CacheDelta_SegmentReadChunk and CacheReadChunk parse.
		/// </summary>
		private void CacheDelta_WriteDataPointSegment(	List<CPoint> dataPointsList, 
		                                              System.IO.FileStream fileStream) {
			foreach(CPoint tmp in dataPointsList) {
				var b = CPointCompact.CPointToBytes(tmp);
				fileStream.Write(BitConverter.GetBytes(b.Length), 0, 4);
				fileStream.Write(b, 0, b.Length);
			}
		}

		/// <summary>
		/// Reads up to count length-prefixed points from the current position, stopping early at
		/// the end of the file.
		/// </summary>
		private List<CPoint> CacheDelta_SegmentReadChunk(System.IO.FileStream fs, int count) {
			var result = new List<CPoint>(count);
			var cPointSizeBuf = new byte[4];
			byte[] cPointBuf = new byte[100];

			for(int n = 0; n < count && fs.Position < fs.Length; n++) {
				fs.Read(cPointSizeBuf, 0, 4);
				var csize = BitConverter.ToInt32(cPointSizeBuf, 0);
				// The buffer starts at 100 bytes and grows only when a point is larger, so it is
				// reused across points.
				if (cPointBuf.Length < csize)
					cPointBuf = new byte[csize];

				fs.Read(cPointBuf, 0, csize);
				var cpt = CPointCompact.CPointFromBytes(cPointBuf, 0, csize);
				result.Add(cpt);
			}

			return result;
		}
	}
}

// Stand-in for the maker's MPCacheUtils library (cache containers, per-signal delta files and the
// cache's serial helpers), which can't be had. Only the members that MelleVel uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace MPCacheUtils.CacheDelta
{
	/// <summary>A temporary read-write file holding one signal's points until the cache is written.</summary>
	public class CacheDeltaTmpFile
	{
		public CacheDeltaTmpFile(string key, long nbWrittenPoints)
		{
			var path = Path.GetTempFileName();
			FileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete, 4096, FileOptions.DeleteOnClose);
			// The open stream keeps the data; the name goes at once so no file outlives the process.
			File.Delete(path);
			NbWrittenPoints = nbWrittenPoints;
		}

		public FileStream FileStream { get; private set; }
		public long NbWrittenPoints { get; set; }
	}

	/// <summary>One delta file per signal key, in the order the keys came.</summary>
	public class CacheDeltaManager
	{
		private readonly Dictionary<string, CacheDeltaTmpFile> _files = new Dictionary<string, CacheDeltaTmpFile>();
		private readonly List<string> _keys = new List<string>();

		public IEnumerable<string> DeltaSignatureKeys { get { return _keys; } }

		public int GetDeltaSignaturesCount()
		{
			return _keys.Count;
		}

		public void AddTempFile(string key, CacheDeltaTmpFile file)
		{
			_files.Add(key, file);
			_keys.Add(key);
		}

		public CacheDeltaTmpFile GetTmpFile(string key)
		{
			CacheDeltaTmpFile file;
			return _files.TryGetValue(key, out file) ? file : null;
		}

		public void Clear()
		{
			foreach (var file in _files.Values)
			{
				file.FileStream.Dispose();
			}
			_files.Clear();
			_keys.Clear();
		}
	}
}

namespace MPCacheUtils.CacheFactory
{
	/// <summary>A folder of cache files, one stream per key.</summary>
	public class CCacheContainerManager
	{
		private readonly string _folder;
		private readonly Dictionary<string, Stream> _streams = new Dictionary<string, Stream>();

		public CCacheContainerManager(string folder)
		{
			_folder = folder;
		}

		public Stream GetFileStream(string key)
		{
			Stream stream;
			if (!_streams.TryGetValue(key, out stream))
			{
				stream = new FileStream(Path.Combine(_folder, key), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
				_streams.Add(key, stream);
			}
			return stream;
		}
	}

	public static class MPCacheFactory
	{
		/// <summary>The cache of a log lies in a folder beside it.</summary>
		public static string ContainerNameFromMplogName(string mplogName)
		{
			return mplogName + ".cache";
		}

		public static CCacheContainerManager CreateInstance(string containerName, bool createIfMissing)
		{
			if (createIfMissing)
			{
				Directory.CreateDirectory(containerName);
			}
			return new CCacheContainerManager(containerName);
		}
	}
}

namespace MPCacheUtils.SerUtils
{
	/// <summary>
	/// Fixed-size little-endian values. The Reversed readers read the value that ends at the
	/// current position and leave the position at its start; the Reversed list writers write the
	/// elements in order, then their count, so that they can be read back from the end.
	/// </summary>
	public static class CacheSerialUtils
	{
		public static void CacheWriteInt(int value, Stream stream)
		{
			stream.Write(BitConverter.GetBytes(value), 0, sizeof(int));
		}

		public static void CacheWriteLong(long value, Stream stream)
		{
			stream.Write(BitConverter.GetBytes(value), 0, sizeof(long));
		}

		public static void CacheWriteDouble(double value, Stream stream)
		{
			stream.Write(BitConverter.GetBytes(value), 0, sizeof(double));
		}

		public static void CacheWriteListLongReversed(List<long> values, Stream stream)
		{
			values.ForEach(value => CacheWriteLong(value, stream));
			CacheWriteInt(values.Count, stream);
		}

		public static void CacheWriteListDoubleReversed(List<double> values, Stream stream)
		{
			values.ForEach(value => CacheWriteDouble(value, stream));
			CacheWriteInt(values.Count, stream);
		}

		private static byte[] Read(Stream stream, int size)
		{
			var buffer = new byte[size];
			stream.ReadExactly(buffer, 0, size);
			return buffer;
		}

		public static long CacheReadLong(Stream stream)
		{
			return BitConverter.ToInt64(Read(stream, sizeof(long)), 0);
		}

		public static double CacheReadDouble(Stream stream)
		{
			return BitConverter.ToDouble(Read(stream, sizeof(double)), 0);
		}

		public static int CacheReadIntReversed(Stream stream)
		{
			stream.Position -= sizeof(int);
			var value = BitConverter.ToInt32(Read(stream, sizeof(int)), 0);
			stream.Position -= sizeof(int);
			return value;
		}

		public static long CacheReadLongReversed(Stream stream)
		{
			stream.Position -= sizeof(long);
			var value = CacheReadLong(stream);
			stream.Position -= sizeof(long);
			return value;
		}

		public static List<long> CacheReadListLongReversed(Stream stream)
		{
			var count = CacheReadIntReversed(stream);
			stream.Position -= count * sizeof(long);
			var values = new List<long>(count);
			for (var i = 0; i < count; i++)
			{
				values.Add(CacheReadLong(stream));
			}
			stream.Position -= count * sizeof(long);
			return values;
		}
	}
}

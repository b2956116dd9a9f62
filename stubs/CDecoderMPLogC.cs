// Stand-in for the host's MP log decoder, which can't be had. Instead of a binary log it reads a
// plain-text trace (see README.md): "#" comments, "decoder Name=Value" settings,
// "header <HeaderClass> Name=Value ...", "block", and one event a line, "<EventClass> Name=Value ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DecodersHandler;
using DecodeUtils.Events;
using MPCacheUtils.CacheFactory;

namespace DecoderMPLogC
{
	public class CDecoderMPLogC : CDecoder
	{
		private static readonly Regex Setting = new Regex("(\\w+)=(?:\"([^\"]*)\"|(\\S+))");

		/// <summary>Start of the burst measure in the log, -1 while unknown.</summary>
		public double BurstMeasureStartDate { get; set; } = -1;
		public CHeader Header { get; private set; }

		/// <summary>
		/// Decodes EntryFileName: decoding started, each block to the output strategy (a header line
		/// starts a block with the header event first, NumberOfBlock counting down to 0, then a
		/// final call with -1 and no events), decoding ended. When loading the cache, no block is
		/// decoded.
		/// </summary>
		public void Run()
		{
			var strategy = EventToOutputStrategy;
			strategy.DecodingStarted(this);
			if (!DecoderMode.HasFlag(EDecoderModes.CacheLoading))
			{
				if (DecoderMode.HasFlag(EDecoderModes.CacheSaving))
				{
					// A new cache replaces the old one.
					var container = MPCacheFactory.ContainerNameFromMplogName(EntryFileName);
					if (Directory.Exists(container))
						Directory.Delete(container, true);
					SetCacheManager(null);
				}
				var blocks = ReadTrace();
				for (var i = 0; i < blocks.Count; i++)
				{
					blocks[i].NumberOfBlock = blocks.Count - 1 - i;
					strategy.Dispatch(this, blocks[i]);
				}
				strategy.Dispatch(this, new CEventBlock { NumberOfBlock = -1 });
			}
			strategy.DecodingEnded(this);
		}

		private List<CEventBlock> ReadTrace()
		{
			var blocks = new List<CEventBlock>();
			foreach (var rawLine in File.ReadAllLines(EntryFileName))
			{
				var line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				switch (words[0])
				{
					case "decoder":
						Assign(this, line);
						break;
					case "header":
						Header = (CHeader)Create(words[1]);
						Assign(Header, line);
						blocks.Add(new CEventBlock());
						blocks[blocks.Count - 1].EventList.Add(new CHeaderEvent { Header = Header, ValueNode = new CEventNode { Value = "Header Event" } });
						break;
					case "block":
						blocks.Add(new CEventBlock());
						break;
					default:
						if (blocks.Count == 0)
							blocks.Add(new CEventBlock());
						var logEvent = (CEventBase)Create(words[0]);
						Assign(logEvent, line);
						blocks[blocks.Count - 1].EventList.Add(logEvent);
						break;
				}
			}
			return blocks;
		}

		private static object Create(string className)
		{
			return Activator.CreateInstance(typeof(CDecoderMPLogC).Assembly.GetTypes().Single(t => t.Name == className));
		}

		/// <summary>
		/// Sets each Name=Value of the line on the object, or else on one of the objects it holds
		/// (ValueNode, LogEventType, ConfigurationFlags).
		/// </summary>
		private static void Assign(object target, string line)
		{
			foreach (Match setting in Setting.Matches(line))
			{
				var name = setting.Groups[1].Value;
				var owner = target;
				var property = target.GetType().GetProperty(name);
				if (property == null || !property.CanWrite)
				{
					owner = target.GetType().GetProperties()
						.Where(p => p.PropertyType.Assembly == typeof(CDecoderMPLogC).Assembly && p.PropertyType.IsClass)
						.Select(p => p.GetValue(target))
						.First(o => o != null && o.GetType().GetProperty(name) != null);
					property = owner.GetType().GetProperty(name);
				}
				var text = setting.Groups[2].Success ? setting.Groups[2].Value : setting.Groups[3].Value;
				property.SetValue(owner, Parse(text, property.PropertyType));
			}
		}

		private static object Parse(string text, Type type)
		{
			if (type.IsArray)
			{
				var items = text.Split(',').Select(item => Parse(item, type.GetElementType())).ToArray();
				var array = Array.CreateInstance(type.GetElementType(), items.Length);
				Array.Copy(items, array, items.Length);
				return array;
			}
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (text.StartsWith("0x"))
				return Convert.ChangeType(Convert.ToInt64(text.Substring(2), 16), type, CultureInfo.InvariantCulture);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}

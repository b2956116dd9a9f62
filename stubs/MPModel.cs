// Stand-in for the maker's MPModel tools library (extension methods, the modal message box),
// which can't be had. Only the members that MelleVel uses.
using System;

namespace MPModel.Tools.ExtensionMethods
{
	public static class ObjectExtensions
	{
		/// <summary>The object as a T, or null when it is not one.</summary>
		public static T Cast<T>(this object value) where T : class
		{
			return value as T;
		}

		/// <summary>Equal to ten decimal places.</summary>
		public static bool MpEqual10DigitsPrecision(this double value, double other)
		{
			return Math.Abs(value - other) < 1e-10;
		}
	}
}

namespace MPModel.Tools.Wpf
{
	/// <summary>Plain stand-in for the viewer's modal message box: the message goes to standard error.</summary>
	public static class MessageBoxTools
	{
		public static void ShowModal(string message)
		{
			Console.Error.WriteLine(message);
		}
	}
}

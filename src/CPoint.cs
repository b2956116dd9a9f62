using System;
using System.Drawing;

namespace MelleVel {
	/// <summary>
	/// Structure containing coordinates for a specified presence (voltage), on a timemark.
	/// </summary>
	[Serializable]
	public class CPoint {
		/// <summary>
		/// When a specific bitmap is printed and <see cref="EtuValue"/>
		/// equals <see cref="DisableEtuConversion"/>, conversion in ETU is
		/// not applied. Used by EMV mode.
		/// </summary>
		public const double DisableEtuConversion = 0;
		public const Byte LineBeforeCharNotConvetibleInEtu = 0x1;
		byte _otherIndication = 0x0;     

		/// <summary>
		/// Indication of RX or TX shuch as "presence detected" etc. Raw byte 
		/// received by receivers.
		/// </summary>
		public byte Sender;
		
		/// <summary>
		/// X value for this point, in ETU.
		/// </summary>
		public double XValue;
		
		/// <summary>
		/// There's no constraint on Y Value: it may be in Ampere or Volts.
		/// </summary>
		public double YValue;
		
		public double EtuValue;
		
		public string Title;
		
		public Color Color;
		
		public byte OtherIndication;

		/// <summary>
		/// True if this point is an error.
		/// </summary>
		public bool IsError;
		
		public CPoint() {
			XValue = 0;
			YValue = 0;
			EtuValue = DisableEtuConversion;
			IsError = false;
		}
		
		/// <summary>
		/// EtuValue keeps its default of 0 here, which equals DisableEtuConversion, so such points
		/// are printed without ETU conversion.
		/// </summary>
		public CPoint(double x, double y) {
			XValue = x;
			YValue = y;
			IsError = false;
		}
		
		public CPoint(double x, double y, double etuValue) : this(x, y) {
			EtuValue = etuValue;
		}
		
		public override string ToString() {
			return "XValue=" + XValue + ";YValue=" + YValue + ";";
		}

		public override bool Equals(object obj)
		{
			// If parameter is null return false.
			if (obj == null)
				return false;

			// If parameter cannot be cast to Point return false.
			CPoint otherCpt = obj as CPoint;
			// Subclass instances also pass this cast and are compared by the same fields.
			if(otherCpt == null)
				return false;

			// Return true if the fields match:
			return (XValue == otherCpt.XValue)
			    && (YValue == otherCpt.YValue)
			    && (EtuValue == otherCpt.EtuValue)
			    && (OtherIndication == otherCpt.OtherIndication)
			    && (IsError == otherCpt.IsError);
		}
		
		/// <summary>
		/// Combines exactly the fields Equals compares, so points that are equal hash alike.
		/// Sender, Title and Color are left out of both, so a field added to one must be added to
		/// the other.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(XValue, YValue, EtuValue, OtherIndication, IsError);
		}
	}
}

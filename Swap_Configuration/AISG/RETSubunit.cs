/*
 * Adds tilt and sensor-position values to Subunit; both constructors defer to the base class, and
 * the copy constructor clones each field.
 */
namespace Swap_Configuration.AISG {
	using System;

	[Serializable]
	public class RETSubunit : Subunit {
		public RETSubunit(string subunitNr)
			: base(subunitNr) {
		}

		/// <summary>
		/// Only the base subunit number and fields are copied; the tilt and sensor values start at
		/// zero.
		/// </summary>
		public RETSubunit(Subunit src) 
			: base(src) {
		}

		public int TiltValue { get; set; }
		public long MaxRetractedSensorPosition { get; set; }
		public long MaxExtendedSensorPosition { get; set; }
		public long CurrentSensorPosition { get; set; }
	}
}

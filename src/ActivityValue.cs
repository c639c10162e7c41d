/*
 * Wraps a single double activity value behind a read-write property.
 */
namespace PimsReporting{
	internal class ActivityValue{
		private double val;

		public double Activity{
			get { return val;}
			set { val = value;}
		}
	}
}

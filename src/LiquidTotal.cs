/*
 * Holds volume and weight base totals as doubles, both starting at zero.
 */
namespace PimsReporting{
	internal class LiquidTotal{
		private double volBaseTotal = 0;
		private double wgtBaseTotal = 0;

		public double VolumeBaseTotal{
			get { return volBaseTotal;}
			set { volBaseTotal = value; }
		}

		public double WeightBaseTotal{
			get { return wgtBaseTotal; }
			set { wgtBaseTotal = value; }
		}
	}
}

/*
 * Grayscale filter preset with fixed red, green and blue weights of 50, 42 and 8, which sum to
 * 100, at the default full strength.
 */
namespace RenleZa {
   public class GrayscaleRMY : Grayscale {
	   public override IFilter Clone() {
		  return new GrayscaleRMY();
	   }
	   public override void Open(string file) {
	   }
	   public override string Save() {
		   return "";
	   }
	   public GrayscaleRMY()
		   : base(50, 42, 8) {
	   }
    }
}

using System.Resources;
using DevExpress.UserSkins;

namespace DevExpress.UserSkins {
    public class RaltaLor {
        public RaltaLor () { }
        public string[] SkinInfo1 {
            get {
                // A fresh two-element array is built on every get, so one caller's changes never
                // reach another caller.
                string[] info = new string[2] { "BS_Seven", "bs_seven." };
				return info;
			}
		}
        public string[] SkinInfo2 {
            get {
                string[] info = new string[2] { "BS_Blue", "bs_blue." };
				return info;
			}
		}
        public string[] SkinInfo3 {
            get {
                string[] info = new string[2] { "BS_Black", "bs_black." };
				return info;
			}
		}
    }
}

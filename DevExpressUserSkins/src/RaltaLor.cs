/*
 * Exposes three fixed string pairs, each a name and its lowercase dot-ended prefix, through
 * read-only properties.
 */
using System.Resources;
using DevExpress.UserSkins;

namespace DevExpress.UserSkins {
    public class RaltaLor {
        public RaltaLor () { }
        public string[] SkinInfo1 {
            get {
                // Each read builds a new array, so changing one leaves later reads unchanged.
                return new string[2] { "BS_Seven", "bs_seven." };
			}
		}
        public string[] SkinInfo2 {
            get {
                return new string[2] { "BS_Blue", "bs_blue." };
			}
		}
        public string[] SkinInfo3 {
            get {
                return new string[2] { "BS_Black", "bs_black." };
			}
		}
    }
}

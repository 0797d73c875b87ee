using System;

// Stand-in: the key material of the licence scheme (the key that encrypts the stored licence
// tables and the payload key of the licence key file) is not in the code base; this refuses every
// key/caller/trial. Reading either throws NotSupportedException, so no stored table or key file is
// decrypted.
internal sealed partial class ConstantsHolder {
    internal static byte[] StorageKey {
        get { throw new NotSupportedException(); }
    }

    internal static byte[] KeyMaterial {
        get { throw new NotSupportedException(); }
    }
}

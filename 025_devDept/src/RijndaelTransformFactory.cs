using System;
using System.Collections.Generic;

internal sealed class RijndaelTransformFactory : System.Security.Cryptography.Rijndael {
public RijndaelTransformFactory() {
}
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private static readonly System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider();
public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
	return CreateTransform(key, ModeValue, iv, FeedbackSizeValue, 0);
}
public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
	return CreateTransform(key, ModeValue, iv, FeedbackSizeValue, 1);
}
public override void GenerateKey() {
	KeyValue = new byte[KeySizeValue / 8];
	random.GetBytes(KeyValue);
}
public override void GenerateIV() {
	IVValue = new byte[BlockSizeValue / 8];
	random.GetBytes(IVValue);
}
private System.Security.Cryptography.ICryptoTransform CreateTransform(byte[] rgbKey, System.Security.Cryptography.CipherMode mode, byte[] rgbIV, int feedbackSize, int encryptMode) {
    if (rgbKey == null)
    {
	    rgbKey = new byte[KeySizeValue / 8];
	    random.GetBytes(rgbKey);
    }
    if ((mode != System.Security.Cryptography.CipherMode.ECB) && (rgbIV == null))
    {
	     rgbIV = new byte[BlockSizeValue / 8];
	    random.GetBytes(rgbIV);
    }
    System.Reflection.ConstructorInfo[] constructors = typeof(System.Security.Cryptography.RijndaelManagedTransform).GetConstructors(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
    System.Reflection.ConstructorInfo[] candidates = constructors;
    foreach (System.Reflection.ConstructorInfo constructorInfo in candidates)
    {
	    System.Reflection.ParameterInfo[] parameters = constructorInfo.GetParameters();
	    if (parameters != null && parameters.Length == 7 && parameters[0].ParameterType == typeof(byte[]) && parameters[1].ParameterType == typeof(System.Security.Cryptography.CipherMode) && parameters[2].ParameterType == typeof(byte[]) && parameters[3].ParameterType == typeof(int) && parameters[4].ParameterType == typeof(int) && parameters[5].ParameterType == typeof(System.Security.Cryptography.PaddingMode) && parameters[6].ParameterType.Name == StringLookup.GetString(1159784524))
	    {
		    System.Object[] arguments = new System.Object[] { rgbKey, mode, rgbIV, BlockSizeValue, feedbackSize, PaddingValue, encryptMode };
		    return constructorInfo.Invoke(arguments) as System.Security.Cryptography.ICryptoTransform;
	    }
    }
    throw new System.NotSupportedException();
}
}

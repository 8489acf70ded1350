using System;
using System.Reflection;

// loads the internal Mono.Security.ASN1 class through reflection and uses it
// to decode the modulus and exponent of a base 64 encoded public key
internal class RSA {
    /// <summary>
    /// Expects base64 DER: SEQUENCE { algorithm, BIT STRING { SEQUENCE { modulus, exponent } } }.
    /// Invalid base64 throws FormatException.
    /// </summary>
    public static void SimpleParseASN1(string publicKey, ref byte[] modulus, ref byte[] exponent) {
        byte[] publicKeyDER = Convert.FromBase64String(publicKey);
        // Without an assembly name, Type.GetType searches only the calling assembly and mscorlib.
        Type asn1type = Type.GetType("Mono.Security.ASN1");
        ConstructorInfo asn1ctor = asn1type.GetConstructor(new Type[] { typeof(byte[]) });
        PropertyInfo asn1ctorValue = asn1type.GetProperty("Value");
        PropertyInfo asn1ctorItem = asn1type.GetProperty("Item");
        object rootAsn1 = asn1ctor.Invoke(new object[] { publicKeyDER });
        object publicKeyAsn1 = asn1ctorItem.GetValue(rootAsn1, new object[] { 1 });
        // skip the mandatory zero byte
        byte[] publicKeyRawDER = (byte[]) asn1ctorValue.GetValue(publicKeyAsn1, null);
        // The first BIT STRING byte counts unused bits and is not part of the inner sequence.
        byte[] encodedPublicKey = new byte[publicKeyRawDER.Length - 1];
        Array.Copy(publicKeyRawDER, 1, encodedPublicKey, 0, publicKeyRawDER.Length - 1);
        // now decode this
        object encodedPublicKeyAsn1 = asn1ctor.Invoke(new object[] { encodedPublicKey });
        object encodedModulusAsn1 = asn1ctorItem.GetValue(encodedPublicKeyAsn1, new object[] { 0 });
        object encodedExponentAsn1 = asn1ctorItem.GetValue(encodedPublicKeyAsn1, new object[] { 1 });
        // A DER INTEGER is signed, so the modulus may start with a zero byte.
        modulus = (byte[]) asn1ctorValue.GetValue(encodedModulusAsn1, null); // <- this contains our modulus
        exponent = (byte[]) asn1ctorValue.GetValue(encodedExponentAsn1, null); // <- this contains our exponent
    }
}

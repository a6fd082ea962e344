/*
 * Accepts a server certificate only when its public key, read as a hex string with
 * GetPublicKeyString, equals PUB_KEY ignoring case; null or empty certificate data is rejected
 * before any parsing.
 */
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

internal class AcceptAllCertificatesSignedWithASpecificKeyPublicKey : CertificateHandler
{
    // Encoded RSAPublicKey
    private static string PUB_KEY = "mypublickey";
        
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        if (certificateData == null || certificateData.Length == 0)
        {
            return false;
        }
        X509Certificate2 certificate = new X509Certificate2(certificateData);
        string pk = certificate.GetPublicKeyString();
        if (pk.ToLower().Equals(PUB_KEY.ToLower()))
        {
            return true;
        }
        return false;
    }
}

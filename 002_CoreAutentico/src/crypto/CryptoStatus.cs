/*
 * Outcome flag for decryption; CryptoObject starts at NOT_VALID.
 */
namespace CoreAutentico.crypto
{
    public enum CryptoStatus
    {
        VALID,
        NOT_VALID
    }
}

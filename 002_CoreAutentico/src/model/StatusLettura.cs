/*
 * Read outcomes. The last six names are aliases that share their targets' values, so OK ==
 * VALIDO_ONLINE is true and a switch cannot list both.
 */
namespace CoreAutentico.model
{
    public enum StatusLettura
    {
        VALIDO_ONLINE,
        VALIDO_OFFLINE,
        NON_VALIDO,
        VALIDO_NONSALVATO,
        CLONE,
        NESSUNA_AZIONE,
        OFFLINE_AUTENTICO,
        OFFLINE,
        OK = VALIDO_ONLINE,
        OK_OFFLINE = OFFLINE_AUTENTICO,
        ERRORE_TAG = NON_VALIDO,
        ERRORE_RIPETIZIONE = CLONE,
        ERRORE_RIPETIZIONE_DUE = VALIDO_NONSALVATO,
        ERRORE = OFFLINE
    }
}

namespace CoreAutentico.model
{
    public enum StatusLettura
    {
        VALIDO_ONLINE,
        VALIDO_OFFLINE,
        NON_VALIDO,
        VALIDO_NONSALVATO,
        CLONE,
        NESSUNA_AZIONE
    }
}

/*
 * Replaces the short code in a product tag's Data2 field with a full display name.
 */
using System;

namespace NordeRa.v3.prod_ext
{
    public static class Dict
    {
        public static void GetNomeCompleto(ref CoreAutentico.model.AutenticoProdotto autenticoProdotto)
        {
            String nome = "";
            try
            {
                // Known codes map to fixed upper-case names; for example, "vchiesa" becomes "VILLA
                // DI CHIESA". Any other value, including null, goes to default and is written back
                // unchanged.
                switch (autenticoProdotto.AutenticoTAG.Data2)
                {
                    case "rrubia":
                        nome = "ROCCA RUBIA"; break;
                    case "shardana":
                        nome = "SHARDANA"; break;
                    case "latinia":
                        nome = "LATINIA"; break;
                    case "vchiesa":
                        nome = "VILLA DI CHIESA"; break;
                    case "vsolais":
                        nome = "VILLA SOLAIS"; break;
                    default:
                        nome = autenticoProdotto.AutenticoTAG.Data2; break;
                }
               
            }
            catch
            {

            }
            // If the switch threw, nome is still empty here, so Data2 is set to an empty string.
            autenticoProdotto.AutenticoTAG.Data2 = nome;
        }
    }
}

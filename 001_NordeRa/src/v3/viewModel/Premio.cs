/*
 * Data holder for one award in PremioVM's list, filled from the JSON fields of matching names.
 */
namespace NordeRa.v3.viewModel
{
    public class Premio
    {
        public string Nomepremio { get; set; }

        public string Riconoscimento { get;  set; }
        public string Annopremio { get;  set; }
        public string TestoPremio { get; set; }

        public string Immagine { get; set; }


    }

}

// The core library's example: reads the tag given on the command line (its uid in hex, then its
// NDEF records, the payload last) through AutenticoProdotto.LetturaProdotto and prints the status
// and the wine.
using System;
using System.Linq;
using CoreAutentico.model;
using Plugin.NFC;

if (args.Length < 2)
{
    Console.WriteLine("uso: CoreAutentico.Example UID RECORD... (il payload per ultimo)");
    return 2;
}

// The service's addresses, as the app sets them at start from its Connection resource.
Connections.Protocol = "https://";
Connections.DispatcherUrl = "https://winery.example/dispatcher/GetDispatcher.php";
Connections.DispatcherBase = "1";
Connections.Api = "api/";

// The core's products carry Xamarin.Forms images: the phone stand-in's headless platform holds them.
NordeRa.Phone.Piattaforma.Avvia(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nordera-example"));

// This machine is online: the network state that a phone would report.
Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;

var tag = new TagInfo(Convert.FromHexString(args[0]), args.Skip(1).Select(r => new NFCNdefRecord { Message = r }).ToArray());
var prodotto = new AutenticoProdotto { AutenticoTAG = new AutenticoTAG { TagInfo = tag } };
StatusLettura status = await prodotto.LetturaProdotto("it");

Console.WriteLine("Stato: " + status);
if (prodotto.DatiProdotto != null)
{
    Console.WriteLine("Vino: " + prodotto.DatiProdotto.Nome + " (" + prodotto.DatiProdotto.Produttore + ")");
    Console.WriteLine("Lotto: " + prodotto.DatiProdotto.Lotto);
    foreach (string dato in prodotto.DatiProdotto.Info ?? new System.Collections.ObjectModel.ObservableCollection<string>())
        Console.WriteLine("  " + dato);
}
return 0;

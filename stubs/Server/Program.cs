// Stand-in for the maker's web service, written from what the app and the core send and read.
// It serves https://winery.example (127.0.0.1:443, through the hosts entry the scripts add) with a
// self-signed certificate made at start and written as PEM to the path given as first argument.
// Its wines, tags and awards come from data.json beside it; what it is sent (users, readings,
// reports, mails) it keeps while running, prints to its log and lists at GET /ricevuti.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

string pemPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "winery.example.pem");
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
var ricevuti = new JsonObject { ["utenti"] = new JsonArray(), ["letture"] = new JsonArray(), ["segnalazioni"] = new JsonArray(), ["mail"] = new JsonArray() };

using var rsa = RSA.Create(2048);
var richiesta = new CertificateRequest("CN=winery.example", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var san = new SubjectAlternativeNameBuilder();
san.AddDnsName("winery.example");
richiesta.CertificateExtensions.Add(san.Build());
var certificato = richiesta.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
File.WriteAllText(pemPath, certificato.ExportCertificatePem() + "\n");

var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(certificato)));
var app = builder.Build();

JsonArray Vini() => data["vini"].AsArray();
JsonNode Vino(string id) => Vini().FirstOrDefault(v => (string)v["id"] == id);
string Lingua(IFormCollection f) => f["lang"] == "it" ? "it" : "en";

JsonObject Prodotto(JsonNode vino, string lang, string lotto) => new JsonObject
{
    ["nome"] = (string)vino["nome"], ["produttore"] = (string)vino["produttore"], ["marchio"] = (string)vino["marchio"],
    ["pdf"] = (string)vino["pdf"], ["sitoweb"] = (string)vino["sitoweb"], ["lotto"] = lotto,
    ["dati"] = vino[lang]["dati"].DeepClone(), ["label"] = vino[lang]["label"].DeepClone(),
    ["img"] = new JsonArray(vino["img"].AsArray().Select(p => (JsonNode)new JsonObject { ["path_img"] = (string)p }).ToArray()),
    ["Str_crittografica"] = Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes((string)vino["id"] + lotto)))[..16]
};

// A known uid with its own payload is genuine; that payload on another uid is a clone; a tag it
// doesn't know is valid but not registered when the app's crypto check passed, not valid otherwise.
JsonObject GetProdotto(IFormCollection f)
{
    string lang = Lingua(f);
    if (!string.IsNullOrEmpty(f["id_data"]))
    {
        var vino = Vino(f["id_data"]);
        return vino == null ? new JsonObject { ["status"] = -1 } : new JsonObject { ["status"] = 1, ["clone_status"] = false, ["prodotto"] = Prodotto(vino, lang, "ND") };
    }
    var tag = data["tag"].AsArray().FirstOrDefault(t => (string)t["payload"] == f["payload"]);
    if (tag == null)
        return new JsonObject { ["status"] = f["crypto"] == "1" ? 0 : -1, ["clone_status"] = false };
    bool clone = !string.Equals((string)tag["uid"], f["rfid"], StringComparison.OrdinalIgnoreCase);
    return new JsonObject { ["status"] = 1, ["clone_status"] = clone, ["prodotto"] = Prodotto(Vino((string)tag["vino"]), lang, (string)tag["lotto"]) };
}

JsonObject GetProdotti(IFormCollection f) => new JsonObject
{
    ["prodotti"] = new JsonArray(Vini().Select(v => (JsonNode)new JsonObject
    {
        ["id"] = (string)v["id"], ["nome"] = (string)v["nome"], ["path_img"] = (string)v["path_img"], ["classificazione"] = (string)v["classificazione"]
    }).ToArray())
};

JsonObject Conserva(string elenco, IFormCollection f)
{
    var voce = new JsonObject(f.Select(kv => KeyValuePair.Create(kv.Key, (JsonNode)kv.Value.ToString())));
    lock (ricevuti) ricevuti[elenco].AsArray().Add(voce);
    Console.WriteLine(elenco + ": " + string.Join(", ", f.Select(kv => kv.Key + "=" + (kv.Key.StartsWith("base64") ? kv.Value.ToString().Length + " caratteri" : kv.Value.ToString()))));
    return new JsonObject { ["status"] = 1 };
}

JsonNode Utente(string email) => ricevuti["utenti"].AsArray().FirstOrDefault(u => (string)u["email"] == email);

JsonObject RegistraUtente(IFormCollection f)
{
    lock (ricevuti)
    {
        if (string.IsNullOrEmpty(f["email"]) || Utente(f["email"]) != null)
            return new JsonObject { ["status"] = 0 };
        var nuovo = new JsonObject { ["id"] = ricevuti["utenti"].AsArray().Count + 1, ["nome"] = (string)f["nome"], ["cognome"] = (string)f["cognome"], ["email"] = (string)f["email"], ["passw"] = (string)f["password"] };
        ricevuti["utenti"].AsArray().Add(nuovo);
        Console.WriteLine("utente registrato: " + f["email"]);
        return new JsonObject { ["status"] = 1 };
    }
}

JsonObject GetUtente(IFormCollection f)
{
    lock (ricevuti)
    {
        var u = Utente(f["email"]);
        return u != null && (string)u["passw"] == f["password"] ? new JsonObject { ["status"] = 1, ["utente"] = u.DeepClone() } : new JsonObject { ["status"] = 0 };
    }
}

JsonObject GetPremio(IFormCollection f)
{
    string lang = Lingua(f);
    if (!Vini().Any(v => (string)v["nome"] == f["id_data"]))
        return new JsonObject { ["status"] = -1 };
    var premi = data["premi"].AsArray().Where(p => (string)p["vino"] == f["id_data"]).Select(p => (JsonNode)new JsonObject
    {
        ["nomepremio"] = (string)p["nomepremio"], ["riconoscimento"] = (string)p["riconoscimento"], ["testopremio"] = (string)p[lang],
        ["immagine"] = (string)p["immagine"], ["annopremio"] = (string)p["annopremio"]
    }).ToArray();
    return premi.Length == 0 ? new JsonObject { ["status"] = 0 } : new JsonObject { ["status"] = 1, ["premio"] = new JsonArray(premi) };
}

void Post(string percorso, Func<IFormCollection, JsonNode> risposta) => app.MapPost(percorso, async (HttpRequest r) =>
{
    var f = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    return Results.Text(risposta(f).ToJsonString(), "application/json");
});

Post("/dispatcher/GetDispatcher.php", f => data["dispatcher"][(string)f["id"] ?? ""] is JsonNode d
    ? new JsonArray(d.DeepClone())
    : new JsonObject { ["errore"] = "dispatcher sconosciuto" });
Post("/api/action/GetProdotto.php", GetProdotto);
Post("/api/action/GetProdottoTelleTo.php", GetProdotto);
Post("/api/action/GetProdotti.php", GetProdotti);
Post("/api/action/GetProdottiTelleTo.php", GetProdotti);
Post("/api/action/SalvaLettura.php", f => Conserva("letture", f));
Post("/api/action/SegnalaProdotto.php", f => Conserva("segnalazioni", f));
Post("/api/action/SendMail.php", f => Conserva("mail", f));
Post("/api/action/RegistraUtente.php", RegistraUtente);
Post("/api/action/GetUtente.php", GetUtente);
Post("/api/action/GetPremio.php", GetPremio);
app.MapGet("/ricevuti", () => { lock (ricevuti) return Results.Text(ricevuti.ToJsonString(), "application/json"); });

app.Run();

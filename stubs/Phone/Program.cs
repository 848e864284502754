namespace NordeRa.Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Piattaforma.Avvia(args.Length > 0 ? args[0] : "dati");
        }
    }
}

/*
 * Connects to a MongoDB server on the local machine and works with three typed collections:
 * customers, products and workforce. Each collection is filled with the sample data from the Get
 * methods only if it is empty. One record in each collection is then changed with a field update.
 * Filtered reads are printed, and finally every document in each collection is listed. The seeding
 * must come first, because the update filters look for names that exist only in the seed data.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Threading;


namespace Projekt_RNB_LanraLia
{
    /// <summary>
    /// Customer document. KupljeniProizvodi stores product names as plain strings, and nothing in
    /// the code ties them to product documents.
    /// </summary>
    public class Kupci
    {

        public Kupci()
        {

        }
        /// <summary>
        /// Left unset when the objects are built, so the driver assigns an ObjectId on insert and
        /// maps it to the document key.
        /// </summary>
        public ObjectId _id { get; set; }

        public string NazivFirme { get; set; }

        /// <summary>
        /// Declared as long because 11-digit values such as 12345678910 exceed int's maximum of
        /// 2147483647.
        /// </summary>
        public long Oib { get; set; }

        public string Ulica { get; set; }
        public int Kbr { get; set; }
        public int PostaId { get; set; }

        public string Mjesto { get; set; }
        public IEnumerable<string> KupljeniProizvodi { get; set; }

    }
    public class Proizvodi
    {

        public Proizvodi()
        {

        }
        public ObjectId _id { get; set; }

        public string NazivProizvoda { get; set; }

        public string Vrsta { get; set; }
        /// <summary>
        /// The element name in the stored document follows the property name exactly, including the
        /// lowercase first letter.
        /// </summary>
        public long sifraProizvoda { get; set; }

        public string JedinicaMjere { get; set; }
        public int KolicinaProizvoda { get; set; }
        /// <summary>
        /// Stored as a double, so the whole-number prices in the seed and update code are converted
        /// on assignment.
        /// </summary>
        public double CijenaProizvoda { get; set; }
    }
    public class RadnaSnaga
    {

        public RadnaSnaga()
        {

        }
        public ObjectId _id { get; set; }

        public string Ime { get; set; }
        public string Prezime { get; set; }
        /// <summary>
        /// Declared as long for the same reason as the customer Oib: values like 21542125487 do not
        /// fit in an int.
        /// </summary>
        public long Oib { get; set; }

        public string Zanimanje { get; set; }
        public double Placa { get; set; }

    }

    class Program
    {
        /// <summary>
        /// Builds the sample customers; Main writes them to the collection while it is empty.
        /// Two of them share the same street, house number and postal code.
        /// </summary>
        private static IEnumerable<Kupci> GetKupci()
        {
            List<Kupci> PopisKupaca = new List<Kupci>();

            Kupci Kokolo = new Kupci
            {
                NazivFirme = "Kokolo d.o.o",
                Oib = 12345678910,
                Ulica = "Bruna Bušića",
                Kbr = 12,
                PostaId = 21000,
                Mjesto = "Split",
                KupljeniProizvodi = new List<string>
                {
                    "Lubin",
                    "Orada",
                    "Mušule",
                   "Kamenica"

                }
            };
            PopisKupaca.Add(Kokolo);

            Kupci Koko = new Kupci
            {
                NazivFirme = "Koko d.o.o",
                Oib = 12345789642,
                Ulica = "Iva Vojnovica",
                Kbr = 23,
                PostaId = 20000,
                Mjesto = "Dubrovnik",
                KupljeniProizvodi = new List<string>
                {
                    "Lubin",
                    "Orada",
                    "Kamenica"
                }
            };
            PopisKupaca.Add(Koko);

            Kupci Ostreum = new Kupci
            {
                NazivFirme = "Ostreum j.d.o.o",
                Oib = 9321548793,
                Ulica = "Blaževo",
                Kbr = 14,
                PostaId = 20246,
                Mjesto = "Janjina",
                KupljeniProizvodi = new List<string>
                {
                    "Mušule",
                   "Kamenica"
                }
            };
            PopisKupaca.Add(Ostreum);

            // Main's first update searches for this firm name, renames the record to "ĐIDO d.o.o"
            // and replaces its Oib.
            Kupci Ribar = new Kupci
            {
                NazivFirme = "Dido d.o.o",
                Oib = 51254125485,
                Ulica = "Blaževo",
                Kbr = 14,
                PostaId = 20246,
                Mjesto = "Janjina",
                KupljeniProizvodi = new List<string>
                {
                    "Lubin",
                    "Orada",
                    "Mušule",
                    "Kamenica"
                }
            };
            PopisKupaca.Add(Ribar);


            return PopisKupaca;

        }


        /// <summary>
        /// Sample products with codes 1 to 4 in insertion order. Fish and Dagnje are measured in
        /// kg, while Kamenica is counted in pieces. Main later renames Dagnje to "Mušula" and sets
        /// its price to 12.
        /// </summary>
        private static IEnumerable<Proizvodi> GetProizvodi()
        {

            List<Proizvodi> Proizvodi = new List<Proizvodi>();

            Proizvodi Lubin = new Proizvodi
            {
                NazivProizvoda="Lubin",
                Vrsta="Riba",
                sifraProizvoda=1,
                JedinicaMjere="kg",
                KolicinaProizvoda=100,
                CijenaProizvoda=70,
            };
            Proizvodi.Add(Lubin);

            Proizvodi Orada = new Proizvodi
            {
                NazivProizvoda = "Orada",
                Vrsta = "Riba",
                sifraProizvoda = 2,
                JedinicaMjere = "kg",
                KolicinaProizvoda = 100,
                CijenaProizvoda = 75,
            };
            Proizvodi.Add(Orada);

            Proizvodi Dagnje = new Proizvodi
            {
                NazivProizvoda = "Dagnje",
                Vrsta = "Školjka",
                sifraProizvoda = 3,
                JedinicaMjere = "kg",
                KolicinaProizvoda = 10000,
                CijenaProizvoda = 10,
            };
            Proizvodi.Add(Dagnje);

            Proizvodi Kamenica = new Proizvodi
            {
                NazivProizvoda = "Kamenica",
                Vrsta = "Školjka",
                sifraProizvoda = 4,
                JedinicaMjere = "kom",
                KolicinaProizvoda = 10000,
                CijenaProizvoda = 5,
            };
            Proizvodi.Add(Kamenica);

            return Proizvodi;
        }

        /// <summary>
        /// Two sample workers. Main renames the one named "Ivica", and the read filter later
        /// matches "Ana".
        /// </summary>
        private static IEnumerable<RadnaSnaga> GetRadnaSnaga()
        {
            List<RadnaSnaga> Zaposlenici = new List<RadnaSnaga>();

            RadnaSnaga Zaposlenik_1 = new RadnaSnaga
            {
                Ime="Ivica",
                Prezime="Ivić",
                Oib= 3125451235,
                Zanimanje="Ribar",
                Placa=6000
            };
            Zaposlenici.Add(Zaposlenik_1);

            RadnaSnaga Zaposlenik_2 = new RadnaSnaga
            {
                Ime = "Ana",
                Prezime = "Anić",
                Oib = 21542125487,
                Zanimanje = "Ribarica",
                Placa = 5000
            };
            Zaposlenici.Add(Zaposlenik_2);

            return Zaposlenici;
        }

        static void Main(string[] args)
        {
            // The connection string is fixed to the default local port. The first real server
            // round trip is the document count below.
            var client = new MongoClient("mongodb://localhost:27017");
            var database = client.GetDatabase("RIBOGOJILIŠTE");


            // Collection names match the class names, and each typed collection deserializes
            // documents into its class.
            var Kupo = database.GetCollection<Kupci>("Kupci");
            var Proi = database.GetCollection<Proizvodi>("Proizvodi");
            var radSna=database.GetCollection<RadnaSnaga>("RadnaSnaga");

            // The estimated count reads collection metadata rather than scanning it. Seeding only
            // when the count is zero keeps reruns from inserting duplicates.
            if (Kupo.EstimatedDocumentCount() == 0)
                Kupo.InsertMany(GetKupci());
            if (Proi.EstimatedDocumentCount() == 0)
                Proi.InsertMany(GetProizvodi());
            if (radSna.EstimatedDocumentCount() == 0)
                radSna.InsertMany(GetRadnaSnaga());

            //UPDATE
            var Update_Kupci = Builders<Kupci>.Update
                .Set(x=>x.NazivFirme, "ĐIDO d.o.o")
                .Set(x => x.Oib, 12542157892);

            // The result holds the matched document as it was before the update, which is the
            // driver's default. On a rerun no firm is still named "Dido d.o.o", so no document
            // changes and the result is null.
            var stariKupac = Kupo.FindOneAndUpdate(x => x.NazivFirme == "Dido d.o.o", Update_Kupci);

            var Update_Proizvodi = Builders<Proizvodi>.Update
                .Set(x => x.NazivProizvoda, "Mušula")
                .Set(x => x.CijenaProizvoda, 12);

            // Only the first document named "Dagnje" is changed. After the first run the name is
            // "Mušula", so later runs match nothing.
            var stariProizvod = Proi.FindOneAndUpdate(x => x.NazivProizvoda == "Dagnje", Update_Proizvodi);

            var Update_Zaposlenik = Builders<RadnaSnaga>.Update
                .Set(x => x.Ime, "Luka")
                .Set(x => x.Prezime, "Banović");

            // The first name and surname are replaced together. On later runs no worker is named
            // "Ivica", so the result is null.
            var stariZaposlenik = radSna.FindOneAndUpdate(x => x.Ime == "Ivica", Update_Zaposlenik);

            //READ
            var Trazi_kupca = Kupo.Find(x => (x.NazivFirme == "Ostreum j.d.o.o")||(x.Mjesto== "Janjina")).ForEachAsync(x => Console.WriteLine("Pronašao sam:{0} {1} {2}"
            , x.NazivFirme, x.Oib, x.Mjesto));

            // Wait blocks until the cursor has been fully read, so this output is not mixed with
            // the next query's output. With fresh seed data, Ostreum matches both conditions and
            // the renamed ĐIDO record matches by Mjesto, giving two lines.
            Trazi_kupca.Wait();

            var Trazi_Proizvode = Proi.Find(x => (x.Vrsta == "Riba") || (x.NazivProizvoda == "Lubin")).ForEachAsync(x => Console.WriteLine("Pronašao sam:{0} {1} {2}"
            , x.sifraProizvoda, x.NazivProizvoda, x.CijenaProizvoda));

            // The Vrsta condition already covers Lubin, so this prints Lubin and Orada once each,
            // not Lubin twice.
            Trazi_Proizvode.Wait();

            var Trazi_Rad = radSna.Find(x => (x.Ime == "Ana") || (x.Zanimanje == "Ribarica")).ForEachAsync(x => Console.WriteLine("Pronašao sam:{0} {1} {2}"
            , x.Ime, x.Prezime, x.Zanimanje));

            // Ana matches both conditions but is a single document, so she is printed once.
            Trazi_Rad.Wait();

            //READ ALL
            Console.Write("POPIS SVIH KUPACA:\n");
            // An always-true filter returns every document. ToList loads them all into memory
            // before printing.
            var SveKupce = Kupo.Find(x => true).ToList();
            foreach (var kupci in SveKupce)
            {
                Console.WriteLine("Naziv firme:{0}\nOib:{1}\nMjesto:{2}",
                    kupci.NazivFirme, kupci.Oib, kupci.Mjesto);
            }

            // This pause only spaces out the listings and has no effect on the database.
            Thread.Sleep(1000);


            Console.Write("\nPOPIS SVIH PROIZVODA:\n");
            var SviProizvodi = Proi.Find(x => true).ToList();
            foreach (var proizvodi in SviProizvodi)
            {
                Console.WriteLine("Sifra proizvoda:{0}\nNaziv proizvoda:{1}\nCijena:{2}",
                    proizvodi.sifraProizvoda, proizvodi.NazivProizvoda, proizvodi.CijenaProizvoda);
            }

            Thread.Sleep(1000);

            Console.Write("\nPOPIS RADNE SNAGE:\n");
            var SviZaposlenici = radSna.Find(x => true).ToList();
            foreach (var radnici in SviZaposlenici)
            {
                Console.WriteLine("Ime:{0}\nPrezime:{1}\nPlaća:{2}",
                    radnici.Ime, radnici.Prezime, radnici.Placa);
            }
            Thread.Sleep(1000);
            // Keeps the console window open until Enter is pressed.
            Console.ReadLine();




        }
    }
}

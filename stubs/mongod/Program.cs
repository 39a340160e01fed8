// Stand-in for the MongoDB server, made for Projekt_RNB_LanraLia alone: it answers only what that
// program's MongoDB.Driver sends, and keeps each database's collections in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Mongod
{
    class Program
    {
        // "database.collection" -> its documents; every connection's thread locks it.
        private static readonly Dictionary<string, List<BsonDocument>> Zbirke = new Dictionary<string, List<BsonDocument>>();

        static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 27017);
            listener.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Posluzi(client)) { IsBackground = true }.Start();
            }
        }

        private static void Posluzi(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new BinaryReader(stream);
                var writer = new BinaryWriter(stream);
                try
                {
                    while (true)
                    {
                        // Header: length, request id, response to, opcode.
                        int length = reader.ReadInt32();
                        int requestId = reader.ReadInt32();
                        reader.ReadInt32();
                        int opCode = reader.ReadInt32();
                        var body = new BinaryReader(new MemoryStream(reader.ReadBytes(length - 16)));
                        body.ReadInt32();
                        if (opCode == 2004)
                        {
                            // OP_QUERY: collection name, skip and return count, then the command.
                            PreskociCString(body);
                            body.ReadInt64();
                            Odgovori(writer, requestId, 1, Izvrsi(Dokument(body), null));
                            continue;
                        }
                        // OP_MSG: a kind 0 section with the command, then kind 1 sections of documents.
                        BsonDocument cmd = null;
                        var documents = new List<BsonDocument>();
                        while (body.BaseStream.Position < body.BaseStream.Length)
                        {
                            if (body.ReadByte() == 0)
                            {
                                cmd = Dokument(body);
                                continue;
                            }
                            long end = body.BaseStream.Position + body.ReadInt32();
                            PreskociCString(body);
                            while (body.BaseStream.Position < end)
                            {
                                documents.Add(Dokument(body));
                            }
                        }
                        Odgovori(writer, requestId, 2013, Izvrsi(cmd, documents));
                    }
                }
                catch (IOException)
                {
                    // The client closed its connection.
                }
            }
        }

        private static void PreskociCString(BinaryReader reader)
        {
            while (reader.ReadByte() != 0)
            {
            }
        }

        private static BsonDocument Dokument(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            reader.BaseStream.Position -= 4;
            return BsonSerializer.Deserialize<BsonDocument>(reader.ReadBytes(length));
        }

        private static void Odgovori(BinaryWriter writer, int responseTo, int opCode, BsonDocument reply)
        {
            var doc = reply.ToBson();
            // OP_REPLY: flags, cursor id, starting from, number returned (1); OP_MSG: flags, section kind 0.
            var prefix = new byte[opCode == 1 ? 20 : 5];
            if (opCode == 1)
            {
                prefix[16] = 1;
            }
            writer.Write(16 + prefix.Length + doc.Length);
            writer.Write(0);
            writer.Write(responseTo);
            writer.Write(opCode);
            writer.Write(prefix);
            writer.Write(doc);
            writer.Flush();
        }

        private static bool Odgovara(BsonDocument doc, BsonDocument filter)
        {
            // Only top-level equality and $or are matched here. A real server also understands
            // query operators such as $gt and dotted field paths, which this filter would compare
            // as plain field names.
            return filter.All(e => e.Name == "$or"
                ? e.Value.AsBsonArray.Any(f => Odgovara(doc, f.AsBsonDocument))
                : doc.TryGetValue(e.Name, out var value) && value.Equals(e.Value));
        }

        private static BsonDocument Izvrsi(BsonDocument cmd, List<BsonDocument> documents)
        {
            string name = cmd.GetElement(0).Name;
            if (name == "isMaster" || name == "hello")
            {
                return new BsonDocument
                {
                    { "helloOk", true }, { "isWritablePrimary", true }, { "ismaster", true },
                    { "maxBsonObjectSize", 16777216 }, { "maxMessageSizeBytes", 48000000 },
                    { "maxWriteBatchSize", 100000 }, { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "ok", 1 }
                };
            }
            // Any other command, such as update, delete or aggregate, gets CommandNotFound here,
            // though a real server runs them.
            if (name != "count" && name != "insert" && name != "find" && name != "findAndModify")
            {
                return new BsonDocument
                {
                    { "ok", 0 }, { "errmsg", "no such command: '" + name + "'" }, { "code", 59 }, { "codeName", "CommandNotFound" }
                };
            }
            string ns = cmd["$db"].AsString + "." + cmd[0].AsString;
            lock (Zbirke)
            {
                if (!Zbirke.TryGetValue(ns, out var docs))
                {
                    Zbirke[ns] = docs = new List<BsonDocument>();
                }
                switch (name)
                {
                    case "count":
                        // The count ignores any query in the command and gives every document in
                        // the collection, unlike a real server, which counts only the matching
                        // ones.
                        return new BsonDocument { { "n", docs.Count }, { "ok", 1 } };
                    case "insert":
                        docs.AddRange(documents);
                        return new BsonDocument { { "n", documents.Count }, { "ok", 1 } };
                    case "find":
                        var found = new BsonArray(docs.Where(d => Odgovara(d, cmd["filter"].AsBsonDocument)));
                        return new BsonDocument
                        {
                            { "cursor", new BsonDocument { { "firstBatch", found }, { "id", 0L }, { "ns", ns } } }, { "ok", 1 }
                        };
                    default:
                        var doc = docs.FirstOrDefault(d => Odgovara(d, cmd["query"].AsBsonDocument));
                        var before = doc?.DeepClone();
                        // Only the $set part of the update is applied, and options such as upsert,
                        // new, sort or remove are ignored. A real server honours all of these.
                        doc?.Merge(cmd["update"]["$set"].AsBsonDocument, true);
                        return new BsonDocument
                        {
                            { "lastErrorObject", new BsonDocument { { "n", doc == null ? 0 : 1 }, { "updatedExisting", doc != null } } },
                            { "value", before ?? BsonNull.Value }, { "ok", 1 }
                        };
                }
            }
        }
    }
}

// Stand-in for the sync server (the back office) that 005's TransferWorker exchanges its jobs with: it
// keeps each entity's rows in order of date and hands a device the rows after its resume key, a
// batch at a time, or only the rows whose ids the device names; it takes the documents a device
// posts and answers with what it stored. As the licence server it refuses every licence request.
// It listens on 127.0.0.1 only, at the port its host picks.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Xml;

namespace Stubs
{
    public class SyncServer : IDisposable
    {
        class Row
        {
            public DateTime Date;
            public string Key;
            public XmlElement Content;
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, List<Row>> entities = new Dictionary<string, List<Row>>();
        readonly List<XmlElement> stored = new List<XmlElement>();
        // The kinds of 005's TransferKind that ask for a licence: activation, renewal, a licensed
        // device's check.
        static readonly string[] LicenceKinds = { "Kind0", "Kind3", "Kind4" };
        readonly string user;
        readonly string password;

        /// <summary>Serves http://127.0.0.1:port/sync/ to the one user it knows.</summary>
        public SyncServer(int port, string user, string password)
        {
            this.user = user;
            this.password = password;
            Endpoint = "http://127.0.0.1:" + port + "/sync/";
            listener.Prefixes.Add(Endpoint);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Endpoint { get; }

        /// <summary>Adds a row of the entity, as the back office would; key is its id or guid.</summary>
        public void Publish(string entity, DateTime date, string key, string rowXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(rowXml);
            lock (entities)
            {
                if (!entities.TryGetValue(entity, out List<Row> rows)) entities[entity] = rows = new List<Row>();
                int at = rows.FindIndex(r => r.Date > date);
                rows.Insert(at < 0 ? rows.Count : at, new Row { Date = date, Key = key, Content = document.DocumentElement });
            }
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// A licence request, or one with another user or password, is refused. A request without
        /// entities has its documents stored, listed back in its reply, and is answered with the
        /// names of the entities that hold rows (those it names, if it names any, and of those
        /// with ids, only if one of the ids is there); one with entities, with each entity's next
        /// batch.
        /// </summary>
        void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlElement asked = request.DocumentElement;
            if (Array.IndexOf(LicenceKinds, asked.GetAttribute("kind")) >= 0 || asked.GetAttribute("user") != user || asked.GetAttribute("password") != password)
            {
                context.Response.StatusCode = 403;
                return;
            }
            XmlDocument reply = new XmlDocument();
            XmlElement answer = (XmlElement)reply.AppendChild(reply.CreateElement("transfer"));
            int limit = int.Parse(asked.GetAttribute("limit"));
            Dictionary<string, List<string>> names = new Dictionary<string, List<string>>();
            foreach (XmlElement name in asked.SelectNodes("name"))
            {
                if (!names.ContainsKey(name.InnerText)) names[name.InnerText] = new List<string>();
                if (name.HasAttribute("id")) names[name.InnerText].Add(name.GetAttribute("id"));
            }
            lock (entities)
            {
                XmlNodeList documents = asked.SelectNodes("document/*");
                if (documents.Count > 0) answer.AppendChild(reply.CreateElement("reply"));
                foreach (XmlElement document in documents)
                {
                    stored.Add(document);
                    XmlElement copy = (XmlElement)answer["reply"].AppendChild(reply.CreateElement("stored"));
                    copy.SetAttribute("id", stored.Count.ToString());
                    copy.AppendChild(reply.ImportNode(document, true));
                }
                XmlNodeList keys = asked.SelectNodes("entity");
                if (keys.Count == 0)
                {
                    foreach (KeyValuePair<string, List<Row>> entity in entities)
                    {
                        if (names.Count > 0 && (!names.TryGetValue(entity.Key, out List<string> ids) || ids.Count > 0 && !entity.Value.Exists(r => ids.Contains(r.Key)))) continue;
                        XmlElement listed = (XmlElement)answer.AppendChild(reply.CreateElement("entity"));
                        listed.SetAttribute("name", entity.Key);
                    }
                }
                foreach (XmlElement key in keys) answer.AppendChild(Batch(reply, key, limit, names));
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            reply.Save(context.Response.OutputStream);
        }

        /// <summary>
        /// The rows whose ids the request names for the entity, all at once; else the rows after
        /// the one the key names, else those dated after the key's date; at most limit of them
        /// when limit is positive. An empty batch carries the newest row's date.
        /// </summary>
        XmlElement Batch(XmlDocument reply, XmlElement key, int limit, Dictionary<string, List<string>> names)
        {
            XmlElement batch = reply.CreateElement("entity");
            batch.SetAttribute("name", key.GetAttribute("name"));
            if (!entities.TryGetValue(key.GetAttribute("name"), out List<Row> rows)) return batch;
            int start = 0;
            if (names.TryGetValue(key.GetAttribute("name"), out List<string> ids) && ids.Count > 0)
            {
                rows = rows.FindAll(r => ids.Contains(r.Key));
                limit = 0;
            }
            else
            {
                DateTime date = DateTime.Parse(key.GetAttribute("date"), null, System.Globalization.DateTimeStyles.RoundtripKind);
                string last = key.GetAttribute("id") != "-1" ? key.GetAttribute("id") : key.GetAttribute("guid");
                start = rows.FindIndex(r => r.Date == date && r.Key == last) + 1;
                if (start == 0) start = rows.FindIndex(r => r.Date > date);
                if (start < 0) start = rows.Count;
            }
            int end = limit > 0 ? Math.Min(rows.Count, start + limit) : rows.Count;
            for (int i = start; i < end; i++) batch.AppendChild(reply.ImportNode(rows[i].Content, true));
            if (rows.Count > 0) batch.SetAttribute("date", rows[Math.Max(end, 1) - 1].Date.ToString("o"));
            batch.SetAttribute("more", end < rows.Count ? "true" : "false");
            return batch;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}

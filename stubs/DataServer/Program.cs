// Stand-in for the data server that GraphicPlugin's MainForm.GetDataSetXmlByQuery calls:
// GET /?dataset=..&table=..&script=<Base64 of the SQL> runs the SQL on PostgreSQL and answers with
// the DataSet's XML. Usage: DataServer.exe "<Npgsql connection string>" [port]
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Npgsql;

namespace DataServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: DataServer.exe \"<connection string>\" [port]");
                return 2;
            }
            string connectionString = args[0];
            int port = args.Length > 1 ? int.Parse(args[1]) : 5566;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("DataServer listening on http://localhost:" + port + "/");
            while (true)
            {
                var context = listener.GetContext();
                byte[] body = new byte[0];
                try
                {
                    body = Answer(connectionString, context.Request.RawUrl);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        // Each query value is URL-decoded as a web server decodes a query string: '+' is a space.
        private static byte[] Answer(string connectionString, string rawUrl)
        {
            string dataSetName = "DataSet", tableName = "Table", script = "";
            int q = rawUrl.IndexOf('?');
            foreach (string pair in (q < 0 ? "" : rawUrl.Substring(q + 1)).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string name = pair.Substring(0, eq), value = WebUtility.UrlDecode(pair.Substring(eq + 1));
                if (name == "dataset") dataSetName = value;
                else if (name == "table") tableName = value;
                else if (name == "script") script = Encoding.ASCII.GetString(Convert.FromBase64String(value));
            }

            var dataSet = new DataSet(dataSetName);
            using (var connection = new NpgsqlConnection(connectionString))
            using (var adapter = new NpgsqlDataAdapter(script, connection))
                adapter.Fill(dataSet, tableName);
            foreach (DataTable table in dataSet.Tables)
                foreach (DataColumn column in table.Columns)
                    if (column.DataType == typeof(DateTime))
                        column.DateTimeMode = DataSetDateTime.Unspecified;

            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
            return stream.ToArray();
        }
    }
}

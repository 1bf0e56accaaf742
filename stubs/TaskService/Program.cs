// Stand-in for the data-loading task service GraphPlugin's client connects to; it loads nothing.
// It queues the tasks named on its command line and on the lines of its standard input, runs them
// one at a time for a set number of seconds each, and sends every authorized client the task list
// whenever it changes; a task's error flag is always false, since a task that loads nothing can't
// fail. A message is 8 ASCII digits giving the payload's length, then the payload:
// the Base64 of UTF-8 XML.
// Usage: TaskService.exe [--port 10400] [--seconds 5] [task ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TaskService
{
    internal class TaskItem
    {
        public string Name, Unic, SetDate, StartDate = "", EndDate = "", ResultWork = "";
        public int Status;
    }

    internal static class Program
    {
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        private static readonly object Sync = new object();
        private static readonly List<TaskItem> Tasks = new List<TaskItem>();
        private static readonly List<NetworkStream> Clients = new List<NetworkStream>();

        private static void Main(string[] args)
        {
            int port = 10400, seconds = 5;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--seconds") seconds = int.Parse(args[++i]);
                else AddTask(args[i]);
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("TaskService listening on localhost:" + port);
            new Thread(() => { while (true) { var client = listener.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
            new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) if (line.Trim().Length > 0) AddTask(line.Trim()); }) { IsBackground = true }.Start();

            while (true)
            {
                TaskItem task;
                lock (Sync)
                    task = Tasks.FirstOrDefault(t => t.Status == 0);
                if (task == null)
                {
                    Thread.Sleep(200);
                    continue;
                }
                Update(task, t => { t.Status = 1; t.StartDate = DateTime.Now.ToString(DateFormat); });
                Thread.Sleep(seconds * 1000);
                Update(task, t => { t.Status = 2; t.EndDate = DateTime.Now.ToString(DateFormat); t.ResultWork = "Задача \"" + t.Name + "\" выполнена"; });
            }
        }

        private static void AddTask(string name)
        {
            Update(new TaskItem { Name = name, Unic = Guid.NewGuid().ToString("N"), SetDate = DateTime.Now.ToString(DateFormat) }, t => Tasks.Add(t));
        }

        private static void Update(TaskItem task, Action<TaskItem> change)
        {
            lock (Sync)
            {
                change(task);
                Console.WriteLine("{0}: {1}", task.Name, task.Status == 0 ? "waiting" : task.Status == 1 ? "running" : "finished");
                foreach (var client in Clients.ToList())
                    Send(client);
            }
        }

        private static void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            try
            {
                while (true)
                {
                    var message = XElement.Parse(Read(stream));
                    if ((string)message.Element("command") == "authorize" && (string)message.Element("params") == "infoTask")
                        lock (Sync)
                        {
                            Clients.Add(stream);
                            Send(stream);
                        }
                }
            }
            catch (Exception)
            {
                lock (Sync)
                    Clients.Remove(stream);
                client.Close();
            }
        }

        /// <summary>Sends the whole task list; a client that can't be written to is dropped.</summary>
        private static void Send(NetworkStream stream)
        {
            var message = new XElement("data", new XElement("command", "tasks"), new XElement("params",
                Tasks.Select(t => new XElement("task", new XElement("name", t.Name), new XElement("unic", t.Unic),
                    new XElement("status", t.Status), new XElement("setDate", t.SetDate), new XElement("startDate", t.StartDate),
                    new XElement("endDate", t.EndDate), new XElement("resultWork", t.ResultWork), new XElement("error", false)))));
            var payload = Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(message.ToString(SaveOptions.DisableFormatting))));
            var header = Encoding.ASCII.GetBytes(payload.Length.ToString("D8"));
            try
            {
                stream.Write(header, 0, header.Length);
                stream.Write(payload, 0, payload.Length);
            }
            catch (Exception)
            {
                Clients.Remove(stream);
            }
        }

        private static string Read(Stream stream)
        {
            int length = int.Parse(Encoding.ASCII.GetString(ReadExactly(stream, 8)));
            return Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.ASCII.GetString(ReadExactly(stream, length))));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            for (int read = 0, r; read < count; read += r)
                if ((r = stream.Read(data, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return data;
        }
    }
}

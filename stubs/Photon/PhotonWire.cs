// Stand-in for Photon's client transport (ExitGames.Client.Photon peer): one TCP connection to the
// stand-in server (stubs/PhotonServer) carrying one JSON object per line. A background thread reads
// lines into a queue that the PUN client (on each frame) and ChatClient.Service empty; while a
// request (connect, lobby, join, leave) awaits its answer they wait for it, up to a second, so
// that frames running faster than the clock still get answers in order. Markers
// "#fail" (no connection), "#closed" (server closed it) and "#error" (read failed) end the queue.
// Values keep their types on the wire as [type, value] pairs: i int, f float, d double, l long,
// b bool, s string, v Vector3, q Quaternion, n null; enums go as ints.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    internal sealed class Wire
    {
        readonly ConcurrentQueue<string> inbox = new ConcurrentQueue<string>();
        readonly object gate = new object();
        TcpClient tcp;
        StreamWriter writer;
        volatile bool closed;

        /// <summary>Why the connection could not be made, or null.</summary>
        public string Error { get; private set; }

        public static Wire Open(string address)
        {
            var w = new Wire();
            try
            {
                string host = address;
                int port = 5055;
                int colon = address.LastIndexOf(':');
                if (colon > 0) { host = address.Substring(0, colon); port = int.Parse(address.Substring(colon + 1)); }
                w.tcp = new TcpClient { NoDelay = true };
                if (!w.tcp.ConnectAsync(host, port).Wait(3000)) throw new TimeoutException("connect timed out");
                NetworkStream s = w.tcp.GetStream();
                w.writer = new StreamWriter(s, new UTF8Encoding(false)) { AutoFlush = true };
                new Thread(() => w.Read(s)) { IsBackground = true, Name = "photon wire" }.Start();
            }
            catch (Exception e)
            {
                w.Error = (e.InnerException ?? e).Message;
                w.closed = true;
                w.Put("#fail");
            }
            return w;
        }

        void Read(NetworkStream s)
        {
            string end = "#closed";
            try
            {
                var r = new StreamReader(s, Encoding.UTF8);
                string line;
                while ((line = r.ReadLine()) != null) Put(line);
            }
            catch (Exception) { end = "#error"; }
            if (!closed) { closed = true; Put(end); }
        }

        void Put(string line)
        {
            lock (gate) { inbox.Enqueue(line); Monitor.PulseAll(gate); }
        }

        public bool TryReceive(out string line) { return inbox.TryDequeue(out line); }

        /// <summary>Blocks until a line is queued or the time is up.</summary>
        public bool WaitForLine(int milliseconds)
        {
            lock (gate)
            {
                if (inbox.IsEmpty) Monitor.Wait(gate, milliseconds);
                return !inbox.IsEmpty;
            }
        }

        public void Send(JsonObject message)
        {
            if (closed) return;
            try { writer.WriteLine(message.ToJsonString()); }
            catch (Exception) { }   // the reader thread reports the broken connection
        }

        public void Close()
        {
            if (!closed) { closed = true; Put("#closed"); }
            try { tcp?.Close(); } catch (Exception) { }
        }
    }

    internal static class Codec
    {
        public static JsonNode Encode(object v)
        {
            switch (v)
            {
                case null: return new JsonArray("n");
                case int i: return new JsonArray("i", i);
                case float f: return new JsonArray("f", f);
                case double d: return new JsonArray("d", d);
                case long l: return new JsonArray("l", l);
                case bool b: return new JsonArray("b", b);
                case string s: return new JsonArray("s", s);
                case Vector3 p: return new JsonArray("v", p.x, p.y, p.z);
                case Quaternion q: return new JsonArray("q", q.x, q.y, q.z, q.w);
                case Enum e: return new JsonArray("i", Convert.ToInt32(e));
            }
            throw new ArgumentException("Photon stand-in cannot send a value of type " + v.GetType());
        }

        public static object Decode(JsonNode n)
        {
            var a = n as JsonArray;
            if (a == null) return null;
            switch ((string)a[0])
            {
                case "i": return (int)a[1];
                case "f": return (float)a[1];
                case "d": return (double)a[1];
                case "l": return (long)a[1];
                case "b": return (bool)a[1];
                case "s": return (string)a[1];
                case "v": return new Vector3((float)a[1], (float)a[2], (float)a[3]);
                case "q": return new Quaternion((float)a[1], (float)a[2], (float)a[3], (float)a[4]);
            }
            return null;
        }

        public static JsonObject EncodeProps(Hashtable h)
        {
            var o = new JsonObject();
            if (h != null) foreach (var kv in h) o[kv.Key.ToString()] = Encode(kv.Value);
            return o;
        }

        public static Hashtable DecodeProps(JsonNode n)
        {
            var h = new Hashtable();
            if (n is JsonObject o) foreach (var kv in o) h[kv.Key] = Decode(kv.Value);
            return h;
        }
    }
}

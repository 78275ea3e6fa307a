// Stand-in for the game server: HTTP listener on 127.0.0.1, the reply envelope and the data server (master db, CSV lists, blank PNG, silent WAV).
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LitJson;

namespace GameServer;

/// <summary>
/// The game's server and data server on one loopback port. API: POST &lt;root&gt;/&lt;endpoint&gt; with the
/// request object as JSON; data: GET &lt;root&gt;/data/... (master db, load_image.csv, load_sound.csv, *.png, *.wav).
/// </summary>
public partial class Server
{
    /// <summary>Folder of the data server under the root (domain/get's dataFolder).</summary>
    public const string DataFolder = "data";

    private HttpListener _listener;
    private Store _db;
    private Store _master;
    private byte[] _masterBytes;
    private byte[] _imageCsv;
    private byte[] _soundCsv;
    private Dictionary<string, Func<Req, object>> _api;
    private readonly Dictionary<(int, int), byte[]> _pngs = new();
    private readonly Dictionary<int, (int, int)> _objectFrames = new();
    private readonly object _lock = new();

    /// <summary>The port listened on (the free one picked when Start was given 0).</summary>
    public int Port { get; private set; }
    public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
    public string DataDir { get; private set; }
    /// <summary>common.dataCacheVersion of every reply: CRC-32 of the served amz1504.db.</summary>
    public int DataVersion { get; private set; }
    /// <summary>Current Unix time in seconds (boosts, takeover expiry); tests may replace it.</summary>
    public Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    /// <summary>Write one line per request to the console.</summary>
    public bool Log;

    /// <summary>Builds the master db, opens the state file under dataDir and listens; returns when listening.</summary>
    public void Start(int port, string dataDir)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        string dbFile = Path.Combine(DataDir, "amz1504.db");
        Store.BuildMaster(Store.FindMasterSql(), dbFile);
        _masterBytes = File.ReadAllBytes(dbFile);
        DataVersion = unchecked((int)Crc32(_masterBytes, 0, _masterBytes.Length));
        _master = new Store(dbFile);
        _db = new Store(Path.Combine(DataDir, "server.db"));
        _db.CreateStateSchema();
        _api = Handlers();
        if (_master.HasTable("lm_object_image_slice"))
            foreach (var row in _master.Rows("SELECT image_id, width, height FROM lm_object_image_slice"))
                _objectFrames[Convert.ToInt32(row["image_id"])] = (Convert.ToInt32(row["width"]), Convert.ToInt32(row["height"]));
        _imageCsv = Encoding.UTF8.GetBytes(ImageCsv());
        _soundCsv = Encoding.UTF8.GetBytes(SoundCsv());

        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try
            {
                listener.Start();
                _listener = listener;
                Port = p;
                break;
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                listener.Close();
            }
        }
        Task.Run(Loop);
    }

    public void Stop()
    {
        lock (_lock)
        {
            _listener?.Close();
            _listener = null;
            _db?.Dispose();
            _master?.Dispose();
            _db = _master = null;
        }
    }

    private static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    private async Task Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        int status = 200;
        byte[] body;
        string type = "application/json";
        string path = string.Join("/", ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
        try
        {
            if (ctx.Request.HttpMethod == "POST")
            {
                string text;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
                string name = _api.Keys.FirstOrDefault(k => path == k || path.EndsWith("/" + k));
                if (name == null) { status = 404; body = Array.Empty<byte>(); }
                else body = Encoding.UTF8.GetBytes(CallApi(name, ctx.Request.Headers["X-AMZ1504-USER-ID"], text));
            }
            else
            {
                body = DataFile(path, out type);
                if (body == null) { status = 404; body = Array.Empty<byte>(); }
            }
        }
        catch (Exception e)
        {
            status = 500;
            body = Encoding.UTF8.GetBytes(e.Message);
        }
        if (Log) Console.WriteLine(ctx.Request.HttpMethod + " /" + path + " -> " + status);
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    /// <summary>A request the server cannot honour: answered with resCode/errorId, not a crash.</summary>
    private sealed class Refusal : Exception
    {
        public readonly int ResCode, ErrorId;
        public Refusal(string message, int resCode = RES_ERROR, int errorId = ERROR_SERVER) : base(message)
        {
            ResCode = resCode;
            ErrorId = errorId;
        }
    }

    // resCode values the client maps (HttpRequest): 0 OK, 1 ERROR (errorId taken verbatim), 8 ERROR_AUTH.
    private const int RES_OK = 0, RES_ERROR = 1, RES_ERROR_AUTH = 8;
    // errorId values: 1 SERVER_ERROR, 11 ERROR_AUTH.
    private const int ERROR_SERVER = 1, ERROR_AUTH = 11;

    /// <summary>Runs one endpoint and wraps its ret in {"common":{...},"ret":{...}}.</summary>
    public string CallApi(string name, string userIdHeader, string body)
    {
        int resCode = RES_OK, errorId = 0;
        string msg = string.Empty;
        object ret;
        lock (_lock)
        {
            try
            {
                JsonData json = new JsonData();
                try { if (!string.IsNullOrWhiteSpace(body)) json = JsonMapper.ToObject(body); }
                catch (Exception) { throw new Refusal("malformed request body"); }
                int userId = int.TryParse(userIdHeader, out int id) ? id : -1;
                ret = _db.Tx(() => _api[name](new Req(userId, json)));
            }
            catch (Refusal r)
            {
                resCode = r.ResCode;
                errorId = r.ErrorId;
                msg = r.Message;
                ret = new Dictionary<string, object>();
            }
        }
        var common = J("resCode", resCode, "errorId", errorId, "errorMsg", msg, "mainteMsg", "", "binVersionMsg", "",
            "dataCacheVersion", DataVersion);
        return JsonMapper.ToJson(J("common", common, "ret", ret));
    }

    /// <summary>Request body fields, read leniently (numbers may come as strings).</summary>
    private sealed class Req
    {
        public readonly int UserId;
        private readonly JsonData _json;
        public Req(int userId, JsonData json) { UserId = userId; _json = json; }

        public string Str(string key)
        {
            if (!_json.IsObject || !((System.Collections.IDictionary)_json).Contains(key) || _json[key] == null) return string.Empty;
            return _json[key].ToString();
        }
        public long Long(string key) { return long.TryParse(Str(key), out long v) ? v : 0; }
        public int Int(string key) { return (int)Long(key); }
    }

    private static Dictionary<string, object> J(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }

    // ---------------------------------------------------------------- data server

    private byte[] DataFile(string path, out string type)
    {
        type = "application/octet-stream";
        if (path.EndsWith("db/amz1504.db")) return _masterBytes;
        if (!path.StartsWith(DataFolder + "/")) return null;
        string rel = path.Substring(DataFolder.Length + 1);
        type = "text/csv";
        if (rel == "load_image.csv") return _imageCsv;
        if (rel == "load_sound.csv") return _soundCsv;
        type = "image/png";
        if (rel.EndsWith(".png")) return Png(ImageSize(rel));
        type = "audio/wav";
        if (rel.EndsWith(".wav")) return SilentWav;
        return null;
    }

    /// <summary>Size of a blank image: the callers slice some sheets into cells and need at least one whole cell.</summary>
    private (int, int) ImageSize(string rel)
    {
        if (rel.Contains("slice_window")) return (48, 48);     // 9-slice, 16x16 cells
        if (rel.Contains("9pachi_Button")) return (54, 96);    // 9-slice, 18x32 cells
        if (rel.Contains("ui_tensen")) return (360, 8);        // lines cut 360x8 and 180x8
        if (rel.Contains("ui_arc")) return (450, 152);         // drawn with a 450x152 rect
        if (rel.StartsWith("common/banner/")) return (640, 100); // banners, tapped to open their url
        if (rel.StartsWith("load_image/unit/")) return (144, 96); // car sheets, 72x96 frames
        if (rel.StartsWith("load_image/object/") && int.TryParse(Path.GetFileName(rel).Split('_')[0], out int image)
            && _objectFrames.TryGetValue(image, out var frame))
            return (frame.Item1 * 4, frame.Item2);             // enemy sheets: 4 frames of the sliced size
        return (1, 1);
    }

    /// <summary>A fully transparent RGBA PNG of the given size.</summary>
    private byte[] Png((int w, int h) size)
    {
        lock (_pngs)
        {
            if (_pngs.TryGetValue(size, out byte[] cached)) return cached;
            var raw = new byte[(size.w * 4 + 1) * size.h];   // each row: filter byte 0 + zero pixels
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            BE(ihdr, 0, size.w);
            BE(ihdr, 4, size.h);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // colour type RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return _pngs[size] = png.ToArray();
        }
    }

    private static void Chunk(Stream s, string name, byte[] data)
    {
        var buf = new byte[data.Length + 12];
        BE(buf, 0, data.Length);
        Encoding.ASCII.GetBytes(name, 0, 4, buf, 4);
        data.CopyTo(buf, 8);
        BE(buf, 8 + data.Length, (int)Crc32(buf, 4, data.Length + 4));
        s.Write(buf, 0, buf.Length);
    }

    private static void BE(byte[] b, int at, int v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }

    private static uint Crc32(byte[] data, int offset, int count)
    {
        uint crc = 0xFFFFFFFF;
        for (int i = offset; i < offset + count; i++)
        {
            crc ^= data[i];
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }

    /// <summary>0.1 s of silence: RIFF/WAVE, PCM, 16-bit mono, 22050 Hz.</summary>
    private static readonly byte[] SilentWav = MakeWav(22050, 2205);

    private static byte[] MakeWav(int rate, int samples)
    {
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVE"));
        w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2); w.Write(new byte[samples * 2]);
        w.Flush();
        return m.ToArray();
    }

    /// <summary>
    /// load_image.csv: "folder\file.png,version" lines (CRLF) for the art the scenes look up by saved key,
    /// derived from the master data (levels, cars, weapons, enemies).
    /// </summary>
    private string ImageCsv()
    {
        var files = new List<string>();
        foreach (var lv in _master.Rows("SELECT game_lv_id FROM lm_game_lv_data ORDER BY game_lv_id"))
        {
            int id = Convert.ToInt32(lv["game_lv_id"]);
            files.Add($"bg\\bg{id:D3}.png");
            files.Add($"bg\\bg{id + 100:D3}.png");
            files.Add($"main_ui_game_lv\\level{id:D2}.png");
        }
        files.Add("main_ui_game_lv\\level00.png");
        foreach (string f in new[] { "wave_wipe", "result_bg" }) files.Add($"bg_eff\\{f}.png");
        foreach (string f in new[] { "ui_back", "time_gauge", "pull", "pull_weapon_icon", "pull_weapon_frame",
            "pull_weapon_gauge", "pull_target_icon", "pull_target_gauge", "pull_target_mark", "choice_00", "choice_02",
            "choice_10", "choice_14", "choice_25", "wave_window", "lockon_target", "wall", "player_site", "hand" })
            files.Add($"battle_ui_info\\{f}.png");
        foreach (int d in new[] { 0, 1, 2, 3, 4, 5, 100, 101, 102, 103 }) files.Add($"drop\\{d:D3}.png");
        foreach (string f in new[] { "coin00", "krkr00", "hahen00", "bomb00", "kemu00", "kemu01", "fire00", "cartridge00",
            "mzlflash00", "thunder00", "flash00", "slash00", "yaji00" })
            files.Add($"texture\\{f}.png");
        for (int i = 1; i <= 8; i++) files.Add($"menu\\menu{i:D2}.png");
        foreach (var car in _master.Rows("SELECT DISTINCT car_id FROM lm_car_data ORDER BY car_id"))
        {
            int id = Convert.ToInt32(car["car_id"]);
            files.Add($"unit\\{id:D7}_0.png");
            files.Add($"unit\\{id:D7}_1.png");
            files.Add($"unit_large\\{id:D7}_0.png");
            files.Add($"unit_large\\{id:D7}_1.png");
            files.Add($"unit_barrel\\barrel{id:D7}.png");
        }
        foreach (var wp in _master.Rows("SELECT DISTINCT weapon_id FROM lm_weapon ORDER BY weapon_id"))
            files.Add($"weapon\\weapon{Convert.ToInt32(wp["weapon_id"]):D6}.png");
        foreach (var obj in _master.Rows("SELECT id FROM lm_object_status ORDER BY id"))
        {
            long id = Convert.ToInt64(obj["id"]);
            long image = id % 10000;
            if (image / 1000 == 0) files.Add($"object\\{image:D5}_0.png");
            files.Add($"object\\{image:D5}_1.png");
            files.Add($"object\\{image:D5}_2.png");
            long dead = id / 100 % 10;
            for (int j = 0; j < 3; j++) files.Add($"object_dead\\dead{dead}_{j:D2}.png");
        }
        return string.Concat(files.Distinct().Select(f => f + ",1\r\n"));
    }

    /// <summary>load_sound.csv: "se\dir\NNN.wav,version" lines (CRLF) for the sound effects the scenes load.</summary>
    private string SoundCsv()
    {
        var files = new List<string> { "ui\\001", "ui\\002", "ui\\003", "effect\\001", "effect\\002", "effect\\003",
            "object_dead\\000", "object_bomb\\000" };
        foreach (var wp in _master.Rows("SELECT DISTINCT type, attribute FROM lm_weapon"))
        {
            files.Add($"weapon\\{Convert.ToInt32(wp["type"]):D3}");
            files.Add($"hit\\{Convert.ToInt32(wp["attribute"]):D3}");
        }
        return string.Concat(files.Distinct().Select(f => "se\\" + f + ".wav,1\r\n"));
    }
}

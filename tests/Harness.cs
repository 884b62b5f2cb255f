using System.Diagnostics;
using System.Net.Http.Json;
using System.Text;
using com.dallato.app.Model;
using Dallato.Server;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dallato.Tests;

/// <summary>The server replacement, in-process on a free loopback port; what it prints is kept.</summary>
public sealed class Server : IDisposable
{
    static readonly Lazy<Server> shared = new(() => new Server());
    public static Server Shared => shared.Value;

    readonly WebApplication app;
    readonly Lines printed = new();
    public string Root { get; }
    public string Api => Root + "api/";
    public HttpClient Http { get; } = new();

    Server()
    {
        Console.SetOut(printed);
        app = Backend.Create(new[] { "--urls", "http://127.0.0.1:0" });
        app.StartAsync().Wait();
        Root = app.Urls.First() + "/";
    }

    /// <summary>The nth check code printed for the phone, waiting a while for it.</summary>
    public string CheckCode(long phone, int nth = 1)
    {
        for (var i = 0; ; i++)
        {
            var line = printed.All().Where(l => l.StartsWith($"checkcode {phone} ")).Skip(nth - 1).FirstOrDefault();
            if (line != null || i == 50)
                return line?.Split(' ')[2];
            Thread.Sleep(100);
        }
    }

    public async Task<JObject> Get(string path, string token = null) => await Send(HttpMethod.Get, path, null, token);

    public async Task<JObject> Post(string path, object body, string token = null) => await Send(HttpMethod.Post, path, body, token);

    async Task<JObject> Send(HttpMethod method, string path, object body, string token)
    {
        var request = new HttpRequestMessage(method, Api + path);
        if (body != null)
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        if (token != null)
            request.Headers.Add(AccessTokenData.Key_Header_Token, token);
        return JObject.Parse(await (await Http.SendAsync(request)).Content.ReadAsStringAsync());
    }

    /// <summary>A registered user with a complete profile; returns the token.</summary>
    public async Task<string> Account(long phone, string name, string password = "secret")
    {
        await Get($"user/checkcode/{phone}");
        var token = (string)(await Post("user/registe", new { phone_num = phone, checkCode = CheckCode(phone), password }))["data"]["Token"];
        await Post("user/intro/update", new { name, sex = 1, icon_id = Backend.SampleIconId }, token);
        return token;
    }

    public async Task<string> Token(long phone, string password = "secret") =>
        (string)(await Post("user/login", new { PhoneNum = phone, PasswordMd5 = Backend.Md5(password) }))["data"]["Token"];

    /// <summary>A project the user creates, with the user as admin in group 1; returns its id.</summary>
    public async Task<long> Project(string token, string name) =>
        (long)(await Post("project/create", new { project = new { name, icon_id = Backend.SampleIconId }, projectMember = new { name = "管理员", job_ids = "1", job_custom_titles = "导演" } }, token))["data"];

    /// <summary>The user applies to the project and its admin lets them in; returns the member id.</summary>
    public async Task<long> Join(string adminToken, string token, long projectId, string name)
    {
        var request = (long)(await Post("project/create/joinrequest", new { projectId, userName = name }, token))["data"];
        return (long)(await Post("project/join/allow", new { join_request_id = request, personName = name, job_ids = "5", job_titles = "摄影" }, adminToken))["data"];
    }

    public List<T> State<T>(string table) => Backend.State(table).Cast<T>().ToList();

    public void Dispose() => app.StopAsync().Wait();

    class Lines : StringWriter
    {
        public string[] All() { lock (this) return ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray(); }
        public override void Write(char value) { lock (this) base.Write(value); }
        public override void Write(string value) { lock (this) base.Write(value); }
        public override void WriteLine(string value) { lock (this) base.WriteLine(value); }
    }
}

/// <summary>The app started through its head on the phone stand-in, driven by the lines a user types.</summary>
public sealed class PhoneApp : IDisposable
{
    static readonly string Root = FindRoot();
    readonly Process process;
    readonly List<string> output = new();
    int cursor;
    public string DataDir { get; }

    public PhoneApp(string dataDir = null, string wechat = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "dallato-" + Guid.NewGuid().ToString("N"));
        var config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8
        };
        foreach (var arg in new[] { Path.Combine(Root, "001_comdallatoapp/host/bin", config, "net10.0/dallato.dll"),
            "--api", Server.Shared.Root, "--html", Server.Shared.Root + "html/", "--data", DataDir }.Concat(wechat == null ? new string[0] : new[] { "--wechat", wechat }))
            start.ArgumentList.Add(arg);
        process = Process.Start(start);
        process.StandardInput.AutoFlush = true;
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) { output.Add(e.Data); Monitor.PulseAll(output); } };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add("stderr: " + e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Dallato.sln")))
            dir = dir.Parent;
        return dir.FullName;
    }

    public PhoneApp Send(string line)
    {
        process.StandardInput.WriteLine(line);
        return this;
    }

    /// <summary>Waits for the next line after the last one expected that contains text.</summary>
    public string Expect(string text, int seconds = 20)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        lock (output)
        {
            while (true)
            {
                for (var i = cursor; i < output.Count; i++)
                    if (output[i].Contains(text))
                    {
                        cursor = i + 1;
                        return output[i];
                    }
                var left = until - DateTime.Now;
                if (left <= TimeSpan.Zero)
                    throw new Xunit.Sdk.XunitException($"no line with \"{text}\" after line {cursor} of:\n" + string.Join("\n", output));
                Monitor.Wait(output, left);
            }
        }
    }

    /// <summary>The id of the message with this title in a line the feed was given.</summary>
    public static long MessageId(string line, string title) =>
        long.Parse(System.Text.RegularExpressions.Regex.Match(line, "\\{\"id\":(\\d+),\"sync_log_id\":[^{]*?\"title\":\"" + title + "\"").Groups[1].Value);

    /// <summary>True if a line with text comes within the time.</summary>
    public bool Sees(string text, int seconds = 3)
    {
        try { Expect(text, seconds); return true; }
        catch (Xunit.Sdk.XunitException) { return false; }
    }

    /// <summary>The app lets one page move a second: wait it out, with room for a loaded machine.</summary>
    public PhoneApp Pause()
    {
        Thread.Sleep(1400);
        return this;
    }

    public void Dispose()
    {
        try { process.StandardInput.Close(); process.WaitForExit(3000); } catch { }
        if (!process.HasExited)
            process.Kill(true);
    }
}

public static class Photo
{
    /// <summary>An image file the camera or photo library can answer with, and its data URI as a crop sends it.</summary>
    public static (string Path, string DataUri) Make()
    {
        var path = Path.Combine(Path.GetTempPath(), "dallato-photo-" + Guid.NewGuid().ToString("N") + ".png");
        var qr = new QRCoder.PngByteQRCode(new QRCoder.QRCodeGenerator().CreateQrCode("photo", QRCoder.QRCodeGenerator.ECCLevel.L)).GetGraphic(4);
        File.WriteAllBytes(path, qr);
        return (path, "data:image/jpeg;base64," + Convert.ToBase64String(qr));
    }
}

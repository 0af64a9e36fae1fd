// Stand-in for the app and engine around the table, and for the arcade server (Server, below).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DorlaRia.App.Arcade;
using DorlaRia.Http;
using QFramework;
using UnityEngine;

public static class Flip7Host
{
    private static GameObject[] scene={};
    // Loads the table's scene, signs the user in and takes the room; the server answers request N
    // with rooms[N], the last one after that.
    public static GameObject Load(uint userId,params string[] rooms)
    {
        foreach(var o in scene)GameObject.Destroy(o);
        scene=new[]{new GameObject("Notice"),new GameObject("Flip7Canvas")};
        var app=new App();var http=app.GetModel<HttpModel>();http.UserId=userId;http.Client=new HttpClient(new Server(rooms)){BaseAddress=new Uri("http://localhost/")};
        app.SendCommand(new ArcadeCommand("room"));return scene[1];
    }
    private sealed class App : IController { }
    private sealed class Server(string[] rooms) : HttpMessageHandler
    {
        private int n;
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,CancellationToken token)
        {
            Console.WriteLine($"server: {request.RequestUri.AbsolutePath} {await request.Content.ReadAsStringAsync(token)}");
            return new HttpResponseMessage{Content=new StringContent(rooms[Math.Min(n++,rooms.Length-1)])};
        }
    }
}

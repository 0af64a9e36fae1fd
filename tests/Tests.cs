/*
 * Drives the Flip7 table through the stub scene. Each test loads a room JSON, edits its game part,
 * builds the canvas, and then checks texts, visibility, button state and the commands written to
 * the console. Console output goes into a StringWriter, so every command the UI sends appears in
 * Sent with its "server: " prefix removed. The stub Transform.Find creates missing children, so
 * Find never returns null here.
 */
#:package xunit.v3@3.2.2
#:project ../src/Flip7.csproj
#nullable disable
using DorlaRia.App.Arcade;
using DorlaRia.Games.Flip7;
using Newtonsoft.Json.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Flip7Tests : IController
{
    /// <summary>
    /// Move is the prefix every expected move command starts with, with revision 7 fixed; each test
    /// appends the move name and target.
    /// </summary>
    const string P="Players/Player",Move="/arcade/move {\"revision\":7,\"move\":";
    readonly StringWriter server=new();GameObject canvas;
    // As the start does, but with Mount twice; keeps what is sent after.
    void Load(Action<JToken> change)
    {
        // room.json is read relative to the test entry point's directory. change edits the game
        // token in place before the room is serialised again, and SetOut runs before the host
        // loads so its output is captured.
        var room=JObject.Parse(File.ReadAllText(AppContext.GetData("EntryPointFileDirectoryPath")+"/../stubs/room.json"));change(room["game"]);Console.SetOut(server);
        // Clearing last leaves Sent holding only what the test's own clicks send.
        canvas=Flip7Host.Load(1,room.ToString());Flip7GameController.Mount();Flip7GameController.Mount();canvas.SendMessage("Start");canvas.SendMessage("Update");server.GetStringBuilder().Clear();
    }
    /// <summary>
    /// Paths starting with Dialog are looked up under the root object named Notice, and all others
    /// under the canvas.
    /// </summary>
    Transform Find(string path)=>(path.StartsWith("Dialog")?GameObject.Find("Notice"):canvas).transform.Find(path);
    string Texts(params string[] paths)=>string.Join("|",paths.Select(p=>Find(p).GetComponent<Text>().text));
    bool Shown(string path)=>Find(path).gameObject.activeSelf;
    Button Button(string path)=>Find(path).GetComponent<Button>();
    void Click(params string[] paths){foreach(var p in paths)Button(p).onClick.Invoke();}
    string Sent=>server.ToString().Replace("server: ","").Trim();
    /// <summary>
    /// Sets the room back to its current value, which the tests use to redraw the view after
    /// editing Room in place.
    /// </summary>
    void Render(){var m=this.GetModel<ArcadeModel>();m.Set(m.Room,false);}
    [Fact]
    public void Table()
    {
        Load(g=>{});
        Assert.Equal("七色冒险  /  FLIP 7     第 3 轮|牌堆 52    弃牌 18|轮到你了，要继续冒险吗？|Ria · 你|本轮 18    累计 210|7|+4   ×2|爆牌 · 本轮0分|已退出",
            Texts("Title","Deck","Status",P+"0/Name",P+"0/Score",P+"0/Cards/Card0/Value",P+"0/Modifiers",P+"1/State",P+"2/State"));
        Assert.Equal([true,false,false,false],new[]{P+"0/Highlight",P+"1/Highlight",P+"0/Cards/Card1",P+"3"}.Select(Shown));
        Assert.Equal(new Vector2(504,-560),Find(P+"2").GetComponent<RectTransform>().anchoredPosition);
    }
    [Fact]
    public void HitAndStay()
    {
        // h records Hit's interactable on every Changed event, and FalseTrueFalseTrue means two
        // events per click.
        Load(g=>{});var m=this.GetModel<ArcadeModel>();var hit="";Action h=()=>hit+=Button("Hit").interactable;m.Changed+=h;Click("Hit","Stay");m.Changed-=h;
        Assert.Equal(Move+"\"hit\",\"target\":0}\n"+Move+"\"stay\",\"target\":0}",Sent);Assert.Equal("FalseTrueFalseTrue",hit);
        Load(g=>g["turnUserId"]=2);Assert.False(Button("Hit").interactable);
        Load(g=>g["players"][0]["cards"]=new JArray());Assert.True(Button("Hit").interactable);Assert.False(Button("Stay").interactable);
    }
    [Fact]
    public void Target()
    {
        // new JArray(2) holds the single id 2 rather than two empty slots; Render redraws after
        // pending is set to freeze.
        Load(g=>{g["pending"]="freeze";g["targets"]=new JArray(2);});Render();Assert.False(Shown(P+"0/Target"));
        Click(P+"1/Target");Assert.Equal(Move+"\"target\",\"target\":2}",Sent);
    }
    [Fact]
    public void LeaveAndRules()
    {
        Load(g=>{});Click("Leave");Assert.True(Shown("Dialog/Cancel"));
        Click("Dialog/Cancel");Assert.False(Shown("Dialog"));Assert.Equal("",Sent);
        Click("Leave","Dialog/Confirm");Assert.Equal("/arcade/leave null",Sent);
        Click("Rules");Assert.StartsWith("目标",Texts("Dialog/Message"));Assert.False(Shown("Dialog/Cancel"));
    }
    [Fact]
    public void Clock(){Load(g=>{});Assert.Equal("剩余 2 秒",Texts("Clock"));Load(g=>g["deadline"]=1);Assert.Equal("剩余 0 秒",Texts("Clock"));}
    [Fact]
    public void Standings(){Load(g=>g["phase"]="finished");Assert.Equal("第 1 名   奖励 +50|第 3 名   奖励 +0|第 1 名   奖励 +0",Texts(P+"0/State",P+"1/State",P+"2/State"));}
    /// <summary>
    /// After the canvas is destroyed and Mount runs again, a change to round 10 must not reach the
    /// old title, which stays at round 9.
    /// </summary>
    [Fact]
    public void Destroy(){Load(g=>{});var g=this.GetModel<ArcadeModel>().Room["game"];g["round"]=9;Render();GameObject.Destroy(canvas);Flip7GameController.Mount();g["round"]=10;Render();Assert.EndsWith("第 9 轮",Texts("Title"));}
}

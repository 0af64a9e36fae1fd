/*
 * Shows an arcade card-game room and turns button presses into server commands. It attaches itself
 * to the named canvas, sends move, leave and notice commands from its buttons, and redraws
 * everything from the shared model's room JSON whenever the model raises Changed. Render fills in
 * the status line, up to eight player slots with their cards, the target buttons for a pending
 * action card, and which buttons are enabled. Update runs every frame and shows a seconds
 * countdown from the deadline and server clock offset that Render last stored. Render does nothing
 * until Start has set the canvas.
 */
using System;
using System.Linq;
using DorlaRia.App.Arcade;
using DorlaRia.Core;
using DorlaRia.Http;
using Newtonsoft.Json.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaRia.Games.Flip7
{
    public sealed class Flip7GameController : MController
    {
        private ArcadeModel model;
        private Transform canvas;
        private long deadline; private long serverClockOffset; private JObject clockRoom;

        /// <summary>
        /// The component is added only when the canvas object exists and has no controller yet, so
        /// repeated calls don't stack duplicate handlers.
        /// </summary>
        public static void Mount()
        {
            var c = GameObject.Find("Flip7Canvas");
            if (c != null && c.GetComponent<Flip7GameController>()==null) c.AddComponent<Flip7GameController>();
        }
        /// <summary>
        /// Paths are relative to the canvas, so a wrong child name fails here when GetComponent is
        /// called on the null result.
        /// </summary>
        private T Get<T>(string path)where T:Component=>canvas.Find(path).GetComponent<T>();
        void Start()
        {
            // The handler added here is removed again in OnDestroy.
            canvas=transform; model=this.GetModel<ArcadeModel>(); model.Changed+=Render;
            Get<Button>("Hit").onClick.AddListener(()=>Move("hit"));Get<Button>("Stay").onClick.AddListener(()=>Move("stay"));
            Get<Button>("Leave").onClick.AddListener(()=>this.SendCommand(new ArcadeNoticeCommand(new ArcadeNotice{Message="确定退出本局吗？退出视为弃权且不获得奖励。",CanCancel=true,Confirm=()=>this.SendCommand(new ArcadeCommand("leave"))})));
            Get<Button>("Rules").onClick.AddListener(()=>this.SendCommand(new ArcadeNoticeCommand(new ArcadeNotice{Message="目标：回合结束时最高分且达到200分。\n翻牌：重复数字爆牌，本轮0分；停牌：保留本轮分数。\n七个不同数字：立即结束全桌本轮，额外+15分。\n×2只翻倍数字分数，之后加+2/+4/+6/+8/+10。\n冻结：指定玩家停牌；翻三张：强制连续接受三张牌。\n第二次机会：消除一次重复数字；多余的送给其他玩家。\n行动牌只可指定仍在本轮中的玩家（包括自己）。\n30秒未操作自动停牌；空手则自动翻牌。断线保留90秒。"})));
            Render();
        }
        /// <summary>
        /// The move carries the revision of the room on screen, which ties it to that state;
        /// nothing is sent while no room is loaded, and target stays 0 for hit and stay.
        /// </summary>
        private void Move(string move,uint target=0){if(model.Room!=null)this.SendCommand(new ArcadeCommand("move",new{revision=(long)model.Room["revision"],move,target}));}
        /// <summary>
        /// Local time plus the offset approximates server time, and adding 999 rounds up: 10500 ms
        /// left shows 11 seconds, and a passed deadline clamps to 0.
        /// </summary>
        void Update(){if(canvas!= null)Get<Text>("Clock").text="剩余 "+Math.Max(0L,(deadline-DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()-serverClockOffset+999)/1000)+" 秒";}
        private void Render()
        {
            // Returns early before Start has run and while the room has no game.
            JObject room=model.Room,g=room?["game"] as JObject; if(g==null||canvas==null)return;
            var ps=(JArray)g["players"];uint uid=this.GetModel<HttpModel>().UserId,turn=(uint)g["turnUserId"];
            // The offset is taken when the room update is rendered, so any delay in delivering it
            // is folded into the countdown; re-renders of the same room keep it.
            string phase=(string)g["phase"],pending=(string)g["pending"];deadline=(long)g["deadline"];if(room!=clockRoom){clockRoom=room;serverClockOffset=(long)room["serverTime"]-DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();}
            Get<Text>("Title").text=$"七色冒险  /  FLIP 7     第 {g["round"]} 轮";
            Get<Text>("Deck").text=$"牌堆 {g["deckCount"]}    弃牌 {g["discardCount"]}";
            string who=ps.FirstOrDefault(p=>(uint)p["userId"]==turn)?["nickname"]?.ToString();
            // The status text is chosen in this order: finished, round end, pending action card,
            // your turn, another player's turn.
            Get<Text>("Status").text=phase=="finished"?"本局结束 · 15秒后自动回到房间":phase=="roundEnd"?"本轮结算 · 即将开始下一轮":pending!=""?who+" 正在选择「"+CardName(pending,0)+"」目标":turn==uid?"轮到你了，要继续冒险吗？":"等待 "+who+" 操作…";
            uint[] targets=((JArray)g["targets"]).Select(x=>(uint)x).ToArray();
            for(int i=0;i<8;i++){
                var slot=canvas.Find("Players/Player"+i);slot.gameObject.SetActive(i<ps.Count);if(i>=ps.Count)continue;
                // Up to four players use two columns, more use four; with 6 players, slot 5 sits
                // at x = 960 - 912 + 456 = 504 and y = -(220 + 340) = -560.
                var p=(JObject)ps[i];uint id=(uint)p["userId"];int cols=ps.Count<=4?2:4,rows=(ps.Count+cols-1)/cols;
                slot.GetComponent<RectTransform>().anchoredPosition=new Vector2(960-cols*228+i%cols*456,-(220+i/cols*(rows==1?0:340)));
                slot.Find("Name").GetComponent<Text>().text=p["nickname"]+(id==uid?" · 你":"");
                slot.Find("Score").GetComponent<Text>().text=$"本轮 {p["roundScore"]}    累计 {p["total"]}";
                string state=(string)p["state"];slot.Find("State").GetComponent<Text>().text=(bool)p["left"]?"已退出":state=="bust"?"爆牌 · 本轮0分":state=="stay"?"已停牌":"正在冒险";
                slot.Find("Highlight").gameObject.SetActive(phase=="turn"&&id==turn);
                // Only number cards fill the seven card slots; every other kind is listed in the
                // Modifiers text.
                var cards=((JArray)p["cards"]).OfType<JObject>().Where(c=>(string)c["kind"]=="number").Take(7).ToArray();
                for(int j=0;j<7;j++){var ct=slot.Find("Cards/Card"+j);ct.gameObject.SetActive(j<cards.Length);if(j<cards.Length)ct.Find("Value").GetComponent<Text>().text=(string)cards[j]["value"];}
                slot.Find("Modifiers").GetComponent<Text>().text=string.Join("   ",((JArray)p["cards"]).OfType<JObject>().Where(c=>(string)c["kind"]!="number").Select(c=>CardName((string)c["kind"],(int)c["value"])));
                // Listeners are cleared on each render, so a slot's button sends only its current
                // player id.
                var target=slot.Find("Target").GetComponent<Button>();target.gameObject.SetActive(pending!=""&&turn==uid&&targets.Contains(id));target.interactable=!model.Busy;target.onClick.RemoveAllListeners();target.onClick.AddListener(()=>Move("target",id));
                var rw=room["rewards"]?[id.ToString()];
                // The rank is 1 plus the number of players with a strictly higher total, so ties
                // share a place: totals 210, 180, 180 give places 1, 2, 2.
                if(phase=="finished")slot.Find("State").GetComponent<Text>().text=$"第 {1+ps.Count(other=>(int)other["total"]>(int)p["total"])} 名   奖励 +{rw??0}";
            }
            Get<Button>("Hit").interactable=!model.Busy&&phase=="turn"&&pending==""&&turn==uid;
            // Stay is enabled only when Hit is and the local player already holds at least one
            // card.
            var me=ps.FirstOrDefault(p=>(uint)p["userId"]==uid);Get<Button>("Stay").interactable=Get<Button>("Hit").interactable&&((JArray)me["cards"]).Count>0;
        }
        /// <summary>
        /// Unknown kinds fall back to the value as text.
        /// </summary>
        private static string CardName(string kind,int value)=>kind switch{"bonus"=>"+"+value,"double"=>"×2","chance"=>"第二次机会","freeze"=>"冻结","three"=>"翻三张",_=>value.ToString()};
        void OnDestroy(){if(model!=null)model.Changed-=Render;}
    }
}

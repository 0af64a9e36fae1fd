using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaRia.Http
{
    /// <summary>The signed-in user, and the client whose base address is the app's server.</summary>
    public sealed class HttpModel { public HttpClient Client;public uint UserId; }
}
namespace DorlaRia.App.Arcade
{
    public sealed class ArcadeModel
    {
        public JObject Room{get;private set;} public bool Busy{get;private set;}
        public event Action Changed;
        public void Set(JObject room,bool busy){Room=room;Busy=busy;Changed?.Invoke();}
    }
    /// <summary>Posts the body to arcade/ACTION and sets the room that the server answers; busy meanwhile.</summary>
    public sealed class ArcadeCommand(string action,object body=null) : ICommand
    {
        public async void Execute()
        {
            var m=this.GetModel<ArcadeModel>();m.Set(m.Room,true);
            var r=await this.GetModel<Http.HttpModel>().Client.PostAsync("arcade/"+action,new StringContent(JsonConvert.SerializeObject(body),null,"application/json"));
            m.Set(JObject.Parse(await r.Content.ReadAsStringAsync()),false);
        }
    }
    public sealed class ArcadeNotice { public string Message;public bool CanCancel;public Action Confirm; }
    /// <summary>Shows the notice in "Dialog" under the root "Notice"; either button hides it, Confirm then runs.</summary>
    public sealed class ArcadeNoticeCommand(ArcadeNotice notice) : ICommand
    {
        public void Execute()
        {
            var d=GameObject.Find("Notice").transform.Find("Dialog");d.gameObject.SetActive(true);d.Find("Message").GetComponent<Text>().text=notice.Message;
            Button cancel=d.Find("Cancel").GetComponent<Button>(),confirm=d.Find("Confirm").GetComponent<Button>();cancel.gameObject.SetActive(notice.CanCancel);
            cancel.onClick.RemoveAllListeners();confirm.onClick.RemoveAllListeners();
            cancel.onClick.AddListener(()=>d.gameObject.SetActive(false));confirm.onClick.AddListener(()=>{d.gameObject.SetActive(false);notice.Confirm?.Invoke();});
        }
    }
}

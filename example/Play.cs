#:project ../src/Flip7.csproj
// The start, doing the host's part: dotnet run example/Play.cs -- USER-ID ROOM.json...
// and a shown button's path a line to click it (README).
using DorlaRia.Games.Flip7;
using UnityEngine;
using UnityEngine.UI;

var canvas=Flip7Host.Load(uint.Parse(args[0]),args.Skip(1).Select(File.ReadAllText).ToArray());
Flip7GameController.Mount();canvas.SendMessage("Start");
var notice=GameObject.Find("Notice");
for(var line="";line!=null;line=Console.ReadLine())
{
    var b=line==""?null:(line.StartsWith("Dialog")?notice:canvas).transform.Find(line).GetComponent<Button>();
    if(b?.interactable==true&&b.gameObject.activeSelf)b.onClick.Invoke();
    canvas.SendMessage("Update");Print(notice.transform,"");Print(canvas.transform,"");
}
GameObject.Destroy(canvas);
void Print(Transform t,string path)
{
    foreach(var c in t.children.Where(c=>c.gameObject.activeSelf))
        if(c.children.Count>0)Print(c,path+c.gameObject.name+"/");
        else Console.WriteLine(path+c.gameObject.name+(c.GetComponent<Text>().text is {Length:>0} s?" "+s:"")+(c.GetComponent<Button>().interactable?"":" (disabled)"));
}

using Xunit;
using System.Linq;
using UnityEngine;
namespace Game.Tests { public class DebugTests { [Fact] public void Dbg() { 
 using var s = new Session().OnMap().WithPrefs("MaxLevel=12", "Circle00=10", "Freeze=2", "ppFirstTutorial=1");
 s.Run("click Army", "wait 2");
 for (int i = 0; i < 3; i++) s.Run("click SpiderBubble/Next", "wait 0.5");
 s.Run("wait 3");
 var qm = QuestManager.Instance;
 s.Player.Lines.Add("cur=" + qm.curQuest + " btn=" + Host.Player.PathOf(qm.curQuest.ButtonInArmy));
 s.Run("click Tap", "wait 0.5");
 var dlg = qm.dialogueWindowLookUp.gameObject.activeSelf ? "DialogueUp" : "DialogueDown";
 s.Player.Lines.Add("A shown=" + qm.curQuest._shown + " started=" + qm.curQuest._started);
 s.Run("click " + dlg + "/Ok", "wait 1");
 s.Player.Lines.Add("B shown=" + qm.curQuest._shown + " started=" + qm.curQuest._started);
 for (int i = 0; i < 3; i++) { s.Run("click Tap"); s.Player.Lines.Add("T shown=" + qm.curQuest._shown + " started=" + qm.curQuest._started + " q=" + qm.curQuest._curQuantity); }
 s.Run("wait 1");
 dlg = qm.dialogueWindowLookUp.gameObject.activeSelf ? "DialogueUp" : "DialogueDown";
 s.Player.Lines.Add("qty=" + qm.curQuest._curQuantity + " waiting=" + qm.curQuest._waitingForClosing + " dlg=" + dlg);
 s.Run("click " + dlg + "/Ok", "wait 2");
 var exp = Experience.Instance;
 s.Player.Lines.Add("exp=" + exp.currentExp + " lvl=" + exp.currentLevel + " slider=" + exp.sliderExp.value + "/" + exp.sliderExp.maxValue);
 s.Run("screen");
 System.IO.File.WriteAllLines("/tmp/dbg.txt", s.Player.Lines.Where(l => !l.Contains("Iron") && !l.Contains("Slot") && !l.Contains("FB") && !l.Contains("ArmyStats"))); } } }

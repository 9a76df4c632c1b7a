using Xunit;
using System.Linq;
using UnityEngine;
namespace Game.Tests { public class DebugTests { [Fact] public void Dbg() { 
 using var s = new Session().AtLevel(2);
 s.Run("screen");
 System.IO.File.WriteAllLines("/tmp/dbg.txt", s.Player.Lines.Where(l => !l.Contains("FB") && !l.Contains("Iron"))); } } }

// The program's start: it does the host's part that the Unity editor's scenes and prefabs did, made in
// code with the game's own classes, then runs the host loop with the console device on stdin.
using System;
using UnityEngine;

namespace GameStart
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            Host.Run(Console.In);
            return 0;
        }
    }
}

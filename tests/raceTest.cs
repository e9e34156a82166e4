/*
 * Gives every test a fresh race. The static constructor snapshots the assembly's mutable static
 * fields once, and each test's constructor restores that snapshot before starting a race. It then
 * builds a machine kept as player at the origin and one kept as cpu 40 units ahead on z. Console
 * output is captured in log for assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//  ゲームもエンジンも静的な状態を持つので、テストごとに初期化して例のシーンを組み立てる
public abstract class raceTest
{
    protected readonly StringWriter log = new StringWriter();
    protected readonly statusManagement player, cpu;

    static readonly Dictionary<FieldInfo, object> _initialStatics = new Dictionary<FieldInfo, object>();

    static raceTest()
    {
        foreach (Type type in typeof(statusManagement).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Constants and readonly statics are skipped because they cannot be reassigned, so
                // they are never restored.
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    _initialStatics[field] = field.GetValue(null);
                }
            }
        }
    }

    protected raceTest()
    {
        foreach (KeyValuePair<FieldInfo, object> initial in _initialStatics)
        {
            // Arrays are cloned so that a test writing into an element cannot alter the saved
            // snapshot used by later tests.
            initial.Key.SetValue(null, initial.Value is Array array ? array.Clone() : initial.Value);
        }
        PhotonNetwork.isMasterClient = false;
        Console.SetOut(log);
        raceScene.startRace();
        player = raceScene.machine("0Kestrel", true, new Vector3(0f, 1f, 0f));
        cpu = raceScene.machine("1Heron", false, new Vector3(0f, 1f, 40f));
        commonVariables._otherPlayers = new[] { cpu.gameObject };
    }

    protected static string voice() => SoundManager.Instance._voice.clip.name;
}

using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class statusManagementTests
{
    public statusManagementTests()
    {
        //  ゲームもエンジンも静的な状態を持つので、テストごとに初期化する
        EngineLoop.Reset();
        foreach (Type type in typeof(statusManagement).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            type.TypeInitializer?.Invoke(null, null);
        }
    }

    static statusManagement machine(string name)
    {
        GameObject go = new GameObject(name);
        statusManagement status = go.AddComponent<statusManagement>();
        status._machineStatus = go.AddComponent<machineStatus>();
        status._machineStatus._maxHealth = status._machineStatus._currentHealth = 1000;
        status._machineStatus._processingSpeed = 100f;
        status._myRigid = go.AddComponent<Rigidbody>();
        status._sender = go.AddComponent<photonSender>();
        status._sender._pv = go.AddComponent<PhotonView>();
        status._sender._pv.owner = PhotonNetwork.player;
        status._sound = go.AddComponent<battleSoundsController>();
        status._sound._damage = go.AddComponent<AudioSource>();
        status._sound._damageLarge = go.AddComponent<AudioSource>();
        return status;
    }

    static void hit(statusManagement target, int pow, bool errDam)
    {
        GameObject shot = new GameObject("shot_Kestrel");
        bulletSystem blt = shot.AddComponent<bulletSystem>();
        blt._wepPow = pow;
        blt._errDam = errDam;
        target.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = shot });
        EngineLoop.Step(0.02f);
    }

    [Fact]
    public void bulletHitTakesItsPowerAndTwiceThatUnderTheDamageFault()
    {
        PhotonNetwork.offlineMode = true;
        commonVariables._cv_raceStatus = 2f;
        statusManagement cpu = machine("1Heron");
        EngineLoop.Step(0.02f);

        hit(cpu, 150, false);
        Assert.Equal(850, cpu._machineStatus._currentHealth);

        hit(cpu, 150, true);
        Assert.Equal(550, cpu._machineStatus._currentHealth);
    }
}

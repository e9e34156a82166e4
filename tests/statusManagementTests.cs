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

    [Fact]
    public void bulletHitTakesItsPowerAndTwiceThatUnderTheDamageFault()
    {
        raceScene.startRace();
        statusManagement player = raceScene.machine("0Kestrel", true, Vector3.zero);
        statusManagement cpu = raceScene.machine("1Heron", false, Vector3.zero);
        raceScene.run(0.1f);

        raceScene.hit(cpu, raceScene.bullet(player, 150));
        raceScene.run(0.1f);
        Assert.Equal(850, cpu._machineStatus._currentHealth);

        bulletSystem virus = raceScene.bullet(player, 150);
        virus._errDam = true;
        raceScene.hit(cpu, virus);
        raceScene.run(0.1f);
        Assert.Equal(550, cpu._machineStatus._currentHealth);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    Scene scene;

    public GameTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        scene = Scene.Load();
    }

    public void Dispose()
    {
        scene.Unload();
        Directory.Delete(Application.persistentDataPath, true);
    }

    [Fact]
    public void SceneLoadsAndGeneratorMakesLines()
    {
        List<Line> lines = scene.generator.Generate(5, 0, new List<Line>(), Game.GameState.Play);

        Assert.NotEmpty(lines);
        Assert.All(lines, line => Assert.Equal(LineType.breaker, line.Type));
    }
}

/*
 * Loads the scene, prints the current level and its time scale, then generates lines three times,
 * passing back every line produced so far, and prints each new line's type and vertical scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene scene = Scene.Load();
        int level = GameManager.Instance.GetCurrentLevel();
        Console.WriteLine("Level " + level + ", time scale " + scene.generator.GetTimeScale(level));

        List<Line> lines = new List<Line>();
        for (int round = 0; round < 3; round++)
        {
            foreach (Line line in scene.generator.Generate(level, 0, lines, Game.GameState.Play))
            {
                Console.WriteLine(line.Type + " " + line.transform.localScale.y);
                lines.Add(line);
            }
        }
    }
}

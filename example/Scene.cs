// The engine's part: builds the game's one scene, as Unity would from its scene file, and starts its scripts.
using System.Collections.Generic;
using UnityEngine;

public class Scene
{
    /// <summary>
    /// Holds every root object made through Add, in creation order. Load sends Start to these and
    /// Unload destroys them; theme children are reached only through their parents.
    /// </summary>
    public readonly List<GameObject> objects = new List<GameObject>();
    public Theme theme;
    public LevelGenerator generator;

    public static Scene Load()
    {
        Scene scene = new Scene();
        // The managers are created first, so the first five objects are these managers in this
        // order, which the tests check.
        scene.Add<SaveGameManager>();
        scene.Add<AchievementsManager>();
        // The event is assigned only after AddComponent has already run the component's Awake.
        scene.Add<GameManager>().shipChanged = new ShipChangedEvent();
        scene.Add<HeyzapManager>();
        scene.Add<InappManager>();

        Theme theme = scene.theme = scene.Add<Theme>();
        theme.breaker = Prototype(theme, LineType.breaker);
        theme.blinkerBreakBounce = Prototype(theme, LineType.blinkBreakBounce);
        theme.doubleBreaker = Prototype(theme, LineType.doubleBreak);
        theme.blinkerBreakDeath = Prototype(theme, LineType.blinkBreakDeath);
        theme.speeder = Prototype(theme, LineType.speed);
        theme.shield = Prototype(theme, LineType.shield);
        theme.killer = Prototype(theme, LineType.death);
        theme.bouncer = Prototype(theme, LineType.bounce);
        theme.blinkerDeathBounce = Prototype(theme, LineType.blinkDeathBounce);
        theme.colorSwitcher = Prototype(theme, LineType.colorSwitch);
        theme.arm = Prototype(theme, LineType.arm);
        // The arm prototype gets Arm and three Debris children, each with a renderer, plus Start
        // and End markers that its LineArm points at.
        foreach (string part in new string[] { "Arm", "Debris1", "Debris2", "Debris3" })
            Child(theme.arm.transform, part).AddComponent<SpriteRenderer>();
        LineArm lineArm = theme.arm.gameObject.AddComponent<LineArm>();
        lineArm.start = Child(theme.arm.transform, "Start").transform;
        lineArm.end = Child(theme.arm.transform, "End").transform;
        theme.arm.cuttable = lineArm;

        scene.generator = scene.Add<LevelGenerator>();
        scene.generator.theme = theme;
        // Root object that generated lines are parented under, as the tests check.
        scene.generator.gameWorld = scene.Add("GameWorld").transform;

        // Start is sent only after every root object exists. Theme children such as the prototypes
        // get no Start, since SendMessage reaches one object's components only.
        foreach (GameObject gameObject in scene.objects)
            gameObject.SendMessage("Start");
        return scene;
    }

    public void Unload()
    {
        // Destroying a root also destroys its components and children. The old managers then
        // compare equal to null, so the next Load's managers take over Instance in Awake.
        objects.ForEach(Object.Destroy);
    }

    T Add<T>() where T : Component, new()
    {
        // Names each root after its component type.
        return Add(typeof(T).Name).AddComponent<T>();
    }

    GameObject Add(string name)
    {
        GameObject gameObject = new GameObject(name);
        objects.Add(gameObject);
        return gameObject;
    }

    static Line Prototype(Theme theme, LineType type)
    {
        GameObject gameObject = Child(theme.transform, type.ToString());
        // The renderer is added before the Line, so it already exists when Line's Awake runs.
        gameObject.AddComponent<SpriteRenderer>();
        Line line = gameObject.AddComponent<Line>();
        line.Type = type;
        return line;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        return child;
    }
}

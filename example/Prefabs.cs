// The prefabs the scenes share: camera, level grid, level builder with its tiles, towers with their
// bullets, and the enemies served from Resources. Blank art stands in for every sprite.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
    /// <summary>
    /// Cell codes that LevelBuilder2d's switch has no case for; they come from its prefab table.
    /// </summary>
    static readonly int[] TableCodes = { 4, 5, 310, 311, 312, 313, 314, 315, 316, 317, 328, 329, 330, 331, 332, 333,
        334, 335, 348, 349, 350, 388, 389, 390, 391, 392, 393, 394, 395 };

    static readonly string[] EnemyNames = { "Normal", "Fast", "Slow", "SlowResist", "Strong", "Boss" };

    public static GameObject Camera()
    {
        var go = Kit.Make("Main Camera");
        go.transform.position = new Vector3(0, 0, -10);
        go.Add<Camera>("orthographicSize", 5f);
        return go;
    }

    public static GameObject Asset(string name, GameObject parent = null)
    {
        var go = parent == null ? Engine.Prefab(name) : Kit.Make(name, parent);
        go.Add<SpriteRenderer>("sprite", Kit.Blank);
        return go;
    }

    /// <summary>
    /// The clickable grid: a box covering the screen.
    /// </summary>
    public static GameObject LevelGrid()
    {
        var grid = Engine.Prefab("LevelGrid");
        // In front of the field's own boxes, behind dropped crystals (z -1).
        grid.transform.position = new Vector3(0, 0, -0.5f);
        grid.Add<EditorGrid>();
        grid.Box(200, 200);
        return grid;
    }

    public static GameObject LevelBuilder()
    {
        var builder = Engine.Prefab("LevelBuilder");
        var tile = Asset("Tile");
        var spawner = Asset("StartPoint");
        spawner.Add<EnemySpawner>();
        var end = Asset("EndPoint");
        end.Add<EndPoint>();
        end.Box(1, 1, true);
        var target = Enemy("TrainingTarget");
        var component = builder.Add<LevelBuilder2d>("startPoint", spawner, "endPoint", end, "_trainingTarget", target,
            "_gameObjectPrefabs", TableCodes.Select(code => new LevelObjectPrefabAndIDPair { type = (BlockType)code, prefab = tile }).ToArray());
        foreach (FieldInfo field in typeof(LevelBuilder2d).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(GameObject) && field.GetValue(component) == null)
            {
                field.SetValue(component, tile);
            }
        }
        return builder;
    }

    /// <summary>
    /// An enemy: tagged, with a trigger box, an animation player and a health bar.
    /// </summary>
    static GameObject Enemy(string name)
    {
        var enemy = Asset(name);
        enemy.tag = "Enemy";
        enemy.Box(0.5f, 0.5f, true);
        enemy.Add<SpineAnimationPlayer>();
        enemy.Add<EnemyController>("_healthBarPrefab", Asset("HealthBar"), "_healthAdditionalY", 0.4f);
        return enemy;
    }

    /// <summary>
    /// Serves Enemies/enemyNormal .. enemyBoss to EnemyBuilder.
    /// </summary>
    public static void RegisterEnemies()
    {
        foreach (string name in EnemyNames)
        {
            Engine.RegisterPrefab("Enemies/enemy" + name, Enemy("enemy" + name));
        }
    }

    /// <summary>
    /// A scene object holding the seven tower prefabs.
    /// </summary>
    public static TowersHelper Towers()
    {
        var lightning = Engine.Prefab("LightningLine");
        lightning.Add<LineRenderer>();
        GameObject bullet = Bullet("Bullet", BulletMoveType.Default);
        GameObject rocket = Bullet("Rocket", BulletMoveType.Rocket);
        var spark = Engine.Prefab("Spark");
        spark.Add<Lightning>("_lightningPrefab", lightning);
        return Kit.Make("TowersHelper").Add<TowersHelper>(
            "simpleTower", Tower(TowerTypes.Simple, bullet),
            "bigTower", Tower(TowerTypes.Big, bullet),
            "frostTower", Tower(TowerTypes.Frost, null, "CircleLoopParticle"),
            "electroTower", Tower(TowerTypes.Electro, spark),
            "sniperTower", Tower(TowerTypes.Sniper, bullet),
            "energyTower", Tower(TowerTypes.Energy, bullet, "EnergyBall"),
            "artilleryTower", Tower(TowerTypes.Artillery, rocket));
    }

    static GameObject Bullet(string name, BulletMoveType moveType)
    {
        var bullet = Asset(name);
        bullet.Add<BulletController>("_moveType", moveType);
        return bullet;
    }

    static GameObject Tower(TowerTypes type, GameObject bullet, string child = null)
    {
        var tower = Asset("Tower" + type);
        if (child != null)
        {
            Asset(child, tower);
        }
        var head = Asset("Head" + type);
        head.Add<Animator>();
        head.Add<TowerHeadController>("_sprites", new[] { Kit.Blank, Kit.Blank, Kit.Blank });
        tower.Add<TowerController>("_type", type, "_bullet", bullet, "_rangeCircle1UnitSize", Asset("RangeCircle"),
            "sprites", new[] { Kit.Blank, Kit.Blank, Kit.Blank, Kit.Blank }, "_headPrefab", head, "_shotSound", new AudioClip());
        return tower;
    }
}

// The host's part: the scene built in code, and the clips, buttons, contacts and moves that Unity and the player supply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ExampleScene
{
    static readonly Dictionary<object, float> clipStarts = new Dictionary<object, float>();

    static readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>
    {
        ["start"] = () => GameManager.root.startGameCallBack(),
        ["understand"] = () => GameManager.root.howtoplay.GetComponent<HowToPlay>().IUnderstand(),
        ["pause"] = () => GameManager.root.SetPause(true),
        ["resume"] = () => GameManager.root.SetPause(false),
        ["restart"] = () => GameManager.root.Restart(),
        ["restart from pause"] = () => GameManager.root.RestartFromPause(),
        ["next"] = () => GameManager.root.NextLevelCallBack(),
        ["zoom in"] = () => GameManager.root.CamZoom(false),
        ["zoom out"] = () => GameManager.root.CamZoom(true),
        ["respawn"] = () => GameManager.root.RespawnPlayer(),
    };

    public static void Start() => Engine.Start(Build);

    /// <summary>The scene: camera, canvas, player, pools, sound and 20 inactive levels, then the GameManager; art is blank.</summary>
    public static void Build()
    {
        Engine.Prefab(new GameObject("EnemyIcon", typeof(RectTransform), typeof(Image)), "EnemyIcon");
        Engine.Prefab(new GameObject("crown"), "crown");

        var player = new GameObject("Player", typeof(Rigidbody), typeof(Collider), typeof(Animator), typeof(PlayerController)) { tag = "Player", layer = 9 };
        player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;

        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraScript), typeof(TCP2_ShaderUpdateUnityTime)) { tag = "MainCamera" };
        camera.GetComponent<Camera>().orthographicSize = 6f;
        camera.GetComponent<Camera>().aspect = 9f / 16f;
        camera.GetComponent<CameraScript>().target = player.transform;
        camera.GetComponent<CameraScript>().offset = new Vector3(0f, 12f, 0f);

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        ((RectTransform)canvas.transform).rect = new Rect { width = 1080f, height = 1920f };
        for (int i = 0; i < 20; i++)
        {
            var button = Child(canvas, "level " + (i + 1), typeof(LevelButtonScript)).GetComponent<LevelButtonScript>();
            button.level = i;
            button.cont_Finish = Texts(Child(button.gameObject, "cont_Finish"));
            button.cont_Ready = Texts(Child(button.gameObject, "cont_Ready"));
            button.cont_Locked = Texts(Child(button.gameObject, "cont_Locked"));
            button.cont_overlay = Hidden(Child(button.gameObject, "cont_overlay"));
        }

        var bullet = new GameObject("EnemyBullet", typeof(Bullet), typeof(Rigidbody), typeof(Collider)) { layer = 10 };
        bullet.GetComponent<Bullet>().rb = bullet.GetComponent<Rigidbody>();
        bullet.GetComponent<Bullet>().SparlTrail = Hidden(Child(bullet, "SparlTrail"));
        var pooler = new GameObject("ObjectPooler", typeof(ObjectPooler)).GetComponent<ObjectPooler>();
        pooler.pools = new List<ObjectPooler.Pool>
        {
            new ObjectPooler.Pool { tag = "EnemyBullet", prefab = Engine.Prefab(bullet), size = 10 },
            new ObjectPooler.Pool { tag = "HitEffect", prefab = Engine.Prefab(new GameObject("HitEffect")), size = 5 },
        };

        new GameObject("AudioManager", typeof(AudioManager)).GetComponent<AudioManager>().sounds = new[]
        {
            new Sound { name = "Seagull", clip = new AudioClip { name = "seagull" }, volume = 0.5f, volumeVariance = 0.2f, pitchVariance = 0.2f, loop = true },
            new Sound { name = "Hit", clip = new AudioClip { name = "hit" }, volumeVariance = 0.1f, pitchVariance = 0.1f },
        };

        var levels = new GameObject[20];
        for (int i = 0; i < 20; i++)
            levels[i] = Hidden(Level(i, player));

        var manager = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
        manager.levels = levels;
        manager.player = player.transform;
        manager.levelCamOffset = new Vector3(0f, 16f, 0f);
        manager.StartScreen = Child(canvas, "StartScreen");
        manager.countDown = Hidden(Child(canvas, "countDown"));
        manager.turorial = Hidden(Child(canvas, "turorial"));
        manager.nextLevel = Hidden(Child(canvas, "nextLevel"));
        manager.NoMoreLevels = Hidden(Child(canvas, "NoMoreLevels"));
        manager.coffeti = Hidden(Child(canvas, "coffeti"));
        manager.pause_btn = Hidden(Child(canvas, "pause_btn"));
        manager.howtoplay = Hidden(Child(canvas, "howtoplay", typeof(HowToPlay)));
        manager.sceneTransition = Hidden(Child(canvas, "sceneTransition", typeof(Animator)));
    }

    /// <summary>Level i: a spawn point, 1 to 3 enemies under EnemyCount, a wall, a crate, a switch and an anchor pad.</summary>
    static GameObject Level(int i, GameObject player)
    {
        var level = new GameObject("Level" + (i + 1));
        Child(level, "spawnPoint").transform.position = new Vector3(0f, 0.5f, -3f);
        var enemies = Child(level, "EnemyCount");
        for (int k = 0; k <= i % 3; k++)
        {
            var enemy = Child(enemies, "Enemy" + (k + 1), typeof(Enemy), typeof(Rigidbody), typeof(Collider), typeof(Animator));
            enemy.tag = "Enemy";
            enemy.layer = 11;
            enemy.transform.position = new Vector3(3f * k - 3f, 0.5f, 4f);
            Child(Child(Child(enemy, "playerGFX"), "bodyPivot"), "Sphere", typeof(MeshRenderer));
            var script = enemy.GetComponent<Enemy>();
            script.rb = enemy.GetComponent<Rigidbody>();
            script.target = player.transform;
            script.partToRoate = enemy.transform;
            script.firePoint = Child(enemy, "firePoint").transform;
            script.firePoint.position = enemy.transform.position;
            script.StunnedEffect = Hidden(Child(enemy, "StunnedEffect"));
        }
        Child(level, "Wall", typeof(Collider)).tag = "Wall";
        var crate = Child(level, "Crate", typeof(CrateScript), typeof(BoxCollider), typeof(Rigidbody));
        crate.tag = "Crate";
        crate.transform.position = new Vector3(3f, 0.5f, 0f);
        crate.GetComponent<CrateScript>().col = crate.GetComponent<BoxCollider>();
        var trigger = Child(level, "Switch", typeof(Collider));
        trigger.tag = "Switch";
        trigger.GetComponent<Collider>().isTrigger = true;

        var pad = Child(level, "AnchorPad", typeof(AnchorShoot), typeof(Collider), typeof(ParticleSystem)).GetComponent<AnchorShoot>();
        pad.transform.position = new Vector3(-3f, 0.5f, 0f);
        pad.GetComponent<Collider>().isTrigger = true;
        pad.ap = pad.GetComponent<ParticleSystem>();
        pad.Shield = Hidden(Child(pad.gameObject, "Shield"));
        pad.gowingPower = Hidden(Child(pad.gameObject, "gowingPower"));
        pad.arrow = Child(pad.gameObject, "arrow");
        pad.progressTime = Hidden(Child(pad.gameObject, "progressTime", typeof(Image))).GetComponent<Image>();
        return level;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Hidden(GameObject o)
    {
        o.SetActive(false);
        return o;
    }

    static GameObject Texts(GameObject container)
    {
        Child(container, "txt", typeof(TextMeshProUGUI));
        Child(container, "txt_shadow", typeof(TextMeshProUGUI));
        return container;
    }

    /// <summary>Plays frames for that many seconds, with the animation clips' end events.</summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60f); i++)
        {
            Engine.Frame();
            GameManager manager = GameManager.root;
            if (ClipEnded(manager.countDown, manager.countDown.activeInHierarchy, 3f))
            {
                manager.countDown.SetActive(false);
                manager.SetPause(false);
            }
            if (ClipEnded(manager.sceneTransition, manager.sceneTransition.activeInHierarchy && manager.sceneTransition.GetComponent<Animator>().GetBool("nextScene"), 1.5f))
                manager.MoveToNextLevel();
            foreach (Enemy enemy in Enemy.enemies.ToArray())
                if (ClipEnded(enemy, enemy.GetComponent<Animator>().GetBool("tookHit"), 0.5f))
                    enemy.diableHitAnim();
        }
    }

    static bool ClipEnded(object clip, bool playing, float length)
    {
        if (!playing)
        {
            clipStarts.Remove(clip);
            return false;
        }
        clipStarts.TryAdd(clip, Time.time);
        if (Time.time - clipStarts[clip] < length - 1e-4f) return false;
        clipStarts.Remove(clip);
        return true;
    }

    /// <summary>A contact as physics reports it, unless their layers ignore each other; a collision's normal points from the other toward each.</summary>
    public static bool Touch(GameObject a, GameObject b)
    {
        if (Physics.GetIgnoreLayerCollision(a.layer, b.layer)) return false;
        if (a.GetComponent<Collider>()?.isTrigger == true || b.GetComponent<Collider>()?.isTrigger == true)
        {
            a.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
            b.SendMessage("OnTriggerEnter", a.GetComponent<Collider>());
            return true;
        }
        Vector3 normal = (a.transform.position - b.transform.position).normalized;
        a.SendMessage("OnCollisionEnter", new Collision(b, normal));
        b.SendMessage("OnCollisionEnter", new Collision(a, -normal));
        return true;
    }

    /// <summary>Moves a body as physics would in one fixed step: to the point, with the velocity that takes.</summary>
    public static void Move(GameObject body, Vector3 to)
    {
        Rigidbody rb = body.GetComponent<Rigidbody>();
        if (rb != null) rb.velocity = (to - body.transform.position) * (1f / Time.fixedDeltaTime);
        body.transform.position = to;
    }

    /// <summary>A button press: the one handler its OnClick names.</summary>
    public static bool Click(string button)
    {
        LevelButtonScript level = Find(button)?.GetComponent<LevelButtonScript>();
        if (level != null) level.PlayLevel();
        else if (buttons.TryGetValue(button, out Action handler)) handler();
        else return false;
        return true;
    }

    /// <summary>The first active object of that name, else an inactive one.</summary>
    public static GameObject Find(string name) => Engine.objects.Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault();

    public static string Status()
    {
        GameManager manager = GameManager.root;
        string state = Time.timeScale == 0f ? "paused" : GameManager.blockGame ? "blocked" : "playing";
        var panels = new[] { manager.StartScreen, manager.countDown, manager.turorial, manager.nextLevel, manager.NoMoreLevels, manager.coffeti, manager.pause_btn, manager.howtoplay, manager.sceneTransition };
        return $"level {Array.FindIndex(manager.levels, l => l.activeSelf) + 1} | enemies left {GameManager.enemyToKill} | {state} | shown: {string.Join(", ", panels.Where(p => p.activeSelf).Select(p => p.name))}";
    }

    /// <summary>An object as the Inspector shows it: active, position, rotation, and each component's fields.</summary>
    static string Show(GameObject o)
    {
        string text = $"{o.name}: active {o.activeSelf}, position {o.transform.position}, rotation {o.transform.rotation.eulerAngles}";
        foreach (Component c in o.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            text += $"\n  {c.GetType().Name}:";
            for (Type t = c.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    text += $" {f.Name.Replace("k__BackingField", "").Trim('<', '>')} {Format(f.GetValue(c))};";
        }
        return text;
    }

    static string Format(object value) => value switch
    {
        null => "None",
        Component c => c.gameObject.name,
        UnityEngine.Object o => o.name,
        string s => s,
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
        _ => value.ToString(),
    };

    /// <summary>wait S, click NAME, touch A B, move A x y z or show NAME; a wrong command or name changes nothing.</summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = string.Join(" ", words.Skip(1));
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        GameObject a = words.Length > 1 ? Find(words[1]) : null, b = words.Length > 2 ? Find(words[2]) : null;
        switch (words.FirstOrDefault())
        {
            case "wait" when words.Length == 2 && numbers[0] >= 0f:
                Wait(numbers[0]);
                return Status();
            case "click" when Click(rest):
                return Status();
            case "touch" when words.Length == 3 && a != null && b != null:
                return Touch(a, b) ? Status() : "no contact: their layers ignore each other";
            case "move" when words.Length == 5 && a != null && numbers.Skip(1).All(float.IsFinite):
                Move(a, new Vector3(numbers[1], numbers[2], numbers[3]));
                return Status();
            case "show" when Find(rest) is GameObject shown:
                return Show(shown) + "\n" + Status();
            default:
                return "unknown command or name: " + line;
        }
    }
}

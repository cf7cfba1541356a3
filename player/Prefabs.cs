using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The track elements as prefabs, each with the hierarchy, components and fields its scripts
/// look up; Level and the level editor instantiate them. Sizes are in world units (a box of
/// track size 0.5 is 0.5 units), art and sound are named placeholders.
/// </summary>
public static class Prefabs
{
    /// <summary>A sprite on its own body with a box collider of w x h, or, with h = 0, a
    /// circle collider of radius w. The sprite object itself is not scaled, so it may carry
    /// children.</summary>
    public static GameObject Part(string name, Transform parent, float x, float y, string sprite, float w, float h, int layer)
    {
        GameObject go = Scenes.Sprite(name, parent, x, y, sprite).gameObject;
        go.layer = layer;
        go.AddComponent<Rigidbody2D>();
        if (h > 0f)
            go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        else
            go.AddComponent<CircleCollider2D>().radius = w;
        return go;
    }

    /// <summary>A hinge on the part to another body, or to the world when that is null.</summary>
    public static HingeJoint2D Hinge(GameObject part, GameObject to, bool enabled = true)
    {
        var h = part.AddComponent<HingeJoint2D>();
        h.connectedBody = to == null ? null : to.GetComponent<Rigidbody2D>();
        h.enabled = enabled;
        return h;
    }

    static T With<T>(GameObject go, string clip = null) where T : Component
    {
        if (clip != null)
            go.AddComponent<AudioSource>().clip = Scenes.Clip(clip);
        return go.AddComponent<T>();
    }

    static GameObject Done(GameObject go)
    {
        return Engine.MakePrefab(go);
    }

    static JointMotor2D Motor(float speed, float torque)
    {
        return new JointMotor2D { motorSpeed = speed, maxMotorTorque = torque };
    }

    /// <summary>A plank on a hinge that Level pins at its position (the windmill turns it with
    /// the motor); children 0 and 1 are the park supports that other worlds hide.</summary>
    public static GameObject SeeSaw()
    {
        GameObject s = Part("seesaw", null, 0, 0, "seesawPark", 5f, 0.3f, Utils.GROUND);
        for (int i = -1; i <= 1; i += 2)
            Scenes.Sprite("support", s.transform, i * 2f, -0.5f, "seesawSupport").gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.6f);
        Hinge(s, null).motor = Motor(60f, 10000f);
        return Done(s);
    }

    public static GameObject OffsetSeeSaw()
    {
        GameObject s = Part("offsetSeesaw", null, 0, 0, "offsetSeesaw", 5f, 0.3f, Utils.GROUND);
        HingeJoint2D h = Hinge(s, null);
        h.anchor = new Vector2(0f, 4f);
        h.motor = Motor(40f, 10000f);
        return Done(s);
    }

    public static GameObject CoasterCar()
    {
        return Done(Part("coasterCar", null, 0, 0, "coasterCar", 2f, 0.8f, Utils.GROUND));
    }

    public static GameObject Rocket()
    {
        return Done(Part("rocket", null, 0, 0, "rocket", 3f, 0.8f, Utils.GROUND));
    }

    public static GameObject Box()
    {
        return Done(Part("box", null, 0, 0, "box", 0.5f, 0.5f, Utils.GROUND));
    }

    public static GameObject Pipe()
    {
        GameObject p = Part("pipe", null, 0, 0, "pipe", 2.375f, 0.6f, Utils.GROUND);
        p.tag = "pipe";
        return Done(p);
    }

    /// <summary>A lift on a vertical slider, 0 to 6 units up from where it is placed.</summary>
    public static GameObject Elevator()
    {
        GameObject e = Part("elevator", null, 0, 0, "elevator", 3f, 0.3f, Utils.GROUND);
        var slider = e.AddComponent<SliderJoint2D>();
        slider.angle = 90f;
        slider.useLimits = slider.useMotor = true;
        slider.limits = new JointTranslationLimits2D { min = 0f, max = 6f };
        slider.motor = Motor(2f, 10000f);
        e.AddComponent<Elevator>();
        return Done(e);
    }

    /// <summary>Six parts in the order Zombie expects (arm, forearm, head, leg, thigh, trunk),
    /// standing on the root's point minus a unit, with small gaps between them so that they only
    /// touch what hits them; each hangs from its neighbour by a hinge that death enables.</summary>
    public static GameObject Zombie()
    {
        GameObject z = Scenes.Obj("zombie", null, 0, 0);
        Zombie script = With<Zombie>(z, "zombieGroan");
        Func<string, float, float, float, float, GameObject, GameObject> part = (name, x, y, w, h, hangsFrom) =>
        {
            GameObject p = Part(name, z.transform, x, y, name + "0", w, h, Utils.ENEMIES);
            p.GetComponent<Rigidbody2D>().fixedAngle = true;
            p.AddComponent<ZombiePart>();
            if (hangsFrom != null)
                Hinge(p, hangsFrom, false);
            return p;
        };
        GameObject trunk = part("ztrunk", 0f, 0.25f, 0.45f, 0.7f, null);
        GameObject head = part("zhead", 0f, 0.95f, 0.4f, 0.4f, trunk);
        GameObject arm = part("zarm", 0.35f, 0.4f, 0.15f, 0.35f, trunk);
        GameObject forearm = part("zforearm", 0.35f, -0.05f, 0.15f, 0.35f, arm);
        GameObject thigh = part("zthigh", 0f, -0.3f, 0.3f, 0.25f, trunk);
        GameObject leg = part("zleg", 0f, -0.7f, 0.25f, 0.4f, thigh);
        head.AddComponent<ParticleSystem>().loop = false;
        trunk.AddComponent<ParticleSystem>().loop = false;
        script.zombieParts = new[] { arm, forearm, head, leg, thigh, trunk };
        script.jetpack = Scenes.Sprite("jetpack", z.transform, -0.35f, 0.3f, "jetpack").gameObject;
        script.jetpack.GetComponent<Renderer>().enabled = false;
        With<ParticleSystem>(script.jetpack, "jetpack").loop = false;
        script.entrails = Scenes.Sprite("entrails", z.transform, 0f, -0.2f, "entrails").gameObject;
        script.entrails.GetComponent<Renderer>().enabled = false;
        script.deathClips = Enumerable.Range(0, 12).Select(i => Scenes.Clip("zombieDeath" + i)).ToArray();
        return Done(z);
    }

    /// <summary>The bridge and its template segment (the first link), which Bridge copies.</summary>
    public static GameObject Bridge()
    {
        GameObject b = Scenes.Obj("bridge", null, 0, 0);
        var bridge = b.AddComponent<Bridge>();
        bridge.segment = Part("bridgeLink", b.transform, bridge.offset.x, bridge.offset.y, "bridgeLink", 1f, 0.25f, Utils.GROUND);
        Hinge(bridge.segment, null);
        return Done(b);
    }

    /// <summary>The rope and its first segment (a trigger the handlebar grabs), which Rope
    /// copies downwards; the rope's AudioSource is the one its segments play.</summary>
    public static GameObject Rope()
    {
        GameObject r = Scenes.Obj("rope", null, 0, 0);
        var rope = With<Rope>(r, "ropeGrab");
        rope.segment = Part("ropeSegment", r.transform, 0, 0, "rope", 0.1f, 0.4f, 0);
        rope.segment.GetComponent<Collider2D>().isTrigger = true;
        Hinge(rope.segment, null);
        rope.segment.AddComponent<RopeSegment>();
        return Done(r);
    }

    /// <summary>Child 0 is the vine: hinged to the world at the root, hanging down 0.1 unit
    /// per unit of its y scale (the track's swing length), a trigger the handlebar hooks onto.</summary>
    public static GameObject Swing()
    {
        GameObject s = Scenes.Obj("swing", null, 0, 0);
        GameObject vine = Part("vine", s.transform, 0, 0, "vine", 0.15f, 0.1f, 0);
        var box = vine.GetComponent<BoxCollider2D>();
        box.offset = new Vector2(0f, -0.05f);
        box.isTrigger = true;
        Hinge(vine, null);
        With<ShaftSwing>(vine, "hook");
        return Done(s);
    }

    public static GameObject Mine()
    {
        GameObject m = Scenes.Sprite("mine", null, 0, 0, "mine").gameObject;
        var box = m.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.8f, 0.4f);
        box.isTrigger = true;
        Mine mine = With<Mine>(m, "mineExplosion");
        GameObject explosion = Scenes.Sprite("explosion", m.transform, 0, 0.5f, "explosion").gameObject;
        explosion.GetComponent<Renderer>().enabled = false;
        mine.explosion = explosion.AddComponent<tk2dSpriteAnimator>();
        return Done(m);
    }

    public static GameObject Sign()
    {
        tk2dTextMesh text = Scenes.Text("sign", null, 0, 0, "");
        Scenes.Obj("signBackground", text.transform, 0, 0).AddComponent<tk2dSlicedSprite>().SetSprite("signBackground");
        return Done(text.gameObject);
    }

    /// <summary>The gascan: the Portal, a trigger that a rider part reaches.</summary>
    public static GameObject Gascan()
    {
        GameObject g = Scenes.Sprite("gascan", null, 0, 0, "gascan").gameObject;
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1f, 1.5f);
        box.isTrigger = true;
        g.AddComponent<ParticleSystem>();
        With<Portal>(g, "portal");
        return Done(g);
    }

    public static GameObject Origin()
    {
        GameObject o = Scenes.Sprite("origin", null, 0, 0, "origin").gameObject;
        o.AddComponent<ParticleSystem>();
        With<Origin>(o, "origin");
        return Done(o);
    }

    public static GameObject FireEmitter()
    {
        return Done(Emitter("fireEmitter", true));
    }

    public static GameObject IceEmitter()
    {
        return Done(Emitter("iceEmitter", false));
    }

    static GameObject Emitter(string name, bool loop)
    {
        GameObject e = Scenes.Obj(name, null, 0, 0);
        ParticleSystem ps = e.AddComponent<ParticleSystem>();
        ps.loop = loop;
        if (loop)
            ps.Play();
        return e;
    }

    /// <summary>The Terrain script and its sounds; Level adds the mesh and the collider.</summary>
    public static GameObject Terrain()
    {
        GameObject t = Scenes.Obj("terrain", null, 0, 0);
        var terrain = With<Terrain>(t, "glassCrack");
        terrain.wheelsMtl = new PhysicsMaterial2D("wheels");
        terrain.crackedGlass = new Material { name = "crackedGlass" };
        terrain.brokenGlass = Scenes.Clip("brokenGlass");
        return Done(t);
    }

    public static GameObject FireSound()
    {
        GameObject f = Scenes.Obj("fireSound", null, 0, 0);
        f.AddComponent<AudioSource>().clip = Scenes.Clip("fire");
        return Done(f);
    }

    /// <summary>Steel terrain, one per world (city, park, space, custom).</summary>
    public static Material[] SteelMaterials()
    {
        return new[] { "City", "Park", "Space", "Custom" }.Select(w => new Material { name = "steel" + w }).ToArray();
    }

    public static Material GlassMaterial()
    {
        return new Material { name = "glass" };
    }

    /// <summary>The background art of the city, park and space worlds.</summary>
    public static tk2dSpriteCollectionData[] BackgroundCollections()
    {
        return new[] { "city", "park", "space" }
            .Select(w => Done(Scenes.Obj(w + "Background", null, 0, 0)).AddComponent<tk2dSpriteCollectionData>()).ToArray();
    }

    /// <summary>The score popup Scorer pools: hidden, its body at rest until a score shows.</summary>
    public static GameObject ScorePopup()
    {
        tk2dTextMesh text = Scenes.Text("popup", null, 0, 0, "");
        text.GetComponent<Renderer>().enabled = false;
        text.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        text.gameObject.AddComponent<ScoreText>();
        return Done(text.gameObject);
    }

    /// <summary>What the scripts load by path: the graffiti font, each bike skin's idle sound,
    /// three death cries per rider skin. Registered by each scene that loads them (objects go
    /// with a scene load).</summary>
    public static void AddResources()
    {
        var font = new GameObject("Graffitidata");
        font.AddComponent<tk2dFontData>();
        Engine.AddResource("Fonts/Graffitidata", Done(font));
        foreach (Type skin in typeof(VELDELIA.IBikeSkin).Assembly.GetTypes().Where(t => t.IsClass && typeof(VELDELIA.IBikeSkin).IsAssignableFrom(t)))
        {
            string idle = ((VELDELIA.IBikeSkin)Activator.CreateInstance(skin)).idle;
            Engine.AddResource(idle, Scenes.Clip(idle));
        }
        for (int rider = 0; rider < Settings.numRiders; rider++)
        {
            for (int i = 0; i < 3; i++)
                Engine.AddResource(string.Format("Rider{0}/death{1}", rider, i), Scenes.Clip(string.Format("rider{0}Death{1}", rider, i)));
        }
    }
}

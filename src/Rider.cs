/*
 * Makes this object follow followObj's position each frame while the rider is alive, and its
 * rotation too unless a bike animation has paused that. It also runs a fire timer that kills the
 * rider after 1.5 seconds, records when the rider died, and blocks pose changes while a trick is
 * playing. Start registers the component in Utils.Rider and then applies the skin chosen in
 * Settings.
 */
using UnityEngine;

public class Rider : MonoBehaviour {
    private Animator anim;

    public GameObject riderFire;
    public AudioClip[] deathClips;

    public tk2dSprite head, forearm, lforearm, arm, larm, thigh, lthigh, leg, lleg, torso;
    public Transform followObj;

    private bool followRotation = true;

    // Use this for initialization
    void Start () {
        Utils.Rider = this;
        anim = GetComponent<Animator>();
        riderFire.GetComponent<Renderer>().sortingLayerName = "Character";
        riderFire.GetComponent<Renderer>().sortingOrder = 5;
        SetSelectedSkin();
    }

    void SetSelectedSkin()
    {
        // Any skin number other than 1 or 2 falls back to skin 0.
        switch (Settings.Instance.SelectedRiderSkin)
        {
            case 1:
                ApplySkin(new VELDELIA.RiderSkin(1));
                break;
            case 2:
                ApplySkin(new VELDELIA.RiderSkin(2));
                break;
            default:
                ApplySkin(new VELDELIA.RiderSkin(0));
                break;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (!IsDead)
        {
            // Once IsDead is set, the object stops following followObj.
            gameObject.transform.position = followObj.position;
            if (followRotation)
            {
                gameObject.transform.rotation = followObj.rotation;
            }
            if (fireClockStarted)
            {
                // Uses real time, so the timer ignores Time.timeScale. For example, if the clock
                // started at 10.0 s, death fires on the first frame at 11.5 s or later.
                float delta = Time.realtimeSinceStartup - fireTime;
                if (delta >= 1.5)
                {
                    FieryDeath();
                }
            }
        }
    }

    public void Die()
    {
        // This guard means the death sound plays only once, even when FieryDeath and another
        // caller both call Die.
        if (IsDead) { return; }
        head.gameObject.GetComponent<DeathDetector>().Die();
        // The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
        // Length-1.
        int i = Random.Range(0, deathClips.Length);
        GetComponent<AudioSource>().clip = deathClips[i];
        Utils.PlayEx(GetComponent<AudioSource>());
        IsDead = true;
    }

    void FieryDeath()
    {
        // The clock is cleared first, so Update stops calling FieryDeath once the rider is dead.
        StopFireClock();
        Die();
        GameObject pFire = GameObject.FindGameObjectWithTag("riderFire");
        pFire.GetComponent<ParticleSystem>().Play();
        
    }

    bool fireClockStarted = false;
    float fireTime;
    public void StartFireClock()
    {
        // Calling this again while the clock runs keeps the first start time and does not extend
        // the timer.
        if (fireClockStarted) { return; }
        fireClockStarted = true;
        fireTime = Time.realtimeSinceStartup;
    }
    public void StopFireClock()
    {
        fireClockStarted = false;
    }

    //TRICKS
    public bool performingTrick { get; private set; }
    public void TrickComplete()
    {
        performingTrick = false;
        Utils.Controls.EnableTrickButtons(true);

    }
    public void DoTrick(int trick)
    {
        // SetPose must run before performingTrick is set, because SetPose refuses any change while
        // a trick is in progress.
        SetPose(trick);
        performingTrick = true;
        Utils.Controls.EnableTrickButtons(false);
    }

    bool _dead;
    public float? DiedTime = null;
    public bool IsDead
    {
        get { return _dead;  }
        set {
            // DiedTime is set only when IsDead changes from false to true. Setting true again
            // keeps the first time.
            if (value && _dead != value)
            {
                DiedTime = Time.timeSinceLevelLoad;
            }
            _dead = value;
        }
    }

    //ANIMATION
    public int currentPose { get; private set; }
    public bool SetPose(int pose)
    {
        if (pose == currentPose || performingTrick)
        {
            return false;
        }
        currentPose = pose;
        anim.SetInteger("RiderPose", pose);
        return true;
    }

    void CallBikeAnimation(int animId)
    {
        if (animId == 0)
        {
            // Animation 0 stops the rider from copying followObj's rotation until
            // AnimationComplete turns it back on.
            followRotation = false;
        }
        Utils.Bike.PlayAnimation(animId);
    }

    //set by animation, don't destroy
    public void AnimationComplete(int animId)
    {

        followRotation = true;
    }

    //SKINS
    public void ApplySkin(VELDELIA.IRiderSkin skin)
    {
        forearm.SetSprite(skin.Forearm);
        arm.SetSprite(skin.Arm);
        torso.SetSprite(skin.Trunk);
        head.SetSprite(skin.Head);
        thigh.SetSprite(skin.Thigh);
        leg.SetSprite(skin.Leg);
        // The left limbs reuse the same sprites as the right limbs.
        lthigh.SetSprite(skin.Thigh);
        lleg.SetSprite(skin.Leg);
        larm.SetSprite(skin.Arm);
        lforearm.SetSprite(skin.Forearm);

        forearm.GetComponent<Rigidbody2D>().inertia = 0.01f;
        arm.GetComponent<Rigidbody2D>().inertia = 0.01f;
        torso.GetComponent<Rigidbody2D>().inertia = 0.01f;
        head.GetComponent<Rigidbody2D>().inertia = 0.01f;
        thigh.GetComponent<Rigidbody2D>().inertia = 0.01f;
        leg.GetComponent<Rigidbody2D>().inertia = 0.01f;
        lthigh.GetComponent<Rigidbody2D>().inertia = 0.01f;
        lleg.GetComponent<Rigidbody2D>().inertia = 0.01f;
        larm.GetComponent<Rigidbody2D>().inertia = 0.01f;
        lforearm.GetComponent<Rigidbody2D>().inertia = 0.01f;

        // This replaces the clip array that Die picks from with the skin's own clips.
        deathClips = Resources.LoadAll<AudioClip>(skin.DeathclipsPath);

    }


}

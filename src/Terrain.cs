using UnityEngine;
using System.Collections;

/// <summary>
/// Surface reacting to bike or rider hits by its tag: "ice" shatters, "fire" starts the rider's
/// fire clock.
/// </summary>
public class Terrain : MonoBehaviour
{
    public PhysicsMaterial2D wheelsMtl;
    public Material crackedGlass;
    public AudioClip brokenGlass;

    bool shattered = false;

	void Start()
    {
    }

	void FixedUpdate()
    {
    }

    /// <summary>
    /// Timed sequence: sound and particles after 0.7s, glass hidden 0.2s later, object removed 2s
    /// after that so particles can finish.
    /// </summary>
    IEnumerator BreakGlass()
    {
        //Wait until crash animation plays.
        yield return new WaitForSeconds(0.7f);

        //Play glass breaking sound, and particle effect.
        GetComponent<AudioSource>().clip = brokenGlass;
        Utils.PlayEx(GetComponent<AudioSource>());
        
        // Every child must carry a ParticleSystem or GetComponent returns null here.
        for(int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).GetComponent<ParticleSystem>().Play();

        //Remove the glass.
        yield return new WaitForSeconds(0.2f);
        gameObject.GetComponent<Renderer>().enabled = false;
        // The collider goes with the renderer so the bike falls through once the glass disappears.
        Destroy(gameObject.GetComponent<Collider2D>());

        //Wait for particle system to complete, before destroying the game object.
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        //React to collisions with the frame or the rider.
        if(gameObject.tag == "ice")
        {
            if(col.gameObject.layer == Utils.BIKE || col.gameObject.layer == Utils.RIDER)
            {
                // The crack sound plays on every hit, even after shattering has begun.
                Utils.PlayEx(GetComponent<AudioSource>());

                gameObject.GetComponent<Renderer>().material = crackedGlass;

                // Guard so repeated hits start the break sequence only once.
                if (!shattered)
                {
                    shattered = true;
                    StartCoroutine(BreakGlass());
                }
            }
        }
        else if(gameObject.tag == "fire")
        {
            if(col.gameObject.layer == Utils.BIKE || col.gameObject.layer == Utils.RIDER)
            {
                // Fire only starts the rider's clock; what it does is up to the rider.
                Utils.Rider.StartFireClock();
            }
        }
        else if(gameObject.tag == "steel")
        {
        }
    }
}

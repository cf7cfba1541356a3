/*
 * Shows a pooled score popup: ShowScore sets the text and launches the popup upward with physics,
 * then a coroutine fades it out, hides it and resets it for reuse.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This class controls the behavior of score text on the in game display.
/// </summary>
public class ScoreText : MonoBehaviour
{
    private tk2dTextMesh _mesh;

    private void Start()
    {
        _mesh = GetComponent<tk2dTextMesh>();
    }

    public void ShowScore(string display, Vector2 pos, Vector2 v)
    {
        _mesh.GetComponent<Renderer>().enabled = true;
        this.GetComponent<Rigidbody2D>().isKinematic = false;
        _mesh.text = display;
        transform.position = pos;
        this.GetComponent<Rigidbody2D>().velocity = v;
        this.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, 300f));
        StartCoroutine(FadeOutAndHide());
    }

    private IEnumerator FadeOutAndHide()
    {
        yield return new WaitForSeconds(0.5f);
        float fade = 1f;
        while (fade > 0f)
        {
            Color c = _mesh.color;
            c.a = fade; 
            _mesh.color = c;
            // Alpha drops by 0.03 every 0.025 seconds, so after the half-second pause the fade
            // takes 34 steps, about 0.85 seconds.
            yield return new WaitForSeconds(0.025f);
            fade -= 0.03f;
        }
        _mesh.GetComponent<Renderer>().enabled = false;
        Color clr = _mesh.color;
        // Restoring full alpha and making the body kinematic again leaves the popup ready for its
        // next ShowScore.
        clr.a = 1f;
        _mesh.color = clr;
        this.GetComponent<Rigidbody2D>().isKinematic = true;
        yield return true;
    }
}

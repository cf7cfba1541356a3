// Stand-in for the Cartoon FX demo script that moves an effect along a direction, written for
// this project from the game's calls (CFX3_AutoStopLoopedEffect looks for it and disables it).
// It is not the asset's code.
using UnityEngine;

public class CFX3_Demo_Translate : MonoBehaviour
{
    public float speed = 1f;
    public Vector3 direction = Vector3.right;

    void Update()
    {
        transform.position = transform.position + direction * speed * Time.deltaTime;
    }
}

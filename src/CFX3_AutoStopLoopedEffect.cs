/*
 * Stops the particle system and its children once effectDuration seconds have passed since the
 * last enable. It also disables a CFX3_Demo_Translate on the same object if there is one.
 */
using UnityEngine;
[RequireComponent(typeof(ParticleSystem))]
public class CFX3_AutoStopLoopedEffect : MonoBehaviour
{

    private float d;

    public float effectDuration = 2.5f;

    private void OnEnable()
    {
        d = effectDuration;
    }

    void Update()
    {
        // d is reset only in OnEnable, so the stop runs once per enable. A duration of zero or
        // less never stops the effect.
        if (d > 0)
        {
            d -= Time.deltaTime;
            if (d <= 0)
            {
                GetComponent<ParticleSystem>().Stop(true);
                var demoTranslate = gameObject.GetComponent<CFX3_Demo_Translate>();
                if (demoTranslate != null)
                    demoTranslate.enabled = false;
            }
        }
    }
}

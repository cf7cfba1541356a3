/*
 * Pushes a 2D body away from a point with a strength that falls off linearly with distance,
 * optionally adding a fixed upward push.
 */
using UnityEngine;
 
 public static class Rigidbody2DExtension 
{
     public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius) 
	{
         var dir = body.transform.position - explosionPosition;
         // Scale is 1 at the centre and 0 at the radius; for example distance 2 and radius 4 give
         // 0.5, so half the force.
         float calc = 1 - (dir.magnitude / explosionRadius);
         body.AddForce((dir.normalized * explosionForce * calc));
     }
 
     public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upliftModifier) 
	{
         var dir = body.transform.position - explosionPosition;
         float calc = 1 - (dir.magnitude / explosionRadius);
         var forceV1 = dir.normalized * explosionForce * calc;
         
         body.AddForce(forceV1);
         // adds an upwards force so things fly abit more
        float calc2 = (1 - (upliftModifier / explosionRadius));
        var forceV2 = Vector2.up * explosionForce * calc2;             
         body.AddForce(forceV2);
     }
 }

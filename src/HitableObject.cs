/*
 * Lets any object receive a hit, with the damage amount as a float.
 */
using UnityEngine;
public interface HitableObject
{
    void GetHit(float damage);

}

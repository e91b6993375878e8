/*
 * MonoBehaviour whose Start and Update are both empty, so it does nothing each frame.
 */
using UnityEngine;

public class ProjectileStateForward : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}

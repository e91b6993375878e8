/*
 * MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class ModifierOperation : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

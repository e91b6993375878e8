/*
 * Unity component whose Start and Update do nothing.
 */
using UnityEngine;

public class OreItemInfo : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

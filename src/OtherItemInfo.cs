/*
 * Unity component whose Start and Update do nothing.
 */
using UnityEngine;

public class OtherItemInfo : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

/*
 * Holds the transform, camera and canvas that together make up one UI layer.
 */
using UnityEngine;

public class UILayer
{
    public Transform layerTrans;
    public Camera camera;
    public Canvas canvas;
}

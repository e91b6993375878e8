/*
 * Two buttons tilt the main camera's local X rotation to 45 or 90 degrees, leaving its Y and Z
 * angles unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoScene : MonoBehaviour
{
    public Button btn45;
    public Button btn90;
    private void Start()
    {
        var camT = Camera.main.transform;
        btn45.onClick.AddListener(() => { SetXRotation(camT, 45f); });
        btn90.onClick.AddListener(() => { SetXRotation(camT, 90f); });
    }

    private void SetXRotation(Transform t, float angle)
    {
        t.localEulerAngles = new Vector3(angle, t.localEulerAngles.y, t.localEulerAngles.z);
    }
}

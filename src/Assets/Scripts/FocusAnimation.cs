/*
 * Rocks a UI element around its z axis between about -10 and 10 degrees at 30 degrees per second,
 * keeping its starting x and y angles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FocusAnimation : MonoBehaviour
{

    private float maxZ, minZ;
    private float tempZ;
    private Vector3 BaseAngle;
    private int Direction = 1;

    void Start()
    {
        maxZ = 10f; minZ = -10f;
        BaseAngle = GetComponent<RectTransform>().localEulerAngles;
    }

    void Update()
    {
        // The angle starts at 0. The direction flips only after a limit is crossed, so the angle
        // can overshoot by one frame's step.
        tempZ += Direction * 10f * Time.deltaTime * 3;
        if (tempZ >= maxZ)
        {
            Direction = -1;
        }
        else if (tempZ < minZ)
        {
            Direction = 1;
        }
        GetComponent<RectTransform>().localRotation = Quaternion.Euler(BaseAngle.x, BaseAngle.y, tempZ);
    }
}

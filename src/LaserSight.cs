using UnityEngine;

/// <summary>
/// While on, the line runs from the laser along its forward to whatever the ray hits.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class LaserSight : Attachment
{
    public float range = 50f;

    LineRenderer laser;

    void Awake()
    {
        laser = GetComponent<LineRenderer>();
    }

    public override void ToggleAttachment()
    {
        base.ToggleAttachment();
        laser.enabled = IsEnabled;
    }

    void Update()
    {
        if (!IsEnabled)
        {
            return;
        }

        RaycastHit hit;
        laser.SetPosition(0, transform.position);

        if (Physics.Raycast(transform.position, transform.forward, out hit, range))
        {
            laser.SetPosition(1, hit.point);
        }
        else
        {
            laser.SetPosition(1, transform.position + transform.forward * range);
        }
    }
}

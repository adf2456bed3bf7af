/*
 * Spins the object continuously about one local axis at speed degrees per second.
 */
using UnityEngine;

public class Plateau : MonoBehaviour
{
    public enum Axis
    {
        X,
        Y,
        Z
    }

    private bool visible;
    public Axis axis;
    public float speed = 10;

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the rotation rate stays in
    /// degrees per second.
    /// </summary>
    void FixedUpdate()
    {
        if (axis == Axis.Z)
            transform.Rotate(Vector3.forward, speed * Time.deltaTime);

        if (axis == Axis.X)
            transform.Rotate(Vector3.right, speed * Time.deltaTime);

        if (axis == Axis.Y)
            transform.Rotate(Vector3.up, speed * Time.deltaTime);
    }

    private void OnBecameVisible()
    {
        visible = true;
    }

    private void OnBecameInvisible()
    {
        visible = false;
    }
}

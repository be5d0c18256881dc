/*
 * Switches a set of GameObjects and components on inside the time window and off outside it, using
 * the flag from the base class's TimeUpdate. Each item's state is written only when it differs
 * from the wanted one, so a frame where nothing changes costs only reads. A null array is skipped,
 * but every entry in an assigned array must be set.
 */
using UnityEngine;

public class TimeBasedEnabler : TimeBasedComponent
{
    public GameObject[] objects;
    public Component[] components;

    protected override void TimeUpdate(bool enable, float curTime)
    {
        ProcessObjects(enable);
        ProcessComponents(enable);
    }

    private void ProcessObjects(bool enable)
    {
        if (objects != null)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                // Only activeSelf is checked, so the object's own flag is set whether or not a
                // parent is inactive.
                if (objects[i].activeSelf)
                {
                    if (!enable)
                    {
                        objects[i].SetActive(false);
                    }
                }
                else if (enable)
                {
                    objects[i].SetActive(true);
                }
            }
        }
    }

    private void ProcessComponents(bool enable)
    {
        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                // A component is handled when it is an Animator or any other Behaviour (a light, an
                // audio source, any script), or its own class derives straight from Collider or
                // Renderer; anything else is left alone.
                var type = components[i].GetType().BaseType;
                // Animator is matched by type before anything else. Collider and Renderer are
                // matched only when the component's immediate base class is Collider or Renderer.
                if (components[i] is Animator)
                {
                    var animator = components[i] as Animator;
                    if (animator.enabled)
                    {
                        if (!enable)
                        {
                            animator.enabled = false;
                        }
                    }
                    else if (enable)
                    {
                        animator.enabled = true;
                    }
                }
                else if (type == typeof(Collider))
                {
                    var collider = components[i] as Collider;
                    if (collider.enabled)
                    {
                        if (!enable)
                        {
                            collider.enabled = false;
                        }
                    }
                    else if (enable)
                    {
                        collider.enabled = true;
                    }
                }
                else if (components[i] is Behaviour)
                {
                    var script = components[i] as Behaviour;
                    if (script.enabled)
                    {
                        if (!enable)
                        {
                            script.enabled = false;
                        }
                    }
                    else if (enable)
                    {
                        script.enabled = true;
                    }
                }
                else if (type == typeof(Renderer))
                {
                    var renderer = components[i] as Renderer;
                    if (renderer.enabled)
                    {
                        if (!enable)
                        {
                            renderer.enabled = false;
                        }
                    }
                    else if (enable)
                    {
                        renderer.enabled = true;
                    }
                }
            }
        }
    }
}

/*
 * Base for scripted sequences: callers start one through triggerSequence, and isDone is a public
 * flag that subclasses raise when finished.
 */
using UnityEngine;

public abstract class Sequence : MonoBehaviour
{
    public bool isDone = false;
    public virtual void triggerSequence()
    {

    }
}

/*
 * Numbers each instance in Awake order from a static counter shared by all subclasses, after
 * running the base setup.
 */
using UnityEngine;

public class KinematicsObjects : KinectObjects
{
    protected static int TotalNumberOfObjects = 0;
    private int _objectNumber;

    public int ObjectNumber { get { return _objectNumber; } }

    public virtual void Awake()
    {
        base.Awake();
        _objectNumber = TotalNumberOfObjects;
        TotalNumberOfObjects++;
    }
}

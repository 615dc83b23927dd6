/*
 * Holds a serializable, inspector-editable array of entries, each pairing a parent Transform with
 * integer x, y and z values.
 */
using System;
using UnityEngine;

public class ContainerPosition : MonoBehaviour {

    [Serializable()]
    public class CustomTransform {
        public Transform parent;
        public int x;
        public int y;
        public int z;

        public override string ToString() {
            return string.Format("{0} [{1}/{2}/{3}]", parent, x, y, z);
        }
    }


    public CustomTransform[] customTransform;
}
